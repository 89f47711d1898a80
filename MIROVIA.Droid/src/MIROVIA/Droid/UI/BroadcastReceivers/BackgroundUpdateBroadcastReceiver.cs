using Android.Content;

namespace MIROVIA.Droid.UI.BroadcastReceivers
{
    /// <summary>
    /// Target of the repeating alarm set by AndroidBackgroundSyncManagementService on devices
    /// without JobScheduler: hands the work to BackgroundUpdateService.
    /// </summary>
    [BroadcastReceiver(Exported = false)]
    public class BackgroundUpdateBroadcastReceiver : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            context.StartService(new Intent(context, typeof(BackgroundUpdateService)));
        }
    }
}
