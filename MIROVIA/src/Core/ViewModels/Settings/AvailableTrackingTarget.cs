/*
 * Pairs a TrackingTarget value with its label as one tracking choice.
 */
using MIROVIA.Core;
using MIROVIA.i18n;

namespace MIROVIA.Core.ViewModels.Settings {
	public class AvailableTrackingTarget {
		public TrackingTarget Value { get; set; }
		public string Label { get; set; }
	}
}
