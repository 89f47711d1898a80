// Stands in for the system's part of the phone that the app only posts to or schedules: the notification shade (the
// notifications posted and not cancelled; a tap sends the notification's content intent), the alarm service (the alarms
// set and not cancelled; one delivered sends its PendingIntent, as when its time comes) and the job scheduler (the jobs
// scheduled and not cancelled; one run gets its JobService's OnStartJob, as when the system starts it). The device
// program (stubs/Device) calls the public members when the user asks; nothing here runs by itself.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App.Job;
using Android.Content;
using Android.OS;

namespace Android.App
{
    public sealed partial class PendingIntent
    {
        /// <summary>The same pending intent as the system matches them: kind, request code and the intent's action, data and component; extras aside.</summary>
        internal bool StandInMatches(PendingIntent other) =>
            other != null && Kind == other.Kind && RequestCode == other.RequestCode && Intent?.Action == other.Intent?.Action
            && Intent?.Data?.ToString() == other.Intent?.Data?.ToString() && Intent?.ComponentType == other.Intent?.ComponentType;
    }

    public partial class AlarmManager
    {
        readonly List<(PendingIntent Operation, string When, bool Repeating)> _alarms = new List<(PendingIntent, string, bool)>();

        /// <summary>An alarm replaces the one of the same pending intent; a null time only cancels it.</summary>
        void StandInKeep(PendingIntent operation, string when, bool repeating)
        {
            lock (_alarms)
            {
                _alarms.RemoveAll(a => a.Operation.StandInMatches(operation));
                if (when != null)
                {
                    _alarms.Add((operation, when, repeating));
                }
            }
        }

        /// <summary>Stand-in only: the alarms set and not cancelled, oldest first.</summary>
        public IReadOnlyList<string> StandInAlarms
        {
            get
            {
                lock (_alarms)
                {
                    return _alarms.Select(a => a.When + " " + a.Operation).ToList();
                }
            }
        }

        /// <summary>Stand-in only: the time of the alarm at that index (from 0) has come: its PendingIntent is sent; a one-time alarm is then gone.</summary>
        public void StandInDeliver(int index)
        {
            (PendingIntent Operation, string When, bool Repeating) alarm;
            lock (_alarms)
            {
                alarm = index >= 0 && index < _alarms.Count ? _alarms[index] : throw new ArgumentException("no alarm " + (index + 1));
                if (!alarm.Repeating)
                {
                    _alarms.RemoveAt(index);
                }
            }
            StandInLog.Add("alarm", "fired " + alarm.Operation, alarm.Operation);
            alarm.Operation.Send(Application.Context, Result.Ok, null);
        }
    }

    public partial class NotificationManager
    {
        readonly List<(int Id, Notification Notification)> _posted = new List<(int, Notification)>();

        /// <summary>A notification replaces the one of the same id; a null notification only cancels it, a null id cancels all.</summary>
        void StandInKeep(int? id, Notification notification)
        {
            lock (_posted)
            {
                _posted.RemoveAll(p => id == null || p.Id == id);
                if (notification != null)
                {
                    _posted.Add((id.Value, notification));
                }
            }
        }

        /// <summary>Stand-in only: the notifications posted and not cancelled, oldest first.</summary>
        public IReadOnlyList<string> StandInPosted
        {
            get
            {
                lock (_posted)
                {
                    return _posted.Select(p => "#" + p.Id + " " + p.Notification).ToList();
                }
            }
        }

        /// <summary>Stand-in only: the user taps the notification at that index (from 0): its content intent is sent.</summary>
        public void StandInTap(int index)
        {
            Notification notification;
            lock (_posted)
            {
                notification = index >= 0 && index < _posted.Count ? _posted[index].Notification : throw new ArgumentException("no notification " + (index + 1));
            }
            (notification.ContentIntent ?? throw new ArgumentException("notification " + (index + 1) + " opens nothing")).Send(Application.Context, Result.Ok, null);
        }
    }
}

namespace Android.App.Job
{
    public abstract partial class JobScheduler
    {
        static readonly List<JobInfo> _scheduled = new List<JobInfo>();

        /// <summary>A job replaces the one of the same id; null cancels all.</summary>
        private protected static void StandInKeep(JobInfo job)
        {
            lock (_scheduled)
            {
                _scheduled.RemoveAll(j => job == null || j.Id == job.Id);
                if (job != null)
                {
                    _scheduled.Add(job);
                }
            }
        }

        /// <summary>
        /// Stand-in only: the time of every scheduled job has come: each one's JobService is created on the main thread and
        /// gets OnStartJob; periodic jobs stay scheduled. Returns the jobs started.
        /// </summary>
        public static IReadOnlyList<string> StandInRunAll()
        {
            List<JobInfo> jobs;
            lock (_scheduled)
            {
                jobs = _scheduled.ToList();
                _scheduled.RemoveAll(j => j.PeriodMillis == 0);
            }
            foreach (var job in jobs)
            {
                StandInLog.Add("job", "start " + job, job);
                MainThread.Post(() =>
                {
                    var service = (JobService)Activator.CreateInstance(job.Service.ComponentType, nonPublic: true);
                    service.StandInAttach(Application.Context);
                    service.OnCreate();
                    service.OnStartJob(new JobParameters(job.Id));
                });
            }
            return jobs.Select(j => j.ToString()).ToList();
        }
    }
}
