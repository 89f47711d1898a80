// Stands in for the Android API: platform members the app's services and helpers call (services, jobs, notifications, permissions, the calendar provider, content providers, resources by name) that the stand-in's other files lack.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using Android.App.Job;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Database;
using Android.OS;
using Android.Runtime;
using Java.Lang;

namespace Android
{
    public static partial class Manifest
    {
        public static partial class Permission
        {
            public const string PostNotifications = "android.permission.POST_NOTIFICATIONS";
            public const string ReadCalendar = "android.permission.READ_CALENDAR";
            public const string WriteCalendar = "android.permission.WRITE_CALENDAR";
        }
    }
}

namespace Android.Content
{
    public abstract partial class Context
    {
        static int _lastStartId;

        /// <summary>
        /// A service the intent names is created on the main thread and gets OnCreate and
        /// OnStartCommand; recorded in StandInLog ("service").
        /// </summary>
        public virtual ComponentName StartService(Intent service)
        {
            if (service == null)
            {
                throw new ArgumentNullException(nameof(service));
            }
            var type = service.ComponentType;
            StandInLog.Add("service", "start " + service.Describe(), service);
            if (type == null || !typeof(Service).IsAssignableFrom(type) || type.IsAbstract)
            {
                return null;
            }
            int startId = System.Threading.Interlocked.Increment(ref _lastStartId);
            MainThread.Post(() =>
            {
                // Each start makes a fresh instance and calls OnCreate again. Android instead
                // creates a running service once and sends later starts to that same instance.
                var instance = (Service)Activator.CreateInstance(type, nonPublic: true);
                instance.StandInAttach(Application.Context);
                instance.OnCreate();
                // Flags are always 0 here, so a started service never sees Redelivery or Retry as
                // it can on Android.
                instance.OnStartCommand(service, 0, startId);
            });
            return new ComponentName(this, Class.FromType(type));
        }
    }

    public partial class Intent
    {
        public virtual Java.Lang.Object GetParcelableExtra(string name)
        {
            return name != null && _extras.TryGetValue(name, out var v) ? v as Java.Lang.Object : null;
        }
    }

    public abstract partial class ContentResolver
    {
        /// <summary>The provider's rows: content URI (without a row id) to rows; each row has an "_id".</summary>
        static readonly Dictionary<string, List<ContentValues>> _tables = new Dictionary<string, List<ContentValues>>(StringComparer.Ordinal);
        static long _lastId;

        public Android.Net.Uri Insert(Android.Net.Uri url, ContentValues values)
        {
            var table = url?.ToString() ?? throw new ArgumentNullException(nameof(url));
            var row = new ContentValues(values);
            long id;
            lock (_tables)
            {
                // The row stays in this static store and never reaches the provider that owns the
                // authority, as it would on Android. Its id comes from one counter shared by every
                // URI, so ids are unique across tables.
                id = ++_lastId;
                row.Put("_id", id);
                if (!_tables.TryGetValue(table, out var rows))
                {
                    _tables[table] = rows = new List<ContentValues>();
                }
                rows.Add(row);
            }
            StandInLog.Add("content", "insert " + table + " " + row, row);
            return Android.Net.Uri.WithAppendedPath(url, id.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }

        /// <summary>Deletes the row the URI ends with (".../ID"), or every row of the table when the URI names a table.</summary>
        public int Delete(Android.Net.Uri url, string where, string[] selectionArgs)
        {
            var text = url?.ToString() ?? throw new ArgumentNullException(nameof(url));
            int count;
            lock (_tables)
            {
                if (_tables.TryGetValue(text, out var all))
                {
                    count = all.Count;
                    all.Clear();
                }
                else
                {
                    var slash = text.LastIndexOf('/');
                    var table = slash > 0 ? text.Substring(0, slash) : text;
                    var id = slash > 0 ? text.Substring(slash + 1) : null;
                    // The where clause and its arguments are ignored here, while Android hands
                    // them to the provider. A URI whose last segment matches no row's _id deletes
                    // nothing and gives 0.
                    count = _tables.TryGetValue(table, out var rows) ? rows.RemoveAll(r => r.GetAsString("_id") == id) : 0;
                }
            }
            StandInLog.Add("content", "delete " + text + " (" + count + ")");
            return count;
        }

        /// <summary>The table's rows, with the projection's columns (all when null); selection and order are not applied.</summary>
        public ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
        {
            var table = uri?.ToString() ?? throw new ArgumentNullException(nameof(uri));
            List<ContentValues> rows;
            lock (_tables)
            {
                rows = _tables.TryGetValue(table, out var all) ? all.Select(r => new ContentValues(r)).ToList() : new List<ContentValues>();
            }
            if (rows.Count == 0 && table == Android.Provider.CalendarContract.Calendars.ContentUri.ToString())
            {
                var phoneCalendar = new ContentValues();
                phoneCalendar.Put("_id", 1L);
                phoneCalendar.Put(Android.Provider.CalendarContract.Calendars.InterfaceConsts.CalendarDisplayName, "Phone");
                rows.Add(phoneCalendar);
            }
            return new StandInCursor(rows, projection);
        }

        sealed class StandInCursor : Java.Lang.Object, ICursor
        {
            readonly List<ContentValues> _rows;
            readonly string[] _columns;
            int _position = -1;

            public StandInCursor(List<ContentValues> rows, string[] projection)
            {
                _rows = rows;
                _columns = projection ?? rows.SelectMany(r => r.Keys).Distinct().ToArray();
            }

            public int Count => _rows.Count;

            public bool MoveToNext() => ++_position < _rows.Count;

            public int GetColumnIndex(string columnName) => Array.IndexOf(_columns, columnName);

            public string GetString(int columnIndex) => _rows[_position].GetAsString(_columns[columnIndex]);

            public long GetLong(int columnIndex) => long.TryParse(GetString(columnIndex), out var value) ? value : 0;

            public void Close()
            {
            }
        }
    }

