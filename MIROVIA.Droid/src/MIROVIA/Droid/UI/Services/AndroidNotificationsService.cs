/*
 * Turns the local cache of upcoming episodes and show news into Android notifications, and
 * refreshes the home-screen widgets. ScheduleIncomingEpisodesAsync runs under an async lock. It
 * first cancels every alarm the previous run recorded, then schedules up to 40 episodes at air
 * time plus the delay from GetDelay. It keeps each id in _scheduledShowIds and the running count
 * in preferences, so a later process can still cancel them. Season and status news are posted at
 * once, with ids hashed from the show, so a repeat replaces the earlier one. Failures are recorded
 * for analytics rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using MIROVIA.AsyncHelpers;
using MIROVIA.Common;
using MIROVIA.Core.Common;
using MIROVIA.Core.Helpers;
using MIROVIA.DataAccess.Season;
using MIROVIA.Domain;
using MIROVIA.Droid.UI.Infra;
using MIROVIA.Droid.UI.WidgetProviders;
using MIROVIA.Helpers.IOC;
using MIROVIA.i18n;
using Plugin.CurrentActivity;

namespace MIROVIA.Droid.UI.Services
{
    /// <summary>
    /// Local notifications: the incoming episodes are scheduled ahead (one alarm each, at air time
    /// moved by the user's delay), status and season news are posted at once. The "tiles" are the
    /// home-screen widgets.
    /// </summary>
    public class AndroidNotificationsService : INotificationsService
    {
        /// <summary>
        /// Request code handed to RequestPermissions; the activity's permission-result callback
        /// receives it back to tell which request answered.
        /// </summary>
        private const int RequestNotificationPermission = 4242;
        /// <summary>
        /// Incoming-episode ids form one contiguous block starting here, 1000 to 1039 at most, so
        /// they can be cancelled by range from the stored count alone.
        /// </summary>
        private const int FirstIncomingEpisodeNotificationId = 1000;
        private const int MaxIncomingEpisodeNotifications = 40;
        /// <summary>
        /// Show-news ids fall in 9000000..9999999 (see GetShowNewsNotificationId), well apart from
        /// the episode block and the fixed test and debug ids.
        /// </summary>
        private const int FirstShowNewsNotificationId = 9000000;
        /// <summary>
        /// Fixed ids, so a new test or debug notification replaces the previous one instead of
        /// piling up.
        /// </summary>
        private const int TestNotificationId = 901;
        private const int DebugNotificationId = 902;

        /// <summary>
        /// Serialises ScheduleIncomingEpisodesAsync, so one run's clearing cannot interleave with
        /// another run's scheduling and leave alarms outside the stored count.
        /// </summary>
        private readonly AsyncLock _manageNotificationsAsyncLock = new AsyncLock();

        /// <summary>
        /// Notification id to show id of the incoming episodes scheduled by this process.
        /// </summary>
        private readonly Dictionary<int, string> _scheduledShowIds = new Dictionary<int, string>();

        /// <summary>
        /// The warning that notifications are off is shown once; the settings page can reset it.
        /// </summary>
        public static bool IsWarningForNotificationDisplayedOnce
        {
            // Kept in MAUI Preferences under the property name, so the flag survives restarts; the
            // default false means the warning is still due.
            get => Microsoft.Maui.Storage.Preferences.Default.Get(nameof(IsWarningForNotificationDisplayedOnce), false);
            set => Microsoft.Maui.Storage.Preferences.Default.Set(nameof(IsWarningForNotificationDisplayedOnce), value);
        }

        /// <summary>
        /// The application context works from a background sync with no screen; it is also why
        /// started activities need NewTask.
        /// </summary>
        private static Context Context => Application.Context;

        #region Permissions

        public static bool AreNotificationsAllowed()
        {
            // POST_NOTIFICATIONS is a runtime permission only from API 33; below that, only the
            // user's app-level notification switch matters.
            if (OperatingSystem.IsAndroidVersionAtLeast(33)
                && ContextCompat.CheckSelfPermission(Context, Android.Manifest.Permission.PostNotifications) != Permission.Granted)
            {
                return false;
            }

            var notificationManager = (NotificationManager)Context.GetSystemService(Context.NotificationService);
            // A missing NotificationManager counts as not allowed.
            return notificationManager?.AreNotificationsEnabled() ?? false;
        }

        /// <summary>
        /// Android 13 and later ask the user before the app may post notifications.
        /// </summary>
        public static void AskForNotificationPermission()
        {
            try
            {
                var activity = CrossCurrentActivity.Current.Activity;
                // The system dialog needs a foreground activity; from the background, or below API
                // 33, nothing is asked.
                if (activity == null || !OperatingSystem.IsAndroidVersionAtLeast(33))
                {
                    return;
                }

                if (ContextCompat.CheckSelfPermission(activity, Android.Manifest.Permission.PostNotifications) != Permission.Granted)
                {
                    ActivityCompat.RequestPermissions(activity, new[] { Android.Manifest.Permission.PostNotifications }, RequestNotificationPermission);
                }
            }
            catch (Exception ex)
            {
                ErrorManagementService.RecordExceptionForAnalytic(ex, nameof(AndroidNotificationsService), nameof(AskForNotificationPermission));
            }
        }

        /// <summary>
        /// Android 12 and later let the user refuse exact alarms; the system page to allow them is
        /// opened when they are refused.
        /// </summary>
        public static void AskForExactAlarmPermission()
        {
            try
            {
                // Exact-alarm permission exists from API 31; earlier versions always allow exact
                // alarms.
                if (!OperatingSystem.IsAndroidVersionAtLeast(31))
                {
                    return;
                }

                var alarmManager = (AlarmManager)Context.GetSystemService(Context.AlarmService);
                // Nothing to do when the manager is missing or exact alarms are already permitted.
                if (alarmManager == null || alarmManager.CanScheduleExactAlarms())
                {
                    return;
                }

                // The "package:" URI opens this app's own entry on the settings page; NewTask is
                // required because Context is not an activity.
                var intent = new Intent(Android.Provider.Settings.ActionRequestScheduleExactAlarm, Android.Net.Uri.Parse("package:" + Context.PackageName));
                intent.AddFlags(ActivityFlags.NewTask);
                Context.StartActivity(intent);
            }
            catch (Exception ex)
            {
                ErrorManagementService.RecordExceptionForAnalytic(ex, nameof(AndroidNotificationsService), nameof(AskForExactAlarmPermission));
            }
        }

        /// <summary>
        /// Returns false, after telling the user once, when the app may not post notifications.
        /// </summary>
        private static bool CheckNotificationsAllowed()
        {
            if (AreNotificationsAllowed())
            {
                return true;
            }

            // The flag is set only inside the main-thread action and only when an activity exists,
            // so a call from a background sync keeps the warning pending for a later on-screen
            // call.
            if (!IsWarningForNotificationDisplayedOnce)
            {
                ServiceLocatorMirovia.MainThreadDispatcher?.RequestMainThreadAction(() =>
                {
                    // Asked only over a screen: a background sync leaves it for the next time.
                    if (CrossCurrentActivity.Current.Activity != null && !IsWarningForNotificationDisplayedOnce)
                    {
                        IsWarningForNotificationDisplayedOnce = true;
                        AskForNotificationPermission();
                    }
                });
            }

            // Still false even when the prompt is shown, because the user answers later; this
            // call's notification is skipped.
            return false;
        }

        #endregion

        #region INotificationsService

        public Task ClearAllToastNotificationsAsync()
        {
            try
            {
                // Pending alarms are cancelled separately first, because CancelAll only removes
                // notifications already shown.
                ClearAllScheduledIncomingEpisodes();

                var notificationManager = (NotificationManager)Context.GetSystemService(Context.NotificationService);
                notificationManager?.CancelAll();
            }
            catch (Exception ex)
            {
                ErrorManagementService.RecordExceptionForAnalytic(ex, nameof(AndroidNotificationsService), nameof(ClearAllToastNotificationsAsync));
            }

            return Task.CompletedTask;
        }

        public Task ClearIncomingEpisodeToastNotificationsForShowAsync(string showId)
        {
            try
            {
                lock (_scheduledShowIds)
                {
                    // ToList copies the matching keys so entries can be removed inside the loop.
                    // The map only holds ids scheduled in this process, so alarms set by an
                    // earlier process are not matched here.
                    foreach (var notificationId in _scheduledShowIds.Where(s => s.Value == showId).Select(s => s.Key).ToList())
                    {
                        ToastNotificationService.Cancel(Context, notificationId);
                        _scheduledShowIds.Remove(notificationId);
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorManagementService.RecordExceptionForAnalytic(ex, nameof(AndroidNotificationsService), nameof(ClearIncomingEpisodeToastNotificationsForShowAsync));
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// The launcher badge is the counter widget.
        /// </summary>
        public Task ManageBadgeNotificationsAsync()
        {
            // Same widget refresh as UpdateTiles except for the true argument; it runs only if a
            // main-thread dispatcher is registered.
            ServiceLocatorMirovia.MainThreadDispatcher?.RequestMainThreadAction(() => WidgetManager.UpdateWidgets(Context, true));
            return Task.CompletedTask;
        }

        public async Task ManageNotificationsAndTilesAsync()
        {
            // Scheduling is awaited first, so the widgets are refreshed after the alarms are
            // settled.
            await ScheduleIncomingEpisodesAsync();
            UpdateTiles();
        }

        /// <summary>
        /// The counts and home data only feed the tiles, which read the same local cache.
        /// </summary>
        public Task ManageNotificationsAndTilesAsync(int episodeLeft, int showCount, List<InfoOnHome> getInfoOnHome)
        {
            // The arguments are ignored.
            return ManageNotificationsAndTilesAsync();
        }

        public Task DisplayReleaseDateAnnouncedForSeasonOfShowAsync(int season, ShowInfo matchingShow)
        {
            // The permission check comes last, because it may prompt the user; it is reached only
            // when this notification is wanted and there is a show.
            if (!LocalSettingsService.Instance.Notifications_CreateForSeasonReleaseDateAnnounced || matchingShow == null || !CheckNotificationsAllowed())
            {
                return Task.CompletedTask;
            }

            var title = $"{matchingShow.Title} - {Translations.ShowDetails_Code_SeasonGroup_Season} {season}";
            var text = string.Format(Translations.ToastNotifications_Code_SeasonReleaseDateAnnouncedFormat, matchingShow.Title);
            var openIntent = ToastNotificationService.CreateOpenAppIntent(Context, NextEpisodeWidgetProvider.OPEN_INTENT_EPISODE_ID_KEY, matchingShow.Id);
            // The key joins show id and season, e.g. show "abc", season 3 gives "abc/3"; a second
            // announcement for that season reuses the id and replaces the first.
            var notificationId = GetShowNewsNotificationId(matchingShow.Id + "/" + season);
            var notification = ToastNotificationService.BuildNotification(Context, ToastNotificationService.ShowNewsChannelId, Translations.Settings_Notifications_CreateNotificationsForSeasonReleaseDateAnnounced_Text, notificationId, title, text, openIntent);
            ToastNotificationService.Post(Context, notificationId, notification);
            return Task.CompletedTask;
        }

        public Task DisplayChangeOfStatusForShowAsync(string previousStatus, string newStatus, ShowInfo matchingShow)
        {
            if (!LocalSettingsService.Instance.Notifications_CreateForShowStatusChange || matchingShow == null || !CheckNotificationsAllowed())
            {
                return Task.CompletedTask;
            }

            // E.g. "Show : Returning → Ended", each status passed through ConvertShowStatus.
            var title = $"{matchingShow.Title} : {previousStatus.ConvertShowStatus()} → {newStatus.ConvertShowStatus()}";
            var text = string.Format(Translations.ToastNotifications_Code_ShowChangeOfStatusFormat, matchingShow.Title);
            var openIntent = ToastNotificationService.CreateOpenAppIntent(Context, NextEpisodeWidgetProvider.OPEN_INTENT_SHOW_STATUS_CHANGE, matchingShow.Id);
            // One status key per show, so only the latest status change of a show stays visible.
            var notificationId = GetShowNewsNotificationId(matchingShow.Id + "/status");
            var notification = ToastNotificationService.BuildNotification(Context, ToastNotificationService.ShowNewsChannelId, Translations.Settings_Notifications_CreateNotificationsForShowStatusChange_Text, notificationId, title, text, openIntent);
            ToastNotificationService.Post(Context, notificationId, notification);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Posts at once what the next incoming episode will look like, in the selected style.
        /// </summary>
        public async Task TestNotificationAsync()
        {
            try
            {
                // Asks at once, ignoring the once-only warning flag, since the user is on the
                // settings screen.
                if (!AreNotificationsAllowed())
                {
                    AskForNotificationPermission();
                    return;
                }

                // Only the first cached episode; with an empty cache the generic texts below are
                // used.
                var next = (await GetIncomingEpisodesAsync(1)).FirstOrDefault();
                string title;
                string text;
                if (next != null)
                {
                    (title, text) = GetIncomingEpisodeTexts(next, ServiceLocatorMirovia.DateConverterService.ComputeLocalDateTime(next.FirstAired, next.ShowTimezone));
                }
                else
                {
                    title = Translations.ToastNotifications_Code_Win8EpisodeAiredTitle;
                    text = Translations.ToastNotifications_Code_TapHereToKnowMore;
                }

                // The plain open-app intent targets no particular episode.
                var notification = ToastNotificationService.BuildNotification(Context, ToastNotificationService.IncomingEpisodesChannelId, Translations.Settings_Notifications_CreateNotificationsForIncomingEpisodes_Text, TestNotificationId, title, text, ToastNotificationService.CreateOpenAppIntent(Context));
                ToastNotificationService.Post(Context, TestNotificationId, notification);
            }
            catch (Exception ex)
            {
                ErrorManagementService.RecordExceptionForAnalytic(ex, nameof(AndroidNotificationsService), nameof(TestNotificationAsync));
            }
        }

        /// <summary>
        /// Only with the debug setting on.
        /// </summary>
        public void DisplayDebugNotification(string title, string body)
        {
            // No permission check and no open intent here.
            if (!LocalSettingsService.Instance.IsDebugEnabled)
            {
                return;
            }

            var notification = ToastNotificationService.BuildNotification(Context, ToastNotificationService.DebugChannelId, "Debug", DebugNotificationId, title, body, null);
            ToastNotificationService.Post(Context, DebugNotificationId, notification);
        }

        #endregion

        #region Incoming episodes

        /// <summary>
        /// Every call replaces what the previous one scheduled.
        /// </summary>
        private async Task ScheduleIncomingEpisodesAsync()
        {
            using (await _manageNotificationsAsyncLock.LockAsync())
            {
                try
                {
                    // Clears before reading the settings, so turning the feature off or choosing
                    // None also removes alarms already set.
                    ClearAllScheduledIncomingEpisodes();

                    // NotificationDelay.None is "do not notify me at all".
                    if (!LocalSettingsService.Instance.Notifications_CreateForIncomingEpisodes
                        || LocalSettingsService.Instance.LiveTile_NotificationDelay == NotificationDelay.None || !CheckNotificationsAllowed())
                    {
                        return;
                    }

                    // Negative values fire before air time, e.g. _60Minutes gives -1 h.
                    var delay = GetDelay(LocalSettingsService.Instance.LiveTile_NotificationDelay);
                    var now = DateTime.UtcNow;
                    var episodes = await GetIncomingEpisodesAsync(MaxIncomingEpisodeNotifications);
                    var notificationId = FirstIncomingEpisodeNotificationId;
                    foreach (var episode in episodes)
                    {
                        // FirstAired is taken as UTC; SpecifyKind only relabels the value and does
                        // not shift it.
                        var airedUtc = DateTime.SpecifyKind(episode.FirstAired, DateTimeKind.Utc);
                        // E.g. aired 20:00 UTC with _60Minutes gives 19:00. If it is already 19:30
                        // the episode is skipped and uses up no id.
                        var notifyAt = airedUtc + delay;
                        if (notifyAt <= now)
                        {
                            continue;
                        }

                        // Local time is used only for the displayed text; the alarm itself uses
                        // the UTC notifyAt.
                        var localAirTime = ServiceLocatorMirovia.DateConverterService.ComputeLocalDateTime(episode.FirstAired, episode.ShowTimezone);
                        var (title, text) = GetIncomingEpisodeTexts(episode, localAirTime);
                        var openIntent = ToastNotificationService.CreateOpenAppIntent(Context, NextEpisodeWidgetProvider.OPEN_INTENT_EPISODE_ID_KEY, episode.EpisodeId);
                        var notification = ToastNotificationService.BuildNotification(Context, ToastNotificationService.IncomingEpisodesChannelId, Translations.Settings_Notifications_CreateNotificationsForIncomingEpisodes_Text, notificationId, title, text, openIntent);
                        ToastNotificationService.Schedule(Context, notificationId, notification, notifyAt);

                        lock (_scheduledShowIds)
                        {
                            _scheduledShowIds[notificationId] = episode.ShowId;
                            // Count = last id - 1000 + 1, e.g. 3 after id 1002. It is written on
                            // each pass, so a failure midway still leaves the count covering every
                            // alarm set so far.
                            ScheduledIncomingEpisodesCount = notificationId - FirstIncomingEpisodeNotificationId + 1;
                        }

                        // The id advances only for scheduled episodes, keeping the block
                        // contiguous for range cancelling.
                        notificationId++;
                    }
                }
                catch (Exception ex)
                {
                    ErrorManagementService.RecordExceptionForAnalytic(ex, nameof(AndroidNotificationsService), nameof(ScheduleIncomingEpisodesAsync));
                }
            }
        }

        /// <summary>
        /// How many incoming-episode alarms the last scheduling set; they outlive the process.
        /// </summary>
        private static int ScheduledIncomingEpisodesCount
        {
            // Persisted because the alarms outlive the process while _scheduledShowIds does not;
            // defaults to 0 on a fresh install.
            get => Microsoft.Maui.Storage.Preferences.Default.Get(nameof(ScheduledIncomingEpisodesCount), 0);
            set => Microsoft.Maui.Storage.Preferences.Default.Set(nameof(ScheduledIncomingEpisodesCount), value);
        }

        private void ClearAllScheduledIncomingEpisodes()
        {
            lock (_scheduledShowIds)
            {
                // Cancels ids 1000 through 1000 + count - 1.
                for (int i = 0; i < ScheduledIncomingEpisodesCount; i++)
                {
                    ToastNotificationService.Cancel(Context, FirstIncomingEpisodeNotificationId + i);
                }

                // Reset only after cancelling, so an exception midway leaves the count in place
                // for the next clear.
                ScheduledIncomingEpisodesCount = 0;
                _scheduledShowIds.Clear();
            }
        }

        private static Task<List<ToastInformationForIncomingEpisodeWithUrl>> GetIncomingEpisodesAsync(int top)
        {
            // Read from the local cache with the selected data language and the hidden-shows
            // setting; top caps how many episodes come back.
            return GetShowSeasonsQuery.GetToastInformationsForIncomingEpisodesFromCacheAsync(LocalSettingsService.Instance.UI_SelectedDataLanguage, false, top,
                LocalSettingsService.Instance.Data_IgnoreTraktHiddenShows, 0, true);
        }

        /// <summary>
        /// The enhanced style names the show and the episode; the Android style keeps to the short
        /// generic texts.
        /// </summary>
        private static (string Title, string Text) GetIncomingEpisodeTexts(ToastInformationForIncomingEpisodeWithUrl episode, DateTime localAirTime)
        {
            // The local air date and hour, formatted by DateFormatHelper and joined with a space.
            var when = $"{DateFormatHelper.GetFormattedValueForDate(localAirTime)} {DateFormatHelper.GetFormattedValueForHour(localAirTime)}";
            // Setting name used as it stands.
            if (LocalSettingsService.Instance.Notitifications_IsUsingCustomOnes)
            {
                var number = EpisodeNumberFormatter.FormatEpisodeNumber(episode.Season, episode.Number, episode.AbsoluteNumber);
                // E.g. title "Show - number" and text "Episode title - date hour", with the number
                // from EpisodeNumberFormatter.
                return ($"{episode.ShowTitle} - {number}", $"{episode.EpisodeTitle} - {when}");
            }

            // Generic title; the format receives the show title and the air date and hour.
            return (Translations.ToastNotifications_Code_Win8EpisodeAiredTitle, string.Format(Translations.ToastNotifications_Code_Win8EpisodeAiredFormat, episode.ShowTitle, when));
        }

        /// <summary>
        /// Negative: before the air time; positive: after it.
        /// </summary>
        private static TimeSpan GetDelay(NotificationDelay delay)
        {
            switch (delay)
            {
                // The "before" options map to negative spans.
                case NotificationDelay._5Minutes: return TimeSpan.FromMinutes(-5);
                case NotificationDelay._15Minutes: return TimeSpan.FromMinutes(-15);
                case NotificationDelay._60Minutes: return TimeSpan.FromHours(-1);
                case NotificationDelay._2Hours: return TimeSpan.FromHours(-2);
                case NotificationDelay._3Hours: return TimeSpan.FromHours(-3);
                case NotificationDelay._6Hours: return TimeSpan.FromHours(-6);
                case NotificationDelay._8Hours: return TimeSpan.FromHours(-8);
                case NotificationDelay._10Hours: return TimeSpan.FromHours(-10);
                case NotificationDelay._12Hours: return TimeSpan.FromHours(-12);
                case NotificationDelay._ADay: return TimeSpan.FromDays(-1);
                case NotificationDelay._AWeek: return TimeSpan.FromDays(-7);
                // The "After" options map to positive spans, e.g. _2HoursAfter at 20:00 UTC fires
                // at 22:00.
                case NotificationDelay._5MinutesAfter: return TimeSpan.FromMinutes(5);
                case NotificationDelay._15MinutesAfter: return TimeSpan.FromMinutes(15);
                case NotificationDelay._60MinutesAfter: return TimeSpan.FromHours(1);
                case NotificationDelay._2HoursAfter: return TimeSpan.FromHours(2);
                case NotificationDelay._12HoursAfter: return TimeSpan.FromHours(12);
                case NotificationDelay._ADayAfter: return TimeSpan.FromDays(1);
                case NotificationDelay._AWeekAfter: return TimeSpan.FromDays(7);
                // Any value not listed, None included, gives zero, i.e. air time;
                // ScheduleIncomingEpisodesAsync returns earlier for None.
                default: return TimeSpan.Zero;
            }
        }

        #endregion

        /// <summary>
        /// The same news of a show keeps the same id, in every process, so it replaces the previous
        /// one; ids stay apart from the incoming episodes' range.
        /// </summary>
        private static int GetShowNewsNotificationId(string key)
        {
            // A 17/31 polynomial hash over the characters. Unlike string.GetHashCode, which .NET
            // randomises per process, it gives the same value in every process. unchecked lets it
            // wrap on overflow.
            int hash = 17;
            foreach (var c in key ?? string.Empty)
            {
                hash = unchecked(hash * 31 + c);
            }

            // The cast to uint makes negative hashes positive before the modulo, giving 0..999999
            // added to 9000000; two keys that collide replace each other's notification.
            return FirstShowNewsNotificationId + (int)((uint)hash % 1000000);
        }

                /// <summary>
                /// Runs only if a main-thread dispatcher is registered; passes false where
                /// ManageBadgeNotificationsAsync passes true.
                /// </summary>
                private static void UpdateTiles()
        {
            ServiceLocatorMirovia.MainThreadDispatcher?.RequestMainThreadAction(() => WidgetManager.UpdateWidgets(Context, false));
        }
    }
}
