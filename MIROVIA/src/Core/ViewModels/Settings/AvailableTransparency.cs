/*
 * Pairs an integer Value with a label as a transparency option; the two-argument constructor fills
 * both, and the empty one leaves Value at 0 and Label null for object initializers.
 */
using MIROVIA.Domain.Enums;
using MIROVIA.Helpers;
using MIROVIA.i18n;


namespace MIROVIA.Core.ViewModels.Settings
{
	public class AvailableTransparency
	{
		public AvailableTransparency()
		{
		}

		public AvailableTransparency(int value, string label)
		{
			Value = value;
			Label = label;
		}

		public int Value { get; set; }
		public string Label { get; set; }
	}
}
