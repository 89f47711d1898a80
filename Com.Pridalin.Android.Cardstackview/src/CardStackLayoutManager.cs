/*
 * Exposes a Java RecyclerView layout manager for card stacks to C# by forwarding each member
 * across JNI to the matching Java method. Calls from C# go through the shared _members table,
 * which finds a Java method by its name-and-signature string and invokes it on the Java object
 * that this wrapper's Handle points to. Calls from Java into a managed subclass come back through
 * the static n_ callbacks, which look up the managed peer and run the C# member, which may be an
 * override. The cb_ fields cache the delegates the runtime registers for those callbacks. A Java
 * handle must be in place before other members are used, because every invocation targets it.
 */
using System;
using System.Collections.Generic;
using Android.Runtime;
using Java.Interop;

namespace Com.Pridalin.Android.Cardstackview {
	/// <summary>
	/// DoNotGenerateAcw=true tells the Android build not to emit a Java callable wrapper for this
	/// type, because the named Java class already exists. The registered name ties this managed
	/// type to that Java class so lookups work in both directions.
	/// </summary>
	[global::Android.Runtime.RegisterAttribute("com/pridalin/android/cardstackview/CardStackLayoutManager", DoNotGenerateAcw=true)]
	public class CardStackLayoutManager : global::AndroidX.RecyclerView.Widget.RecyclerView.LayoutManager {
		/// <summary>
		/// JNI class reference for the Java class, taken from the peer type that _members resolved;
		/// the base class reaches it through ThresholdClass.
		/// </summary>
		internal static new IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		/// <summary>
		/// Gives the base Java.Lang.Object machinery this type's member table, so calls made
		/// through it resolve against this Java class rather than the base LayoutManager class.
		/// </summary>
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// ThresholdClass and ThresholdType give the runtime the Java class and managed type this
		/// wrapper declares. The runtime compares an instance's actual type against them to tell a
		/// plain instance from a managed subclass.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		/// <summary>
		/// Managed type registered in _members, which is CardStackLayoutManager itself. It is
		/// paired with ThresholdClass for the runtime's type checks.
		/// </summary>
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Used by the runtime to wrap a Java object that already exists, such as one returned from
		/// a Java call. The argument j says whether this wrapper takes over the reference i or
		/// leaves it to the caller.
		/// </summary>
		protected CardStackLayoutManager (IntPtr i, global::Android.Runtime.JniHandleOwnership j) : base (i, j) { }

