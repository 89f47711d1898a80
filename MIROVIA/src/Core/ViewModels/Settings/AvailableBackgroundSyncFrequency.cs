/*
 * Pairs a BackgroundSyncFrequency value with its displayed label as one settings option.
 */
using MIROVIA.Core.Common;
using MIROVIA.Infra;

namespace MIROVIA.Core.ViewModels.Settings {
	public class AvailableBackgroundSyncFrequency {
		public BackgroundSyncFrequency Value { get; set; }
		public string Label { get; set; }
	}
}
