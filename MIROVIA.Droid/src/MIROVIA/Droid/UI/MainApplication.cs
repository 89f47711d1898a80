/*
 * Process-level Android Application that runs the app's setup in its constructor. In OnCreate it
 * wires global state: the current-activity plugin, activity lifecycle callbacks, three
 * unhandled-exception hooks, the background sync start, and events from synchronisation, show
 * management and watched-list updates. Each data event posts a widget refresh onto the main thread
 * through MainThreadDispatcher; only the watched-info change passes true to UpdateWidgets.
 * Lifecycle callbacks keep CrossCurrentActivity on the latest created, started or resumed
 * activity. A UiHidden trim-memory signal is forwarded as the static UIHidden event.
 */
namespace MIROVIA.Droid.UI
{
    using System;

    using System.Threading.Tasks;
    using Android.Runtime;
    using Android.App;
    using Android.OS;
    using Android.Util;
    using Android.Content;
    using Core.Infra;
    using System.Collections.Concurrent;
    using Android.Widget;
    using Settings = Android.Provider.Settings;
    using MIROVIA.Helpers;
    using Helpers.IOC;
    using MIROVIA.Droid.UI.BroadcastReceivers;
    using Common;
    using Core.ViewModels;
    using DataManagement;
    using Core.DataManagement;
    using static MIROVIA.DataManagement.ShowManagementService;
    using Core.Common;

    /// <summary>
    /// Name fixes the Java class name emitted for this Application in the manifest, independent of
    /// the C# type name.
    /// </summary>
    [Application (Debuggable = false, Name = "com.lorvavex.mirovia.MainApplication")]
    public class MainApplication : Application, Application.IActivityLifecycleCallbacks
    {
        /// <summary>
        /// Static and raised with a null sender; handlers stay attached for the whole process
        /// unless they remove themselves.
        /// </summary>
        public static event EventHandler UIHidden;
        public static void RaiseUIHidden()
        {
            UIHidden?.Invoke(null, EventArgs.Empty);
        }

        /// <summary>
        /// Default ctor
        /// </summary>
        public MainApplication(IntPtr handle, JniHandleOwnership transfer)
            : base(handle, transfer)
        {
            /// one setup for the whole process, so the background services and the widgets
            /// find the services registered too
            Setup.Initialize();
        }

        public override void OnCreate()
        {
            base.OnCreate();

            Log.Debug("MIROVIA", "OnCreate MainApplication");

            Plugin.CurrentActivity.CrossCurrentActivity.Current.Init(this); 

            // Registering this instance routes every activity's lifecycle through the On...
            // methods below.
            RegisterActivityLifecycleCallbacks(this);

            // These are static events, so the services hold a reference to this Application
            // through the handlers.
            SynchronisationService.SynchronisationEnded += SynchronisationService_SynchronisationEnded;
            SynchronisationService.SynchronisationProgressing += SynchronisationService_SynchronisationProgressing;

            // Three global hooks feed the same analytics recorder: managed AppDomain crashes,
            // unobserved Task faults and exceptions raised across the Android boundary.
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

            TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;
            AndroidEnvironment.UnhandledExceptionRaiser += AndroidEnvironment_UnhandledExceptionRaiser;

            // ServiceLocator must already hold the registrations made by Setup.Initialize in the
            // constructor, which Android runs before OnCreate.
            using (new PerfMonitor(nameof(IBackgroundSyncManagementService) + " "+ nameof(IBackgroundSyncManagementService.StartOrDisableAsync)))
            {
                var backgroundSyncManagementService = ServiceLocator.Resolve<IBackgroundSyncManagementService>();
                backgroundSyncManagementService.StartOrDisableAsync();
            }


            ShowManagementService.ShowManaged += ManagedShowUpdater_ShowManaged;
            ShowManagementService.ShowRemoved += ManagedShowUpdater_ShowRemoved;

            WatchedListUpdater.Instance.ShowWatchedInfoChanged += WatchedListUpdater_ShowWatchedInfoChanged;
        }