		/// <summary>
		/// Creates a new Java CardStackLayoutManager with the given context and binds this wrapper
		/// to it. Chaining to base with IntPtr.Zero leaves the handle empty, so the body can build
		/// the Java object itself.
		/// </summary>
		[global::Android.Runtime.RegisterAttribute (".ctor", "(Landroid/content/Context;)V", "")]
		public unsafe CardStackLayoutManager (global::Android.Content.Context p0) : base (IntPtr.Zero, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)
		{
			// A non-zero handle here means the Java object already exists and the runtime is
			// attaching this managed peer to it. Building a second Java instance must then be
			// skipped, or the peer would point at the wrong object.
			if (((global::Java.Lang.Object) this).Handle != IntPtr.Zero)
				return;

			try {
				// The argument block is stackalloc'd and lives only for this call, which is why
				// the constructor is marked unsafe. Nothing in it may be kept after the method
				// returns.
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [1];
				__args [0] = new global::Java.Interop.JniArgumentValue (p0 == null ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				// Passing the runtime type rather than typeof(CardStackLayoutManager) lets a
				// managed subclass get an instance of its own Java counterpart. The signature
				// string picks the Java constructor that takes a Context.
				var __r = _members.InstanceMethods.StartCreateInstance ("(Landroid/content/Context;)V", ((object) this).GetType (), __args);
				// TransferLocalRef makes this wrapper take ownership of the new local reference,
				// so nothing else may delete it. Registering the handle between the start and
				// finish steps lets FinishCreateInstance find this wrapper as the peer of the new
				// object.
				SetHandle (__r.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
				// Completes construction with the same signature string and arguments as
				// StartCreateInstance. The two strings must match, or the steps would refer to
				// different Java constructors.
				_members.InstanceMethods.FinishCreateInstance ("(Landroid/content/Context;)V", this, __args);
			} finally {
				// Keeps the context reachable until the JNI calls finish, because __args holds
				// only its raw handle. The finally block runs this even when construction throws.
				global::System.GC.KeepAlive (p0);
			}
		}


		/// <summary>
		/// Builds the Java object the same way as the Context-only constructor. The signature here
		/// selects the Java constructor that also takes a CardStackListener, and that constructor
		/// is the only place in this class where a listener is supplied.
		/// </summary>
		[global::Android.Runtime.RegisterAttribute (".ctor", "(Landroid/content/Context;Lcom/pridalin/android/cardstackview/CardStackListener;)V", "")]
		public unsafe CardStackLayoutManager (global::Android.Content.Context p0, global::Com.Pridalin.Android.Cardstackview.ICardStackListener p1) : base (IntPtr.Zero, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)
		{
			if (((global::Java.Lang.Object) this).Handle != IntPtr.Zero)
				return;

			try {
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [2];
				__args [0] = new global::Java.Interop.JniArgumentValue (p0 == null ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				// The listener interface is cast to Java.Lang.Object to reach its handle. An
				// implementation that does not derive from Java.Lang.Object throws
				// InvalidCastException here, before any Java object is created.
				__args [1] = new global::Java.Interop.JniArgumentValue (p1 == null ? IntPtr.Zero : ((global::Java.Lang.Object) p1).Handle);
				var __r = _members.InstanceMethods.StartCreateInstance ("(Landroid/content/Context;Lcom/pridalin/android/cardstackview/CardStackListener;)V", ((object) this).GetType (), __args);
				SetHandle (__r.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("(Landroid/content/Context;Lcom/pridalin/android/cardstackview/CardStackListener;)V", this, __args);
			} finally {
				global::System.GC.KeepAlive (p0);
				// Both arguments are kept alive past the calls, because __args carries only their
				// raw handles and not references the collector can see.
				global::System.GC.KeepAlive (p1);
			}
		}


		/// <summary>
		/// Delegate for the Java-to-managed getCardStackListener callback, created on first request
		/// and then reused.
		/// </summary>
		static Delegate? cb_getCardStackListener;
#pragma warning disable 0169
		/// <summary>
		/// Named as the third argument of the getter's RegisterAttribute, which is how the runtime
		/// finds it when it registers native methods for a managed subclass.
		/// JNINativeWrapper.CreateDelegate wraps n_GetCardStackListener in the runtime's handling
		/// for calls that arrive from Java.
		/// </summary>
		static Delegate GetGetCardStackListenerHandler ()
		{
			if (cb_getCardStackListener == null)
				cb_getCardStackListener = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetCardStackListener);
			return cb_getCardStackListener;
		}

		/// <summary>
		/// Entry point when Java calls getCardStackListener on an object whose managed peer is this
		/// type or a subclass. It reads the C# property, so an override of CardStackListener takes
		/// effect for Java callers too.
		/// </summary>
		static IntPtr n_GetCardStackListener (IntPtr jnienv, IntPtr native__this)
		{
			// Uses DoNotTransfer because native__this belongs to the JNI caller and must not be
			// released by the managed side.
			global::Com.Pridalin.Android.Cardstackview.CardStackLayoutManager __this = global::Java.Lang.Object.GetObject<global::Com.Pridalin.Android.Cardstackview.CardStackLayoutManager> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)!;
			// Converts the managed result into a new local reference that the Java caller then
			// owns.
			return JNIEnv.ToLocalJniHandle (__this.CardStackListener);
		}
#pragma warning restore 0169

		/// <summary>
		/// Listener held by the Java object. It is read-only here, so it can be set only through
		/// the two-argument constructor shown above.
		/// </summary>
		public virtual unsafe global::Com.Pridalin.Android.Cardstackview.ICardStackListener? CardStackListener {
			[global::Android.Runtime.RegisterAttribute ("getCardStackListener", "()Lcom/pridalin/android/cardstackview/CardStackListener;", "GetGetCardStackListenerHandler")]
			get {
				const string __id = "getCardStackListener.()Lcom/pridalin/android/cardstackview/CardStackListener;";
				// The Java call returns a local reference. TransferLocalRef lets GetObject take it
				// over and release it, and GetObject returns the existing managed wrapper for that
				// Java object when there is one, or null for a Java null.
				return global::Java.Lang.Object.GetObject<global::Com.Pridalin.Android.Cardstackview.ICardStackListener> (_members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null).Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
			}
		}


		/// <summary>
		/// Delegate cache for the getCardStackSetting callback, created lazily in the same way as
		/// the listener's.
		/// </summary>
		static Delegate? cb_getCardStackSetting;
#pragma warning disable 0169
		static Delegate GetGetCardStackSettingHandler ()
		{
			if (cb_getCardStackSetting == null)
				cb_getCardStackSetting = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetCardStackSetting);
			return cb_getCardStackSetting;
		}

		/// <summary>
		/// Java-side entry for getCardStackSetting. It looks up the managed peer, reads its
		/// CardStackSetting property, and returns the result as a new local reference.
		/// </summary>
		static IntPtr n_GetCardStackSetting (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Pridalin.Android.Cardstackview.CardStackLayoutManager __this = global::Java.Lang.Object.GetObject<global::Com.Pridalin.Android.Cardstackview.CardStackLayoutManager> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)!;
			return JNIEnv.ToLocalJniHandle (__this.CardStackSetting);
		}
#pragma warning restore 0169

		/// <summary>
		/// Setting object held by the Java object. This wrapper keeps none of the configured values
		/// in fields of its own, so every read crosses to Java.
		/// </summary>
		public virtual unsafe global::Com.Pridalin.Android.CardStackView.Internal.CardStackSetting? CardStackSetting {
			[global::Android.Runtime.RegisterAttribute ("getCardStackSetting", "()Lcom/pridalin/android/cardstackview/internal/CardStackSetting;", "GetGetCardStackSettingHandler")]
			get {
				const string __id = "getCardStackSetting.()Lcom/pridalin/android/cardstackview/internal/CardStackSetting;";
				// Reads through a virtual Java call each time, so the result reflects the Java
				// object's current state rather than a value cached on the C# side.
				return global::Java.Lang.Object.GetObject<global::Com.Pridalin.Android.CardStackView.Internal.CardStackSetting> (_members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null).Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
			}
		}


		/// <summary>
		/// Delegate cache for the getCardStackState callback, created on first request.
		/// </summary>
		static Delegate? cb_getCardStackState;
#pragma warning disable 0169
		static Delegate GetGetCardStackStateHandler ()
		{
			if (cb_getCardStackState == null)
				cb_getCardStackState = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetCardStackState);
			return cb_getCardStackState;
		}

		/// <summary>
		/// Java-side entry for getCardStackState. It runs the managed property, which may be
		/// overridden, and hands Java a new local reference to the result.
		/// </summary>
		static IntPtr n_GetCardStackState (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Pridalin.Android.Cardstackview.CardStackLayoutManager __this = global::Java.Lang.Object.GetObject<global::Com.Pridalin.Android.Cardstackview.CardStackLayoutManager> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)!;
			return JNIEnv.ToLocalJniHandle (__this.CardStackState);
		}
#pragma warning restore 0169

		/// <summary>
		/// State object held by the Java object, fetched fresh through JNI on each access.
		/// </summary>
		public virtual unsafe global::Com.Pridalin.Android.CardStackView.Internal.CardStackState? CardStackState {
			[global::Android.Runtime.RegisterAttribute ("getCardStackState", "()Lcom/pridalin/android/cardstackview/internal/CardStackState;", "GetGetCardStackStateHandler")]
			get {
				const string __id = "getCardStackState.()Lcom/pridalin/android/cardstackview/internal/CardStackState;";
				// GetObject takes ownership of the returned local reference and reuses any
				// existing wrapper for the same Java object.
				return global::Java.Lang.Object.GetObject<global::Com.Pridalin.Android.CardStackView.Internal.CardStackState> (_members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null).Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
			}
		}


		/// <summary>
		/// Delegate cache for the getTopPosition callback. Its Func returns int because primitive
		/// values cross JNI directly and need no reference handling.
		/// </summary>
		static Delegate? cb_getTopPosition;
