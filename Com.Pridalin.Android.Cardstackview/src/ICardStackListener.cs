/*
 * Binds the Java CardStackListener callback interface, which reports cards appearing,
 * disappearing, being dragged, swiped, canceled and rewound. Calls travel in both directions. When
 * managed code holds a Java listener, ICardStackListenerInvoker wraps it: the constructor keeps a
 * global reference to the object's class, and each interface method lazily looks up its JNI method
 * id against that class, packs the arguments and calls Java. When a managed class implements the
 * interface, the Register attributes name Get...Handler methods that give Java a cached delegate.
 * Each n_ function behind such a delegate finds the managed object for the Java this, wraps the
 * arguments and calls the interface method.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Pridalin.Android.Cardstackview
{
	/// <summary>
	/// The third argument names the invoker type used whenever a Java object implementing
	/// CardStackListener has to be presented as ICardStackListener.
	/// </summary>
	[global::Android.Runtime.Register("com/pridalin/android/cardstackview/CardStackListener", "", "Com.Pridalin.Android.Cardstackview.ICardStackListenerInvoker")]
	public interface ICardStackListener : global::Android.Runtime.IJavaObject, IDisposable, global::Java.Interop.IJavaPeerable
	{
		/// <summary>
		/// Interface-scoped member table, flagged isInterface, used here only to read static fields
		/// such as DEFAULT.
		/// </summary>
		private static readonly global::Java.Interop.JniPeerMembers _members = new global::Android.Runtime.XAPeerMembers("com/pridalin/android/cardstackview/CardStackListener", typeof(ICardStackListener), isInterface: true);

		/// <summary>
		/// Reads the Java interface constant DEFAULT on every access and wraps it. The result is
		/// nullable because the field's value is not checked here.
		/// </summary>
		[global::Android.Runtime.Register("DEFAULT")]
		public static global::Com.Pridalin.Android.Cardstackview.ICardStackListener? Default
		{
			get
			{
				const string __id = "DEFAULT.Lcom/pridalin/android/cardstackview/CardStackListener;";
				var __v = _members.StaticFields.GetObjectValue(__id);
				return global::Java.Lang.Object.GetObject<global::Com.Pridalin.Android.Cardstackview.ICardStackListener>(__v.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Each Register entry gives the Java method name, its JNI descriptor and a connector: the
		/// handler method on ICardStackListenerInvoker, plus the assembly holding it, that supplies
		/// the native callback. (Landroid/view/View;I)V means a View and an int returning void, and
		/// the parameter order here must follow it.
		/// </summary>
		[global::Android.Runtime.Register("onCardAppeared", "(Landroid/view/View;I)V", "GetOnCardAppeared_Landroid_view_View_IHandler:Com.Pridalin.Android.Cardstackview.ICardStackListenerInvoker, MIROVIA.Android.CardStackViewMaui")]
		void OnCardAppeared(global::Android.Views.View? p0, int p1);

		[global::Android.Runtime.Register("onCardCanceled", "()V", "GetOnCardCanceledHandler:Com.Pridalin.Android.Cardstackview.ICardStackListenerInvoker, MIROVIA.Android.CardStackViewMaui")]
		void OnCardCanceled();

		[global::Android.Runtime.Register("onCardDisappeared", "(Landroid/view/View;I)V", "GetOnCardDisappeared_Landroid_view_View_IHandler:Com.Pridalin.Android.Cardstackview.ICardStackListenerInvoker, MIROVIA.Android.CardStackViewMaui")]
		void OnCardDisappeared(global::Android.Views.View? p0, int p1);

		/// <summary>
		/// In the descriptor, F is a Java float. The Direction argument travels as an object
		/// reference and is wrapped when it arrives.
		/// </summary>
		[global::Android.Runtime.Register("onCardDragging", "(Lcom/pridalin/android/cardstackview/Direction;F)V", "GetOnCardDragging_Lcom_pridalin_android_cardstackview_Direction_FHandler:Com.Pridalin.Android.Cardstackview.ICardStackListenerInvoker, MIROVIA.Android.CardStackViewMaui")]
		void OnCardDragging(global::Com.Pridalin.Android.Cardstackview.Direction? p0, float p1);

		[global::Android.Runtime.Register("onCardRewound", "()V", "GetOnCardRewoundHandler:Com.Pridalin.Android.Cardstackview.ICardStackListenerInvoker, MIROVIA.Android.CardStackViewMaui")]
		void OnCardRewound();

		[global::Android.Runtime.Register("onCardSwiped", "(Lcom/pridalin/android/cardstackview/Direction;)V", "GetOnCardSwiped_Lcom_pridalin_android_cardstackview_Direction_Handler:Com.Pridalin.Android.Cardstackview.ICardStackListenerInvoker, MIROVIA.Android.CardStackViewMaui")]
		void OnCardSwiped(global::Com.Pridalin.Android.Cardstackview.Direction? p0);
	}

	/// <summary>
	/// Registered under the same Java name as the interface and marked DoNotGenerateAcw, so it only
	/// wraps Java objects that already exist.
	/// </summary>
	[global::Android.Runtime.Register("com/pridalin/android/cardstackview/CardStackListener", DoNotGenerateAcw=true)]
	internal class ICardStackListenerInvoker : global::Java.Lang.Object, global::Com.Pridalin.Android.Cardstackview.ICardStackListener {

		/// <summary>
		/// Global reference to the wrapped object's runtime class. It is owned by this instance,
		/// released in Dispose, and used for every method id lookup below.
		/// </summary>
		IntPtr class_ref;

		/// <summary>
		/// Returns the managed peer for a handle, typed as the interface. The new modifier hides
		/// Java.Lang.Object.GetObject.
		/// </summary>
		public static new global::Com.Pridalin.Android.Cardstackview.ICardStackListener? GetObject (IntPtr handle, JniHandleOwnership transfer)
		{
			return global::Java.Lang.Object.GetObject<global::Com.Pridalin.Android.Cardstackview.ICardStackListener> (handle, transfer);
		}

		/// <summary>
		/// Runs before the base constructor receives the handle. A Java object that does not
		/// implement CardStackListener is therefore rejected with an InvalidCastException naming
		/// its actual class, and no wrapper is built around it.
		/// </summary>
		static IntPtr Validate (IntPtr handle)
		{
			if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
				throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
						JNIEnv.GetClassNameFromInstance (handle), "com.pridalin.android.cardstackview.CardStackListener"));
			return handle;
		}

		/// <summary>
		/// Deletes the class global reference and zeroes the field, so a second Dispose does not
		/// delete it again. Only then does the base release the object handle.
		/// </summary>
		protected override void Dispose (bool disposing)
		{
			if (this.class_ref != IntPtr.Zero)
				JNIEnv.DeleteGlobalRef (this.class_ref);
			this.class_ref = IntPtr.Zero;
			base.Dispose (disposing);
		}

		public ICardStackListenerInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
		{
			// GetObjectClass returns a local reference that is valid only in the current native
			// frame. It is promoted to a global reference so it can be kept, and the local one is
			// deleted at once.
			IntPtr local_ref = JNIEnv.GetObjectClass (Handle);
			this.class_ref = JNIEnv.NewGlobalRef (local_ref);
			JNIEnv.DeleteLocalRef (local_ref);
		}

		/// <summary>
		/// Static cache for the delegate Java calls for onCardAppeared. Holding it in a static
		/// field keeps it reachable, so the native function pointer built from it stays valid.
		/// </summary>
		static Delegate? cb_onCardAppeared_Landroid_view_View_I;
#pragma warning disable 0169
		/// <summary>
		/// Reached only by name through the Register connector string, which is why the
		/// unused-member warning is disabled around it. It creates the wrapping delegate on the
		/// first request and returns the same one afterwards.
		/// </summary>
		static Delegate GetOnCardAppeared_Landroid_view_View_IHandler ()
		{
			if (cb_onCardAppeared_Landroid_view_View_I == null)
				cb_onCardAppeared_Landroid_view_View_I = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLI_V) n_OnCardAppeared_Landroid_view_View_I);
			return cb_onCardAppeared_Landroid_view_View_I;
		}

		/// <summary>
		/// Entry point when Java calls onCardAppeared on a managed implementation. DoNotTransfer is
		/// used because the incoming references belong to the JNI call, not to the wrappers. The
		/// null-forgiving operator relies on a managed peer existing for native__this.
		/// </summary>
		static void n_OnCardAppeared_Landroid_view_View_I (IntPtr jnienv, IntPtr native__this, IntPtr native_view, int position)
		{
			global::Com.Pridalin.Android.Cardstackview.ICardStackListener __this = global::Java.Lang.Object.GetObject<global::Com.Pridalin.Android.Cardstackview.ICardStackListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			global::Android.Views.View? view = global::Java.Lang.Object.GetObject<global::Android.Views.View> (native_view, JniHandleOwnership.DoNotTransfer);
			__this.OnCardAppeared (view, position);
		}
#pragma warning restore 0169

		/// <summary>
		/// Method id cached per instance; IntPtr.Zero means it has not been looked up yet.
		/// </summary>
		IntPtr id_onCardAppeared_Landroid_view_View_I;
		/// <summary>
		/// Calls the Java object's onCardAppeared. For a given view and position = 3, slot 0
		/// carries the view reference and slot 1 the int 3, in the order the descriptor lists them.
		/// </summary>
		public unsafe void OnCardAppeared (global::Android.Views.View? view, int position)
		{
			if (id_onCardAppeared_Landroid_view_View_I == IntPtr.Zero)
				id_onCardAppeared_Landroid_view_View_I = JNIEnv.GetMethodID (class_ref, "onCardAppeared", "(Landroid/view/View;I)V");
			JValue* __args = stackalloc JValue [2];
			__args [0] = new JValue (view);
			__args [1] = new JValue (position);
			JNIEnv.CallVoidMethod (Handle, id_onCardAppeared_Landroid_view_View_I, __args);
		}

		static Delegate? cb_onCardCanceled;
#pragma warning disable 0169
		/// <summary>
		/// Same lazy delegate cache as for onCardAppeared. The _JniMarshal_PP_V shape has only the
		/// env and this pointers, matching a void method with no Java arguments.
		/// </summary>
		static Delegate GetOnCardCanceledHandler ()
		{
			if (cb_onCardCanceled == null)
				cb_onCardCanceled = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_OnCardCanceled);
			return cb_onCardCanceled;
		}

		/// <summary>
		/// Only the JNI env and the Java this arrive, so nothing needs wrapping except the listener
		/// itself.
		/// </summary>
		static void n_OnCardCanceled (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Pridalin.Android.Cardstackview.ICardStackListener __this = global::Java.Lang.Object.GetObject<global::Com.Pridalin.Android.Cardstackview.ICardStackListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.OnCardCanceled ();
		}
#pragma warning restore 0169

		IntPtr id_onCardCanceled;
		/// <summary>
		/// No argument array is built: CallVoidMethod takes just the object and the method id,
		/// because onCardCanceled has no parameters.
		/// </summary>
		public unsafe void OnCardCanceled ()
		{
			if (id_onCardCanceled == IntPtr.Zero)
				id_onCardCanceled = JNIEnv.GetMethodID (class_ref, "onCardCanceled", "()V");
			JNIEnv.CallVoidMethod (Handle, id_onCardCanceled);
		}

		static Delegate? cb_onCardDisappeared_Landroid_view_View_I;
#pragma warning disable 0169
		static Delegate GetOnCardDisappeared_Landroid_view_View_IHandler ()
		{
			if (cb_onCardDisappeared_Landroid_view_View_I == null)
				cb_onCardDisappeared_Landroid_view_View_I = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLI_V) n_OnCardDisappeared_Landroid_view_View_I);
			return cb_onCardDisappeared_Landroid_view_View_I;
		}

		/// <summary>
		/// Follows the same path as onCardAppeared. If Java passes a null View, GetObject yields
		/// null and the listener receives null.
		/// </summary>
		static void n_OnCardDisappeared_Landroid_view_View_I (IntPtr jnienv, IntPtr native__this, IntPtr native_view, int position)
		{
			global::Com.Pridalin.Android.Cardstackview.ICardStackListener __this = global::Java.Lang.Object.GetObject<global::Com.Pridalin.Android.Cardstackview.ICardStackListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			global::Android.Views.View? view = global::Java.Lang.Object.GetObject<global::Android.Views.View> (native_view, JniHandleOwnership.DoNotTransfer);
			__this.OnCardDisappeared (view, position);
		}
#pragma warning restore 0169

		IntPtr id_onCardDisappeared_Landroid_view_View_I;
		/// <summary>
		/// Packs the view into slot 0 and the position into slot 1, matching the same (View, int)
		/// descriptor as onCardAppeared.
		/// </summary>
		public unsafe void OnCardDisappeared (global::Android.Views.View? view, int position)
		{
			if (id_onCardDisappeared_Landroid_view_View_I == IntPtr.Zero)
				id_onCardDisappeared_Landroid_view_View_I = JNIEnv.GetMethodID (class_ref, "onCardDisappeared", "(Landroid/view/View;I)V");
			JValue* __args = stackalloc JValue [2];
			__args [0] = new JValue (view);
			__args [1] = new JValue (position);
			JNIEnv.CallVoidMethod (Handle, id_onCardDisappeared_Landroid_view_View_I, __args);
		}

		static Delegate? cb_onCardDragging_Lcom_pridalin_android_cardstackview_Direction_F;
#pragma warning disable 0169
		/// <summary>
		/// The PPLF marshal shape carries the env, this, one object reference and one float,
		/// matching the (Direction, float) descriptor.
		/// </summary>
		static Delegate GetOnCardDragging_Lcom_pridalin_android_cardstackview_Direction_FHandler ()
		{
			if (cb_onCardDragging_Lcom_pridalin_android_cardstackview_Direction_F == null)
				cb_onCardDragging_Lcom_pridalin_android_cardstackview_Direction_F = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLF_V) n_OnCardDragging_Lcom_pridalin_android_cardstackview_Direction_F);
			return cb_onCardDragging_Lcom_pridalin_android_cardstackview_Direction_F;
		}

		/// <summary>
		/// The Direction arrives as a handle and is wrapped without taking ownership. ratio is
		/// passed through as the raw float Java sent.
		/// </summary>
		static void n_OnCardDragging_Lcom_pridalin_android_cardstackview_Direction_F (IntPtr jnienv, IntPtr native__this, IntPtr native_direction, float ratio)
		{
			global::Com.Pridalin.Android.Cardstackview.ICardStackListener __this = global::Java.Lang.Object.GetObject<global::Com.Pridalin.Android.Cardstackview.ICardStackListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			global::Com.Pridalin.Android.Cardstackview.Direction? direction = global::Java.Lang.Object.GetObject<global::Com.Pridalin.Android.Cardstackview.Direction> (native_direction, JniHandleOwnership.DoNotTransfer);
			__this.OnCardDragging (direction, ratio);
		}
#pragma warning restore 0169

		IntPtr id_onCardDragging_Lcom_pridalin_android_cardstackview_Direction_F;
		/// <summary>
		/// Slot 0 holds the Direction reference and slot 1 the float ratio, as the descriptor's
		/// L...;F order requires.
		/// </summary>
		public unsafe void OnCardDragging (global::Com.Pridalin.Android.Cardstackview.Direction? direction, float ratio)
		{
			if (id_onCardDragging_Lcom_pridalin_android_cardstackview_Direction_F == IntPtr.Zero)
				id_onCardDragging_Lcom_pridalin_android_cardstackview_Direction_F = JNIEnv.GetMethodID (class_ref, "onCardDragging", "(Lcom/pridalin/android/cardstackview/Direction;F)V");
			JValue* __args = stackalloc JValue [2];
			__args [0] = new JValue (direction);
			__args [1] = new JValue (ratio);
			JNIEnv.CallVoidMethod (Handle, id_onCardDragging_Lcom_pridalin_android_cardstackview_Direction_F, __args);
		}

		static Delegate? cb_onCardRewound;
#pragma warning disable 0169
		static Delegate GetOnCardRewoundHandler ()
		{
			if (cb_onCardRewound == null)
				cb_onCardRewound = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_OnCardRewound);
			return cb_onCardRewound;
		}

		/// <summary>
		/// Like n_OnCardCanceled, this only resolves the listener and forwards a call that has no
		/// arguments.
		/// </summary>
		static void n_OnCardRewound (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Pridalin.Android.Cardstackview.ICardStackListener __this = global::Java.Lang.Object.GetObject<global::Com.Pridalin.Android.Cardstackview.ICardStackListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.OnCardRewound ();
		}
#pragma warning restore 0169

		IntPtr id_onCardRewound;
		/// <summary>
		/// Like OnCardCanceled, this issues a void call with no arguments through the per-instance
		/// cached id.
		/// </summary>
		public unsafe void OnCardRewound ()
		{
			if (id_onCardRewound == IntPtr.Zero)
				id_onCardRewound = JNIEnv.GetMethodID (class_ref, "onCardRewound", "()V");
			JNIEnv.CallVoidMethod (Handle, id_onCardRewound);
		}

		static Delegate? cb_onCardSwiped_Lcom_pridalin_android_cardstackview_Direction_;
#pragma warning disable 0169
		static Delegate GetOnCardSwiped_Lcom_pridalin_android_cardstackview_Direction_Handler ()
		{
			if (cb_onCardSwiped_Lcom_pridalin_android_cardstackview_Direction_ == null)
				cb_onCardSwiped_Lcom_pridalin_android_cardstackview_Direction_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_OnCardSwiped_Lcom_pridalin_android_cardstackview_Direction_);
			return cb_onCardSwiped_Lcom_pridalin_android_cardstackview_Direction_;
		}

		/// <summary>
		/// The single Direction handle is wrapped with DoNotTransfer and passed to the listener.
		/// </summary>
		static void n_OnCardSwiped_Lcom_pridalin_android_cardstackview_Direction_ (IntPtr jnienv, IntPtr native__this, IntPtr native_direction)
		{
			global::Com.Pridalin.Android.Cardstackview.ICardStackListener __this = global::Java.Lang.Object.GetObject<global::Com.Pridalin.Android.Cardstackview.ICardStackListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			global::Com.Pridalin.Android.Cardstackview.Direction? direction = global::Java.Lang.Object.GetObject<global::Com.Pridalin.Android.Cardstackview.Direction> (native_direction, JniHandleOwnership.DoNotTransfer);
			__this.OnCardSwiped (direction);
		}
#pragma warning restore 0169

		IntPtr id_onCardSwiped_Lcom_pridalin_android_cardstackview_Direction_;
		/// <summary>
		/// A single argument slot for the Direction, matching
		/// (Lcom/pridalin/android/cardstackview/Direction;)V.
		/// </summary>
		public unsafe void OnCardSwiped (global::Com.Pridalin.Android.Cardstackview.Direction? direction)
		{
			if (id_onCardSwiped_Lcom_pridalin_android_cardstackview_Direction_ == IntPtr.Zero)
				id_onCardSwiped_Lcom_pridalin_android_cardstackview_Direction_ = JNIEnv.GetMethodID (class_ref, "onCardSwiped", "(Lcom/pridalin/android/cardstackview/Direction;)V");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (direction);
			JNIEnv.CallVoidMethod (Handle, id_onCardSwiped_Lcom_pridalin_android_cardstackview_Direction_, __args);
		}

		/// <summary>
		/// The invoker's own member table, mapping the same Java class name to the invoker type. It
		/// supplies java_class_ref for Validate and the ThresholdType below.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/pridalin/android/cardstackview/CardStackListener", typeof (ICardStackListenerInvoker));

		/// <summary>
		/// The interface class as resolved by _members, shared by every invoker, unlike the
		/// per-instance class_ref of the concrete object.
		/// </summary>
		static IntPtr java_class_ref {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// Reports the per-instance class_ref, which is the wrapped object's actual class, rather
		/// than the interface class.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}
	}
}
