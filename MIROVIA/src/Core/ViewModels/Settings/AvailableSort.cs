/*
 * Pairs a HomeSortOption value with its label as one sort choice.
 */
using MIROVIA.Core.ViewModels.Home;

namespace MIROVIA.Core.ViewModels.Settings {
	public class AvailableSort {
		public HomeSortOption Value { get; set; }
		public string Label { get; set; }
	}
}