#pragma warning disable 0169
		static Delegate GetGetTopPositionHandler ()
		{
			if (cb_getTopPosition == null)
				cb_getTopPosition = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_GetTopPosition);
			return cb_getTopPosition;
		}

		/// <summary>
		/// Returns the C# TopPosition value straight to Java, with no handle conversion because the
		/// value is an int.
		/// </summary>
		static int n_GetTopPosition (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Pridalin.Android.Cardstackview.CardStackLayoutManager __this = global::Java.Lang.Object.GetObject<global::Com.Pridalin.Android.Cardstackview.CardStackLayoutManager> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)!;
			return __this.TopPosition;
		}
#pragma warning restore 0169

		/// <summary>
		/// Delegate cache for the setTopPosition callback. The Action carries the int argument and
		/// has no return value.
		/// </summary>
		static Delegate? cb_setTopPosition_I;
#pragma warning disable 0169
		static Delegate GetSetTopPosition_IHandler ()
		{
			if (cb_setTopPosition_I == null)
				cb_setTopPosition_I = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int>) n_SetTopPosition_I);
			return cb_setTopPosition_I;
		}

		/// <summary>
		/// Called when Java invokes setTopPosition. Assigning the C# property lets a managed
		/// override of the setter see writes that originate on the Java side.
		/// </summary>
		static void n_SetTopPosition_I (IntPtr jnienv, IntPtr native__this, int topPosition)
		{
			global::Com.Pridalin.Android.Cardstackview.CardStackLayoutManager __this = global::Java.Lang.Object.GetObject<global::Com.Pridalin.Android.Cardstackview.CardStackLayoutManager> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)!;
			__this.TopPosition = topPosition;
		}
#pragma warning restore 0169

		/// <summary>
		/// Top position stored on the Java object and read and written through getTopPosition and
		/// setTopPosition. Each get or set is one JNI call.
		/// </summary>
		public virtual unsafe int TopPosition {
			[global::Android.Runtime.RegisterAttribute ("getTopPosition", "()I", "GetGetTopPositionHandler")]
			get {
				const string __id = "getTopPosition.()I";
				// The call dispatches through _members. For a managed subclass that overrides this
				// getter and calls base, the runtime uses the threshold type to reach the Java
				// method instead of looping back through n_GetTopPosition.
				return _members.InstanceMethods.InvokeVirtualInt32Method (__id, this, null);
			}
			// The setter has its own registration, so Java can reach a managed override of it
			// through n_SetTopPosition_I.
			[global::Android.Runtime.RegisterAttribute ("setTopPosition", "(I)V", "GetSetTopPosition_IHandler")]
			set {
				const string __id = "setTopPosition.(I)V";
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [1];
				// For example, setting TopPosition to 3 places the int 3 in the single argument
				// slot and calls setTopPosition with it. The (I)V in the id means one int
				// parameter and a void return.
				__args [0] = new global::Java.Interop.JniArgumentValue (value);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			}
		}


		/// <summary>
		/// Delegate cache for the getTopView callback, created on first request.
		/// </summary>
		static Delegate? cb_getTopView;
#pragma warning disable 0169
		static Delegate GetGetTopViewHandler ()
		{
			if (cb_getTopView == null)
				cb_getTopView = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetTopView);
			return cb_getTopView;
		}

		/// <summary>
		/// Java-side entry for getTopView. It returns the managed property's view as a new local
		/// reference.
		/// </summary>
		static IntPtr n_GetTopView (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Pridalin.Android.Cardstackview.CardStackLayoutManager __this = global::Java.Lang.Object.GetObject<global::Com.Pridalin.Android.Cardstackview.CardStackLayoutManager> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)!;
			return JNIEnv.ToLocalJniHandle (__this.TopView);
		}
#pragma warning restore 0169

		/// <summary>
		/// View that the Java object reports for its top position. It is null when Java returns
		/// null, and repeated reads for the same Java view give the same managed wrapper.
		/// </summary>
		public virtual unsafe global::Android.Views.View? TopView {
			[global::Android.Runtime.RegisterAttribute ("getTopView", "()Landroid/view/View;", "GetGetTopViewHandler")]
			get {
				const string __id = "getTopView.()Landroid/view/View;";
				// The local reference from the Java call is handed to GetObject, which releases it
				// after wrapping.
				return global::Java.Lang.Object.GetObject<global::Android.Views.View> (_members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null).Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
			}
		}


		/// <summary>
		/// Delegate cache for the computeScrollVectorForPosition callback. The Func takes the int
		/// position and returns a reference.
		/// </summary>
		static Delegate? cb_computeScrollVectorForPosition_I;
#pragma warning disable 0169
		static Delegate GetComputeScrollVectorForPosition_IHandler ()
		{
			if (cb_computeScrollVectorForPosition_I == null)
				cb_computeScrollVectorForPosition_I = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int, IntPtr>) n_ComputeScrollVectorForPosition_I);
			return cb_computeScrollVectorForPosition_I;
		}

		/// <summary>
		/// Java-side entry for computeScrollVectorForPosition. It passes targetPosition unchanged
		/// to the C# method, so an override can compute its own vector.
		/// </summary>
		static IntPtr n_ComputeScrollVectorForPosition_I (IntPtr jnienv, IntPtr native__this, int targetPosition)
		{
			global::Com.Pridalin.Android.Cardstackview.CardStackLayoutManager __this = global::Java.Lang.Object.GetObject<global::Com.Pridalin.Android.Cardstackview.CardStackLayoutManager> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)!;
			return JNIEnv.ToLocalJniHandle (__this.ComputeScrollVectorForPosition (targetPosition));
		}
