using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using MIROVIA.AsyncHelpers;
using MIROVIA.Common;
using MIROVIA.Core.Common;
using MIROVIA.Core.DataManagement;
using MIROVIA.Core.Infra;
using MIROVIA.DataAccess.Login;
using MIROVIA.Helpers.IOC;

namespace MIROVIA.Droid.UI.BroadcastReceivers
{
    /// <summary>
    /// Runs one background synchronisation when started (by BackgroundUpdateBroadcastReceiver),
    /// then stops itself.
    /// </summary>
    [Service(Exported = false)]
    public class BackgroundUpdateService : Service
    {
        private static readonly AsyncLock _runAsyncLock = new AsyncLock();

        public override IBinder OnBind(Intent intent)
        {
            return null;
        }

        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            RunAndStopAsync(startId).FireAndForgetSafeAsync();
            return StartCommandResult.NotSticky;
        }

        private async Task RunAndStopAsync(int startId)
        {
            try
            {
                await RunBackgroundUpdateAsync();
            }
            finally
            {
                StopSelf(startId);
            }
        }

        /// <summary>
        /// The background sync shared by the alarm path and the job path: nothing happens without a
        /// stored trakt session, nor off Wi-Fi when the user asked for Wi-Fi only. The sync itself
        /// refreshes the notifications, the calendar and the widgets.
        /// </summary>
        internal static async Task RunBackgroundUpdateAsync()
        {
            using (await _runAsyncLock.LockAsync())
            {
                try
                {
                    Setup.Initialize(inBackgroundProcess: true);

                    if (!LoginQuery.TryConnectOffline())
                    {
                        return;
                    }

                    if (LocalSettingsService.Instance.BackgroundSync_WifiOnly && ServiceLocatorMirovia.Resolve<INetworkService>()?.IsConnectedToWifi() == false)
                    {
                        return;
                    }

                    await SynchronisationService.StartAsync(isSilent: true);
                }
                catch (Exception ex)
                {
                    ErrorManagementService.RecordExceptionForAnalytic(ex, nameof(BackgroundUpdateService), nameof(RunBackgroundUpdateAsync));
                }
            }
        }
    }
}
