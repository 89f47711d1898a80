/*
 * Exposes the Java enum com.pridalin.android.cardstackview.Direction to C#. Every access to one of
 * the four constants, or to the three List-typed static fields, reads the Java field through JNI
 * again, using the field name plus its type descriptor as the lookup id. The returned local
 * reference is then handed to a managed wrapper. ValueOf and Values call the Java enum's static
 * methods of the same names. All JNI access goes through the single _members table, which binds
 * this managed type to the Java class path.
 */
using System;
using System.Collections.Generic;
using Android.Runtime;
using Java.Interop;

namespace Com.Pridalin.Android.Cardstackview {
	/// <summary>
	/// DoNotGenerateAcw marks this as a wrapper over an existing Java class, so no Java-side
	/// callable wrapper is produced for it. The class is sealed and has only an internal handle
	/// constructor, so instances come only from the Java side.
	/// </summary>
	[global::Android.Runtime.RegisterAttribute ("com/pridalin/android/cardstackview/Direction", DoNotGenerateAcw=true)]
	public sealed class Direction : global::Java.Lang.Enum {

		[Register ("Bottom")]
		public static global::Com.Pridalin.Android.Cardstackview.Direction Bottom {
			get {
				// The id joins the Java field name and its JNI type descriptor with a dot, and
				// both must match the Java field exactly or the lookup fails at runtime. Nothing
				// is cached here, so each read costs one JNI field access.
				const string __id = "Bottom.Lcom/pridalin/android/cardstackview/Direction;";
				var __v = _members.StaticFields.GetObjectValue (__id);
				// TransferLocalRef gives the local reference to the wrapper, which releases it, so
				// no DeleteLocalRef is needed here.
				return global::Java.Lang.Object.GetObject<global::Com.Pridalin.Android.Cardstackview.Direction> (__v.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		[Register ("FREEDOM")]
		public static global::System.Collections.IList Freedom {
			get {
				// Unlike the four single constants, FREEDOM, HORIZONTAL and VERTICAL are
				// java.util.List fields, so the descriptor is Ljava/util/List; and the value is
				// exposed as a non-generic IList.
				const string __id = "FREEDOM.Ljava/util/List;";
				var __v = _members.StaticFields.GetObjectValue (__id);
				// FromJniHandle wraps the Java list handle and takes ownership of the local
				// reference.
				return JavaList.FromJniHandle (__v.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		[Register ("HORIZONTAL")]
		public static global::System.Collections.IList Horizontal {
			get {
				const string __id = "HORIZONTAL.Ljava/util/List;";
				var __v = _members.StaticFields.GetObjectValue (__id);
				return JavaList.FromJniHandle (__v.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		[Register ("Left")]
		public static global::Com.Pridalin.Android.Cardstackview.Direction Left {
			get {
				const string __id = "Left.Lcom/pridalin/android/cardstackview/Direction;";
				var __v = _members.StaticFields.GetObjectValue (__id);
				return global::Java.Lang.Object.GetObject<global::Com.Pridalin.Android.Cardstackview.Direction> (__v.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		[Register ("Right")]
		public static global::Com.Pridalin.Android.Cardstackview.Direction Right {
			get {
				const string __id = "Right.Lcom/pridalin/android/cardstackview/Direction;";
				var __v = _members.StaticFields.GetObjectValue (__id);
				return global::Java.Lang.Object.GetObject<global::Com.Pridalin.Android.Cardstackview.Direction> (__v.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		[Register ("Top")]
		public static global::Com.Pridalin.Android.Cardstackview.Direction Top {
			get {
				const string __id = "Top.Lcom/pridalin/android/cardstackview/Direction;";
				var __v = _members.StaticFields.GetObjectValue (__id);
				return global::Java.Lang.Object.GetObject<global::Com.Pridalin.Android.Cardstackview.Direction> (__v.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		[Register ("VERTICAL")]
		public static global::System.Collections.IList Vertical {
			get {
				const string __id = "VERTICAL.Ljava/util/List;";
				var __v = _members.StaticFields.GetObjectValue (__id);
				return JavaList.FromJniHandle (__v.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// class_ref and ThresholdClass both return the handle of the Java class resolved by
		/// _members. The new modifier hides the member of the same name on Java.Lang.Enum.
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
		/// Used by the runtime to wrap an existing Java Direction object. transfer states whether
		/// the wrapper takes over the reference.
		/// </summary>
		internal Direction (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.pridalin.android.cardstackview']/class[@name='Direction']/method[@name='valueOf' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("valueOf", "(Ljava/lang/String;)Lcom/pridalin/android/cardstackview/Direction;", "")]
		public static unsafe global::Com.Pridalin.Android.Cardstackview.Direction ValueOf (string? str)
		{
			// The managed string is copied into a new Java string local reference. The finally
			// block deletes it even when the Java call fails, for example for a name that matches
			// no constant.
			IntPtr native_str = JNIEnv.NewString (str);
			try {
				// One argument slot on the stack, matching the single String parameter in the
				// descriptor. The slot lives only for this call.
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_str);
				var __rm = _members.StaticMethods.InvokeObjectMethod ("valueOf.(Ljava/lang/String;)Lcom/pridalin/android/cardstackview/Direction;", __args);
				return global::Java.Lang.Object.GetObject<global::Com.Pridalin.Android.Cardstackview.Direction> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				JNIEnv.DeleteLocalRef (native_str);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.pridalin.android.cardstackview']/class[@name='Direction']/method[@name='values' and count(parameter)=0]"
		[Register ("values", "()[Lcom/pridalin/android/cardstackview/Direction;", "")]
		public static unsafe global::Com.Pridalin.Android.Cardstackview.Direction[] Values ()
		{
			// Calls the static values() and converts the returned Java array into a managed
			// Direction[]. TransferLocalRef lets the conversion release the array reference.
			return (global::Com.Pridalin.Android.Cardstackview.Direction[]) JNIEnv.GetArray (_members.StaticMethods.InvokeObjectMethod ("values.()[Lcom/pridalin/android/cardstackview/Direction;", null).Handle, JniHandleOwnership.TransferLocalRef, typeof (global::Com.Pridalin.Android.Cardstackview.Direction));
		}

		/// <summary>
		/// Shared JNI member table for this class: every property and method above resolves its
		/// field or method through it by name and descriptor. As a static readonly initializer, it
		/// is set before any static member of Direction runs.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/pridalin/android/cardstackview/Direction", typeof (Direction));
	}
}