#pragma warning restore 0169

		/// <summary>
		/// Asks the Java object for a scroll vector toward adapter position p0 and returns it as a
		/// PointF. The id pairs the Java method name with its signature: an int in and a PointF
		/// out.
		/// </summary>
		[global::Android.Runtime.RegisterAttribute ("computeScrollVectorForPosition", "(I)Landroid/graphics/PointF;", "GetComputeScrollVectorForPosition_IHandler")]
		public virtual unsafe global::Android.Graphics.PointF? ComputeScrollVectorForPosition (int p0)
		{
			const string __id = "computeScrollVectorForPosition.(I)Landroid/graphics/PointF;";
			global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [1];
			__args [0] = new global::Java.Interop.JniArgumentValue (p0);
			// The returned PointF reference is owned by this call and is passed to GetObject with
			// TransferLocalRef, so it is not leaked.
			return global::Java.Lang.Object.GetObject<global::Android.Graphics.PointF> (_members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args).Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
		}

		/// <summary>
		/// Delegate cache for the generateDefaultLayoutParams callback.
		/// </summary>
		static Delegate? cb_generateDefaultLayoutParams;
#pragma warning disable 0169
		static Delegate GetGenerateDefaultLayoutParamsHandler ()
		{
			if (cb_generateDefaultLayoutParams == null)
				cb_generateDefaultLayoutParams = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GenerateDefaultLayoutParams);
			return cb_generateDefaultLayoutParams;
		}

		/// <summary>
		/// Java-side entry for generateDefaultLayoutParams. It runs the C# override chain and
		/// returns the params as a new local reference.
		/// </summary>
		static IntPtr n_GenerateDefaultLayoutParams (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Pridalin.Android.Cardstackview.CardStackLayoutManager __this = global::Java.Lang.Object.GetObject<global::Com.Pridalin.Android.Cardstackview.CardStackLayoutManager> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)!;
			return JNIEnv.ToLocalJniHandle (__this.GenerateDefaultLayoutParams ());
		}
#pragma warning restore 0169

		/// <summary>
		/// Overrides the abstract RecyclerView.LayoutManager method that RecyclerView calls to
		/// create layout params for child views. Here the Java class's own implementation supplies
		/// the object.
		/// </summary>
		[global::Android.Runtime.RegisterAttribute ("generateDefaultLayoutParams", "()Landroidx/recyclerview/widget/RecyclerView$LayoutParams;", "GetGenerateDefaultLayoutParamsHandler")]
		public override unsafe global::AndroidX.RecyclerView.Widget.RecyclerView.LayoutParams? GenerateDefaultLayoutParams ()
		{
			const string __id = "generateDefaultLayoutParams.()Landroidx/recyclerview/widget/RecyclerView$LayoutParams;";
			// The override calls Java rather than building params in C#, so changing the defaults
			// means overriding this method in a subclass.
			return global::Java.Lang.Object.GetObject<global::AndroidX.RecyclerView.Widget.RecyclerView.LayoutParams> (_members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null).Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
		}

		/// <summary>
		/// Delegate cache for the setCanScrollHorizontal callback. Its Action takes a bool for the
		/// JNI boolean argument.
		/// </summary>
		static Delegate? cb_setCanScrollHorizontal_Z;
#pragma warning disable 0169
		static Delegate GetSetCanScrollHorizontal_ZHandler ()
		{
			if (cb_setCanScrollHorizontal_Z == null)
				cb_setCanScrollHorizontal_Z = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, bool>) n_SetCanScrollHorizontal_Z);
			return cb_setCanScrollHorizontal_Z;
		}

		/// <summary>
		/// Java-side entry for setCanScrollHorizontal. It forwards the flag to the C# method, which
		/// may be overridden.
		/// </summary>
		static void n_SetCanScrollHorizontal_Z (IntPtr jnienv, IntPtr native__this, bool canScrollHorizontal)
		{
			global::Com.Pridalin.Android.Cardstackview.CardStackLayoutManager __this = global::Java.Lang.Object.GetObject<global::Com.Pridalin.Android.Cardstackview.CardStackLayoutManager> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)!;
			__this.SetCanScrollHorizontal (canScrollHorizontal);
		}
#pragma warning restore 0169

		/// <summary>
		/// Passes a flag to Java's setCanScrollHorizontal. Z in the signature is the JNI code for
		/// boolean, so p0 travels as a jboolean.
		/// </summary>
		[global::Android.Runtime.RegisterAttribute ("setCanScrollHorizontal", "(Z)V", "GetSetCanScrollHorizontal_ZHandler")]
		public virtual unsafe void SetCanScrollHorizontal (bool p0)
		{
			const string __id = "setCanScrollHorizontal.(Z)V";
			global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [1];
			__args [0] = new global::Java.Interop.JniArgumentValue (p0);
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
		}

		/// <summary>
		/// Delegate cache for the setCanScrollVertical callback.
		/// </summary>
		static Delegate? cb_setCanScrollVertical_Z;
#pragma warning disable 0169
		static Delegate GetSetCanScrollVertical_ZHandler ()
		{
			if (cb_setCanScrollVertical_Z == null)
				cb_setCanScrollVertical_Z = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, bool>) n_SetCanScrollVertical_Z);
			return cb_setCanScrollVertical_Z;
		}

		/// <summary>
		/// Java-side entry for setCanScrollVertical. It forwards the flag to the C# method.
		/// </summary>
		static void n_SetCanScrollVertical_Z (IntPtr jnienv, IntPtr native__this, bool canScrollVertical)
		{
			global::Com.Pridalin.Android.Cardstackview.CardStackLayoutManager __this = global::Java.Lang.Object.GetObject<global::Com.Pridalin.Android.Cardstackview.CardStackLayoutManager> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)!;
			__this.SetCanScrollVertical (canScrollVertical);
		}
