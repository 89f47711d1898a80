/*
 * Binds the Java enum StackFrom to .NET. Each static property reads one constant from the Java
 * class through JNI, and ValueOf and Values call the Java enum's own static methods. All of them
 * go through the shared _members table, which ties the Java class name to this managed type.
 * Instances come only from wrapping Java references, because the constructor is internal and takes
 * a handle.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Pridalin.Android.Cardstackview {
	/// <summary>
	/// Wraps the Java enum that tells from which side the cards behind the top one show. Like
	/// Direction, the constants are read from the Java class and cannot be created from .NET.
	/// </summary>
	[global::Android.Runtime.RegisterAttribute ("com/pridalin/android/cardstackview/StackFrom", DoNotGenerateAcw=true)]
	public sealed class StackFrom : global::Java.Lang.Enum {

		/// <summary>
		/// Each constant getter looks up the static field by a "name.signature" id, here the field
		/// None of type StackFrom, and wraps the local reference it gets back. TransferLocalRef
		/// hands that reference over to the wrapper, so the getter has nothing left to release. The
		/// getters below follow the same pattern and change only the field name in the id.
		/// </summary>
		[Register ("None")]
		public static global::Com.Pridalin.Android.Cardstackview.StackFrom None {
			get {
				const string __id = "None.Lcom/pridalin/android/cardstackview/StackFrom;";
				var __v = _members.StaticFields.GetObjectValue (__id);
				return global::Java.Lang.Object.GetObject<global::Com.Pridalin.Android.Cardstackview.StackFrom> (__v.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		[Register ("Top")]
		public static global::Com.Pridalin.Android.Cardstackview.StackFrom Top {
			get {
				const string __id = "Top.Lcom/pridalin/android/cardstackview/StackFrom;";
				var __v = _members.StaticFields.GetObjectValue (__id);
				return global::Java.Lang.Object.GetObject<global::Com.Pridalin.Android.Cardstackview.StackFrom> (__v.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		[Register ("TopAndLeft")]
		public static global::Com.Pridalin.Android.Cardstackview.StackFrom TopAndLeft {
			get {
				const string __id = "TopAndLeft.Lcom/pridalin/android/cardstackview/StackFrom;";
				var __v = _members.StaticFields.GetObjectValue (__id);
				return global::Java.Lang.Object.GetObject<global::Com.Pridalin.Android.Cardstackview.StackFrom> (__v.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		[Register ("TopAndRight")]
		public static global::Com.Pridalin.Android.Cardstackview.StackFrom TopAndRight {
			get {
				const string __id = "TopAndRight.Lcom/pridalin/android/cardstackview/StackFrom;";
				var __v = _members.StaticFields.GetObjectValue (__id);
				return global::Java.Lang.Object.GetObject<global::Com.Pridalin.Android.Cardstackview.StackFrom> (__v.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		[Register ("Bottom")]
		public static global::Com.Pridalin.Android.Cardstackview.StackFrom Bottom {
			get {
				const string __id = "Bottom.Lcom/pridalin/android/cardstackview/StackFrom;";
				var __v = _members.StaticFields.GetObjectValue (__id);
				return global::Java.Lang.Object.GetObject<global::Com.Pridalin.Android.Cardstackview.StackFrom> (__v.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		[Register ("BottomAndLeft")]
		public static global::Com.Pridalin.Android.Cardstackview.StackFrom BottomAndLeft {
			get {
				const string __id = "BottomAndLeft.Lcom/pridalin/android/cardstackview/StackFrom;";
				var __v = _members.StaticFields.GetObjectValue (__id);
				return global::Java.Lang.Object.GetObject<global::Com.Pridalin.Android.Cardstackview.StackFrom> (__v.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		[Register ("BottomAndRight")]
		public static global::Com.Pridalin.Android.Cardstackview.StackFrom BottomAndRight {
			get {
				const string __id = "BottomAndRight.Lcom/pridalin/android/cardstackview/StackFrom;";
				var __v = _members.StaticFields.GetObjectValue (__id);
				return global::Java.Lang.Object.GetObject<global::Com.Pridalin.Android.Cardstackview.StackFrom> (__v.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		[Register ("Left")]
		public static global::Com.Pridalin.Android.Cardstackview.StackFrom Left {
			get {
				const string __id = "Left.Lcom/pridalin/android/cardstackview/StackFrom;";
				var __v = _members.StaticFields.GetObjectValue (__id);
				return global::Java.Lang.Object.GetObject<global::Com.Pridalin.Android.Cardstackview.StackFrom> (__v.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		[Register ("Right")]
		public static global::Com.Pridalin.Android.Cardstackview.StackFrom Right {
			get {
				const string __id = "Right.Lcom/pridalin/android/cardstackview/StackFrom;";
				var __v = _members.StaticFields.GetObjectValue (__id);
				return global::Java.Lang.Object.GetObject<global::Com.Pridalin.Android.Cardstackview.StackFrom> (__v.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// class_ref and ThresholdClass both return the JNI handle of the Java class that _members
		/// resolved, and ThresholdType gives the managed type registered with it.
		/// </summary>
		internal static new IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Runs when a Java reference is wrapped, as GetObject does in the getters above; transfer
		/// says who is responsible for releasing the reference passed in.
		/// </summary>
		internal StackFrom (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.pridalin.android.cardstackview']/class[@name='StackFrom']/method[@name='valueOf' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("valueOf", "(Ljava/lang/String;)Lcom/pridalin/android/cardstackview/StackFrom;", "")]
		public static unsafe global::Com.Pridalin.Android.Cardstackview.StackFrom ValueOf (string? name)
		{
			// The .NET string is copied into a new Java string held as a local reference. The
			// finally block releases it whether or not valueOf throws. A name that matches no
			// constant makes the Java valueOf throw IllegalArgumentException, which reaches the
			// caller as an exception.
			IntPtr native_name = JNIEnv.NewString (name);
			try {
				// The single argument travels in a stack-allocated array of JNI values, so the
				// call needs no managed allocation for its arguments.
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_name);
				var __rm = _members.StaticMethods.InvokeObjectMethod ("valueOf.(Ljava/lang/String;)Lcom/pridalin/android/cardstackview/StackFrom;", __args);
				return global::Java.Lang.Object.GetObject<global::Com.Pridalin.Android.Cardstackview.StackFrom> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				JNIEnv.DeleteLocalRef (native_name);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.pridalin.android.cardstackview']/class[@name='StackFrom']/method[@name='values' and count(parameter)=0]"
		[Register ("values", "()[Lcom/pridalin/android/cardstackview/StackFrom;", "")]
		public static unsafe global::Com.Pridalin.Android.Cardstackview.StackFrom[] Values ()
		{
			// The Java values() returns a new array holding every constant in the Java enum's
			// declaration order. GetArray copies it into a managed StackFrom[], and
			// TransferLocalRef lets it release the Java array's local reference.
			return (global::Com.Pridalin.Android.Cardstackview.StackFrom[]) JNIEnv.GetArray (_members.StaticMethods.InvokeObjectMethod ("values.()[Lcom/pridalin/android/cardstackview/StackFrom;", null).Handle, JniHandleOwnership.TransferLocalRef, typeof (global::Com.Pridalin.Android.Cardstackview.StackFrom));
		}

		/// <summary>
		/// Every member uses this one instance. It resolves the field and method ids from the id
		/// strings against the Java class named here.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/pridalin/android/cardstackview/StackFrom", typeof (StackFrom));
	}
}
