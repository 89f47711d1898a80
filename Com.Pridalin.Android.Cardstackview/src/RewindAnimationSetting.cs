/*
 * Wraps the Java class com.pridalin.android.cardstackview.RewindAnimationSetting and exposes its
 * three getters, direction, duration and interpolator, as virtual read-only properties. Reading a
 * property calls the Java getter through _members. Because the properties are virtual and
 * registered with connector names, a managed subclass can override them. Java then reaches the
 * static n_ functions through the cached delegates, which read the managed property and hand the
 * value back: objects as a new local reference, and the int duration directly.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Pridalin.Android.Cardstackview {
	/// <summary>
	/// Not sealed, and its handle constructor is protected, so instances come either from Java or
	/// from managed subclasses.
	/// </summary>
	[global::Android.Runtime.RegisterAttribute ("com/pridalin/android/cardstackview/RewindAnimationSetting", DoNotGenerateAcw=true)]
	public class RewindAnimationSetting : global::Java.Lang.Object {

		/// <summary>
		/// Handle of the Java class as resolved by _members; the new modifier hides the base member
		/// of the same name.
		/// </summary>
		internal new static IntPtr class_ref {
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
		/// Wraps an existing Java object; transfer states whether this wrapper takes over the
		/// reference.
		/// </summary>
		protected RewindAnimationSetting (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		/// <summary>
		/// Static delegate cache for the getDirection callback. GetGetDirectionHandler fills it on
		/// the first request, and the static field keeps it reachable for the native side.
		/// </summary>
		static Delegate? cb_getDirection;
#pragma warning disable 0169
		static Delegate GetGetDirectionHandler ()
		{
			if (cb_getDirection == null)
				cb_getDirection = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetDirection);
			return cb_getDirection;
		}
#pragma warning restore 0169

		/// <summary>
		/// Java-to-managed path: finds the managed object behind native__this, reads its Direction
		/// (possibly overridden) and returns it as a new local JNI reference for Java.
		/// </summary>
		static IntPtr n_GetDirection (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Pridalin.Android.Cardstackview.RewindAnimationSetting __this = global::Java.Lang.Object.GetObject<global::Com.Pridalin.Android.Cardstackview.RewindAnimationSetting> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return JNIEnv.ToLocalJniHandle (__this.Direction);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.pridalin.android.cardstackview']/class[@name='RewindAnimationSetting']/method[@name='getDirection' and count(parameter)=0]"
		public virtual unsafe global::Com.Pridalin.Android.Cardstackview.Direction Direction {
			// The Register on the getter ties Java getDirection to this property, and to
			// GetGetDirectionHandler when a subclass overrides it.
			[Register ("getDirection", "()Lcom/pridalin/android/cardstackview/Direction;", "GetGetDirectionHandler")]
			get {
				const string __id = "getDirection.()Lcom/pridalin/android/cardstackview/Direction;";
				// Virtual JNI call on this object; the local reference in the result is then
				// transferred to the wrapper.
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
				return global::Java.Lang.Object.GetObject<global::Com.Pridalin.Android.Cardstackview.Direction> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate? cb_getDuration;
#pragma warning disable 0169
		static Delegate GetGetDurationHandler ()
		{
			if (cb_getDuration == null)
				cb_getDuration = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_I) n_GetDuration);
			return cb_getDuration;
		}
#pragma warning restore 0169

		/// <summary>
		/// The int duration needs no handle conversion and is returned to Java as is.
		/// </summary>
		static int n_GetDuration (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Pridalin.Android.Cardstackview.RewindAnimationSetting __this = global::Java.Lang.Object.GetObject<global::Com.Pridalin.Android.Cardstackview.RewindAnimationSetting> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return __this.Duration;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.pridalin.android.cardstackview']/class[@name='RewindAnimationSetting']/method[@name='getDuration' and count(parameter)=0]"
		public virtual unsafe int Duration {
			[Register ("getDuration", "()I", "GetGetDurationHandler")]
			get {
				const string __id = "getDuration.()I";
				// Returns the Java int unchanged; the Java class alone decides what unit it holds.
				return _members.InstanceMethods.InvokeVirtualInt32Method (__id, this, null);
			}
		}

		static Delegate? cb_getInterpolator;
#pragma warning disable 0169
		static Delegate GetGetInterpolatorHandler ()
		{
			if (cb_getInterpolator == null)
				cb_getInterpolator = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetInterpolator);
			return cb_getInterpolator;
		}
#pragma warning restore 0169

		/// <summary>
		/// Same path as the direction callback: the managed interpolator is turned into a local
		/// reference for Java.
		/// </summary>
		static IntPtr n_GetInterpolator (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Pridalin.Android.Cardstackview.RewindAnimationSetting __this = global::Java.Lang.Object.GetObject<global::Com.Pridalin.Android.Cardstackview.RewindAnimationSetting> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return JNIEnv.ToLocalJniHandle (__this.Interpolator);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.pridalin.android.cardstackview']/class[@name='RewindAnimationSetting']/method[@name='getInterpolator' and count(parameter)=0]"
		public virtual unsafe global::Android.Views.Animations.IInterpolator Interpolator {
			[Register ("getInterpolator", "()Landroid/view/animation/Interpolator;", "GetGetInterpolatorHandler")]
			get {
				const string __id = "getInterpolator.()Landroid/view/animation/Interpolator;";
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
				// The result is wrapped as the IInterpolator interface, so any Java Interpolator
				// implementation can come back.
				return global::Java.Lang.Object.GetObject<global::Android.Views.Animations.IInterpolator> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// JNI member table for this class. The name and descriptor strings used above must match
		/// the Java methods it resolves.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/pridalin/android/cardstackview/RewindAnimationSetting", typeof (RewindAnimationSetting));
	}
}