#pragma warning restore 0169

		/// <summary>
		/// Passes a flag to Java's setCanScrollVertical as a JNI boolean, in the same way as
		/// SetCanScrollHorizontal.
		/// </summary>
		[global::Android.Runtime.RegisterAttribute ("setCanScrollVertical", "(Z)V", "GetSetCanScrollVertical_ZHandler")]
		public virtual unsafe void SetCanScrollVertical (bool p0)
		{
			const string __id = "setCanScrollVertical.(Z)V";
			global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [1];
			__args [0] = new global::Java.Interop.JniArgumentValue (p0);
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
		}

		/// <summary>
		/// Delegate cache for the setDirections callback. The list arrives as a raw reference
		/// argument.
		/// </summary>
		static Delegate? cb_setDirections_Ljava_util_List_;
#pragma warning disable 0169
		static Delegate GetSetDirections_Ljava_util_List_Handler ()
		{
			if (cb_setDirections_Ljava_util_List_ == null)
				cb_setDirections_Ljava_util_List_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetDirections_Ljava_util_List_);
			return cb_setDirections_Ljava_util_List_;
		}

		/// <summary>
		/// Java-side entry for setDirections. It wraps the incoming Java list before calling the C#
		/// method.
		/// </summary>
		static void n_SetDirections_Ljava_util_List_ (IntPtr jnienv, IntPtr native__this, IntPtr native_directions)
		{
			global::Com.Pridalin.Android.Cardstackview.CardStackLayoutManager __this = global::Java.Lang.Object.GetObject<global::Com.Pridalin.Android.Cardstackview.CardStackLayoutManager> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)!;
			// FromJniHandle with DoNotTransfer wraps the caller's Java list without taking
			// ownership of its reference.
			global::System.Collections.Generic.IList<global::Com.Pridalin.Android.Cardstackview.Direction>? directions = global::Android.Runtime.JavaList<global::Com.Pridalin.Android.Cardstackview.Direction>.FromJniHandle (native_directions, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			__this.SetDirections (directions);
		}
#pragma warning restore 0169

		/// <summary>
		/// Hands a list of Direction values to Java's setDirections as a java.util.List. Unlike the
		/// object setters below, this one converts its argument and owns the resulting reference.
		/// </summary>
		[global::Android.Runtime.RegisterAttribute ("setDirections", "(Ljava/util/List;)V", "GetSetDirections_Ljava_util_List_Handler")]
		public virtual unsafe void SetDirections (global::System.Collections.Generic.IList<global::Com.Pridalin.Android.Cardstackview.Direction>? p0)
		{
			const string __id = "setDirections.(Ljava/util/List;)V";
			// Produces a local reference to a Java list for p0. This method owns that reference
			// and must release it.
			IntPtr native_p0 = global::Android.Runtime.JavaList<global::Com.Pridalin.Android.Cardstackview.Direction>.ToLocalJniHandle (p0);
			try {
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [1];
				__args [0] = new global::Java.Interop.JniArgumentValue (native_p0);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				// Deletes the local reference in finally, so it is freed even when the Java call
				// throws. Without this step every call would leave one local reference behind.
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_p0);
				// Keeps the managed list reachable until the call has finished with the Java list
				// that was built from it.
				global::System.GC.KeepAlive (p0);
			}
		}

		/// <summary>
		/// Delegate cache for the setMaxDegree callback. Its Action takes a float argument.
		/// </summary>
		static Delegate? cb_setMaxDegree_F;
#pragma warning disable 0169
		static Delegate GetSetMaxDegree_FHandler ()
		{
			if (cb_setMaxDegree_F == null)
				cb_setMaxDegree_F = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, float>) n_SetMaxDegree_F);
			return cb_setMaxDegree_F;
		}

		/// <summary>
		/// Java-side entry for setMaxDegree. It forwards the float to the C# method.
		/// </summary>
		static void n_SetMaxDegree_F (IntPtr jnienv, IntPtr native__this, float maxDegree)
		{
			global::Com.Pridalin.Android.Cardstackview.CardStackLayoutManager __this = global::Java.Lang.Object.GetObject<global::Com.Pridalin.Android.Cardstackview.CardStackLayoutManager> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)!;
			__this.SetMaxDegree (maxDegree);
		}
#pragma warning restore 0169

		/// <summary>
		/// Sends p0 to Java's setMaxDegree. F marks a float parameter, so the value crosses as a
		/// 32-bit JNI float without conversion.
		/// </summary>
		[global::Android.Runtime.RegisterAttribute ("setMaxDegree", "(F)V", "GetSetMaxDegree_FHandler")]
		public virtual unsafe void SetMaxDegree (float p0)
		{
			const string __id = "setMaxDegree.(F)V";
			global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [1];
			__args [0] = new global::Java.Interop.JniArgumentValue (p0);
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
		}

		/// <summary>
		/// Delegate cache for the setOverlayInterpolator callback.
		/// </summary>
		static Delegate? cb_setOverlayInterpolator_Landroid_view_animation_Interpolator_;
#pragma warning disable 0169
		static Delegate GetSetOverlayInterpolator_Landroid_view_animation_Interpolator_Handler ()
		{
			if (cb_setOverlayInterpolator_Landroid_view_animation_Interpolator_ == null)
				cb_setOverlayInterpolator_Landroid_view_animation_Interpolator_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetOverlayInterpolator_Landroid_view_animation_Interpolator_);
			return cb_setOverlayInterpolator_Landroid_view_animation_Interpolator_;
		}

		static void n_SetOverlayInterpolator_Landroid_view_animation_Interpolator_ (IntPtr jnienv, IntPtr native__this, IntPtr native_overlayInterpolator)
		{
			global::Com.Pridalin.Android.Cardstackview.CardStackLayoutManager __this = global::Java.Lang.Object.GetObject<global::Com.Pridalin.Android.Cardstackview.CardStackLayoutManager> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)!;
			// The interpolator arrives as a borrowed reference (DoNotTransfer) and is wrapped as
			// IInterpolator before the C# method, or its override, sees it.
			global::Android.Views.Animations.IInterpolator? overlayInterpolator = global::Java.Lang.Object.GetObject<global::Android.Views.Animations.IInterpolator> (native_overlayInterpolator, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			__this.SetOverlayInterpolator (overlayInterpolator);
		}
