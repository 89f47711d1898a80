// Stand-in for Mono.Android's Android.App, Android.App.Job and Android.Appwidget: activities run their lifecycle through StandInScreen; alarms, jobs, notifications, dialogs and widget updates are recorded in StandInLog.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.App;
using Android.Appwidget;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    [Register("android/app/Activity", DoNotGenerateAcw = true)]
    public partial class Activity : ContextThemeWrapper
    {
        Window _window;
        bool _finishing;

        public Activity()
        {
        }

        public virtual Intent Intent { get; set; }

        public virtual LayoutInflater LayoutInflater => LayoutInflater.From(this);

        public virtual MenuInflater MenuInflater => new MenuInflater(this);

        public virtual Window Window => _window ??= new PhoneWindow(this);

        public ScreenOrientation RequestedOrientation { get; set; }

        public string Title { get; set; }

        internal ActivityState StandInState { get; set; }

        internal IMenu StandInOptionsMenu { get; set; }

        /// <summary>
        /// Always returns true and changes nothing on the window, unlike Android, which applies the
        /// feature and returns whether it is supported.
        /// </summary>
        public bool RequestWindowFeature(WindowFeatures featureId)
        {
            return true;
        }

        public virtual void SetContentView(int layoutResID)
        {
            var content = (ViewGroup)Window.DecorView;
            content.RemoveAllViews();
            LayoutInflater.Inflate(layoutResID, content, true);
        }

        public virtual View FindViewById(int id)
        {
            return Window.DecorView.FindViewById(id);
        }

        public T FindViewById<T>(int id) where T : View
        {
            return (T)FindViewById(id);
        }

        public virtual void StartActivityForResult(Intent intent, int requestCode)
        {
            // A request another app answers (a file chooser) waits for StandInScreen.AnswerForResult (Added/Backup.cs).
            StandInScreen.WaitForResult(this, intent, requestCode);
            StandInStart(intent, requestCode);
        }

        /// <summary>Queues the activity's pause, stop and destroy, and the resume of the one below.</summary>
        public virtual void Finish()
        {
            if (_finishing)
            {
                return;
            }
            _finishing = true;
            StandInScreen.Finish(this);
        }

        public virtual void OnBackPressed()
        {
            Finish();
        }

        public virtual bool OnCreateOptionsMenu(IMenu menu)
        {
            return true;
        }

        public virtual bool OnOptionsItemSelected(IMenuItem item)
        {
            return false;
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnStop()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        /// <summary>
        /// Always passes a null saved state, unlike Android, which passes the saved Bundle when an
        /// activity is recreated.
        /// </summary>
        internal void StandInCallOnCreate() => OnCreate(null);

        internal void StandInCallOnStart() => OnStart();

        internal void StandInCallOnResume() => OnResume();

        internal void StandInCallOnPause() => OnPause();

        internal void StandInCallOnStop() => OnStop();

        internal void StandInCallOnDestroy() => OnDestroy();

        /// <summary>Lets FragmentActivity move its fragments along with the activity.</summary>
        internal virtual void StandInDispatchFragments(ActivityState state)
        {
        }
    }

    [Register("android/app/Application", DoNotGenerateAcw = true)]
    public partial class Application : ContextWrapper
    {
        static Application _current;
        readonly List<IActivityLifecycleCallbacks> _callbacks = new List<IActivityLifecycleCallbacks>();

        public Application(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
            _current = this;
        }

        /// <summary>The application the device created (a plain one when none was).</summary>
        public static Android.Content.Context Context => _current ??= new Application(IntPtr.Zero, JniHandleOwnership.DoNotTransfer);

        /// <summary>Posts to Android.OS.MainThread.</summary>
        public static System.Threading.SynchronizationContext SynchronizationContext => MainThread.SynchronizationContext;

        internal static Application Current => _current;

        internal IReadOnlyList<IActivityLifecycleCallbacks> StandInLifecycleCallbacks => _callbacks.ToList();

        public override Android.Content.Context ApplicationContext => this;

        public virtual void OnCreate()
        {
        }

        public virtual void OnTrimMemory([GeneratedEnum] TrimMemory level)
        {
        }

        public virtual void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback)
        {
            if (callback != null)
            {
                _callbacks.Add(callback);
            }
        }

        public partial interface IActivityLifecycleCallbacks : IJavaObject
        {
            void OnActivityCreated(Activity activity, Bundle savedInstanceState);

            void OnActivityStarted(Activity activity);

            void OnActivityResumed(Activity activity);

            void OnActivityPaused(Activity activity);

            void OnActivityStopped(Activity activity);

            void OnActivitySaveInstanceState(Activity activity, Bundle outState);

            void OnActivityDestroyed(Activity activity);
        }
    }

    [Register("android/app/Service", DoNotGenerateAcw = true)]
    public abstract partial class Service : ContextWrapper
    {
        public Service()
            : base(null)
        {
        }

        public abstract IBinder OnBind(Intent intent);
    }

    public enum TrimMemory
    {
        UiHidden = 20,
    }

    /// <summary>
    /// A window over the activity. Show puts it in StandInScreen.OpenPopups and StandInLog
    /// ("dialog"); its views are under Window.DecorView.
    /// </summary>
    public partial class Dialog : Java.Lang.Object
    {
        Window _window;

        public Dialog(Android.Content.Context context)
        {
            Context = context;
        }

        public Android.Content.Context Context { get; }

        public virtual Window Window => _window ??= new PhoneWindow(Context);

        public virtual bool IsShowing { get; private set; }

        public event EventHandler DismissEvent;

        internal bool StandInCancelable { get; private set; } = true;

        public virtual void SetCancelable(bool flag)
        {
            StandInCancelable = flag;
        }

        public virtual void SetContentView(View view)
        {
            var content = (ViewGroup)Window.DecorView;
            content.RemoveAllViews();
            if (view != null)
            {
                content.AddView(view);
            }
        }

        public virtual void SetContentView(int layoutResID)
        {
            var content = (ViewGroup)Window.DecorView;
            content.RemoveAllViews();
            LayoutInflater.From(Context).Inflate(layoutResID, content, true);
        }

        public T FindViewById<T>(int id) where T : View
        {
            return (T)Window.DecorView.FindViewById(id);
        }

        public virtual void Show()
        {
            if (IsShowing)
            {
                return;
            }
            StandInBeforeShow();
            IsShowing = true;
            StandInScreen.AddPopup(this);
            StandInLog.Add("dialog", StandInDescribe(), this);
        }

        /// <summary>
        /// Raises DismissEvent at once on the calling thread, unlike Android, which posts the
        /// dismiss listener's call through a handler message.
        /// </summary>
        public virtual void Dismiss()
        {
            if (!IsShowing)
            {
                return;
            }
            IsShowing = false;
            StandInScreen.RemovePopup(this);
            DismissEvent?.Invoke(this, EventArgs.Empty);
        }

        internal virtual void StandInBeforeShow()
        {
        }

        /// <summary>The texts shown in the dialog, one line.</summary>
        internal virtual string StandInDescribe()
        {
            return ViewText.Describe(Window.DecorView);
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed partial class ActivityAttribute : Attribute
    {
        public string Label { get; set; }

        public bool MainLauncher { get; set; }

        public string Icon { get; set; }

        public string Theme { get; set; }

        public bool NoHistory { get; set; }

        public ScreenOrientation ScreenOrientation { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Assembly, AllowMultiple = false)]
    public sealed partial class ApplicationAttribute : Attribute
    {
        public bool Debuggable { get; set; }

        public string Name { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed partial class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
            Actions = actions;
        }

        public string[] Actions { get; }

        public bool AutoVerify { get; set; }

        public string[] Categories { get; set; }

        public string DataHost { get; set; }

        public string[] DataHosts { get; set; }

        public string[] DataPathPrefixes { get; set; }

        public string[] DataSchemes { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed partial class MetaDataAttribute : Attribute
    {
        public MetaDataAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public string Resource { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed partial class ServiceAttribute : Attribute
    {
        public bool Enabled { get; set; }

        public bool Exported { get; set; }

        public string Permission { get; set; }
    }

    public enum AlarmType
    {
        RtcWakeup = 0,
        Rtc = 1,
    }

    /// <summary>Alarms are recorded in StandInLog ("alarm") and kept until cancelled; one fires when the device delivers it (Added/SystemPart.cs).</summary>
    public partial class AlarmManager : Java.Lang.Object
    {
        internal AlarmManager()
        {
        }

        public virtual void Set(AlarmType type, long triggerAtMillis, PendingIntent operation)
        {
            var when = "at " + DateTimeOffset.FromUnixTimeMilliseconds(triggerAtMillis).ToString("u");
            StandInLog.Add("alarm", "set " + type + " " + when + " " + operation, operation);
            StandInKeep(operation, when, false);
        }

        /// <summary>
        /// Ignores triggerAtMillis and records only the interval, unlike Android, which uses
        /// triggerAtMillis as the time of the first delivery.
        /// </summary>
        public virtual void SetInexactRepeating(AlarmType type, long triggerAtMillis, long intervalMillis, PendingIntent operation)
        {
            var when = "every " + TimeSpan.FromMilliseconds(intervalMillis);
            StandInLog.Add("alarm", "repeat " + type + " " + when + " " + operation, operation);
            StandInKeep(operation, when, true);
        }

        public virtual void Cancel(PendingIntent operation)
        {
            StandInLog.Add("alarm", "cancel " + operation, operation);
            StandInKeep(operation, null, false);
        }
    }

    [Flags]
    public enum PendingIntentFlags
    {
        Mutable = 33554432,
        Immutable = 67108864,
        UpdateCurrent = 134217728,
    }

    public sealed partial class PendingIntent : Java.Lang.Object, IParcelable
    {
        PendingIntent(string kind, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            Kind = kind;
            RequestCode = requestCode;
            Intent = intent;
            Flags = flags;
        }

        internal string Kind { get; }

        internal int RequestCode { get; }

        internal Intent Intent { get; }

        internal PendingIntentFlags Flags { get; }

        /// <summary>
        /// Ignores the context and flags such as UpdateCurrent and builds a new object on each
        /// call, unlike Android, which returns the existing token for a matching intent and, with
        /// UpdateCurrent, replaces its extras.
        /// </summary>
        public static PendingIntent GetActivity(Android.Content.Context context, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            return new PendingIntent("activity", requestCode, intent, flags);
        }

        public static PendingIntent GetBroadcast(Android.Content.Context context, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            return new PendingIntent("broadcast", requestCode, intent, flags);
        }

        public override string ToString() => "PendingIntent(" + Kind + " " + Intent?.Describe() + ")";
    }

    public enum NotificationImportance
    {
        High = 4,
    }

    public enum NotificationVisibility
    {
        Public = 1,
    }

    public sealed partial class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
            Id = id;
            Name = name;
            Importance = importance;
        }

        internal string Id { get; }

        internal string Name { get; }

        internal NotificationImportance Importance { get; }

        public NotificationVisibility LockscreenVisibility { get; set; }

        /// <summary>
        /// Empty body: the setting is not kept, unlike Android, where the channel records whether
        /// its notifications use lights.
        /// </summary>
        public void EnableLights(bool lights)
        {
        }

        /// <summary>
        /// Empty body: the setting is not kept, unlike Android, where the channel records whether
        /// its notifications vibrate.
        /// </summary>
        public void EnableVibration(bool vibration)
        {
        }
    }

    public partial class Notification : Java.Lang.Object, IParcelable
    {
        internal Notification(string channelId, string title, string text, PendingIntent contentIntent)
        {
            ChannelId = channelId;
            Title = title;
            Text = text;
            ContentIntent = contentIntent;
        }

        internal string ChannelId { get; }

        internal string Title { get; }

        internal string Text { get; }

        internal PendingIntent ContentIntent { get; }

        public override string ToString() => Title + " | " + Text;
    }

    /// <summary>Posted notifications are recorded in StandInLog ("notification") and kept until cancelled (Added/SystemPart.cs).</summary>
    public partial class NotificationManager : Java.Lang.Object
    {
        readonly Dictionary<string, NotificationChannel> _channels = new Dictionary<string, NotificationChannel>();

        internal NotificationManager()
        {
        }

        /// <summary>
        /// Replaces a channel of the same id whole, unlike Android, which keeps an existing channel
        /// and updates only some of its settings, such as the name.
        /// </summary>
        public virtual void CreateNotificationChannel(NotificationChannel channel)
        {
            if (channel?.Id != null)
            {
                _channels[channel.Id] = channel;
            }
        }

        public virtual NotificationChannel GetNotificationChannel(string channelId)
        {
            return channelId != null && _channels.TryGetValue(channelId, out var channel) ? channel : null;
        }

        public virtual void Notify(int id, Notification notification)
        {
            StandInLog.Add("notification", "#" + id + " " + notification, notification);
            StandInKeep(id, notification);
        }
    }

    /// <summary>A window: the decor view is the content frame (android:id/content).</summary>
    sealed class PhoneWindow : Window
    {
        readonly FrameLayout _decor;

        public PhoneWindow(Android.Content.Context context)
        {
            _decor = new FrameLayout(context) { Id = FrameworkIds.Content };
        }

        /// <summary>
        /// The content frame is the decor view itself, unlike Android's PhoneWindow, where the
        /// content frame sits inside a separate decor view.
        /// </summary>
        public override View DecorView => _decor;
    }
}

namespace Android.App.Job
{
    public enum NetworkType
    {
        Any = 1,
    }

    public partial class JobInfo : Java.Lang.Object
    {
        internal JobInfo(int id, ComponentName service, long periodMillis, bool persisted, NetworkType networkType)
        {
            Id = id;
            Service = service;
            PeriodMillis = periodMillis;
            Persisted = persisted;
            NetworkType = networkType;
        }

        internal int Id { get; }

        internal ComponentName Service { get; }

        internal long PeriodMillis { get; }

        internal bool Persisted { get; }

        internal NetworkType NetworkType { get; }

        public override string ToString() =>
            "job #" + Id + " " + Service?.ComponentType?.FullName + " every " + TimeSpan.FromMilliseconds(PeriodMillis) + (Persisted ? " persisted" : string.Empty) + " network=" + NetworkType;

        public sealed partial class Builder : Java.Lang.Object
        {
            readonly int _id;
            readonly ComponentName _service;
            long _period;
            bool _persisted;
            NetworkType _networkType;

            public Builder(int jobId, ComponentName jobService)
            {
                _id = jobId;
                _service = jobService;
            }

            public Builder SetPeriodic(long intervalMillis)
            {
                _period = intervalMillis;
                return this;
            }

            public Builder SetPersisted(bool isPersisted)
            {
                _persisted = isPersisted;
                return this;
            }

            public Builder SetRequiredNetworkType(NetworkType networkType)
            {
                _networkType = networkType;
                return this;
            }

            public JobInfo Build() => new JobInfo(_id, _service, _period, _persisted, _networkType);
        }
    }

    public abstract partial class JobScheduler : Java.Lang.Object
    {
        public abstract int Schedule(JobInfo job);

        public abstract void CancelAll();
    }

    /// <summary>Jobs are recorded in StandInLog ("job") and kept until cancelled; one runs when the device runs it (Added/SystemPart.cs).</summary>
    sealed class StandInJobScheduler : JobScheduler
    {
        public override int Schedule(JobInfo job)
        {
            StandInLog.Add("job", "schedule " + job, job);
            StandInKeep(job);
            return 1;
        }

        public override void CancelAll()
        {
            StandInLog.Add("job", "cancel all");
            StandInKeep(null);
        }
    }
}

namespace Android.Appwidget
{
    /// <summary>
    /// Home-screen widgets. The device places one with StandInAddWidget, sends the provider
    /// ActionAppwidgetUpdate, and reads what the provider pushed from StandInWidgets.
    /// </summary>
    public partial class AppWidgetManager : Java.Lang.Object
    {
        public const string ActionAppwidgetUpdate = "android.appwidget.action.APPWIDGET_UPDATE";
        public const string ExtraAppwidgetId = "appWidgetId";

        static readonly AppWidgetManager _instance = new AppWidgetManager();
        readonly Dictionary<int, Type> _providers = new Dictionary<int, Type>();
        readonly Dictionary<int, RemoteViews> _views = new Dictionary<int, RemoteViews>();
        int _nextId;

        AppWidgetManager()
        {
        }

        public static AppWidgetManager GetInstance(Android.Content.Context context) => _instance;

        /// <summary>Stand-in only: places a widget of the given provider type; returns its id.</summary>
        public int StandInAddWidget(Type providerType)
        {
            int id = ++_nextId;
            _providers[id] = providerType;
            return id;
        }

        /// <summary>Stand-in only: the last views pushed to each placed widget.</summary>
        public IReadOnlyDictionary<int, RemoteViews> StandInWidgets => new Dictionary<int, RemoteViews>(_views);

        public virtual int[] GetAppWidgetIds(ComponentName provider)
        {
            return _providers.Where(p => p.Value == provider?.ComponentType).Select(p => p.Key).ToArray();
        }

        public virtual void UpdateAppWidget(int appWidgetId, RemoteViews views)
        {
            _views[appWidgetId] = views;
            StandInLog.Add("widget", "update #" + appWidgetId, views);
        }

        /// <summary>
        /// Only logs, unlike Android, which makes the widgets' collection views ask their
        /// RemoteViewsFactory for fresh data.
        /// </summary>
        public virtual void NotifyAppWidgetViewDataChanged(int[] appWidgetIds, int viewId)
        {
            StandInLog.Add("widget", "data changed #" + string.Join(",", appWidgetIds ?? new int[0]));
        }
    }

    [Register("android/appwidget/AppWidgetProvider", DoNotGenerateAcw = true)]
    public partial class AppWidgetProvider : BroadcastReceiver
    {
        public AppWidgetProvider()
        {
        }

        /// <summary>On ActionAppwidgetUpdate, calls OnUpdate with the placed widgets of this provider.</summary>
        public override void OnReceive(Android.Content.Context context, Intent intent)
        {
            if (intent?.Action == AppWidgetManager.ActionAppwidgetUpdate)
            {
                var manager = AppWidgetManager.GetInstance(context);
                var ids = manager.GetAppWidgetIds(new ComponentName(context, Java.Lang.Class.FromType(GetType())));
                OnUpdate(context, manager, ids);
            }
        }

        public virtual void OnUpdate(Android.Content.Context context, AppWidgetManager appWidgetManager, int[] appWidgetIds)
        {
        }
    }
}
