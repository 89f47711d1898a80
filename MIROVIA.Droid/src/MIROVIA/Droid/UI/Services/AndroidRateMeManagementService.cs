/*
 * Drives an Android "rate me" prompt and a one-off reminder notification from dates kept in MAUI
 * Preferences. ManageRateMe records the start dates on first use, shows the rating prompt through
 * the message service each time more than five days have passed since the last start date, up to
 * two times, and then calls ScheduleNotificationIfNecessary. That method builds a notification and
 * hands it to an alarm that fires a broadcast at the stored scheduled time. OpenStoreReview,
 * passed as the prompt's callback, opens the store listing.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using AndroidX.Core.App;
using MIROVIA.Common;
using MIROVIA.Core.Common;
using MIROVIA.Core.Infra;

namespace MIROVIA.Droid.UI.Services;

internal class AndroidRateMeManagementService : IRateMeManagementService
{
    /// <summary>
    /// Extra keys put on the alarm's broadcast intent, so DisplayToastBroadcastReceiver can find
    /// the notification and its id.
    /// </summary>
    internal const string ParameterName_Notification = "Notification";
    internal const string ParameterName_NotificationId = "NotificationId";
    internal const int ParameterValue_NotificationId = 1;

    /// <summary>
    /// DateTime.MaxValue means "not started yet": ManageRateMe treats it as first use and
    /// initialises the dates.
    /// </summary>
    public DateTime RateMeStartDate
    {
        get
        {
            try
            {
                return Microsoft.Maui.Storage.Preferences.Default.Get("AndroidRateMeStartDate", DateTime.MaxValue);
            }
            catch (Exception ex)
            {
                ErrorManagementService.RecordExceptionForAnalytic(ex, nameof(LocalSettingsService), "AndroidRateMeStartDate");
            }

            return DateTime.MaxValue;
        }
        set
        {
            try
            {
                Microsoft.Maui.Storage.Preferences.Default.Set("AndroidRateMeStartDate", value);
            }
            catch (Exception)
            {
                // A failed write falls back to storing MaxValue, so the next ManageRateMe call
                // starts the cycle over.
                Microsoft.Maui.Storage.Preferences.Default.Set("AndroidRateMeStartDate", DateTime.MaxValue);
            }
        }
    }

    /// <summary>
    /// Written only on first use, as five days after that moment; MinValue, when missing, makes
    /// ScheduleNotificationIfNecessary skip scheduling.
    /// </summary>
    private DateTime NotificationScheduledTime
    {
        get
        {
            try
            {
                return Microsoft.Maui.Storage.Preferences.Default.Get("NotificationScheduledTime", DateTime.MinValue);
            }
            catch (Exception ex)
            {
                ErrorManagementService.RecordExceptionForAnalytic(ex, nameof(LocalSettingsService), "NotificationScheduledTime");
            }

            return DateTime.MinValue;
        }
        set
        {
            Microsoft.Maui.Storage.Preferences.Default.Set("NotificationScheduledTime", value);
        }
    }

    /// <summary>
    /// Set once, on the first ManageRateMe call, and never reset here, unlike RateMeStartDate.
    /// </summary>
    public DateTime FirstRateMeStartDate
    {
        get
        {
            try
            {
                return Microsoft.Maui.Storage.Preferences.Default.Get("FirstRateMeStartDate", DateTime.MaxValue);
            }
            catch (Exception ex)
            {
                ErrorManagementService.RecordExceptionForAnalytic(ex, nameof(LocalSettingsService), "FirstRateMeStartDate");
            }

            return DateTime.MaxValue;
        }
        set
        {
            Microsoft.Maui.Storage.Preferences.Default.Set("FirstRateMeStartDate", value);
        }
    }

    public void ManageRateMe()
    {
        if (RateMeStartDate == DateTime.MaxValue)
        {
            // The reminder time is stored before the start date, so both are in place for
            // ScheduleNotificationIfNecessary at the end of this call.
            NotificationScheduledTime = DateTime.UtcNow.AddDays(5);
            RateMeStartDate = DateTime.UtcNow;
        }

        if (FirstRateMeStartDate == DateTime.MaxValue)
        {
            FirstRateMeStartDate = DateTime.UtcNow;
        }

        var twoWeeks = TimeSpan.FromDays(5);

        // Worked trace: first call on day 0 stores the start date; a call on day 6 shows the
        // prompt, raises the count to 1 and resets the start date to day 6; a call on day 12 finds
        // the count already at 1, sets IsRateMeToastDisplayedOnce and raises the count to 2, after
        // which no more prompts appear.
        if (DateTime.UtcNow - RateMeStartDate > twoWeeks && LocalSettingsService.Instance.RateMeDisplayedCount < 2)
        {
            if (LocalSettingsService.Instance.RateMeDisplayedCount >= 1)
            {
                LocalSettingsService.Instance.IsRateMeToastDisplayedOnce = true;
            }

            // Resetting the start date makes the next prompt wait another five days.
            RateMeStartDate = DateTime.UtcNow;
            LocalSettingsService.Instance.RateMeDisplayedCount++;
            var displayAskUserLabel = LocalSettingsService.Instance.RateMeDisplayedCount < 1;

            MIROVIA.Helpers.IOC.ServiceLocatorMirovia.MessageService.DisplayRateMe(
                displayAskUserLabel,
                () => OpenStoreReview(),
                () => OnContactMe());
        }

        // Runs on every call, so the alarm is set again each time the app reaches here before the
        // scheduled time.
        ScheduleNotificationIfNecessary();
    }

    public void ScheduleNotificationIfNecessary()
    {
        try
        {
            // Once the prompt has been shown twice, the reminder is no longer scheduled.
            if (LocalSettingsService.Instance.IsRateMeToastDisplayedOnce)
            {
                return;
            }

            var scheduledTime = NotificationScheduledTime;
            if (scheduledTime <= DateTime.UtcNow)
            {
                return;
            }

            Context context = Application.Context;

            // Android 8.0 (API 26) and later need a notification channel; it is created only if
            // one with this id is missing.
            if (OperatingSystem.IsAndroidVersionAtLeast(26))
            {
                var notificationManager = (NotificationManager)context.GetSystemService(Context.NotificationService);
                var notificationChannel = notificationManager?.GetNotificationChannel("ASK FOR REVIEW");
                if (notificationChannel == null)
                {
                    notificationChannel = new NotificationChannel("ASK FOR REVIEW", "Rate Me Ask", NotificationImportance.High);
                    notificationChannel.EnableVibration(true);
                    notificationChannel.EnableLights(true);
                    notificationChannel.LockscreenVisibility = NotificationVisibility.Public;
                    notificationManager?.CreateNotificationChannel(notificationChannel);
                }

                // Disposes only the managed wrapper; the channel stays registered with the system.
                notificationChannel.Dispose();
            }

            NotificationCompat.Builder? builder;
            if (OperatingSystem.IsAndroidVersionAtLeast(26))
            {
                builder = new NotificationCompat.Builder(context, "ASK FOR REVIEW");
            }
            else
            {
                builder = new NotificationCompat.Builder(context);
            }

            var showAppIntent = context.PackageManager.GetLaunchIntentForPackage(context.PackageName)
                .AddFlags(ActivityFlags.ClearTop);

            // Tapping the notification brings the app's launch activity to the front.
            var contentIntent = PendingIntent.GetActivity(context, 0, showAppIntent, PendingIntentFlags.Immutable | PendingIntentFlags.UpdateCurrent);

            builder.SetContentTitle(MIROVIA.i18n.Translations.RateMeToast_Code_Title_Text)
                .SetContentText(MIROVIA.i18n.Translations.RateMeToast_Code_Content_Text)
                .SetSmallIcon(Resource.Mipmap.appicon)
                .SetContentIntent(contentIntent);

            var notification = builder.Build();

            var notificationIntent = new Intent(context, typeof(MIROVIA.Droid.UI.BroadcastReceivers.DisplayToastBroadcastReceiver));
            notificationIntent.PutExtra(ParameterName_NotificationId, ParameterValue_NotificationId);
            notificationIntent.PutExtra(ParameterName_Notification, notification);

            // Request code 0 with UpdateCurrent reuses the same PendingIntent, so a later call
            // replaces the earlier alarm rather than adding a second one.
            var pendingIntent = PendingIntent.GetBroadcast(context, 0, notificationIntent, PendingIntentFlags.Immutable | PendingIntentFlags.UpdateCurrent);

            // the time is in millisecs and it must be in the future !!
            // or the notification is never send !!!
            var span = new DateTime(1970, 1, 1) - DateTime.MinValue;
            // Despite its name, this holds the seconds from DateTime.MinValue to 1970-01-01, the
            // Unix epoch.
            var milliseconds = span.TotalSeconds;

            // the `.Ticks` are specific to .NET, so you need to convert them
            // to a "normal" Unix timestamp to use with Android, you can do that
            // by subtracting the epoch and converting to milliseconds.
            var sendTime = ((scheduledTime.AddSeconds(-milliseconds)).Ticks / TimeSpan.TicksPerMillisecond);

            var alarmManager = (AlarmManager)context.GetSystemService(Context.AlarmService);
            // RtcWakeup takes wall-clock milliseconds since the epoch and wakes the device when
            // the alarm fires.
            alarmManager.Set(AlarmType.RtcWakeup, sendTime, pendingIntent);
        }
        catch (Exception ex)
        {
            // Any failure while scheduling is only recorded; the caller carries on without a
            // reminder.
            ErrorManagementService.RecordExceptionForAnalytic(ex, nameof(AndroidRateMeManagementService), "ScheduleNotification");
        }
    }

    private void OnContactMe()
    {
        MIROVIA.Helpers.IOC.ServiceLocatorMirovia.MessageService.OpenContactMeMailAsync();
    }

    /// <summary>
    /// The app's page in the store, to rate it: from the prompt's "like" and from the home menu.
    /// </summary>
    internal void OpenStoreReview()
    {
        MIROVIA.Helpers.IOC.ServiceLocatorMirovia.AnalyticsService.SendAction(nameof(AndroidRateMeManagementService), nameof(OpenStoreReview));

        var currentActivity = Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity;

        // The market scheme opens the Play Store app directly for this package.
        var uri = Android.Net.Uri.Parse("market://details?id=" + currentActivity.PackageName);
        var intent = new Intent(Intent.ActionView, uri);
        intent.AddFlags(ActivityFlags.NoHistory | ActivityFlags.NewDocument | ActivityFlags.MultipleTask);
        try
        {
            currentActivity.StartActivity(intent);
        }
        catch (ActivityNotFoundException)
        {
            // Without an app that can handle the market scheme, the same listing is opened as a
            // web page.
            currentActivity.StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse("http://play.google.com/store/apps/details?id=" + currentActivity.PackageName)));
        }
    }
}