#pragma warning restore 0169

		/// <summary>
		/// Sends an interpolator to Java's setOverlayInterpolator. A null argument is sent as a
		/// zero handle.
		/// </summary>
		[global::Android.Runtime.RegisterAttribute ("setOverlayInterpolator", "(Landroid/view/animation/Interpolator;)V", "GetSetOverlayInterpolator_Landroid_view_animation_Interpolator_Handler")]
		public virtual unsafe void SetOverlayInterpolator (global::Android.Views.Animations.IInterpolator? p0)
		{
			const string __id = "setOverlayInterpolator.(Landroid/view/animation/Interpolator;)V";
			try {
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [1];
				// The IInterpolator is cast to Java.Lang.Object to reach its handle. A non-null
				// implementation that does not derive from Java.Lang.Object throws
				// InvalidCastException before the call.
				__args [0] = new global::Java.Interop.JniArgumentValue (p0 == null ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				global::System.GC.KeepAlive (p0);
			}
		}

		/// <summary>
		/// Delegate cache for the setRewindAnimationSetting callback.
		/// </summary>
		static Delegate? cb_setRewindAnimationSetting_Lcom_pridalin_android_cardstackview_RewindAnimationSetting_;
#pragma warning disable 0169
		static Delegate GetSetRewindAnimationSetting_Lcom_pridalin_android_cardstackview_RewindAnimationSetting_Handler ()
		{
			if (cb_setRewindAnimationSetting_Lcom_pridalin_android_cardstackview_RewindAnimationSetting_ == null)
				cb_setRewindAnimationSetting_Lcom_pridalin_android_cardstackview_RewindAnimationSetting_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetRewindAnimationSetting_Lcom_pridalin_android_cardstackview_RewindAnimationSetting_);
			return cb_setRewindAnimationSetting_Lcom_pridalin_android_cardstackview_RewindAnimationSetting_;
		}

		static void n_SetRewindAnimationSetting_Lcom_pridalin_android_cardstackview_RewindAnimationSetting_ (IntPtr jnienv, IntPtr native__this, IntPtr native_rewindAnimationSetting)
		{
			global::Com.Pridalin.Android.Cardstackview.CardStackLayoutManager __this = global::Java.Lang.Object.GetObject<global::Com.Pridalin.Android.Cardstackview.CardStackLayoutManager> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)!;
			// Wraps the incoming Java setting object without taking ownership of the caller's
			// reference.
			global::Com.Pridalin.Android.Cardstackview.RewindAnimationSetting? rewindAnimationSetting = global::Java.Lang.Object.GetObject<global::Com.Pridalin.Android.Cardstackview.RewindAnimationSetting> (native_rewindAnimationSetting, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			__this.SetRewindAnimationSetting (rewindAnimationSetting);
		}
#pragma warning restore 0169

		/// <summary>
		/// Sends a RewindAnimationSetting to Java's setRewindAnimationSetting.
		/// </summary>
		[global::Android.Runtime.RegisterAttribute ("setRewindAnimationSetting", "(Lcom/pridalin/android/cardstackview/RewindAnimationSetting;)V", "GetSetRewindAnimationSetting_Lcom_pridalin_android_cardstackview_RewindAnimationSetting_Handler")]
		public virtual unsafe void SetRewindAnimationSetting (global::Com.Pridalin.Android.Cardstackview.RewindAnimationSetting? p0)
		{
			const string __id = "setRewindAnimationSetting.(Lcom/pridalin/android/cardstackview/RewindAnimationSetting;)V";
			try {
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [1];
				// The setting is a Java peer and is passed to JniArgumentValue directly, which
				// reads its Java reference. The KeepAlive in finally keeps that reference valid
				// for the whole call.
				__args [0] = new global::Java.Interop.JniArgumentValue (p0);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				global::System.GC.KeepAlive (p0);
			}
		}

		/// <summary>
		/// Delegate cache for the setScaleInterval callback.
		/// </summary>
		static Delegate? cb_setScaleInterval_F;
#pragma warning disable 0169
		static Delegate GetSetScaleInterval_FHandler ()
		{
			if (cb_setScaleInterval_F == null)
				cb_setScaleInterval_F = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, float>) n_SetScaleInterval_F);
			return cb_setScaleInterval_F;
		}

		/// <summary>
		/// Java-side entry for setScaleInterval. It forwards the float to the C# method.
		/// </summary>
		static void n_SetScaleInterval_F (IntPtr jnienv, IntPtr native__this, float scaleInterval)
		{
			global::Com.Pridalin.Android.Cardstackview.CardStackLayoutManager __this = global::Java.Lang.Object.GetObject<global::Com.Pridalin.Android.Cardstackview.CardStackLayoutManager> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)!;
			__this.SetScaleInterval (scaleInterval);
		}
#pragma warning restore 0169

		/// <summary>
		/// Sends p0 to Java's setScaleInterval as a JNI float.
		/// </summary>
		[global::Android.Runtime.RegisterAttribute ("setScaleInterval", "(F)V", "GetSetScaleInterval_FHandler")]
		public virtual unsafe void SetScaleInterval (float p0)
		{
			const string __id = "setScaleInterval.(F)V";
			global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [1];
			__args [0] = new global::Java.Interop.JniArgumentValue (p0);
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
		}

		/// <summary>
		/// Delegate cache for the setStackFrom callback.
		/// </summary>
		static Delegate? cb_setStackFrom_Lcom_pridalin_android_cardstackview_StackFrom_;
