/*
 * Pairs an AvailableAppLanguage value with its label as one language choice.
 */
using MIROVIA.Domain;

namespace MIROVIA.Core.ViewModels.Settings {
	public class AvailableAppLanguage {
		public AvailableLanguages Value { get; set; }
		public string Label { get; set; }
	}
}
