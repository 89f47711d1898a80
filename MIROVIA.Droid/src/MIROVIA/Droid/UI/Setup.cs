/*
 * Prepares the app's shared infrastructure through one method, Initialize. Every call configures
 * the data-access layer with the storage folder, an HTTP handler factory and a database timeout.
 * Once a call has passed the guard, later calls stop there. The first call goes on to start crash
 * reporting and, unless it runs for a widget, raises the thread pool's minimum, registers the
 * platform services in ServiceLocatorMirovia, subscribes to remote-query events and starts
 * AppCenter. The two event handlers queue their work on the main-thread dispatcher, and each async
 * method uses a flag so its message is not shown again while it is still open.
 */
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Widget;
using System.Net.Http;
using System;
using System.Net;
using MIROVIA.Droid.UI.Services;
using MIROVIA.Core.Common;
using Android.Content;
using Plugin.CurrentActivity;

using MIROVIA.DataAccess.Infra;
using MIROVIA.Helpers.IOC;
using MIROVIA.Core;
using com.lorvavex.mirovia.Services;
using com.lorvavex.mirovia.Services.Calendar;
using MIROVIA.Core.Infra;
using MIROVIA.Common;
using System.Threading;
using MIROVIA.Common.UI.Services;
using MIROVIA.Helpers;
using MIROVIA.Helpers.TimeZones;
using Android;
using System.Threading.Tasks;
using MIROVIA.DataAccess.Login;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

namespace MIROVIA.Droid.UI
{
    public class Setup
    {
        /// <summary>
        /// Set once a call passes the configuration stage; later calls return right after
        /// reconfiguring the data layer.
        /// </summary>
        static bool _IsInitialized;
        /// <summary>
        /// inBackgroundProcess only lengthens the database timeout; inWidget adds debug logging and
        /// stops after crash reporting. Exceptions are written to the Android error log and not
        /// rethrown, so callers can't tell whether setup succeeded.
        /// </summary>
        public static void Initialize(bool inBackgroundProcess = false, bool inWidget = false)
        {
            try
            {
                using (var SW_Init = new PerfMonitor("Services registrations"))
                {
                    string libraryPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
                    // Falls back to the app's private files directory when the special folder
                    // resolves to an empty string.
                    if (string.IsNullOrEmpty(libraryPath))
                    {
                        libraryPath = Android.App.Application.Context.FilesDir.AbsolutePath;   //https://forums.xamarin.com/discussion/124147/environment-getfolderpath-environment-specialfolder-localapplicationdata-on-mac-osx-is-this-wrong
                    }

                    if (inWidget)
                    {
                        Android.Util.Log.Debug("WIDGET MIROVIA", "_IsInitialized : " + _IsInitialized.ToString());
                        Android.Util.Log.Debug("WIDGET MIROVIA", "libraryPath : " + libraryPath);
                    }
                    Android.Util.Log.Debug("NOT WIDGET MIROVIA", "libraryPath : " + libraryPath);

                    SW_Init.TraceSinceLast("Environment.GetFolderPath");

                    Func<HttpMessageHandler> handlerCreationDelegate;
                    // Below Android 5.0 (API 21) the managed HttpClientHandler is used, otherwise
                    // the native AndroidMessageHandler; both decompress gzip and deflate
                    // responses, and each call of the delegate builds a new handler.
                    if (global::Android.OS.Build.VERSION.SdkInt < global::Android.OS.BuildVersionCodes.Lollipop)
                            handlerCreationDelegate = () => new HttpClientHandler { AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate };
                    else
                        handlerCreationDelegate = () => new Xamarin.Android.Net.AndroidMessageHandler { AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate };

                    SW_Init.TraceSinceLast("handler creation");

                    // A background process waits up to 20 seconds for a busy database, the foreground app 10.
                    int databaseTimeoutInSeconds = inBackgroundProcess ? 20 : 10 ;
                    // Runs before the guard below, so every call, including repeats, resets the
                    // storage path, handler factory and database timeout.
                    StandardQueryBase.SetAppValues(libraryPath, handlerCreationDelegate, databaseTimeoutInSeconds, "YOUR_TRAKT_CLIENT_ID", "YOUR_TRAKT_CLIENT_SECRET", "http://lorvavex.com");
                    SW_Init.TraceSinceLast("StandardQueryBase.SetAppValues");
                    if (_IsInitialized)
                        return;
                    // Set before the one-time work, so even if a later step throws, no later call
                    // repeats that work.
                    _IsInitialized = true;


                    // A crash-reporting failure is ignored so the rest of setup still runs.
                    try
                    {
                        Firebase.FirebaseApp.InitializeApp(Android.App.Application.Context);
                        Firebase.Crashlytics.FirebaseCrashlytics.Instance.SetCrashlyticsCollectionEnabled(true);
                        SW_Init.TraceSinceLast("Crashlytics");
                    }
                    catch (Exception)
                    {
                    }

                    // Widget calls stop here, with no services registered and AppCenter not
                    // started.
                    if (inWidget)
                    {
                        return;
                    }

                    // Keeps the completion-port maximum and raises the worker minimum to 160, so
                    // up to 160 workers can start on demand without the pool's gradual thread
                    // injection.
                    ThreadPool.GetMinThreads(out _, out int MinCompletionPortThreads);
                    ThreadPool.GetMaxThreads(out _, out int MaxCompletionPortThreads);
                    ThreadPool.SetMinThreads(160, MaxCompletionPortThreads);
                    SW_Init.TraceSinceLast("ThreadPool");

                    // Registered first because both remote-query handlers below go through this
                    // dispatcher.
                    ServiceLocatorMirovia.RegisterSingleton<IMainThreadDispatcher>(new Droid.UI.Services.AndroidMainThreadDispatcher());
                    ServiceLocatorMirovia.RegisterSingleton<IAnalyticsService>(new DroidAnalyticsService());

                    AndroidLanguageSetterService androidLanguageSetterServiceService = new AndroidLanguageSetterService();
                    SW_Init.TraceSinceLast("androidLanguageSetterServiceService");
                    // The saved language is applied before the remaining services are built and
                    // registered.
                    androidLanguageSetterServiceService.SetLanguage(LocalSettingsService.Instance.UI_SelectedLanguage);
                    SW_Init.TraceSinceLast("androidLanguageSetterServiceService : SetLanguage");
                    ServiceLocatorMirovia.RegisterSingleton<IDateConverterService>(new DateConverterService());
                    ServiceLocatorMirovia.RegisterSingleton<INetworkService>(new AndroidNetworkService());
                    ServiceLocatorMirovia.RegisterSingleton<ILanguageSetterService>(androidLanguageSetterServiceService);
                    SW_Init.TraceSinceLast("AndroidPlatformInfoProviderBuilder");
                    ServiceLocatorMirovia.RegisterSingleton<IRateMeManagementService>(new AndroidRateMeManagementService());
                    SW_Init.TraceSinceLast("AndroidRateMeManagementService");
                    ServiceLocatorMirovia.RegisterSingleton<IMessageService>(new AndroidMessageService());
                    SW_Init.TraceSinceLast("AndroidMessageService");
                    ServiceLocatorMirovia.RegisterSingleton<ICalendarService>(new DroidCalendarService());
                    SW_Init.TraceSinceLast("DroidCalendarService");
                    ServiceLocatorMirovia.RegisterSingleton<IImageCacheService>(new AndroidImageCacheService());
                    SW_Init.TraceSinceLast("AndroidImageCacheService");
                    ServiceLocatorMirovia.RegisterSingleton<INavigationService>(new AndroidNavigationService());
                    SW_Init.TraceSinceLast("AndroidNavigationService");
                    ServiceLocatorMirovia.RegisterSingleton<INotificationsService>(new AndroidNotificationsService());
                    ServiceLocatorMirovia.RegisterSingleton<IInAppPurchaseManager>(new AndroidInAppPurchaseManager());
                    ServiceLocatorMirovia.RegisterSingleton<IBackgroundSyncManagementService>(new AndroidBackgroundSyncManagementService());
                    ServiceLocatorMirovia.RegisterSingleton<IFilesService>(new DroidFilesService());
                    ServiceLocatorMirovia.RegisterSingleton<IBackupAndRestoreService>(new DroidBackupAndRestoreService());

                    // Subscribed behind the guard, so each event gets one handler from this class.
                    RemoteQueryBase.TraktAuthorizationLost += RemoteQueryBase_TraktAuthorizationLost;
                    RemoteQueryBase.AccountLocked += RemoteQueryBase_AccountLocked;


                    AppCenter.Start("YOUR_APPCENTER_APP_SECRET", typeof(Analytics), typeof(Microsoft.AppCenter.Crashes.Android.Crashes));
                }

                // Only the call that completed the one-time stage reaches this, since repeat and
                // widget calls return earlier; telemetry is on unless the user disabled it.
                Microsoft.AppCenter.AppCenter.SetEnabledAsync((!LocalSettingsService.Instance.Analytics_DisableTelemetry));

                _IsInitialized = true;
            }
            catch (Exception ex)
            {
                Android.Util.Log.Error("MIROVIA", "SETUP MIROVIA ERROR : " + ex.ToString());
            }
        }

