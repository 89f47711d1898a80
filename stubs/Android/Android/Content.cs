// Stand-in for Mono.Android's Android.Content, Android.Content.PM and Android.Content.Res: one device-wide context (files under LocalApplicationData, system services, resources); intents start activities or are recorded in StandInLog.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Android.App;
using Android.App.Job;
using Android.Content.PM;
using Android.Content.Res;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views.InputMethods;
using Java.Lang;

namespace Android.Content
{
    /// <summary>
    /// Every context of the stand-in shares the same device: the same files, system services and
    /// resources. Activities, the application and wrappers only differ in what they are.
    /// </summary>
    public abstract partial class Context : Java.Lang.Object
    {
        public const string AlarmService = "alarm";
        public const string ConnectivityService = "connectivity";
        public const string InputMethodService = "input_method";
        public const string JobSchedulerService = "jobscheduler";
        public const string NotificationService = "notification";

        static readonly Dictionary<string, Java.Lang.Object> _services = new Dictionary<string, Java.Lang.Object>
        {
            [AlarmService] = new AlarmManager(),
            [ConnectivityService] = new ConnectivityManager(),
            [InputMethodService] = new InputMethodManager(),
            [JobSchedulerService] = new StandInJobScheduler(),
            [NotificationService] = new NotificationManager(),
        };

        static readonly ContentResolver _contentResolver = new StandInContentResolver();
        static readonly PackageManager _packageManager = new StandInPackageManager();
        static readonly AssetManager _assets = new AssetManager();

        protected Context()
        {
        }

        protected Context(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        /// <summary>The device's data folder: LocalApplicationData/MIROVIA.Device.</summary>
        internal static string DataDirectory =>
            Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData, System.Environment.SpecialFolderOption.Create), "MIROVIA.Device");

        public virtual Context ApplicationContext => Application.Context;

        public virtual string PackageName => ResourceRegistry.PackageName;

        public virtual Resources Resources => Resources.System;

        public virtual AssetManager Assets => _assets;

        public virtual PackageManager PackageManager => _packageManager;

        public virtual ContentResolver ContentResolver => _contentResolver;

        public virtual Java.IO.File FilesDir => Folder("files");

        public virtual Java.IO.File CacheDir => Folder("cache");

        public virtual Java.Lang.Object GetSystemService(string name)
        {
            return name != null && _services.TryGetValue(name, out var service) ? service : null;
        }

        public virtual Context CreateConfigurationContext(Configuration overrideConfiguration)
        {
            // The override configuration is ignored: the wrapper shares Resources.System and its
            // current Configuration, whereas Android returns a context whose resources reflect the
            // override.
            return new ContextWrapper(this);
        }

        /// <summary>
        /// Starts the activity the intent names (queued on the main thread); any other intent
        /// (browser, share, mail, chooser...) is recorded in StandInLog as an "intent" entry.
        /// </summary>
        public virtual void StartActivity(Intent intent)
        {
            StandInStart(intent, -1);
        }

        public void StartActivity(Type type)
        {
            StartActivity(new Intent(this, type));
        }

        internal static void StandInStart(Intent intent, int requestCode)
        {
            if (intent == null)
            {
                throw new ArgumentNullException(nameof(intent));
            }
            if (intent.ComponentType != null && typeof(Activity).IsAssignableFrom(intent.ComponentType))
            {
                StandInScreen.Launch(intent, requestCode);
                return;
            }
            // An intent that names no activity type is only logged here and never throws, whereas
            // Android resolves it to a handling app and throws ActivityNotFoundException when none
            // exists.
            StandInLog.Add("intent", intent.Describe() + (requestCode >= 0 ? " (for result " + requestCode + ")" : string.Empty), intent);
        }

