/*
 * Formats dates and times for display according to the user's local display settings. Date methods
 * pick en-US or fr-FR culture from the date-formatting setting, while the hour method picks a
 * 24-hour or 12-hour pattern from a separate setting. The combined date-and-time method joins the
 * short date and the hour with a space.
 */
using System;
using System.Globalization;
using System.Linq;
using MIROVIA.Core.ViewModels.Settings;

namespace MIROVIA.Core.Common
{
    public static class DateFormatHelper
    {
        private static readonly CultureInfo _UsCulture     = new CultureInfo("en-US");
        private static readonly CultureInfo _FrenchCulture = new CultureInfo("fr-FR");

        public static string GetFormattedValueForDate(DateTime date)
        {
            var cultureToUse = GetCultureToUse();
            return date.ToString("d", cultureToUse);
        }

        public static string GetFormattedValueForFormattedShortDateAndTime(DateTime date)
        {
            return GetFormattedValueForDate(date) + " " + GetFormattedValueForHour(date);
        }

        public static string GetFormattedValueForDayAndMonth(DateTime date)
        {
            var culture = GetCultureToUse();
            // For en-US the short date pattern is M/d/yyyy, so the 7th of March gives "3/7" after
            // the split below. For fr-FR it is dd/MM/yyyy, giving "07/03".
            var fullFormat = date.ToString("d", culture);

            var splitted = fullFormat.Split('/');
            if (splitted.Length > 2)
            {
                return string.Join("/", splitted.Take(2));
            }
            // Fallback used when the short date has fewer than three slash-separated parts.
            return date.ToString("dd/MM", culture);
        }

        public static string GetFormattedValueForFullDate(DateTime date)
        {
            var cultureToUse = GetCultureToUse();
            return date.ToString("D", cultureToUse);
        }

        public static string GetFormattedValueForHour(DateTime time)
        {
            // Both patterns use the invariant culture, so a 14:05 time gives "14:05", or "2:05 PM"
            // in 12-hour mode.
            if (LocalSettingsService.Instance.Display_User24HourFormat)
            {
                return time.ToString("HH:mm", CultureInfo.InvariantCulture);
            }

            return time.ToString("h:mm tt", CultureInfo.InvariantCulture);
        }

        private static CultureInfo GetCultureToUse()
        {
            switch (LocalSettingsService.Instance.Display_DateFormatting)
            {
                case DateFormatting.UnitedState:
                    return _UsCulture;
                case DateFormatting.France:
                // Any setting other than UnitedState falls back to the French culture.
                default:
                    return _FrenchCulture;
            }
        }
    }
}
