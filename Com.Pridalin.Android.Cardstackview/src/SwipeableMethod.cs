/*
 * Exposes a Java enum to managed code through four constants: Automatic, AutomaticAndManual,
 * Manual and None. Each constant property reads the matching Java static field on every access and
 * wraps the reference it gets back. ValueOf and Values call the enum's static valueOf and values
 * methods through the same _members lookup table. Because the constructor is internal, code
 * outside the assembly gets instances only from these static members or from Java return values.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Pridalin.Android.Cardstackview
{
    /// <summary>
    /// Register ties the sealed managed class to the Java enum; no Java wrapper is produced since
    /// the enum exists in Java.
    /// </summary>
    [global::Android.Runtime.Register("com/pridalin/android/cardstackview/SwipeableMethod", DoNotGenerateAcw = true)]
    public sealed class SwipeableMethod : global::Java.Lang.Enum
    {
        internal static new IntPtr class_ref
        {
            get
            {
                return _members.JniPeerType.PeerReference.Handle;
            }
        }

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        public override global::Java.Interop.JniPeerMembers JniPeerMembers
        {
            get
            {
                return _members;
            }
        }

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        protected override IntPtr ThresholdClass
        {
            get
            {
                return _members.JniPeerType.PeerReference.Handle;
            }
        }

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        protected override global::System.Type ThresholdType
        {
            get
            {
                return _members.ManagedPeerType;
            }
        }

        /// <summary>
        /// Wraps an existing Java enum constant; transfer decides who releases the reference.
        /// </summary>
        internal SwipeableMethod(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Static field keys use "name.type descriptor", for example
        /// "Manual.Lcom/pridalin/android/cardstackview/SwipeableMethod;", and must match the Java
        /// declaration exactly.
        /// </summary>
        static readonly JniPeerMembers _members = new XAPeerMembers("com/pridalin/android/cardstackview/SwipeableMethod", typeof(SwipeableMethod));

        [global::Android.Runtime.Register("Automatic")]
        public static global::Com.Pridalin.Android.Cardstackview.SwipeableMethod Automatic
        {
            get
            {
                // Reads the static field each time rather than caching it; TransferLocalRef gives
                // the wrapper the local reference the field read returned.
                return global::Java.Lang.Object.GetObject<global::Com.Pridalin.Android.Cardstackview.SwipeableMethod>(_members.StaticFields.GetObjectValue("Automatic.Lcom/pridalin/android/cardstackview/SwipeableMethod;").Handle, JniHandleOwnership.TransferLocalRef);
            }
        }

        [global::Android.Runtime.Register("AutomaticAndManual")]
        public static global::Com.Pridalin.Android.Cardstackview.SwipeableMethod AutomaticAndManual
        {
            get
            {
                // Same field-read pattern, for the AutomaticAndManual constant.
                return global::Java.Lang.Object.GetObject<global::Com.Pridalin.Android.Cardstackview.SwipeableMethod>(_members.StaticFields.GetObjectValue("AutomaticAndManual.Lcom/pridalin/android/cardstackview/SwipeableMethod;").Handle, JniHandleOwnership.TransferLocalRef);
            }
        }

        [global::Android.Runtime.Register("Manual")]
        public static global::Com.Pridalin.Android.Cardstackview.SwipeableMethod Manual
        {
            get
            {
                // Same field-read pattern, for the Manual constant.
                return global::Java.Lang.Object.GetObject<global::Com.Pridalin.Android.Cardstackview.SwipeableMethod>(_members.StaticFields.GetObjectValue("Manual.Lcom/pridalin/android/cardstackview/SwipeableMethod;").Handle, JniHandleOwnership.TransferLocalRef);
            }
        }

        [global::Android.Runtime.Register("None")]
        public static global::Com.Pridalin.Android.Cardstackview.SwipeableMethod None
        {
            get
            {
                // Same field-read pattern; None here is an ordinary enum constant, not a null
                // value.
                return global::Java.Lang.Object.GetObject<global::Com.Pridalin.Android.Cardstackview.SwipeableMethod>(_members.StaticFields.GetObjectValue("None.Lcom/pridalin/android/cardstackview/SwipeableMethod;").Handle, JniHandleOwnership.TransferLocalRef);
            }
        }

        [global::Android.Runtime.Register("valueOf", "(Ljava/lang/String;)Lcom/pridalin/android/cardstackview/SwipeableMethod;", "")]
        public static unsafe global::Com.Pridalin.Android.Cardstackview.SwipeableMethod ValueOf(string name)
        {
            // Creates a Java string local reference that must be released by hand, hence the
            // finally block.
            IntPtr native_name = JNIEnv.NewString(name);
            try
            {
                JniArgumentValue* __args = stackalloc JniArgumentValue[1];
                __args[0] = new JniArgumentValue(native_name);
                // Java's Enum.valueOf needs the exact constant name, so "Manual" matches but
                // "manual" does not; an unknown name causes an exception raised on the Java side.
                var __rm = _members.StaticMethods.InvokeObjectMethod("valueOf.(Ljava/lang/String;)Lcom/pridalin/android/cardstackview/SwipeableMethod;", __args);
                return global::Java.Lang.Object.GetObject<global::Com.Pridalin.Android.Cardstackview.SwipeableMethod>(__rm.Handle, JniHandleOwnership.TransferLocalRef);
            }
            finally
            {
                // Runs even when valueOf throws, so the string reference is always released.
                JNIEnv.DeleteLocalRef(native_name);
            }
        }

        [global::Android.Runtime.Register("values", "()[Lcom/pridalin/android/cardstackview/SwipeableMethod;", "")]
        public static unsafe global::Com.Pridalin.Android.Cardstackview.SwipeableMethod[] Values()
        {
            // Calls Java values(); GetArray takes ownership of the returned array reference and
            // converts it into a managed array of wrappers in Java declaration order.
            return (global::Com.Pridalin.Android.Cardstackview.SwipeableMethod[])JNIEnv.GetArray(_members.StaticMethods.InvokeObjectMethod("values.()[Lcom/pridalin/android/cardstackview/SwipeableMethod;", null).Handle, JniHandleOwnership.TransferLocalRef, typeof(global::Com.Pridalin.Android.Cardstackview.SwipeableMethod));
        }
    }
}