        static Java.IO.File Folder(string name)
        {
            var path = Path.Combine(DataDirectory, name);
            Directory.CreateDirectory(path);
            return new Java.IO.File(path);
        }
    }

    public partial class ContextWrapper : Context
    {
        Context _base;
        Resources.Theme _theme;

        public ContextWrapper(Context @base)
        {
            _base = @base;
        }

        protected ContextWrapper(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public Context BaseContext => _base;

        public virtual Resources.Theme Theme => _theme ??= new Resources.Theme();

        protected virtual void AttachBaseContext(Context @base)
        {
            _base = @base;
        }

        internal void StandInAttach(Context @base)
        {
            AttachBaseContext(@base);
        }

        /// <summary>
        /// Empty in this stub: the theme resource is not applied and Theme stays a blank
        /// Resources.Theme, whereas Android restyles the context with it.
        /// </summary>
        public virtual void SetTheme(int resid)
        {
        }

        public virtual void StartActivity(Intent intent, Bundle options)
        {
            // The options bundle is dropped in this stub; Android passes it on to the activity
            // launch.
            StartActivity(intent);
        }

        /// <summary>
        /// Does nothing in this stub, unlike Android, which disconnects the service bound with this
        /// connection.
        /// </summary>
        public virtual void UnbindService(IServiceConnection conn)
        {
        }
    }

    public partial interface IServiceConnection : IJavaObject
    {
    }

    [Flags]
    public enum ActivityFlags
    {
        GrantReadUriPermission = 1,
        NewDocument = 524288,
        ClearTop = 67108864,
        MultipleTask = 134217728,
        NewTask = 268435456,
        NoHistory = 1073741824,
    }

    public enum IntentUriType
    {
        AndroidAppScheme = 2,
    }

    public partial class Intent : Java.Lang.Object, IParcelable
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionGetContent = "android.intent.action.GET_CONTENT";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string CategoryBrowsable = "android.intent.category.BROWSABLE";
        public const string CategoryOpenable = "android.intent.category.OPENABLE";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        public const string ExtraStream = "android.intent.extra.STREAM";
        const string ActionChooser = "android.intent.action.CHOOSER";
        const string ExtraIntent = "android.intent.extra.INTENT";
        const string ExtraTitle = "android.intent.extra.TITLE";

        readonly Dictionary<string, object> _extras = new Dictionary<string, object>();
        readonly List<string> _categories = new List<string>();

        public Intent()
        {
        }

        public Intent(string action)
        {
            Action = action;
        }

        public Intent(string action, Android.Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }

        public Intent(Context packageContext, System.Type type)
        {
            // The package context is ignored and only the managed type is kept, whereas Android
            // builds the component name from the context's package and the class.
            ComponentType = type;
        }

        public Intent(Context packageContext, Class cls)
        {
            ComponentType = cls?.ManagedType;
        }

        public virtual string Action { get; set; }

        public virtual Android.Net.Uri Data { get; private set; }

        public virtual string Type { get; private set; }

        public virtual string Package { get; private set; }

        public virtual ActivityFlags Flags { get; set; }

        /// <summary>The managed type of the component the intent names (activity, service, receiver), or null.</summary>
        internal System.Type ComponentType { get; }

        public static Intent CreateChooser(Intent target, string title)
        {
            var chooser = new Intent(ActionChooser);
            chooser._extras[ExtraIntent] = target;
            chooser._extras[ExtraTitle] = title;
            return chooser;
        }

        public virtual Intent AddCategory(string category)
        {
            _categories.Add(category);
            return this;
        }

        public virtual Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public virtual Intent SetFlags(ActivityFlags flags)
        {
            Flags = flags;
            return this;
        }

        public virtual Intent SetAction(string action)
        {
            Action = action;
            return this;
        }

        public virtual Intent SetData(Android.Net.Uri data)
        {
            Data = data;
            return this;
        }

        public virtual Intent SetType(string type)
        {
            Type = type;
            return this;
        }

        public virtual Intent SetPackage(string packageName)
        {
            Package = packageName;
            return this;
        }

        public virtual Intent PutExtra(string name, string value)
        {
            _extras[name] = value;
            return this;
        }

        public virtual Intent PutExtra(string name, int value)
        {
            _extras[name] = value;
            return this;
        }

        public virtual Intent PutExtra(string name, bool value)
        {
            _extras[name] = value;
            return this;
        }

        public virtual Intent PutExtra(string name, IParcelable value)
        {
            _extras[name] = value;
            return this;
        }

        public virtual string GetStringExtra(string name)
        {
            return name != null && _extras.TryGetValue(name, out var v) ? v as string : null;
        }

        public virtual int GetIntExtra(string name, int defaultValue)
        {
            return name != null && _extras.TryGetValue(name, out var v) && v is int i ? i : defaultValue;
        }

        public virtual bool GetBooleanExtra(string name, bool defaultValue)
        {
            return name != null && _extras.TryGetValue(name, out var v) && v is bool b ? b : defaultValue;
        }

        /// <summary>
        /// The flags argument is ignored, and only data, action and the component's managed full
        /// name are written; Android's form also carries categories, type, package, flags and
        /// extras, and names the component by package and Java class.
        /// </summary>
        public virtual string ToUri(IntentUriType flags)
        {
            var text = new StringBuilder("intent:");
            if (Data != null)
            {
                text.Append(Data);
            }
            text.Append("#Intent;");
            if (Action != null)
            {
                text.Append("action=").Append(Action).Append(';');
            }
            if (ComponentType != null)
            {
                text.Append("component=").Append(ComponentType.FullName).Append(';');
            }
            text.Append("end");
            return text.ToString();
        }

        /// <summary>One line for StandInLog: action, data, type and extras.</summary>
        internal string Describe()
        {
            var text = new StringBuilder();
            text.Append(ShortAction(Action) ?? ComponentType?.FullName ?? "(no action)");
            if (Data != null)
            {
                text.Append(' ').Append(Data);
            }
            if (Type != null)
            {
                text.Append(" type=").Append(Type);
            }
            if (Package != null)
            {
                text.Append(" package=").Append(Package);
            }
            foreach (var extra in _extras.OrderBy(e => e.Key, StringComparer.Ordinal))
            {
                text.Append(' ').Append(ShortExtra(extra.Key)).Append('=');
                text.Append(extra.Value is Intent inner ? "[" + inner.Describe() + "]" : extra.Value?.ToString() ?? "null");
            }
            return text.ToString();
        }

        static string ShortAction(string action)
        {
            return action != null && action.StartsWith("android.intent.action.", StringComparison.Ordinal)
                ? action.Substring("android.intent.action.".Length)
                : action;
        }

        static string ShortExtra(string name)
        {
            return name != null && name.StartsWith("android.intent.extra.", StringComparison.Ordinal)
                ? name.Substring("android.intent.extra.".Length)
                : name;
        }

        public override string ToString() => "Intent { " + Describe() + " }";
    }

    public sealed partial class ComponentName : Java.Lang.Object
    {
        public ComponentName(Context pkg, Class cls)
        {
            ComponentType = cls?.ManagedType;
        }

        internal System.Type ComponentType { get; }
    }

    public abstract partial class ContentResolver : Java.Lang.Object
    {
        /// <summary>Opens file: and plain-path URIs from the host's file system, content: URIs through the app's provider (Added/Backup.cs).</summary>
        public Stream OpenInputStream(Android.Net.Uri uri)
        {
            var text = uri?.ToString() ?? throw new ArgumentNullException(nameof(uri));
            if (text.StartsWith("content://", StringComparison.Ordinal))
            {
                return StandInOpenContent(uri);
            }
            var path = text.StartsWith("file://", StringComparison.Ordinal) ? new System.Uri(text).LocalPath : text;
            return File.OpenRead(path);
        }
    }

    sealed class StandInContentResolver : ContentResolver
    {
    }

    [Register("android/content/BroadcastReceiver", DoNotGenerateAcw = true)]
    public abstract partial class BroadcastReceiver : Java.Lang.Object
    {
        protected BroadcastReceiver()
        {
        }

        public abstract void OnReceive(Context context, Intent intent);
    }

    [Register("android/content/ActivityNotFoundException", DoNotGenerateAcw = true)]
    public partial class ActivityNotFoundException : RuntimeException
    {
        public ActivityNotFoundException()
        {
        }

        public ActivityNotFoundException(string message)
            : base(message)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed partial class BroadcastReceiverAttribute : Attribute
    {
        public bool Exported { get; set; }

        public string Label { get; set; }
    }

    public enum DialogButtonType
    {
        Neutral = -3,
        Negative = -2,
        Positive = -1,
    }

    public partial class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which)
        {
            Which = which;
        }

        /// <summary>A DialogButtonType value, or the index of the tapped list item.</summary>
        public int Which { get; }
    }
}

