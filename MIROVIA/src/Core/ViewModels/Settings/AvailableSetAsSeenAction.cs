/*
 * Pairs a SetAsSeenAction value with its label as one action choice.
 */
using MIROVIA.Core;

namespace MIROVIA.Core.ViewModels.Settings {
	public class AvailableSetAsSeenAction {
		public SetAsSeenAction Value { get; set; }
		public string Label { get; set; }
	}
}
