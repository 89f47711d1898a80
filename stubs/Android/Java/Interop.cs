// Stand-in for Java.Interop and Mono.Android's Android.Runtime: the JNI plumbing a binding calls; every call does nothing and returns a default.
using System;
using System.Collections;
using System.Collections.Generic;
using Android.Runtime;

namespace Java.Interop
{
    public partial interface IJavaPeerable : IDisposable
    {
    }

    public struct JniObjectReference
    {
        public JniObjectReference(IntPtr handle)
        {
            Handle = handle;
        }

        public IntPtr Handle { get; }
    }

    public struct JniArgumentValue
    {
        readonly long _value;

        public JniArgumentValue(IntPtr value)
        {
            _value = (long)value;
        }

        public JniArgumentValue(int value)
        {
            _value = value;
        }

        public JniArgumentValue(bool value)
        {
            _value = value ? 1 : 0;
        }

        public JniArgumentValue(float value)
        {
            _value = BitConverter.SingleToInt32Bits(value);
        }

        public JniArgumentValue(IJavaPeerable value)
        {
            _value = value is IJavaObject o ? (long)JNIEnv.ToLocalJniHandle(o) : 0;
        }

        /// <summary>Stand-in: the raw value, read by the managed Java side (a handle, an int, a bool or float bits).</summary>
        internal long StandInRaw => _value;
    }

    public partial class JniType
    {
        internal JniType(string name)
        {
            Name = name;
        }

        internal string Name { get; }

        public JniObjectReference PeerReference => default;

        /// <summary>Stand-in: the JNI name, e.g. com/pridalin/android/cardstackview/Direction.</summary>
        internal string StandInName => Name;
    }

    /// <summary>
    /// Member lookups of a bound Java class. With no Java VM behind it, every invocation does
    /// nothing and returns a null reference, zero or false.
    /// </summary>
    public partial class JniPeerMembers
    {
        public JniPeerMembers(string jniPeerTypeName, Type managedPeerType)
            : this(jniPeerTypeName, managedPeerType, false)
        {
        }

        public JniPeerMembers(string jniPeerTypeName, Type managedPeerType, bool isInterface)
        {
            JniPeerType = new JniType(jniPeerTypeName);
            ManagedPeerType = managedPeerType;
            InstanceMethods = new JniInstanceMethods(jniPeerTypeName);
            StaticMethods = new JniStaticMethods();
            StaticFields = new JniStaticFields(jniPeerTypeName, managedPeerType);
        }

        public JniType JniPeerType { get; }

        public Type ManagedPeerType { get; }

        public JniInstanceMethods InstanceMethods { get; }

        public JniStaticMethods StaticMethods { get; }

        public JniStaticFields StaticFields { get; }

        public sealed partial class JniInstanceMethods
        {
            // Stand-in: a class the managed Java side implements (StandInJava) gets its instances made and its
            // methods run there; any other class still does nothing and returns defaults.
            readonly string _jniTypeName;

            internal JniInstanceMethods(string jniTypeName)
            {
                _jniTypeName = jniTypeName;
            }

            public unsafe JniObjectReference StartCreateInstance(string constructorSignature, Type declaringType, JniArgumentValue* parameters)
            {
                return new JniObjectReference(StandInJava.Create(_jniTypeName, StandInJava.Args(constructorSignature, parameters)));
            }

            public unsafe void FinishCreateInstance(string constructorSignature, IJavaPeerable self, JniArgumentValue* parameters)
            {
                StandInJava.Attach(self);
            }

            public unsafe JniObjectReference InvokeVirtualObjectMethod(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters)
            {
                return new JniObjectReference((IntPtr)StandInJava.Invoke(self, encodedMember, parameters));
            }

            public unsafe int InvokeVirtualInt32Method(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters)
            {
                return (int)StandInJava.Invoke(self, encodedMember, parameters);
            }

            public unsafe void InvokeVirtualVoidMethod(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters)
            {
                StandInJava.Invoke(self, encodedMember, parameters);
            }
        }

        public sealed partial class JniStaticMethods
        {
            internal JniStaticMethods()
            {
            }

            public unsafe JniObjectReference InvokeObjectMethod(string encodedMember, JniArgumentValue* parameters)
            {
                return default;
            }
        }

        public sealed partial class JniStaticFields
        {
            readonly string _jniTypeName;
            readonly Type _managedType;

            internal JniStaticFields(string jniTypeName, Type managedType)
            {
                _jniTypeName = jniTypeName;
                _managedType = managedType;
            }

            /// <summary>Stand-in: an enum constant of a bound Java enum is one peer per field, so == works as in Java.</summary>
            public JniObjectReference GetObjectValue(string encodedMember)
            {
                return new JniObjectReference(StandInJava.StaticField(_jniTypeName, _managedType, encodedMember));
            }
        }
    }
}

