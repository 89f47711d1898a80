/*
 * On one instance, FillAsync and DisableAsync run under the same AsyncLock, so a fill and a
 * removal never interleave. A fill checks the purchase, the setting and both permissions. It then
 * deletes the events recorded last time, looks up the first calendar, inserts one event per
 * episode and stores the new ids in Preferences as one comma-joined string. Because the ids live
 * in Preferences, a later run of the app can still delete them. Both methods record any exception
 * for analytics and swallow it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Provider;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using MIROVIA.AsyncHelpers;
using MIROVIA.Common;
using MIROVIA.Core.Common;
using MIROVIA.Core.Helpers;
using MIROVIA.Core.Infra;
using MIROVIA.DataAccess.Season;
using MIROVIA.Helpers.IOC;

namespace com.lorvavex.mirovia.Services.Calendar
{
    /// <summary>
    /// Writes the incoming episodes into the phone's calendar, one event each, once the calendar
    /// sync is bought and enabled and the calendar permissions are granted. The ids of the events
    /// written are kept, so each fill first removes the previous ones.
    /// </summary>
    public class DroidCalendarService : ICalendarService
    {
        public const int REQUEST_CALENDAR = 4243;

        private const string WrittenEventIdsKey = "DroidCalendarService_WrittenEventIds";
        private const int MaxEpisodesInCalendar = 100;
        /// <summary>
        /// Every event ends this many minutes after its start, whatever the episode's own length.
        /// </summary>
        private const int DefaultEpisodeDurationInMinutes = 30;

        /// <summary>
        /// Both are requested together, and HaveCalendarPermissions wants both granted, since the
        /// service reads calendars and writes events.
        /// </summary>
        private static readonly string[] CalendarPermissions = { Android.Manifest.Permission.ReadCalendar, Android.Manifest.Permission.WriteCalendar };

        private readonly AsyncLock _calendarAsyncLock = new AsyncLock();

        public static bool HaveCalendarPermissions(Activity activity)
        {
            // FillAsync and DisableAsync pass null, so they check against the application context.
            Context context = activity ?? Application.Context;
            return CalendarPermissions.All(p => ContextCompat.CheckSelfPermission(context, p) == Permission.Granted);
        }

        /// <summary>
        /// The answer comes back to the activity's OnRequestPermissionsResult with REQUEST_CALENDAR.
        /// </summary>
        public static void AskPemissionIfNeeded(Activity activity)
        {
            // Without an activity no permission dialog can be shown, and with both permissions
            // granted there is nothing to ask.
            if (activity == null || HaveCalendarPermissions(activity))
            {
                return;
            }

            ActivityCompat.RequestPermissions(activity, CalendarPermissions, REQUEST_CALENDAR);
        }

        public async Task FillAsync()
        {
            using (await _calendarAsyncLock.LockAsync())
            {
                try
                {
                    // A null purchase manager counts as not bought, because null != true.
                    // Returning here leaves the events of an earlier fill in the calendar.
                    if (ServiceLocatorMirovia.InAppPurchaseManager?.ShouldLetYouSyncCalendar != true
                        || !LocalSettingsService.Instance.Calendar_SyncEnabled
                        || !HaveCalendarPermissions(null))
                    {
                        return;
                    }

                    var contentResolver = Application.Context.ContentResolver;
                    // Old events go before the calendar lookup, so even when no calendar is found
                    // below, the previous events are deleted and the stored list is empty.
                    RemoveWrittenEvents(contentResolver);

                    var calendarId = GetCalendarId(contentResolver);
                    if (calendarId == null)
                    {
                        return;
                    }

                    // Asks for at most MaxEpisodesInCalendar episodes, in the selected data
                    // language and honouring the hidden-shows setting.
                    var episodes = await GetShowSeasonsQuery.GetToastInformationsForIncomingEpisodesFromCacheAsync(LocalSettingsService.Instance.UI_SelectedDataLanguage, true, MaxEpisodesInCalendar,
                        LocalSettingsService.Instance.Data_IgnoreTraktHiddenShows, 0, true);

                    var writtenIds = new List<string>();
                    foreach (var episode in episodes)
                    {
                        // SpecifyKind relabels FirstAired as UTC without shifting it: a value of
                        // 20:00, whatever its Kind, becomes 20:00 UTC. Its Unix milliseconds go to
                        // Dtstart, and 30 minutes later to Dtend.
                        var start = new DateTimeOffset(DateTime.SpecifyKind(episode.FirstAired, DateTimeKind.Utc));
                        var values = new ContentValues();
                        values.Put(CalendarContract.Events.InterfaceConsts.CalendarId, calendarId.Value);
                        values.Put(CalendarContract.Events.InterfaceConsts.Title, $"{episode.ShowTitle} - {EpisodeNumberFormatter.FormatEpisodeNumber(episode.Season, episode.Number, episode.AbsoluteNumber)}");
                        values.Put(CalendarContract.Events.InterfaceConsts.Description, episode.EpisodeTitle ?? string.Empty);
                        values.Put(CalendarContract.Events.InterfaceConsts.Dtstart, start.ToUnixTimeMilliseconds());
                        values.Put(CalendarContract.Events.InterfaceConsts.Dtend, start.AddMinutes(DefaultEpisodeDurationInMinutes).ToUnixTimeMilliseconds());
                        values.Put(CalendarContract.Events.InterfaceConsts.EventTimezone, "UTC");

                        var eventUri = contentResolver.Insert(CalendarContract.Events.ContentUri, values);
                        // The returned URI ends in the new row's id, so a last path segment of 57
                        // gives "57". A null URI leaves that event unrecorded.
                        var eventId = eventUri?.ToString().Split('/').LastOrDefault();
                        if (!string.IsNullOrEmpty(eventId))
                        {
                            writtenIds.Add(eventId);
                        }
                    }

                    WrittenEventIds = writtenIds;
                }
                catch (Exception ex)
                {
                    // Callers never see a failure, and the using block still releases the lock.
                    ErrorManagementService.RecordExceptionForAnalytic(ex, nameof(DroidCalendarService), nameof(FillAsync));
                }
            }
        }

        public async Task DisableAsync()
        {
            using (await _calendarAsyncLock.LockAsync())
            {
                try
                {
                    // Without permissions nothing is deleted and the stored ids stay, so a later
                    // call with permissions can still remove those events.
                    if (!HaveCalendarPermissions(null))
                    {
                        return;
                    }

                    RemoveWrittenEvents(Application.Context.ContentResolver);
                }
                catch (Exception ex)
                {
                    ErrorManagementService.RecordExceptionForAnalytic(ex, nameof(DroidCalendarService), nameof(DisableAsync));
                }
            }
        }

        private static List<string> WrittenEventIds
        {
            // Re-read on every access; an empty stored string gives an empty list thanks to
            // RemoveEmptyEntries.
            get => Microsoft.Maui.Storage.Preferences.Default.Get(WrittenEventIdsKey, string.Empty)
                .Split(',', StringSplitOptions.RemoveEmptyEntries).ToList();
            set => Microsoft.Maui.Storage.Preferences.Default.Set(WrittenEventIdsKey, string.Join(",", value));
        }

        private static void RemoveWrittenEvents(ContentResolver contentResolver)
        {
            foreach (var eventId in WrittenEventIds)
            {
                contentResolver.Delete(Android.Net.Uri.WithAppendedPath(CalendarContract.Events.ContentUri, eventId), null, null);
            }

            // Reached only when no Delete threw; the recorded ids are then forgotten.
            WrittenEventIds = new List<string>();
        }

        /// <summary>
        /// The first calendar of the phone; null when there is none.
        /// </summary>
        private static long? GetCalendarId(ContentResolver contentResolver)
        {
            // Only the Id column is read, with no selection or sort order, so whichever row the
            // provider returns first is used.
            var cursor = contentResolver.Query(CalendarContract.Calendars.ContentUri, new[] { CalendarContract.Calendars.InterfaceConsts.Id }, null, null, null);
            try
            {
                if (cursor != null && cursor.MoveToNext())
                {
                    return cursor.GetLong(cursor.GetColumnIndex(CalendarContract.Calendars.InterfaceConsts.Id));
                }

                return null;
            }
            finally
            {
                cursor?.Close();
            }
        }
    }
}
