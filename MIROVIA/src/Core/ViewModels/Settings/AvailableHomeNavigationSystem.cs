/*
 * Pairs a HomeNavigationSystem value with its label as one navigation choice.
 */
namespace MIROVIA.Core.ViewModels.Settings {
	public class AvailableHomeNavigationSystem {
		public HomeNavigationSystem Value { get; set; }
		public string Label { get; set; }
	}
}
