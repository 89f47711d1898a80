/*
 * Turns the background sync frequency setting into a task duration in minutes.
 */
using MIROVIA.Core.Common;

namespace MIROVIA.Infra
{
    public abstract class BackgroundSyncManagementServiceBase
    {
        #region Methods

        /// <summary>
        /// Returns minutes: for example _2Hours gives 2 * 60 = 120, _24Hours gives 1440 and
        /// _15Minutes gives 15.
        /// </summary>
        public static uint GetDurationOfBackgroundTask()
        {
            uint durationOfBackgroundTask;

            switch (LocalSettingsService.Instance.BackgroundSync_Frequency)
            {
                case BackgroundSyncFrequency._6Hours:
                    durationOfBackgroundTask = 6 * 60;
                    break;
                case BackgroundSyncFrequency._15Minutes:
                    durationOfBackgroundTask = 15;
                    break;
                case BackgroundSyncFrequency._30Minutes:
                    durationOfBackgroundTask = 30;
                    break;
                case BackgroundSyncFrequency._1Hour:
                    durationOfBackgroundTask = 1 * 60;
                    break;
                case BackgroundSyncFrequency._2Hours:
                    durationOfBackgroundTask = 2 * 60;
                    break;
                case BackgroundSyncFrequency._4Hours:
                    durationOfBackgroundTask = 4 * 60;
                    break;
                case BackgroundSyncFrequency._12Hours:
                    durationOfBackgroundTask = 12 * 60;
                    break;
                case BackgroundSyncFrequency._24Hours:
                    durationOfBackgroundTask = 24 * 60;
                    break;
                // Any frequency not listed falls back to 360 minutes, the same result as _6Hours.
                default:
                    durationOfBackgroundTask = 6 * 60;
                    break;
            }

            return durationOfBackgroundTask;
        }

        #endregion
    }
}