        /// <summary>
        /// Queues the message through the main-thread dispatcher instead of running it on the
        /// raising thread; the returned task is not awaited.
        /// </summary>
        private static void RemoteQueryBase_TraktAuthorizationLost(object sender, EventArgs e)
        {
            ServiceLocatorMirovia.MainThreadDispatcher.RequestMainThreadAction(() => { ManageTraktAuthorizationLostAsync(); });
        }

        private static void RemoteQueryBase_AccountLocked(object sender, EventArgs e)
        {
            ServiceLocatorMirovia.MainThreadDispatcher.RequestMainThreadAction(() => { ManageAccountLockedAsync(); });
        }

        /// <summary>
        /// True while the account-locked message is open, so a second event is dropped.
        /// </summary>
        static bool _AccountLockedDisplayed;

        /// <summary>
        /// The flag is reset in finally, so a later event can show the message again even if
        /// displaying it throws.
        /// </summary>
        static async Task ManageAccountLockedAsync()
        {
            if (_AccountLockedDisplayed)
                return;

            try
            {
                _AccountLockedDisplayed = true;
                await ServiceLocatorMirovia.MessageService.DisplayAccountLockedAsync();
            }
            finally
            {
                _AccountLockedDisplayed = false;
            }
        }

        static bool _AuthorizationLostDisplayed;
        /// <summary>
        /// After the message closes, navigates to the startup page, passing true; the flag blocks
        /// repeats only while this is in progress.
        /// </summary>
        static async Task ManageTraktAuthorizationLostAsync()
        {
            if (_AuthorizationLostDisplayed)
                return;

            try
            {
                _AuthorizationLostDisplayed = true;
                await ServiceLocatorMirovia.MessageService.DisplayLostAuthorizationTextAsync();
                ServiceLocatorMirovia.NavigationService.NavigateToStartupPage(true);
            }
            finally
            {
                _AuthorizationLostDisplayed = false;
            }
        }
    }
}
