/*
 * Pairs a NotificationDelay value with its label as one delay choice.
 */
using MIROVIA.Core.Common;

namespace MIROVIA.Core.ViewModels.Settings {
	public class AvailableNotificationDelay {
		public NotificationDelay Value { get; set; }
		public string Label { get; set; }
	}
}
