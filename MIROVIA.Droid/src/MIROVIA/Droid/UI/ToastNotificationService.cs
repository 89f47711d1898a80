/*
 * Builds a notification with BuildNotification, then either shows it at once with Post or hands it
 * to Schedule, which wraps it in a broadcast pending intent whose extras carry the notification
 * and its id for DisplayToastBroadcastReceiver to read back under the same extra names. Cancel
 * rebuilds that pending intent without the notification, so it can find and remove the alarm, and
 * then removes any notification already shown. Post, Schedule and Cancel record exceptions for the
 * analytics instead of throwing them. On Android 8 and later, BuildNotification creates the
 * notification channel the first time its id is used.
 */
using System;
using Android.App;
using Android.Content;
using AndroidX.Core.App;
using MIROVIA.Common;
using MIROVIA.Droid.UI.BroadcastReceivers;
using MIROVIA.Droid.UI.Services;

namespace MIROVIA.Droid.UI
{
    /// <summary>
    /// Builds the app's notifications ("toasts") and posts them at once, or hands them to an alarm
    /// that DisplayToastBroadcastReceiver turns into the notification at the given time. A
    /// notification id is also the request code of its alarm, so scheduling the same id again
    /// replaces the earlier one.
    /// </summary>
    public static class ToastNotificationService
    {
        public const string IncomingEpisodesChannelId = "INCOMING EPISODES";
        public const string ShowNewsChannelId = "SHOW NEWS";
        public const string DebugChannelId = "DEBUG";

        /// <summary>
        /// Opens the app on the launch screen; the extras tell the home page what to show.
        /// </summary>
        public static Intent CreateOpenAppIntent(Context context, string extraKey = null, string extraValue = null)
        {
            // If the package manager gives no launch intent, an explicit intent to SplashScreen
            // opens the app instead.
            var intent = context.PackageManager.GetLaunchIntentForPackage(context.PackageName)
                ?? new Intent(context, typeof(SplashScreen));
            // ClearTop closes the activities above the target when it is already in the task, so
            // no second copy is stacked on top.
            intent.AddFlags(ActivityFlags.ClearTop);
            if (!string.IsNullOrEmpty(extraKey))
            {
                intent.PutExtra(extraKey, extraValue);
            }

            return intent;
        }

        public static Notification BuildNotification(Context context, string channelId, string channelName, int notificationId, string title, string text, Intent openIntent)
        {
            NotificationCompat.Builder builder;
            // Notification channels exist only from API 26, so earlier versions use the builder
            // that takes no channel.
            if (OperatingSystem.IsAndroidVersionAtLeast(26))
            {
                var notificationManager = (NotificationManager)context.GetSystemService(Context.NotificationService);
                // A channel is created only once per id; Android then keeps its importance,
                // vibration and lights, so the values set below apply only when the channel is
                // first made.
                if (notificationManager?.GetNotificationChannel(channelId) == null)
                {
                    var notificationChannel = new NotificationChannel(channelId, channelName, NotificationImportance.High);
                    notificationChannel.EnableVibration(true);
                    notificationChannel.EnableLights(true);
                    notificationChannel.LockscreenVisibility = NotificationVisibility.Public;
                    notificationManager?.CreateNotificationChannel(notificationChannel);
                }

                builder = new NotificationCompat.Builder(context, channelId);
            }
            else
            {
                builder = new NotificationCompat.Builder(context);
            }

            builder.SetContentTitle(title)
                .SetContentText(text)
                .SetSmallIcon(Resource.Mipmap.appicon);

            // With no open intent, tapping the notification does nothing.
            if (openIntent != null)
            {
                // One request code per notification, so each keeps its own extras.
                builder.SetContentIntent(PendingIntent.GetActivity(context, notificationId, openIntent, PendingIntentFlags.Immutable | PendingIntentFlags.UpdateCurrent));
            }

            return builder.Build();
        }

        public static void Post(Context context, int notificationId, Notification notification)
        {
            try
            {
                var notificationManager = (NotificationManager)context.GetSystemService(Context.NotificationService);
                notificationManager?.Notify(notificationId, notification);
            }
            catch (Exception ex)
            {
                ErrorManagementService.RecordExceptionForAnalytic(ex, nameof(ToastNotificationService), nameof(Post));
            }
        }

        /// <summary>
        /// utcTime must be in the future, or the alarm never fires.
        /// </summary>
        public static void Schedule(Context context, int notificationId, Notification notification, DateTime utcTime)
        {
            try
            {
                var alarmManager = (AlarmManager)context.GetSystemService(Context.AlarmService);
                // SpecifyKind relabels the value without converting it, so 12:00 with a Local kind
                // is read as 12:00 UTC. RtcWakeup wakes the device, but Set is inexact from API
                // 19, so the notification can come a little late.
                alarmManager?.Set(AlarmType.RtcWakeup, new DateTimeOffset(DateTime.SpecifyKind(utcTime, DateTimeKind.Utc)).ToUnixTimeMilliseconds(), CreateAlarmIntent(context, notificationId, notification));
            }
            catch (Exception ex)
            {
                ErrorManagementService.RecordExceptionForAnalytic(ex, nameof(ToastNotificationService), nameof(Schedule));
            }
        }

        /// <summary>
        /// Removes both the scheduled alarm and the notification already shown with that id.
        /// </summary>
        public static void Cancel(Context context, int notificationId)
        {
            try
            {
                var alarmManager = (AlarmManager)context.GetSystemService(Context.AlarmService);
                // Android matches pending intents by receiver and request code and ignores extras,
                // so this intent without the notification still finds the scheduled alarm.
                alarmManager?.Cancel(CreateAlarmIntent(context, notificationId, null));
                var notificationManager = (NotificationManager)context.GetSystemService(Context.NotificationService);
                notificationManager?.Cancel(notificationId);
            }
            catch (Exception ex)
            {
                ErrorManagementService.RecordExceptionForAnalytic(ex, nameof(ToastNotificationService), nameof(Cancel));
            }
        }

        private static PendingIntent CreateAlarmIntent(Context context, int notificationId, Notification notification)
        {
            var notificationIntent = new Intent(context, typeof(DisplayToastBroadcastReceiver));
            notificationIntent.PutExtra(AndroidRateMeManagementService.ParameterName_NotificationId, notificationId);
            // The notification is null only on the Cancel path, where just the match matters.
            if (notification != null)
            {
                notificationIntent.PutExtra(AndroidRateMeManagementService.ParameterName_Notification, notification);
            }

            // UpdateCurrent replaces the extras of an existing pending intent with the same
            // request code, so a rescheduled id carries its new notification.
            return PendingIntent.GetBroadcast(context, notificationId, notificationIntent, PendingIntentFlags.Immutable | PendingIntentFlags.UpdateCurrent);
        }
    }
}