    public sealed partial class ContentValues : Java.Lang.Object
    {
        readonly Dictionary<string, object> _values = new Dictionary<string, object>(StringComparer.Ordinal);

        public ContentValues()
        {
        }

        public ContentValues(ContentValues from)
        {
            if (from != null)
            {
                foreach (var pair in from._values)
                {
                    _values[pair.Key] = pair.Value;
                }
            }
        }

        internal IEnumerable<string> Keys => _values.Keys;

        public void Put(string key, string value) => _values[key] = value;

        public void Put(string key, long value) => _values[key] = value;

        public void Put(string key, int value) => _values[key] = value;

        public string GetAsString(string key)
        {
            return key != null && _values.TryGetValue(key, out var value) ? Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture) : null;
        }

        public override string ToString() => string.Join(" ", _values.OrderBy(v => v.Key, StringComparer.Ordinal).Select(v => v.Key + "=" + v.Value));
    }

    /// <summary>A content provider is created by the system; the stand-in keeps the authorities only.</summary>
    public abstract partial class ContentProvider : Java.Lang.Object
    {
        public Context Context => Application.Context;

        public abstract bool OnCreate();

        public abstract ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder);

        public abstract string GetType(Android.Net.Uri uri);

        public abstract Android.Net.Uri Insert(Android.Net.Uri uri, ContentValues values);

        public abstract int Delete(Android.Net.Uri uri, string selection, string[] selectionArgs);

        public abstract int Update(Android.Net.Uri uri, ContentValues values, string selection, string[] selectionArgs);

        public virtual ParcelFileDescriptor OpenFile(Android.Net.Uri uri, string mode)
        {
            throw new Java.IO.FileNotFoundException("No files supported by provider at " + uri);
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed partial class ContentProviderAttribute : Attribute
    {
        public ContentProviderAttribute(string[] authorities)
        {
            Authorities = authorities;
        }

        public string[] Authorities { get; }

        public bool Exported { get; set; }

        public bool GrantUriPermissions { get; set; }
    }
}

namespace Android.Content.Res
{
    public partial class Resources
    {
        /// <summary>The resource id of "name" (or "type/name", "package:type/name") of the given type; 0 when there is none.</summary>
        public virtual int GetIdentifier(string name, string defType, string defPackage)
        {
            if (string.IsNullOrEmpty(name))
            {
                return 0;
            }
            var colon = name.IndexOf(':');
            if (colon >= 0)
            {
                name = name.Substring(colon + 1);
            }
            var slash = name.IndexOf('/');
            if (slash >= 0)
            {
                defType = name.Substring(0, slash);
                name = name.Substring(slash + 1);
            }
            // defPackage is ignored, and so is any package before the colon. Every name resolves
            // in the one registry, while Android looks in the named package.
            return ResourceRegistry.GetId(defType, name);
        }
    }
}

namespace Android.Database
{
    public partial interface ICursor : IJavaObject
    {
        int Count { get; }

        bool MoveToNext();

        int GetColumnIndex(string columnName);

        string GetString(int columnIndex);

        long GetLong(int columnIndex);

        void Close();
    }
}

namespace Android.OS
{
    [Flags]
    public enum ParcelFileMode
    {
        ReadOnly = 268435456,
    }

    public partial class ParcelFileDescriptor : Java.Lang.Object, IParcelable
    {
        ParcelFileDescriptor(string path)
        {
            Path = path;
        }

        internal string Path { get; }

        public static ParcelFileDescriptor Open(Java.IO.File file, ParcelFileMode mode)
        {
            if (file == null || !System.IO.File.Exists(file.AbsolutePath))
            {
                throw new Java.IO.FileNotFoundException(file?.AbsolutePath);
            }
            // The mode is ignored and no descriptor is opened; only the path is kept. A missing
            // file throws as on Android, but nothing reads the file here.
            return new ParcelFileDescriptor(file.AbsolutePath);
        }
    }
}

namespace Android.Provider
{
    /// <summary>The device calendar: rows live in the stand-in's content store (ContentResolver).</summary>
    public sealed partial class CalendarContract : Java.Lang.Object
    {
        CalendarContract()
        {
        }

        public sealed partial class Calendars : Java.Lang.Object
        {
            Calendars()
            {
            }

            public static Android.Net.Uri ContentUri { get; } = Android.Net.Uri.Parse("content://com.android.calendar/calendars");