#pragma warning disable 0169
		static Delegate GetSetStackFrom_Lcom_pridalin_android_cardstackview_StackFrom_Handler ()
		{
			if (cb_setStackFrom_Lcom_pridalin_android_cardstackview_StackFrom_ == null)
				cb_setStackFrom_Lcom_pridalin_android_cardstackview_StackFrom_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetStackFrom_Lcom_pridalin_android_cardstackview_StackFrom_);
			return cb_setStackFrom_Lcom_pridalin_android_cardstackview_StackFrom_;
		}

		static void n_SetStackFrom_Lcom_pridalin_android_cardstackview_StackFrom_ (IntPtr jnienv, IntPtr native__this, IntPtr native_stackFrom)
		{
			global::Com.Pridalin.Android.Cardstackview.CardStackLayoutManager __this = global::Java.Lang.Object.GetObject<global::Com.Pridalin.Android.Cardstackview.CardStackLayoutManager> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)!;
			// Wraps the caller's StackFrom reference as a managed object without taking ownership.
			global::Com.Pridalin.Android.Cardstackview.StackFrom? stackFrom = global::Java.Lang.Object.GetObject<global::Com.Pridalin.Android.Cardstackview.StackFrom> (native_stackFrom, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			__this.SetStackFrom (stackFrom);
		}
#pragma warning restore 0169

		/// <summary>
		/// Sends a StackFrom value, which is a Java object here, to Java's setStackFrom.
		/// </summary>
		[global::Android.Runtime.RegisterAttribute ("setStackFrom", "(Lcom/pridalin/android/cardstackview/StackFrom;)V", "GetSetStackFrom_Lcom_pridalin_android_cardstackview_StackFrom_Handler")]
		public virtual unsafe void SetStackFrom (global::Com.Pridalin.Android.Cardstackview.StackFrom? p0)
		{
			const string __id = "setStackFrom.(Lcom/pridalin/android/cardstackview/StackFrom;)V";
			try {
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [1];
				__args [0] = new global::Java.Interop.JniArgumentValue (p0);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				global::System.GC.KeepAlive (p0);
			}
		}

		/// <summary>
		/// Delegate cache for the setSwipeAnimationSetting callback.
		/// </summary>
		static Delegate? cb_setSwipeAnimationSetting_Lcom_pridalin_android_cardstackview_SwipeAnimationSetting_;
#pragma warning disable 0169
		static Delegate GetSetSwipeAnimationSetting_Lcom_pridalin_android_cardstackview_SwipeAnimationSetting_Handler ()
		{
			if (cb_setSwipeAnimationSetting_Lcom_pridalin_android_cardstackview_SwipeAnimationSetting_ == null)
				cb_setSwipeAnimationSetting_Lcom_pridalin_android_cardstackview_SwipeAnimationSetting_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetSwipeAnimationSetting_Lcom_pridalin_android_cardstackview_SwipeAnimationSetting_);
			return cb_setSwipeAnimationSetting_Lcom_pridalin_android_cardstackview_SwipeAnimationSetting_;
		}

		static void n_SetSwipeAnimationSetting_Lcom_pridalin_android_cardstackview_SwipeAnimationSetting_ (IntPtr jnienv, IntPtr native__this, IntPtr native_swipeAnimationSetting)
		{
			global::Com.Pridalin.Android.Cardstackview.CardStackLayoutManager __this = global::Java.Lang.Object.GetObject<global::Com.Pridalin.Android.Cardstackview.CardStackLayoutManager> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)!;
			// Wraps the caller's SwipeAnimationSetting reference without taking ownership of it.
			global::Com.Pridalin.Android.Cardstackview.SwipeAnimationSetting? swipeAnimationSetting = global::Java.Lang.Object.GetObject<global::Com.Pridalin.Android.Cardstackview.SwipeAnimationSetting> (native_swipeAnimationSetting, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			__this.SetSwipeAnimationSetting (swipeAnimationSetting);
		}
#pragma warning restore 0169

		/// <summary>
		/// Sends a SwipeAnimationSetting to Java. It is passed as a peer and kept alive in the same
		/// way as the rewind setting.
		/// </summary>
		[global::Android.Runtime.RegisterAttribute ("setSwipeAnimationSetting", "(Lcom/pridalin/android/cardstackview/SwipeAnimationSetting;)V", "GetSetSwipeAnimationSetting_Lcom_pridalin_android_cardstackview_SwipeAnimationSetting_Handler")]
		public virtual unsafe void SetSwipeAnimationSetting (global::Com.Pridalin.Android.Cardstackview.SwipeAnimationSetting? p0)
		{
			const string __id = "setSwipeAnimationSetting.(Lcom/pridalin/android/cardstackview/SwipeAnimationSetting;)V";
			try {
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [1];
				__args [0] = new global::Java.Interop.JniArgumentValue (p0);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				global::System.GC.KeepAlive (p0);
			}
		}

		/// <summary>
		/// Delegate cache for the setSwipeThreshold callback.
		/// </summary>
		static Delegate? cb_setSwipeThreshold_F;
#pragma warning disable 0169
		static Delegate GetSetSwipeThreshold_FHandler ()
		{
			if (cb_setSwipeThreshold_F == null)
				cb_setSwipeThreshold_F = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, float>) n_SetSwipeThreshold_F);
			return cb_setSwipeThreshold_F;
		}

		/// <summary>
		/// Java-side entry for setSwipeThreshold. It forwards the float to the C# method.
		/// </summary>
		static void n_SetSwipeThreshold_F (IntPtr jnienv, IntPtr native__this, float swipeThreshold)
		{
			global::Com.Pridalin.Android.Cardstackview.CardStackLayoutManager __this = global::Java.Lang.Object.GetObject<global::Com.Pridalin.Android.Cardstackview.CardStackLayoutManager> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)!;
			__this.SetSwipeThreshold (swipeThreshold);
		}
#pragma warning restore 0169

		/// <summary>
		/// Sends p0 to Java's setSwipeThreshold as a JNI float. No range check is made on the C#
		/// side, so any float reaches Java.
		/// </summary>
		[global::Android.Runtime.RegisterAttribute ("setSwipeThreshold", "(F)V", "GetSetSwipeThreshold_FHandler")]
		public virtual unsafe void SetSwipeThreshold (float p0)
		{
			const string __id = "setSwipeThreshold.(F)V";
			global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [1];
			__args [0] = new global::Java.Interop.JniArgumentValue (p0);
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
		}

		/// <summary>
		/// Delegate cache for the setSwipeableMethod callback.
		/// </summary>
		static Delegate? cb_setSwipeableMethod_Lcom_pridalin_android_cardstackview_SwipeableMethod_;
