/*
 * Pairs a MiroviaFontSize value with its label as one font size choice.
 */
using MIROVIA.Helpers;

namespace MIROVIA.Core.ViewModels.Settings {
	public class AvailableFontSize {
		public MiroviaFontSize Value { get; set; }
		public string Label { get; set; }
	}
}
