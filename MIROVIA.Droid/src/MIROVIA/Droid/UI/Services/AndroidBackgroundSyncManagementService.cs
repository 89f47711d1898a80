/*
 * Schedules or cancels the app's periodic background sync according to the
 * BackgroundSync_IsBackgroundSyncEnabled setting. StartOrDisableAsync uses JobScheduler from
 * Lollipop on and a repeating AlarmManager broadcast on older versions. Both paths run under one
 * async lock, with an interval of GetDurationOfBackgroundTask minutes. The job path also cancels
 * any alarm left by the alarm path, matching it by the same receiver intent and request code.
 * Exceptions are recorded for analytics and not rethrown, so the returned task completes normally
 * even on failure.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.App.Job;
using Android.Content;
using Android.OS;
using Java.Lang;
using MIROVIA.AsyncHelpers;
using MIROVIA.Common;
using MIROVIA.Core.Common;
using MIROVIA.Core.Infra;
using MIROVIA.Droid.UI.BroadcastReceivers;
using MIROVIA.Infra;
using com.lorvavex.mirovia.JobSchedulersServices;

namespace MIROVIA.Droid.UI.Services
{
    /// <summary>
    /// Manage the register/unregister management of BackgroundUpdate tasks.
    /// Will found the right method. JobService (Android >=5) or alarmManager (android <5)
    /// </summary>
    public class AndroidBackgroundSyncManagementService : BackgroundSyncManagementServiceBase, IBackgroundSyncManagementService
    {

        /// <summary>
        /// The job id is fixed, so scheduling again with the same id replaces the existing job
        /// instead of adding a second one.
        /// </summary>
        private const int BackgroundJobId = 1100;

        /// <summary>
        /// The lock serializes concurrent calls, so a start and a disable cannot interleave their
        /// schedule and cancel steps.
        /// </summary>
        private readonly AsyncLock _registerTasksAsyncLock = new AsyncLock();

        #region start/disable

        public Task StartOrDisableAsync()
        {
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
                return StartOrDisableUsingJobServiceAsync();
            else
                return StartOrDisableUsingAlarmServiceAsync();
        }

        private async Task StartOrDisableUsingJobServiceAsync()
        {
            try
            {
                using (await _registerTasksAsyncLock.LockAsync())
                {
                    var context = Application.Context.ApplicationContext;

                    //2.4.46 : don't forget to disable previous alarm if exists
                    try
                    {
                        var alarmManager = (AlarmManager)context.GetSystemService(Context.AlarmService);
                        var intentOptimized = new Intent(context, typeof(BackgroundUpdateBroadcastReceiver));
                        // Request code 133333 and the intent target must match the alarm path
                        // exactly. Otherwise Android treats this as a different PendingIntent, and
                        // Cancel would not find the old alarm.
                        var pendingIntentAlarm = PendingIntent.GetBroadcast(context, 133333, intentOptimized, PendingIntentFlags.Mutable);
                        alarmManager.Cancel(pendingIntentAlarm);
                    }
                    catch (System.Exception ex)
                    {
                        // A failure here is recorded but does not stop the job from being
                        // scheduled.
                        ErrorManagementService.RecordExceptionForAnalytic(ex, nameof(AndroidBackgroundSyncManagementService), "Disable previous alarm");
                    }

                    var delayInMinutes = GetDurationOfBackgroundTask();

                    // This converts minutes to milliseconds, so 15 minutes gives 900000.
                    var jobSchedulerInMilliseconds = 60000 * delayInMinutes;
                    
                    var jobScheduler = (JobScheduler)context.GetSystemService(Context.JobSchedulerService);

                    if (LocalSettingsService.Instance.BackgroundSync_IsBackgroundSyncEnabled)
                    {

                        var java = Class.FromType(typeof(BackgroundUpdateJobService));
                        var componentName = new ComponentName(context, java);

                        // The job survives reboots, repeats at the computed interval and runs on
                        // any network type.
                        using (var builder = new JobInfo.Builder(BackgroundJobId, componentName)
                              .SetPersisted(true)?
                              .SetPeriodic(jobSchedulerInMilliseconds)?
                              .SetRequiredNetworkType(NetworkType.Any))
                        {
                            using (var jobInfo = builder?.Build())
                            {
                                jobScheduler?.Schedule(jobInfo);
                            }
                        }
                    }
                    else
                    {
                        // CancelAll removes every job this app has scheduled, not only
                        // BackgroundJobId.
                        jobScheduler?.CancelAll();
                    }
                }

            }
            catch (System.Exception ex)
            {
                ErrorManagementService.RecordExceptionForAnalytic(ex, nameof(AndroidBackgroundSyncManagementService), nameof(StartOrDisableUsingJobServiceAsync));
            }

        }

        private async Task StartOrDisableUsingAlarmServiceAsync()
        {
            try
            {
                using (await _registerTasksAsyncLock.LockAsync())
                {
                    var delayInMinutes = GetDurationOfBackgroundTask();

                    var context = Application.Context.ApplicationContext;
                    var alarmManager = (AlarmManager)context.GetSystemService(Context.AlarmService);
                    var intentOptimized = new Intent(context, typeof(BackgroundUpdateBroadcastReceiver));
                    var pendingIntentAlarm = PendingIntent.GetBroadcast(context, 133333, intentOptimized, PendingIntentFlags.Mutable);

                    if (LocalSettingsService.Instance.BackgroundSync_IsBackgroundSyncEnabled)
                    {
                        // The first alarm fires about 10 seconds from now and then repeats at the
                        // interval.
                        var alarmTargetTime = DateTime.UtcNow.AddSeconds(10);

                        // This is the offset from DateTime.MinValue to the Unix epoch. Subtracting
                        // it from the UTC target and dividing the ticks by TicksPerMillisecond
                        // gives Unix milliseconds, the unit AlarmManager expects for Rtc.
                        TimeSpan t = new DateTime(1970, 1, 1) - DateTime.MinValue;
                        var secondsSinceEpoch = t.TotalSeconds;
                        // Set value in milliseconds since 1970
                        long millisecondsSinceEpoch = (alarmTargetTime.AddSeconds(-secondsSinceEpoch)).Ticks / TimeSpan.TicksPerMillisecond;
                        // And set the alarm
                        var alarmIntervalInMilliseconds = 60000 * delayInMinutes;
                        // Inexact repeating lets the system batch this alarm with others. Rtc
                        // follows wall-clock time and does not wake a sleeping device.
                        alarmManager.SetInexactRepeating(AlarmType.Rtc, millisecondsSinceEpoch, alarmIntervalInMilliseconds, pendingIntentAlarm);
                    }
                    else
                    {
                        // Only the alarm that matches this same PendingIntent is cancelled.
                        alarmManager.Cancel(pendingIntentAlarm);
                    }
                }

            }
            catch (System.Exception ex)
            {
                ErrorManagementService.RecordExceptionForAnalytic(ex, nameof(AndroidBackgroundSyncManagementService), nameof(StartOrDisableUsingAlarmServiceAsync));
            }

        }

        #endregion

    }
}
