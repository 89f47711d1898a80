/*
 * Closes AvailableValue over StartupPage; with no constructors of its own, it is filled through
 * object initializers.
 */
using MIROVIA.Helpers;
using MIROVIA.i18n;
using MIROVIA.Views.Settings;

namespace MIROVIA.Core.ViewModels.Settings {
	public class AvailableStartupPage : AvailableValue<StartupPage> {
	}
}
