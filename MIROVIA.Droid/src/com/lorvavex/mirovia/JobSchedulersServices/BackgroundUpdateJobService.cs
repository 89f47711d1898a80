using System.Threading.Tasks;
using Android.App;
using Android.App.Job;
using MIROVIA.Droid.UI.BroadcastReceivers;

namespace com.lorvavex.mirovia.JobSchedulersServices
{
    /// <summary>
    /// The periodic job scheduled by AndroidBackgroundSyncManagementService: runs the background
    /// sync off the main thread and tells the scheduler when it is done.
    /// </summary>
    [Service(Permission = "android.permission.BIND_JOB_SERVICE", Exported = true)]
    public class BackgroundUpdateJobService : JobService
    {
        public override bool OnStartJob(JobParameters @params)
        {
            Task.Run(async () =>
            {
                await BackgroundUpdateService.RunBackgroundUpdateAsync();
                JobFinished(@params, false);
            });

            // The work goes on in the background: JobFinished ends the job.
            return true;
        }

        public override bool OnStopJob(JobParameters @params)
        {
            // The next period runs the sync again.
            return false;
        }
    }
}
