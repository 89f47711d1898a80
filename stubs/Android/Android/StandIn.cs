// Stand-in only (no Android counterpart): the hooks a device program or a test reads and drives: StandInLog (what the app showed or asked for) and StandInScreen (activity back stack, open popups, back key).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.OS;
using Android.Views;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;

namespace Android.App
{
    /// <summary>
    /// Everything the app showed outside its views or asked the phone to do, in order. Kinds:
    /// "toast", "dialog", "popup-menu", "popup-window", "notification", "intent" (browser, share,
    /// mail, chooser...), "alarm", "job", "widget", "analytics", "billing", "crash" (an exception that
    /// escaped the main-thread queue), "layout" (inflation warnings) and "log" (Android.Util.Log).
    /// </summary>
    public static partial class StandInLog
    {
        static readonly object _lock = new object();
        static readonly List<Entry> _entries = new List<Entry>();
        static long _sequence;

        public sealed partial class Entry
        {
            internal Entry(long sequence, string kind, string text, object source)
            {
                Sequence = sequence;
                Kind = kind;
                Text = text;
                Source = source;
            }

            /// <summary>Increases by one per entry, from 1.</summary>
            public long Sequence { get; }

            public string Kind { get; }

            public string Text { get; }

            /// <summary>The object behind the entry (Toast, dialog, Intent, Notification, exception...), or null.</summary>
            public object Source { get; }

            public override string ToString() => Kind + ": " + Text;
        }

        /// <summary>Raised on the thread that added the entry.</summary>
        public static event Action<Entry> Added;

        public static IReadOnlyList<Entry> Entries
        {
            get
            {
                lock (_lock)
                {
                    return _entries.ToList();
                }
            }
        }

        /// <summary>The entries added after the one with the given sequence number.</summary>
        public static IReadOnlyList<Entry> Since(long sequence)
        {
            lock (_lock)
            {
                return _entries.Where(e => e.Sequence > sequence).ToList();
            }
        }

        public static long LastSequence
        {
            get
            {
                lock (_lock)
                {
                    return _sequence;
                }
            }
        }

        public static void Clear()
        {
            lock (_lock)
            {
                _entries.Clear();
            }
        }

        public static void Add(string kind, string text, object source = null)
        {
            Entry entry;
            lock (_lock)
            {
                entry = new Entry(++_sequence, kind, text ?? string.Empty, source);
                _entries.Add(entry);
            }
            Added?.Invoke(entry);
        }
    }

    /// <summary>
    /// The phone's screen: the activity back stack (bottom first), the popups shown over it and
    /// the back key. Activity starts and finishes are queued on Android.OS.MainThread, as on a
    /// phone, so pump the queue after StartActivity, Finish or Back.
    /// </summary>
    public static partial class StandInScreen
    {
        static readonly List<Activity> _activities = new List<Activity>();
        static readonly List<object> _popups = new List<object>();

        public static IReadOnlyList<Activity> Activities => _activities.ToList();

        public static Activity TopActivity => _activities.Count == 0 ? null : _activities[_activities.Count - 1];

        /// <summary>Dialogs, popup windows and popup menus shown and not dismissed, oldest first.</summary>
        public static IReadOnlyList<object> OpenPopups => _popups.ToList();

        internal static event Action<Activity> ActivityResumed;

        /// <summary>The menu OnCreateOptionsMenu filled for the activity (its toolbar menu when it has a support action bar), or null before that.</summary>
        public static IMenu GetOptionsMenu(Activity activity) => activity?.StandInOptionsMenu;

        /// <summary>The back key: closes the top popup, or else calls OnBackPressed on the top activity.</summary>
        public static void Back()
        {
            if (_popups.Count > 0)
            {
                var top = _popups[_popups.Count - 1];
                switch (top)
                {
                    case Dialog dialog:
                        if (dialog.StandInCancelable)
                        {
                            dialog.Dismiss();
                        }
                        break;
                    case Android.Widget.PopupWindow window:
                        window.Dismiss();
                        break;
                    case Android.Widget.PopupMenu menu:
                        menu.Dismiss();
                        break;
                    default:
                        _popups.Remove(top);
                        break;
                }
                return;
            }
            TopActivity?.OnBackPressed();
        }

        internal static void AddPopup(object popup)
        {
            _popups.Remove(popup);
            _popups.Add(popup);
        }

        internal static void RemovePopup(object popup)
        {
            _popups.Remove(popup);
        }

        internal static void Launch(Intent intent, int requestCode)
        {
            MainThread.Post(() => LaunchNow(intent, requestCode));
        }

        internal static void Finish(Activity activity)
        {
            MainThread.Post(() => FinishNow(activity));
        }

