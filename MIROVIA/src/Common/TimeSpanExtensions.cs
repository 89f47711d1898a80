using System;
using System.Collections.Generic;
using MIROVIA.i18n;

namespace MIROVIA.Common
{
    public static class TimeSpanExtensions
    {
        /// <summary>
        /// Spells out the duration, e.g. "2 days 3 hours 10 minutes"; withMonths counts the days
        /// by 30 as months, as for long watch times. Parts at zero are left out, and a zero
        /// duration reads "0 minutes".
        /// </summary>
        public static string ToHumanReadableTimeSpanString(this TimeSpan ts, bool withMonths = true)
        {
            var days = (int)ts.TotalDays;
            var months = withMonths ? days / 30 : 0;
            days -= months * 30;

            var parts = new List<string>(4);
            AddPart(parts, months, Translations.Global_TimeSpan_Month_Single, Translations.Global_TimeSpan_Month_Plural);
            AddPart(parts, days, Translations.Global_TimeSpan_Day_Single, Translations.Global_TimeSpan_Day_Plural);
            AddPart(parts, ts.Hours, Translations.Global_TimeSpan_Hour_Single, Translations.Global_TimeSpan_Hour_Plural);
            AddPart(parts, ts.Minutes, Translations.Global_TimeSpan_Minute_Single, Translations.Global_TimeSpan_Minute_Plural);

            if (parts.Count == 0)
                return string.Format(Translations.Global_TimeSpan_Minute_Plural, 0);

            return string.Join(" ", parts);
        }

        /// <summary>
        /// The compact form, e.g. "1d 4h" or "45min": the two largest parts at most.
        /// </summary>
        public static string ToSmallHumanReadableTimeSpanString(this TimeSpan ts)
        {
            var days = (int)ts.TotalDays;

            if (days > 0)
                return ts.Hours > 0
                    ? string.Format(Translations.Global_TimeSpan_Small_Day, days) + " " + string.Format(Translations.Global_TimeSpan_Small_Hour, ts.Hours)
                    : string.Format(Translations.Global_TimeSpan_Small_Day, days);

            if (ts.Hours > 0)
                return ts.Minutes > 0
                    ? string.Format(Translations.Global_TimeSpan_Small_Hour, ts.Hours) + " " + string.Format(Translations.Global_TimeSpan_Small_Minute, ts.Minutes)
                    : string.Format(Translations.Global_TimeSpan_Small_Hour, ts.Hours);

            return string.Format(Translations.Global_TimeSpan_Small_Minute, ts.Minutes);
        }

        private static void AddPart(List<string> parts, int value, string singleFormat, string pluralFormat)
        {
            if (value <= 0)
                return;

            parts.Add(string.Format(value > 1 ? pluralFormat : singleFormat, value));
        }
    }
}
