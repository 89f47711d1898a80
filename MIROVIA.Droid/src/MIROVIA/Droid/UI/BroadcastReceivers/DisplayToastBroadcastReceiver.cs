using Android.App;
using Android.Content;
using MIROVIA.Droid.UI.Services;

namespace MIROVIA.Droid.UI.BroadcastReceivers
{
    /// <summary>
    /// Posts, when its alarm fires, the notification that was built ahead and put in the intent
    /// (the rate-me reminder, the incoming-episode notifications).
    /// </summary>
    [BroadcastReceiver(Exported = false)]
    public class DisplayToastBroadcastReceiver : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            if (intent?.GetParcelableExtra(AndroidRateMeManagementService.ParameterName_Notification) is not Notification notification)
            {
                return;
            }

            var id = intent.GetIntExtra(AndroidRateMeManagementService.ParameterName_NotificationId, AndroidRateMeManagementService.ParameterValue_NotificationId);
            var notificationManager = (NotificationManager)context.GetSystemService(Context.NotificationService);
            notificationManager?.Notify(id, notification);
        }
    }
}
