/*
 * Pairs a DateFormatting value with its label as one date format option.
 */
using MIROVIA.Domain.Enums;
using MIROVIA.Helpers;

namespace MIROVIA.Core.ViewModels.Settings {
	public class AvailableDateFormatting {
		public DateFormatting Value { get; set; }
		public string Label { get; set; }
	}
}
