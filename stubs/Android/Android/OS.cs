// Stand-in for Mono.Android's Android.OS, Android.Net, Android.Provider, Android.Text and Android.Util; Android.OS.MainThread is the main-thread queue the device program pumps.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Android.App;
using Android.Runtime;
using Java.Lang;

namespace Android.OS
{
    /// <summary>
    /// Stand-in only: the main (UI) thread's queue. Handler posts, View.Post, async continuations on
    /// Application.SynchronizationContext, activity starts and fragment commits all land here; nothing
    /// runs until the device program (or a test) pumps it with RunPending or RunUntilIdle on the thread
    /// that plays the main thread. An exception that escapes a queued item is recorded in StandInLog
    /// as a "crash" entry and handed to AndroidEnvironment.UnhandledExceptionRaiser; the queue goes on.
    /// </summary>
    public static partial class MainThread
    {
        static readonly object _lock = new object();
        static readonly Queue<Action> _queue = new Queue<Action>();
        static readonly SemaphoreSlim _signal = new SemaphoreSlim(0);
        static int _mainThreadId = -1;

        public static SynchronizationContext SynchronizationContext { get; } = new MainThreadSynchronizationContext();

        /// <summary>True on the thread that pumps the queue.</summary>
        public static bool IsMainThread => Environment.CurrentManagedThreadId == _mainThreadId;

        /// <summary>Makes the calling thread the main thread and installs the queue's synchronization context on it.</summary>
        public static void Install()
        {
            _mainThreadId = Environment.CurrentManagedThreadId;
            SynchronizationContext.SetSynchronizationContext(SynchronizationContext);
        }

        public static void Post(Action action)
        {
            if (action == null)
            {
                return;
            }
            lock (_lock)
            {
                _queue.Enqueue(action);
            }
            _signal.Release();
        }

        public static bool HasPending
        {
            get
            {
                lock (_lock)
                {
                    return _queue.Count > 0;
                }
            }
        }

        /// <summary>
        /// Runs every queued item, including those queued meanwhile, until the queue is empty.
        /// Returns how many ran.
        /// </summary>
        public static int RunPending()
        {
            if (_mainThreadId == -1)
            {
                Install();
            }
            var previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(SynchronizationContext);
            int count = 0;
            try
            {
                while (TryDequeue(out var action))
                {
                    _signal.Wait(0);
                    count++;
                    RunOne(action);
                }
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }
            return count;
        }

        /// <summary>
        /// Pumps the queue, waiting for work from other threads (network answers, timers), until nothing
        /// has arrived for <paramref name="quiet"/> or <paramref name="timeout"/> has passed.
        /// Returns false on timeout.
        /// </summary>
        public static bool RunUntilIdle(TimeSpan quiet, TimeSpan timeout)
        {
            var deadline = DateTime.UtcNow + timeout;
            while (true)
            {
                RunPending();
                var left = deadline - DateTime.UtcNow;
                if (left <= TimeSpan.Zero)
                {
                    return false;
                }
                // A signal may outlive its item (a post that lands between the dequeue and the count), so it only
                // wakes the pump; the queue itself says whether work is left.
                if (!_signal.Wait(left < quiet ? left : quiet) && !HasPending)
                {
                    return DateTime.UtcNow < deadline;
                }
            }
        }

        static bool TryDequeue(out Action action)
        {
            lock (_lock)
            {
                if (_queue.Count > 0)
                {
                    action = _queue.Dequeue();
                    return true;
                }
            }
            action = null;
            return false;
        }

        static void RunOne(Action action)
        {
            try
            {
                action();
            }
            catch (System.Exception ex)
            {
                StandInLog.Add("crash", ex.ToString(), ex);
                AndroidEnvironment.RaiseUnhandled(ex);
            }
        }

        sealed class MainThreadSynchronizationContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state)
            {
                MainThread.Post(() => d(state));
            }

            public override void Send(SendOrPostCallback d, object state)
            {
                if (IsMainThread)
                {
                    d(state);
                    return;
                }
                using (var done = new ManualResetEventSlim())
                {
                    System.Exception error = null;
                    MainThread.Post(() =>
                    {
                        try
                        {
                            d(state);
                        }
                        catch (System.Exception ex)
                        {
                            error = ex;
                        }
                        finally
                        {
                            done.Set();
                        }
                    });
                    done.Wait();
                    if (error != null)
                    {
                        throw error;
                    }
                }
            }

            public override SynchronizationContext CreateCopy() => this;
        }
    }

    public partial interface IParcelable : IJavaObject
    {
    }

    public partial interface IBinder : IJavaObject
    {
    }

    public partial class Binder : Java.Lang.Object, IBinder
    {
        public Binder()
        {
        }
    }

    public enum BuildVersionCodes
    {
        Lollipop = 21,
        M = 23,
        N = 24,
        Q = 29,
    }

    public static partial class Build
    {
        public static partial class VERSION
        {
            /// <summary>The stand-in device runs API level 33.</summary>
            public static BuildVersionCodes SdkInt => (BuildVersionCodes)33;
        }
    }

    public sealed partial class Bundle : Java.Lang.Object, IParcelable
    {
        readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public Bundle()
        {
        }

        public void PutInt(string key, int value)
        {
            _values[key ?? string.Empty] = value;
        }

        public void PutString(string key, string value)
        {
            _values[key ?? string.Empty] = value;
        }

        public int GetInt(string key, int defaultValue)
        {
            return _values.TryGetValue(key ?? string.Empty, out var v) && v is int i ? i : defaultValue;
        }
    }
}