namespace Android.Runtime
{
    public partial interface IJavaObject : IDisposable
    {
    }

    public enum JniHandleOwnership
    {
        DoNotTransfer = 0,
        TransferLocalRef = 1,
    }

    public partial class XAPeerMembers : Java.Interop.JniPeerMembers
    {
        public XAPeerMembers(string jniPeerTypeName, Type managedPeerType)
            : base(jniPeerTypeName, managedPeerType)
        {
        }

        public XAPeerMembers(string jniPeerTypeName, Type managedPeerType, bool isInterface)
            : base(jniPeerTypeName, managedPeerType, isInterface)
        {
        }
    }

    public struct JValue
    {
        readonly long _value;

        public JValue(int value)
        {
            _value = value;
        }

        public JValue(float value)
        {
            _value = BitConverter.SingleToInt32Bits(value);
        }

        public JValue(IJavaObject value)
        {
            _value = (long)JNIEnv.ToLocalJniHandle(value);
        }
    }

    /// <summary>
    /// JNI calls: there is no VM, so they do nothing; handles come back as zero and lookups as
    /// null.
    /// </summary>
    public static partial class JNIEnv
    {
        public static IntPtr NewString(string text) => IntPtr.Zero;

        public static IntPtr ToLocalJniHandle(IJavaObject value) => value is Java.Lang.Object o ? o.Handle : IntPtr.Zero;

        public static void DeleteLocalRef(IntPtr jobject)
        {
        }

        /// <summary>
        /// This stub returns the same handle rather than a new global reference, as real JNI would.
        /// </summary>
        public static IntPtr NewGlobalRef(IntPtr jobject) => jobject;

        public static void DeleteGlobalRef(IntPtr jobject)
        {
        }

        public static IntPtr GetObjectClass(IntPtr jobject) => IntPtr.Zero;

        public static string GetClassNameFromInstance(IntPtr jobject) => null;

        /// <summary>
        /// Every type check passes in this stub, whatever the object; real JNI compares the
        /// object's class.
        /// </summary>
        public static bool IsInstanceOf(IntPtr obj, IntPtr clazz) => true;

        public static IntPtr GetMethodID(IntPtr kls, string name, string signature) => IntPtr.Zero;

        public static void CallVoidMethod(IntPtr jobject, IntPtr jmethod)
        {
        }

        public static unsafe void CallVoidMethod(IntPtr jobject, IntPtr jmethod, JValue* parms)
        {
        }

        public static Array GetArray(IntPtr array_ptr, JniHandleOwnership transfer, Type element_type) => null;
    }

    public static partial class JNINativeWrapper
    {
        /// <summary>
        /// In this stub the delegate comes back unwrapped, so an exception it throws is not routed
        /// through AndroidEnvironment's unhandled-exception handling as it is in Xamarin.Android.
        /// </summary>
        public static Delegate CreateDelegate(Delegate dlg) => dlg;
    }

    public partial class JavaList : Java.Lang.Object
    {
        /// <summary>
        /// This stub gives null for any handle; Xamarin.Android wraps a non-zero handle in a list.
        /// </summary>
        public static IList FromJniHandle(IntPtr handle, JniHandleOwnership transfer) => null;
    }

    public partial class JavaList<T> : JavaList
    {
        public static new IList<T> FromJniHandle(IntPtr handle, JniHandleOwnership transfer) => null;

        public static IntPtr ToLocalJniHandle(IList<T> items) => items == null ? IntPtr.Zero : StandInJava.Register(new List<T>(items), null);
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Constructor | AttributeTargets.Field | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Property, AllowMultiple = false)]
    public sealed partial class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name)
        {
            Name = name;
        }

        public RegisterAttribute(string name, string signature, string connector)
        {
            Name = name;
            Signature = signature;
            Connector = connector;
        }

        public string Name { get; }

        public string Signature { get; }

        public string Connector { get; }

        public bool DoNotGenerateAcw { get; set; }
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed partial class GeneratedEnumAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed partial class PreserveAttribute : Attribute
    {
        public bool AllMembers;
    }

    public partial class RaiseThrowableEventArgs : EventArgs
    {
        public RaiseThrowableEventArgs(Exception exception)
        {
            Exception = exception;
        }

        public Exception Exception { get; }

        public bool Handled { get; set; }
    }

    public static partial class AndroidEnvironment
    {
        public static event EventHandler<RaiseThrowableEventArgs> UnhandledExceptionRaiser;

        /// <summary>
        /// Tells the app's handlers about an exception that escaped the main-thread queue; true
        /// when one of them marked it handled.
        /// </summary>
        internal static bool RaiseUnhandled(Exception exception)
        {
            var handler = UnhandledExceptionRaiser;
            if (handler == null)
            {
                return false;
            }
            var args = new RaiseThrowableEventArgs(exception);
            handler(null, args);
            return args.Handled;
        }
    }
}
