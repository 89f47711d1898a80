/*
 * Pairs a SyncTrigger value with its label as one sync trigger choice.
 */
using MIROVIA.Core.Common;
using MIROVIA.Core.DataManagement;

namespace MIROVIA.Core.ViewModels.Settings {
	public class AvailableSyncTrigger {
		public SyncTrigger Value { get; set; }
		public string Label { get; set; }
	}
}
