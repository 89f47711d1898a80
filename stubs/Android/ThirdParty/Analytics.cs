// Stand-in for the Firebase (Analytics, Crashlytics) and App Center bindings: calls are recorded in StandInLog ("analytics"); nothing leaves the device.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;

namespace Firebase
{
    public partial class FirebaseApp : Java.Lang.Object
    {
        static readonly FirebaseApp _instance = new FirebaseApp();

        FirebaseApp()
        {
        }

        public static FirebaseApp InitializeApp(Context context) => _instance;
    }
}

namespace Firebase.Analytics
{
    public sealed partial class FirebaseAnalytics : Java.Lang.Object
    {
        static readonly FirebaseAnalytics _instance = new FirebaseAnalytics();

        FirebaseAnalytics()
        {
        }

        public static FirebaseAnalytics GetInstance(Context context) => _instance;

        public void LogEvent(string name, Bundle @params)
        {
            StandInLog.Add("analytics", "firebase event " + name, @params);
        }
    }
}

namespace Firebase.Analytics.Connector
{
    public partial class AnalyticsConnectorConditionalUserProperty : Java.Lang.Object
    {
        public AnalyticsConnectorConditionalUserProperty()
        {
        }
    }
}

namespace Firebase.Inject
{
    public partial interface IProvider : IJavaObject
    {
    }
}

namespace Firebase.Components
{
    public partial class Lazy : Java.Lang.Object, Firebase.Inject.IProvider
    {
        public Lazy(Firebase.Inject.IProvider provider)
        {
        }
    }
}

namespace Firebase.Crashlytics
{
    public partial class FirebaseCrashlytics : Java.Lang.Object
    {
        FirebaseCrashlytics()
        {
        }

        public static FirebaseCrashlytics Instance { get; } = new FirebaseCrashlytics();

        /// <summary>
        /// This stub ignores the flag; calls to RecordException are logged either way.
        /// </summary>
        public virtual void SetCrashlyticsCollectionEnabled(bool enabled)
        {
        }

        public virtual void RecordException(Java.Lang.Throwable throwable)
        {
            StandInLog.Add("analytics", "crashlytics exception " + throwable?.Message, throwable);
        }
    }
}

namespace Microsoft.AppCenter
{
    public static partial class AppCenter
    {
        public static void Start(string appSecret, params Type[] services)
        {
            StandInLog.Add("analytics", "appcenter start " + string.Join(", ", (services ?? new Type[0]).Select(s => s?.Name)));
        }

        public static Task SetEnabledAsync(bool enabled)
        {
            // This stub ignores the flag, so App Center calls keep being logged after it is
            // disabled.
            return Task.CompletedTask;
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public partial class Analytics
    {
        Analytics()
        {
        }

        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            var details = properties == null ? string.Empty : " " + string.Join(", ", properties.Select(p => p.Key + "=" + p.Value));
            StandInLog.Add("analytics", "appcenter event " + name + details, properties);
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public partial class ErrorAttachmentLog
    {
        ErrorAttachmentLog()
        {
        }
    }

    public partial class Crashes
    {
        Crashes()
        {
        }

        public static void TrackError(Exception exception, IDictionary<string, string> properties = null, params ErrorAttachmentLog[] attachments)
        {
            // Properties and attachments are dropped here; only the exception type and message are
            // logged.
            StandInLog.Add("analytics", "appcenter error " + exception?.GetType().Name + ": " + exception?.Message, exception);
        }
    }
}

namespace Microsoft.AppCenter.Crashes.Android
{
    public partial class Crashes : Java.Lang.Object
    {
        Crashes()
        {
        }
    }
}

namespace Microsoft.AppCenter.Android.Utils
{
    public partial class AppCenterLog : Java.Lang.Object
    {
        public AppCenterLog()
        {
        }
    }
}