        private void SynchronisationService_SynchronisationProgressing(object sender, CurrentSyncProgress e)
        {
            // Only the SyncStart step refreshes widgets; later progress steps are ignored here,
            // and the end is handled by SynchronisationEnded.
            if (e.CurrentStep == SynchronisationService.SyncProgress.SyncStart)
            {
                ServiceLocatorMirovia.MainThreadDispatcher.RequestMainThreadAction(() =>
                {
                    UI.Infra.WidgetManager.UpdateWidgets(this, false);
                });
            }
        }

        private void ManagedShowUpdater_ShowRemoved(object sender, string e)
        {
            ServiceLocatorMirovia.MainThreadDispatcher.RequestMainThreadAction(() =>
            {
                UI.Infra.WidgetManager.UpdateWidgets(this, false);
            });
        }

        private void ManagedShowUpdater_ShowManaged(object sender, TryToManageShowResult e)
        {
            ServiceLocatorMirovia.MainThreadDispatcher.RequestMainThreadAction(() =>
            {
                UI.Infra.WidgetManager.UpdateWidgets(this, false);
            });
        }

        private void WatchedListUpdater_ShowWatchedInfoChanged(object sender, ShowWatchedInfoChangedArgs e)
        {
            ServiceLocatorMirovia.MainThreadDispatcher.RequestMainThreadAction(() =>
            {

                // Unlike the other handlers in this class, this one passes true to UpdateWidgets.
                UI.Infra.WidgetManager.UpdateWidgets(this, true);
            });
        }

        private void SynchronisationService_SynchronisationEnded(object sender, bool e)
        {
            ServiceLocatorMirovia.MainThreadDispatcher.RequestMainThreadAction(() =>
            {
                UI.Infra.WidgetManager.UpdateWidgets(this, false);
            });
        }

        private void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            ManageAggregateException(e.Exception);
        }

        /// <summary>
        /// Recurses into nested AggregateExceptions so each leaf is recorded once. Example:
        /// Aggregate(Aggregate(A, B), C) records A, B, then C.
        /// </summary>
        private void ManageAggregateException(AggregateException e)
        {
            foreach (var ex in e.InnerExceptions)
            {
                if (ex is AggregateException aggEx)
                {
                    ManageAggregateException(aggEx);
                }
                else
                {
                    ErrorManagementService.RecordExceptionForAnalytic(ex, nameof(MainApplication), "TaskScheduler::UnobservedTaskException");
                }
            }
        }

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject is typed object; a non-Exception value is not recorded.
            if (e.ExceptionObject is Exception ex)
            {
                ErrorManagementService.RecordExceptionForAnalytic(ex, nameof(MainApplication), "AppDomain::UnhandledException");
            }
        }

        private void AndroidEnvironment_UnhandledExceptionRaiser(object sender, RaiseThrowableEventArgs e)
        {
            ErrorManagementService.RecordExceptionForAnalytic(e.Exception, nameof(MainApplication), "AndroidEnvironment::UnhandledException");
        }


        /// <summary>
        /// Of the handlers added in OnCreate, this method detaches the Android raiser handler,
        /// after base disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            AndroidEnvironment.UnhandledExceptionRaiser -= AndroidEnvironment_UnhandledExceptionRaiser;
        }

        public override void OnTrimMemory([GeneratedEnum] TrimMemory level)
        {
            // Other trim levels are passed to base without raising UIHidden.
            if (level == TrimMemory.UiHidden)
            {
                // we can now say that we dont need the image in the UI
                RaiseUIHidden();
            }

            base.OnTrimMemory(level);
        }


        public void OnActivityCreated(Activity activity, Bundle savedInstanceState)
        {
            // try to capture the first activity as I don't want to capture any show info.
            Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity = activity;
        }

        /// <summary>
        /// Destroy, pause, save-state and stop need no work here but are required by
        /// IActivityLifecycleCallbacks.
        /// </summary>
        public void OnActivityDestroyed(Activity activity)
        {
        }

        public void OnActivityPaused(Activity activity)
        {
        }

        /// <summary>
        /// Started and resumed both reassign the plugin's activity, so it follows whichever
        /// activity came to the front last.
        /// </summary>
        public void OnActivityResumed(Activity activity)
        {
            Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity = activity;
        }

        public void OnActivitySaveInstanceState(Activity activity, Bundle outState)
        {
        }

        public void OnActivityStarted(Activity activity)
        {
            Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity = activity;
        }

        public void OnActivityStopped(Activity activity)
        {
        }
    }
}
