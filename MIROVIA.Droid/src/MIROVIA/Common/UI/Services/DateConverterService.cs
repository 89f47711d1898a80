/*
 * Converts a UTC DateTime into a chosen zone's wall-clock time and marks the result Local.
 * ComputeLocalDateTime picks the zone from the air time zone string and the device zone.
 * NotAnUsShow and IsUserNotInAmerica decide whether the device zone is used as is. Picks are
 * stored per string in a static cache under a lock. IsUserInAmerica works out its answer once per
 * process. Any failure is recorded through ErrorManagementService and falls back to
 * DateTime.ToLocalTime.
 */
namespace MIROVIA.Common.UI.Services
{
    using System;
    using System.Collections.Generic;
    using TimeZoneConverter;
    using MIROVIA.Helpers.TimeZones;
    using TimeZoneInfo = System.TimeZoneInfo;
    using TZConvert = TimeZoneConverter.TZConvert;

    /// <summary>
    /// see https://stackoverflow.com/questions/665270/c-sharp-convert-between-timezones
    /// it uses the standard Framework as
    /// most Platform have trouble with the new .Net Core implementation 
    /// </summary>
    internal class DateConverterService : IDateConverterService
    {
        /// <summary>
        /// TZConvert needs no init: it resolves the zones through the system's own table.
        /// </summary>
        public DateConverterService()
        {
        }

        public static TimeZoneInfo DetectedTimeZone { get; set; }
        /// <summary>
        /// Looks up a zone by system id and remembers it in DetectedTimeZone before returning it;
        /// an id the system lacks makes FindSystemTimeZoneById throw.
        /// </summary>
        private static System.TimeZoneInfo ProvideTimeZone(string target)
        {
            var timeZoneResult = TimeZoneInfo.FindSystemTimeZoneById(target);

            DetectedTimeZone = timeZoneResult;

            return timeZoneResult;
        }

        /// <summary>
        /// Maps an air time zone string to the zone picked for it, so the US checks run once per
        /// string; the empty string stands for a missing value, because dictionary keys cannot be
        /// null.
        /// </summary>
        private static readonly Dictionary<string, TimeZoneInfo> _timeZoneCache = new Dictionary<string, TimeZoneInfo>();

        /// <summary>
        /// Convert a DT with the "default" timezone
        /// </summary>
        public DateTime ComputeLocalDateTime(DateTime inputDateTime, string airtimezone)
        {
            try
            {
                if (string.IsNullOrEmpty(airtimezone))
                {
                    airtimezone = string.Empty;
                }

                TimeZoneInfo timeZoneInfoResult;
                lock (this)
                {
                    if (!_timeZoneCache.TryGetValue(airtimezone, out timeZoneInfoResult))
                    {
                        var notInAmerica = NotAnUsShow(airtimezone);

                        var inAmerica = IsUserNotInAmerica();
                        // Example: airtimezone "Europe/Paris" makes notInAmerica true, so the
                        // device zone is kept whatever the device setting is.
                        if (notInAmerica || inAmerica)
                        {
                            timeZoneInfoResult = TimeZoneInfo.Local;
                        }
                        else
                        {
                            var timeZoneDisplayName = TimeZoneInfo.Local.DisplayName;

                            // Only these two exact local display names map to Chicago; any other
                            // display name falls to New York.
                            if (timeZoneDisplayName == "America/Chicago" || timeZoneDisplayName == "Pacific/Honolulu")
                            {
                                timeZoneDisplayName = "America/Chicago";
                            }
                            else
                            {
                                timeZoneDisplayName = "America/New_York";
                            }

                            try
                            {
                                timeZoneInfoResult = TZConvert.GetTimeZoneInfo(timeZoneDisplayName);
                            }
                            catch (Exception ex)
                            {
                                timeZoneInfoResult = TZConvert.GetTimeZoneInfo(TZConvert.IanaToWindows(timeZoneDisplayName));
                            }

                            // This branch returns straight away, so its zone is not added to the
                            // cache and is looked up again on every call.
                            return DateTime.SpecifyKind(TimeZoneInfo.ConvertTime(inputDateTime, TimeZoneInfo.Utc, timeZoneInfoResult), DateTimeKind.Local);
                        }



                        _timeZoneCache[airtimezone] = timeZoneInfoResult;
                    }
                }

                // ConvertTime needs the input to be UTC or Unspecified in Kind; a Local value
                // throws and ends in the catch below. Example: 17:00 UTC into America/New_York in
                // January gives 12:00.
                var newDatetime = TimeZoneInfo.ConvertTime(inputDateTime, TimeZoneInfo.Utc, timeZoneInfoResult);
                var result = DateTime.SpecifyKind(newDatetime, DateTimeKind.Local);

                return result;
            }
            catch (Exception ex)
            {
                ErrorManagementService.RecordExceptionForAnalytic(ex, nameof(DateConverterService), nameof(ComputeLocalDateTime));
                // The fallback treats an Unspecified input as UTC and uses the device zone.
                return inputDateTime.ToLocalTime();
            }
        }

        private static bool NotAnUsShow(string airtimezone)
        {
            // True for any string other than the two listed ids, including the empty string used
            // for a missing value.
            return airtimezone is not ("America/New_York" or "America/Toronto");
        }

        private static bool IsUserNotInAmerica()
        {
            return !IsUserInAmerica();
        }

        private static bool? _IsUserInAmerica = null;
        public static bool IsUserInAmerica()
        {
            if (_IsUserInAmerica.HasValue)
            {
                return _IsUserInAmerica.Value;
            }

            var timeZoneInfo = TZConvert.GetTimeZoneInfo(TimeZoneInfo.Local.Id);

            var displayName = timeZoneInfo.DisplayName;

            // Case-insensitive substring checks on the device zone's display name, resolved
            // through TZConvert from its id; the answer is kept for the rest of the process.
            _IsUserInAmerica = displayName.IndexOf("America", StringComparison.OrdinalIgnoreCase) >= 0 || displayName.IndexOf("Pacific/Honolulu", StringComparison.OrdinalIgnoreCase) >= 0;

            return _IsUserInAmerica.Value;
        }


    }
}