namespace Android.Content.PM
{
    public enum Permission
    {
        Denied = -1,
        Granted = 0,
    }

    public enum ScreenOrientation
    {
        Unspecified = -1,
        Portrait = 1,
        Behind = 3,
    }

    public abstract partial class PackageManager : Java.Lang.Object
    {
        public abstract Intent GetLaunchIntentForPackage(string packageName);
    }

    /// <summary>The launch intent names the MainLauncher activity found among the loaded assemblies.</summary>
    sealed class StandInPackageManager : PackageManager
    {
        public override Intent GetLaunchIntentForPackage(string packageName)
        {
            var launcher = LoadedTypes().FirstOrDefault(type => typeof(Activity).IsAssignableFrom(type) && type.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            // The package name is ignored: the MainLauncher activity is returned for any name,
            // whereas Android returns null for a package that is not installed.
            return launcher == null ? null : new Intent(Application.Context, launcher);
        }

        /// <summary>The types of every loaded assembly (those of them that load).</summary>
        internal static IEnumerable<Type> LoadedTypes()
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException ex)
                {
                    types = ex.Types.Where(t => t != null).ToArray();
                }
                foreach (var type in types)
                {
                    yield return type;
                }
            }
        }
    }
}

namespace Android.Content.Res
{
    public sealed partial class Configuration : Java.Lang.Object
    {
        public Configuration()
        {
        }