#pragma warning disable 0169
		static Delegate GetSetSwipeableMethod_Lcom_pridalin_android_cardstackview_SwipeableMethod_Handler ()
		{
			if (cb_setSwipeableMethod_Lcom_pridalin_android_cardstackview_SwipeableMethod_ == null)
				cb_setSwipeableMethod_Lcom_pridalin_android_cardstackview_SwipeableMethod_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetSwipeableMethod_Lcom_pridalin_android_cardstackview_SwipeableMethod_);
			return cb_setSwipeableMethod_Lcom_pridalin_android_cardstackview_SwipeableMethod_;
		}

		static void n_SetSwipeableMethod_Lcom_pridalin_android_cardstackview_SwipeableMethod_ (IntPtr jnienv, IntPtr native__this, IntPtr native_swipeableMethod)
		{
			global::Com.Pridalin.Android.Cardstackview.CardStackLayoutManager __this = global::Java.Lang.Object.GetObject<global::Com.Pridalin.Android.Cardstackview.CardStackLayoutManager> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)!;
			// Wraps the caller's SwipeableMethod reference without taking ownership of it.
			global::Com.Pridalin.Android.Cardstackview.SwipeableMethod? swipeableMethod = global::Java.Lang.Object.GetObject<global::Com.Pridalin.Android.Cardstackview.SwipeableMethod> (native_swipeableMethod, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			__this.SetSwipeableMethod (swipeableMethod);
		}
#pragma warning restore 0169

		/// <summary>
		/// Sends a SwipeableMethod value, which is a Java object here, to Java's
		/// setSwipeableMethod.
		/// </summary>
		[global::Android.Runtime.RegisterAttribute ("setSwipeableMethod", "(Lcom/pridalin/android/cardstackview/SwipeableMethod;)V", "GetSetSwipeableMethod_Lcom_pridalin_android_cardstackview_SwipeableMethod_Handler")]
		public virtual unsafe void SetSwipeableMethod (global::Com.Pridalin.Android.Cardstackview.SwipeableMethod? p0)
		{
			const string __id = "setSwipeableMethod.(Lcom/pridalin/android/cardstackview/SwipeableMethod;)V";
			try {
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [1];
				__args [0] = new global::Java.Interop.JniArgumentValue (p0);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				global::System.GC.KeepAlive (p0);
			}
		}

		/// <summary>
		/// Delegate cache for the setTranslationInterval callback.
		/// </summary>
		static Delegate? cb_setTranslationInterval_F;
#pragma warning disable 0169
		static Delegate GetSetTranslationInterval_FHandler ()
		{
			if (cb_setTranslationInterval_F == null)
				cb_setTranslationInterval_F = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, float>) n_SetTranslationInterval_F);
			return cb_setTranslationInterval_F;
		}

		/// <summary>
		/// Java-side entry for setTranslationInterval. It forwards the float to the C# method.
		/// </summary>
		static void n_SetTranslationInterval_F (IntPtr jnienv, IntPtr native__this, float translationInterval)
		{
			global::Com.Pridalin.Android.Cardstackview.CardStackLayoutManager __this = global::Java.Lang.Object.GetObject<global::Com.Pridalin.Android.Cardstackview.CardStackLayoutManager> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)!;
			__this.SetTranslationInterval (translationInterval);
		}
#pragma warning restore 0169

		/// <summary>
		/// Sends p0 to Java's setTranslationInterval as a JNI float, with no check on the C# side.
		/// </summary>
		[global::Android.Runtime.RegisterAttribute ("setTranslationInterval", "(F)V", "GetSetTranslationInterval_FHandler")]
		public virtual unsafe void SetTranslationInterval (float p0)
		{
			const string __id = "setTranslationInterval.(F)V";
			global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [1];
			__args [0] = new global::Java.Interop.JniArgumentValue (p0);
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
		}

		/// <summary>
		/// Delegate cache for the setVisibleCount callback. Its Action takes an int argument.
		/// </summary>
		static Delegate? cb_setVisibleCount_I;
#pragma warning disable 0169
		static Delegate GetSetVisibleCount_IHandler ()
		{
			if (cb_setVisibleCount_I == null)
				cb_setVisibleCount_I = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int>) n_SetVisibleCount_I);
			return cb_setVisibleCount_I;
		}

		/// <summary>
		/// Java-side entry for setVisibleCount. It forwards the int to the C# method.
		/// </summary>
		static void n_SetVisibleCount_I (IntPtr jnienv, IntPtr native__this, int visibleCount)
		{
			global::Com.Pridalin.Android.Cardstackview.CardStackLayoutManager __this = global::Java.Lang.Object.GetObject<global::Com.Pridalin.Android.Cardstackview.CardStackLayoutManager> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)!;
			__this.SetVisibleCount (visibleCount);
		}
#pragma warning restore 0169

		/// <summary>
		/// Sends p0 as a JNI int to Java's setVisibleCount. For example, 3 becomes the single
		/// argument to setVisibleCount(int), and no check is made here for zero or negative values.
		/// </summary>
		[global::Android.Runtime.RegisterAttribute ("setVisibleCount", "(I)V", "GetSetVisibleCount_IHandler")]
		public virtual unsafe void SetVisibleCount (int p0)
		{
			const string __id = "setVisibleCount.(I)V";
			global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [1];
			__args [0] = new global::Java.Interop.JniArgumentValue (p0);
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
		}

		/// <summary>
		/// Member table for the Java class, shared by every instance. It resolves and caches method
		/// IDs by the __id strings used above. It is the only static field with an initializer, so
		/// it is set before class_ref or any member first reads it.
		/// </summary>
		static readonly global::Java.Interop.JniPeerMembers _members = new global::Android.Runtime.XAPeerMembers ("com/pridalin/android/cardstackview/CardStackLayoutManager", typeof (CardStackLayoutManager));
	}
}