        /// <summary>
        /// LaunchNow never uses requestCode, so nothing here returns a result when the started
        /// activity finishes. On Android, a request code of 0 or more sends that activity's result
        /// back to the caller's OnActivityResult.
        /// </summary>
        static void LaunchNow(Intent intent, int requestCode)
        {
            var type = intent.ComponentType;
            if ((intent.Flags & ActivityFlags.ClearTop) != 0)
            {
                int index = _activities.FindIndex(a => a.GetType() == type);
                if (index >= 0)
                {
                    foreach (var above in _activities.Skip(index).Reverse().ToList())
                    {
                        Close(above, resumeBelow: false);
                    }
                }
            }
            var previous = TopActivity;
            var activity = (Activity)Activator.CreateInstance(type, nonPublic: true);
            activity.Intent = intent;
            activity.StandInAttach(Application.Context);
            if (previous != null && previous.StandInState == ActivityState.Resumed)
            {
                Pause(previous);
            }
            _activities.Add(activity);

            activity.StandInState = ActivityState.Created;
            activity.StandInCallOnCreate();
            Notify(c => c.OnActivityCreated(activity, null));
            activity.StandInDispatchFragments(ActivityState.Created);
            Start(activity);
            Resume(activity);
            MainThread.Post(() => CreateOptionsMenu(activity));

            if (previous != null && _activities.Contains(previous))
            {
                Stop(previous);
                if (HasNoHistory(previous))
                {
                    _activities.Remove(previous);
                    Destroy(previous);
                }
            }
        }

        static void FinishNow(Activity activity)
        {
            if (_activities.Contains(activity))
            {
                Close(activity, resumeBelow: true);
            }
        }

        static void Close(Activity activity, bool resumeBelow)
        {
            bool wasTop = activity == TopActivity;
            if (activity.StandInState == ActivityState.Resumed)
            {
                Pause(activity);
            }
            _activities.Remove(activity);
            var below = TopActivity;
            if (wasTop && resumeBelow && below != null)
            {
                if (below.StandInState != ActivityState.Started && below.StandInState != ActivityState.Paused)
                {
                    Start(below);
                }
                Resume(below);
            }
            if (activity.StandInState != ActivityState.Stopped)
            {
                Stop(activity);
            }
            Destroy(activity);
            if (_activities.Count == 0 && Application.Current is Application app)
            {
                app.OnTrimMemory(TrimMemory.UiHidden);
            }
        }

        static void Start(Activity activity)
        {
            activity.StandInState = ActivityState.Started;
            activity.StandInCallOnStart();
            Notify(c => c.OnActivityStarted(activity));
            activity.StandInDispatchFragments(ActivityState.Started);
        }

        static void Resume(Activity activity)
        {
            activity.StandInState = ActivityState.Resumed;
            activity.StandInCallOnResume();
            Notify(c => c.OnActivityResumed(activity));
            activity.StandInDispatchFragments(ActivityState.Resumed);
            ActivityResumed?.Invoke(activity);
        }

        static void Pause(Activity activity)
        {
            activity.StandInDispatchFragments(ActivityState.Paused);
            activity.StandInState = ActivityState.Paused;
            activity.StandInCallOnPause();
            Notify(c => c.OnActivityPaused(activity));
        }

        static void Stop(Activity activity)
        {
            activity.StandInDispatchFragments(ActivityState.Stopped);
            activity.StandInState = ActivityState.Stopped;
            activity.StandInCallOnStop();
            Notify(c => c.OnActivityStopped(activity));
        }

        static void Destroy(Activity activity)
        {
            activity.StandInDispatchFragments(ActivityState.Destroyed);
            activity.StandInState = ActivityState.Destroyed;
            activity.StandInCallOnDestroy();
            Notify(c => c.OnActivityDestroyed(activity));
        }

        static void CreateOptionsMenu(Activity activity)
        {
            if (activity.StandInState == ActivityState.Destroyed || activity.StandInOptionsMenu != null)
            {
                return;
            }
            var toolbar = (activity as AppCompatActivity)?.StandInToolbar;
            var menu = toolbar != null ? (StandInMenu)toolbar.Menu : new StandInMenu(activity);
            menu.ItemSelected = item => activity.OnOptionsItemSelected(item);
            activity.StandInOptionsMenu = menu;
            activity.OnCreateOptionsMenu(menu);
        }

        static bool HasNoHistory(Activity activity)
        {
            return activity.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true
                || activity.Intent != null && (activity.Intent.Flags & ActivityFlags.NoHistory) != 0;
        }

        static void Notify(Action<Application.IActivityLifecycleCallbacks> call)
        {
            if (Application.Current is Application app)
            {
                foreach (var callback in app.StandInLifecycleCallbacks)
                {
                    call(callback);
                }
            }
        }
    }

    internal enum ActivityState
    {
        Initialized,
        Created,
        Started,
        Resumed,
        Paused,
        Stopped,
        Destroyed,
    }
}