        public Java.Util.Locale Locale { get; set; } = Java.Util.Locale.Default;

        public void SetLocale(Java.Util.Locale loc)
        {
            Locale = loc;
        }
    }

    /// <summary>One set of resources for the whole device; values come from ResourceRegistry.</summary>
    public partial class Resources : Java.Lang.Object
    {
        static readonly Resources _system = new Resources();

        Resources()
        {
        }

        public static Resources System => _system;

        public virtual DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics();

        public virtual Configuration Configuration { get; private set; } = new Configuration();

        /// <summary>
        /// The metrics argument is ignored and the given Configuration object itself is kept;
        /// Android copies its values into the existing configuration and also applies the metrics.
        /// </summary>
        public virtual void UpdateConfiguration(Configuration config, DisplayMetrics metrics)
        {
            if (config != null)
            {
                Configuration = config;
            }
        }

        public sealed partial class Theme : Java.Lang.Object
        {
            internal Theme()
            {
            }

            /// <summary>Theme attributes are not modelled: the value is left as it is.</summary>
            public bool ResolveAttribute(int resid, TypedValue outValue, bool resolveRefs)
            {
                // Returns true without filling outValue, whereas Android returns false for an
                // attribute the theme does not define and fills outValue when it finds one.
                return true;
            }
        }
    }

    public sealed partial class AssetManager : Java.Lang.Object
    {
        internal AssetManager()
        {
        }
    }
}

namespace Android.Views
{
    public partial class ContextThemeWrapper : Android.Content.ContextWrapper
    {
        protected ContextThemeWrapper()
            : base(null)
        {
        }

        public ContextThemeWrapper(Android.Content.Context @base, int themeResId)
            : base(@base)
        {
            SetTheme(themeResId);
        }
    }
}
