// Stand-in for Mono.Android's Java.Lang, Java.IO and Java.Util: plain managed objects; no Java VM behind them.
using System;
using System.Collections;
using System.Collections.Generic;
using Android.Runtime;
using Java.Interop;

namespace Java.Lang
{
    /// <summary>
    /// Base of every Java peer. Here a peer is a plain managed object: the handle is whatever the
    /// constructor got (usually zero) and nothing is released on Dispose.
    /// </summary>
    [Register("java/lang/Object", DoNotGenerateAcw = true)]
    public partial class Object : IJavaObject, IJavaPeerable, IDisposable
    {
        static readonly JniPeerMembers _members = new XAPeerMembers("java/lang/Object", typeof(Object));

        IntPtr _handle;

        /// <summary>Stand-in: a managed peer made in .NET gets its handle at once, as its Java instance would be made.</summary>
        public Object()
        {
            _handle = StandInJava.Register(this, null);
        }

        public Object(IntPtr handle, JniHandleOwnership transfer)
        {
            _handle = handle;
            StandInJava.Wrap(handle, this);
        }

        public IntPtr Handle => _handle;

        public virtual JniPeerMembers JniPeerMembers => _members;

        protected virtual IntPtr ThresholdClass => IntPtr.Zero;

        protected virtual Type ThresholdType => GetType();

        protected void SetHandle(IntPtr value, JniHandleOwnership transfer)
        {
            _handle = value;
            StandInJava.Wrap(value, this);
        }

        /// <summary>
        /// The managed peer of a handle (see StandInJava); null for a null or unknown handle.
        /// </summary>
        public static T GetObject<T>(IntPtr handle, JniHandleOwnership transfer) where T : class, IJavaObject
        {
            return StandInJava.PeerOf(handle) as T;
        }

        public static T GetObject<T>(IntPtr jnienv, IntPtr handle, JniHandleOwnership transfer) where T : class, IJavaObject
        {
            return GetObject<T>(handle, transfer);
        }

        /// <summary>
        /// Returns at once in this stub, unlike Java's wait(), which blocks until the object is
        /// notified and throws if the caller does not hold its monitor.
        /// </summary>
        public void Wait()
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases nothing in this stub, whereas Mono.Android's Dispose frees the peer's JNI
        /// reference.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }

        public static implicit operator Object(string value)
        {
            return value == null ? null : new String(value);
        }
    }

    public partial interface ICharSequence : IJavaObject, IEnumerable<char>
    {
    }

    [Register("java/lang/String", DoNotGenerateAcw = true)]
    public sealed partial class String : Object, ICharSequence
    {
        readonly string _value;

        public String(string value)
        {
            _value = value ?? string.Empty;
        }

        public override string ToString() => _value;

        public IEnumerator<char> GetEnumerator() => _value.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>
    /// A Java enum constant. Stand-in enums (Picasso priorities, blend modes, ...) are singletons
    /// made with a name, so reference equality works as it does in Java.
    /// </summary>
    [Register("java/lang/Enum", DoNotGenerateAcw = true)]
    public abstract partial class Enum : Object
    {
        readonly string _name;

        protected Enum(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        internal Enum(string name)
        {
            _name = name;
        }

        public override string ToString() => _name ?? base.ToString();
    }

    [Register("java/lang/Class", DoNotGenerateAcw = true)]
    public sealed partial class Class : Object
    {
        Class(Type type)
        {
            ManagedType = type;
        }

        internal Type ManagedType { get; }

        public static Class FromType(Type type) => new Class(type);

        public override string ToString() => "class " + ManagedType?.FullName;
    }

    public abstract partial class ClassLoader : Object
    {
    }

    public sealed partial class Math : Object
    {
        Math()
        {
        }

        public static double Floor(double a) => System.Math.Floor(a);
    }

    [Register("java/lang/Throwable", DoNotGenerateAcw = true)]
    public partial class Throwable : System.Exception, IJavaObject, IJavaPeerable
    {
        public Throwable()
        {
        }

        public Throwable(string message)
            : base(message)
        {
        }

        public Throwable(string message, System.Exception innerException)
            : base(message, innerException)
        {
        }

        public static Throwable FromException(System.Exception e)
        {
            if (e == null)
            {
                return null;
            }
            return e as Throwable ?? new Throwable(e.Message, e);
        }

        public void Dispose()
        {
        }
    }

    [Register("java/lang/Exception", DoNotGenerateAcw = true)]
    public partial class Exception : Throwable
    {
        public Exception()
        {
        }

        public Exception(string message)
            : base(message)
        {
        }
    }

    [Register("java/lang/RuntimeException", DoNotGenerateAcw = true)]
    public partial class RuntimeException : Exception
    {
        public RuntimeException()
        {
        }

        public RuntimeException(string message)
            : base(message)
        {
        }
    }
}

namespace Java.IO
{
    [Register("java/io/File", DoNotGenerateAcw = true)]
    public partial class File : Java.Lang.Object
    {
        internal File(string path)
        {
            // GetFullPath also removes "." and ".." segments, which Java's getAbsolutePath keeps.
            AbsolutePath = System.IO.Path.GetFullPath(path);
        }

        public string AbsolutePath { get; }

        public override string ToString() => AbsolutePath;
    }
}

namespace Java.Util
{
    [Register("java/util/Locale", DoNotGenerateAcw = true)]
    public sealed partial class Locale : Java.Lang.Object
    {
        /// <summary>
        /// The default is fixed to "en" here instead of taken from the device.
        /// </summary>
        static Locale _default = new Locale("en");

        public Locale(string language)
        {
            // Null gives an empty language and the case is kept, unlike Java, which throws on null
            // and lowercases the language.
            Language = language ?? string.Empty;
        }

        public static Locale Default
        {
            get => _default;
            // Null restores "en" in this stub, where Java's Locale.setDefault throws.
            set => _default = value ?? new Locale("en");
        }

        /// <summary>Language code, as given to the constructor.</summary>
        public string Language { get; }

        public override string ToString() => Language;
    }
}