            public static partial class InterfaceConsts
            {
                public const string Id = "_id";
                public const string CalendarDisplayName = "calendar_displayName";
            }
        }

        public sealed partial class Events : Java.Lang.Object
        {
            Events()
            {
            }

            public static Android.Net.Uri ContentUri { get; } = Android.Net.Uri.Parse("content://com.android.calendar/events");

            public static partial class InterfaceConsts
            {
                public const string CalendarId = "calendar_id";
                public const string Title = "title";
                public const string Description = "description";
                public const string Dtstart = "dtstart";
                public const string Dtend = "dtend";
                public const string EventTimezone = "eventTimezone";
            }
        }
    }

    public sealed partial class Settings
    {
        public const string ActionRequestScheduleExactAlarm = "android.settings.REQUEST_SCHEDULE_EXACT_ALARM";
    }
}

namespace Android.App
{
    public enum StartCommandResult
    {
        Sticky = 1,
        NotSticky = 2,
    }

    [Flags]
    public enum StartCommandFlags
    {
        Redelivery = 1,
        Retry = 2,
    }

    public abstract partial class Service
    {
        public virtual void OnCreate()
        {
        }

        public virtual StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            return StartCommandResult.Sticky;
        }

        public virtual void OnDestroy()
        {
        }

        public void StopSelf(int startId)
        {
            // Android stops the service only when startId is its latest start. This stub calls
            // OnDestroy and logs whatever the id is.
            StandInLog.Add("service", "stop " + GetType().FullName + " #" + startId, this);
            OnDestroy();
        }
    }

    public partial class AlarmManager
    {
        /// <summary>The stand-in lets the app set exact alarms.</summary>
        public virtual bool CanScheduleExactAlarms() => true;
    }

    public partial class NotificationManager
    {
        /// <summary>The stand-in lets the app post notifications.</summary>
        public virtual bool AreNotificationsEnabled() => true;

        public virtual void Cancel(int id)
        {
            StandInLog.Add("notification", "cancel #" + id);
            StandInKeep(id, null);
        }

        public virtual void CancelAll()
        {
            StandInLog.Add("notification", "cancel all");
            StandInKeep(null, null);
        }
    }
}

namespace Android.App.Job
{
    public partial class JobParameters : Java.Lang.Object
    {
        internal JobParameters(int jobId)
        {
            JobId = jobId;
        }

        public int JobId { get; }
    }

    /// <summary>A scheduled job runs when the device runs it (see StandInJobScheduler).</summary>
    public abstract partial class JobService : Service
    {
        public sealed override IBinder OnBind(Intent intent) => null;

        public abstract bool OnStartJob(JobParameters @params);

        public abstract bool OnStopJob(JobParameters @params);

        public void JobFinished(JobParameters @params, bool wantsReschedule)
        {
            // This only logs. wantsReschedule schedules nothing again, while Android's job
            // scheduler would run the job again later.
            StandInLog.Add("job", "finished #" + @params?.JobId + (wantsReschedule ? " (reschedule)" : string.Empty), @params);
        }
    }
}

namespace AndroidX.Core.Content
{
    public partial class ContextCompat
    {
        /// <summary>Granted once the app asked for it through ActivityCompat.RequestPermissions (the user accepts).</summary>
        public static Permission CheckSelfPermission(Context context, string permission)
        {
            return AndroidX.Core.App.ActivityCompat.StandInGranted(permission) ? Permission.Granted : Permission.Denied;
        }
    }
}

namespace AndroidX.Core.App
{
    public partial class ActivityCompat : Java.Lang.Object
    {
        static readonly HashSet<string> _granted = new HashSet<string>(StringComparer.Ordinal);

        ActivityCompat()
        {
        }

        internal static bool StandInGranted(string permission)
        {
            lock (_granted)
            {
                return permission != null && _granted.Contains(permission);
            }
        }

        /// <summary>Recorded in StandInLog ("permission"); the user grants them all and the activity gets OnRequestPermissionsResult on the main thread.</summary>
        public static void RequestPermissions(Android.App.Activity activity, string[] permissions, int requestCode)
        {
            permissions ??= new string[0];
            lock (_granted)
            {
                _granted.UnionWith(permissions);
            }
            StandInLog.Add("permission", string.Join(", ", permissions) + " (request " + requestCode + ")", activity);
            MainThread.Post(() => activity?.OnRequestPermissionsResult(requestCode, permissions, permissions.Select(_ => Permission.Granted).ToArray()));
        }
    }
}

namespace Java.IO
{
    public partial class File
    {
        public File(File parent, string child)
            : this(System.IO.Path.Combine(parent?.AbsolutePath ?? string.Empty, child ?? string.Empty))
        {
        }

        public bool Exists() => System.IO.File.Exists(AbsolutePath) || Directory.Exists(AbsolutePath);
    }

    public partial class FileNotFoundException : IOException
    {
        public FileNotFoundException(string message)
            : base(message)
        {
        }
    }

    public partial class IOException : Java.Lang.Exception
    {
        public IOException(string message)
            : base(message)
        {
        }
    }
}