namespace Android.Net
{
    public abstract partial class Uri : Java.Lang.Object, Android.OS.IParcelable
    {
        /// <summary>
        /// A null string gives an empty Uri in this stub, where Android's Uri.Parse throws a
        /// NullPointerException.
        /// </summary>
        public static Uri Parse(string uriString) => new StringUri(uriString);

        /// <summary>
        /// This stub escapes the segment with EscapeDataString, so "a/b" is appended as "a%2Fb",
        /// while Android appends the segment as already encoded and keeps it as "a/b". A null base
        /// gives a Uri of just the segment here, where Android throws.
        /// </summary>
        public static Uri WithAppendedPath(Uri baseUri, string pathSegment)
        {
            var text = baseUri?.ToString() ?? string.Empty;
            if (!text.EndsWith("/"))
            {
                text += "/";
            }
            return new StringUri(text + System.Uri.EscapeDataString(pathSegment ?? string.Empty));
        }

        sealed class StringUri : Uri
        {
            readonly string _text;

            public StringUri(string text)
            {
                _text = text ?? string.Empty;
            }

            public override string ToString() => _text;
        }
    }

    public enum ConnectivityType
    {
        Wifi = 1,
    }

    public enum TransportType
    {
        Wifi = 1,
    }

    public partial class Network : Java.Lang.Object
    {
        internal Network()
        {
        }
    }

    /// <summary>The stand-in device is always on Wi-Fi.</summary>
    public partial class NetworkCapabilities : Java.Lang.Object
    {
        internal NetworkCapabilities()
        {
        }

        public virtual bool HasTransport(TransportType transportType) => transportType == TransportType.Wifi;
    }

    public partial class NetworkInfo : Java.Lang.Object
    {
        internal NetworkInfo()
        {
        }

        public virtual ConnectivityType Type => ConnectivityType.Wifi;
    }

    public partial class ConnectivityManager : Java.Lang.Object
    {
        readonly Network _network = new Network();

        internal ConnectivityManager()
        {
        }

        public virtual Network ActiveNetwork => _network;

        public virtual NetworkInfo ActiveNetworkInfo => new NetworkInfo();

        public virtual NetworkCapabilities GetNetworkCapabilities(Network network) => network == null ? null : new NetworkCapabilities();
    }
}

namespace Android.Provider
{
    public sealed partial class Settings : Java.Lang.Object
    {
        Settings()
        {
        }
    }
}

namespace Android.Text
{
    public partial interface ISpanned : ICharSequence
    {
    }

    public enum FromHtmlOptions
    {
        ModeLegacy = 0,
    }

    /// <summary>HTML is turned into its plain text: tags dropped, line breaks kept, entities decoded.</summary>
    public partial class Html : Java.Lang.Object
    {
        Html()
        {
        }

        public static ISpanned FromHtml(string source) => FromHtml(source, FromHtmlOptions.ModeLegacy);

        /// <summary>
        /// The result carries no spans in this stub, unlike Android, whose result keeps bold,
        /// italics and links as styling spans on the text.
        /// </summary>
        public static ISpanned FromHtml(string source, FromHtmlOptions flags)
        {
            var text = source ?? string.Empty;
            text = Regex.Replace(text, @"\s+", " ");
            text = Regex.Replace(text, @"<br\s*/?>", "\n", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, @"</p\s*>|</div\s*>|</h\d\s*>", "\n\n", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, @"<li[^>]*>", "\n• ", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, @"<[^>]+>", string.Empty);
            text = WebUtility.HtmlDecode(text);
            return new SpannedString(text.Trim());
        }

        sealed class SpannedString : Java.Lang.Object, ISpanned
        {
            readonly string _text;

            public SpannedString(string text)
            {
                _text = text;
            }

            public override string ToString() => _text;

            public IEnumerator<char> GetEnumerator() => _text.GetEnumerator();

            IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        }
    }

    public partial class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(IEnumerable<char> text)
        {
            Text = text;
        }

        public IEnumerable<char> Text { get; }
    }
}

namespace Android.Util
{
    public enum ComplexUnitType
    {
        Px = 0,
        Dip = 1,
        Sp = 2,
    }

    /// <summary>The stand-in screen: 1080 pixels wide at density 3 (360 dp).</summary>
    public partial class DisplayMetrics : Java.Lang.Object
    {
        public DisplayMetrics()
        {
        }

        /// <summary>
        /// A new DisplayMetrics in this stub already holds density 3 and 1080 pixels, whereas
        /// Android's starts with zero in these fields until it is filled, as by Display.GetMetrics.
        /// </summary>
        public float Density { get; set; } = 3f;

        public int WidthPixels { get; set; } = 1080;
    }

    public partial interface IAttributeSet : IJavaObject
    {
    }

    public partial class TypedValue : Java.Lang.Object
    {
        public TypedValue()
        {
        }

        public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics)
        {
            // Sp is scaled by Density in this stub, where Android multiplies by ScaledDensity,
            // which also carries the user's font scale; the two agree only at font scale 1, e.g.
            // 16 sp gives 48 px at density 3. A null metrics counts as density 1 here, where
            // Android throws a NullPointerException.
            switch (unit)
            {
                case ComplexUnitType.Dip:
                case ComplexUnitType.Sp:
                    return value * (metrics?.Density ?? 1f);
                default:
                    return value;
            }
        }
    }

    /// <summary>Log lines go to StandInLog as "log" entries.</summary>
    public sealed partial class Log
    {
        Log()
        {
        }

        public static int Debug(string tag, string msg) => Write("D", tag, msg);

        public static int Warn(string tag, string msg) => Write("W", tag, msg);

        public static int Error(string tag, string msg) => Write("E", tag, msg);

        static int Write(string level, string tag, string msg)
        {
            var line = level + "/" + tag + ": " + msg;
            StandInLog.Add("log", line);
            return line.Length;
        }
    }
}
