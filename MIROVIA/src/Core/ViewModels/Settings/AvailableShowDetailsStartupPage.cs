/*
 * Closes AvailableValue over ShowDetailsStartupPage; with no constructors of its own, it is filled
 * through object initializers.
 */
using MIROVIA.Domain.Enums;
using MIROVIA.Helpers;
using MIROVIA.i18n;

namespace MIROVIA.Core.ViewModels.Settings {
	public class AvailableShowDetailsStartupPage : AvailableValue<ShowDetailsStartupPage> {
	}
}
