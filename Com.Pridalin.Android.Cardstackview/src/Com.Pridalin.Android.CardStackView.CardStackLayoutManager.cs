/*
 * Exposes a Java RecyclerView layout manager for card stacks to .NET code through JNI. Each
 * managed member packs its arguments into JniArgumentValue slots, calls the Java method of the
 * same name through the shared _members table, and wraps any Java reference that comes back as a
 * managed object. Calls also run the other way: for each Register attribute, a static GetXHandler
 * builds and caches a delegate to an n_ method, which the runtime can bind to the Java method.
 * Java code then reaches the managed virtual member, including overrides in managed subclasses. A
 * constructor must attach the Java handle before any other member is used, since every call is
 * made on that handle.
 */
using System;
using System.Collections.Generic;

using Android.Runtime;

using Java.Interop;

using Com.Pridalin.Android.CardStackView.Internal;

using AndroidX.RecyclerView.Widget;

namespace Com.Pridalin.Android.CardStackView {
	// Metadata.xml XPath class reference: path="/api/package[@name='com.pridalin.android.cardstackview']/class[@name='CardStackLayoutManager']"
	[global::Android.Runtime.Register ("com/pridalin/android/cardstackview/CardStackLayoutManager", DoNotGenerateAcw=true)]
	public class CardStackLayoutManager : global::AndroidX.RecyclerView.Widget.RecyclerView.LayoutManager, global::AndroidX.RecyclerView.Widget.RecyclerView.SmoothScroller.IScrollVectorProvider {
		/// <summary>
		/// Single per-class table that ties the Java class name to this managed type and resolves
		/// method IDs by the "name.signature" strings held in each __id constant. Both public
		/// constructors and every instance call in this class go through it.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/pridalin/android/cardstackview/CardStackLayoutManager", typeof (CardStackLayoutManager));

		/// <summary>
		/// JNI handle of the Java class, read from the same peer table rather than looked up on its
		/// own, so it always refers to the class that _members resolves methods against.
		/// </summary>
		internal static IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		/// <summary>
		/// Returning this class's table makes the runtime resolve members against the Java class
		/// declared here instead of the RecyclerView base class's table.
		/// </summary>
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// ThresholdClass and ThresholdType tell the runtime which Java class and managed type this
		/// binding level stands for. Both come from _members, so they cannot disagree with the
		/// table used for calls.
		/// </summary>
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Used when the runtime wraps a Java object that already exists. No Java constructor runs
		/// here, and transfer says whether this wrapper takes over the passed reference or leaves
		/// it with the caller.
		/// </summary>
		protected CardStackLayoutManager (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.pridalin.android.cardstackview']/class[@name='CardStackLayoutManager']/constructor[@name='CardStackLayoutManager' and count(parameter)=1 and parameter[1][@type='android.content.Context']]"
		[Register (".ctor", "(Landroid/content/Context;)V", "")]
		public unsafe CardStackLayoutManager (global::Android.Content.Context context) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// Names the Java constructor by its JNI signature. The same string is passed to both
			// StartCreateInstance and FinishCreateInstance so they refer to one constructor.
			const string __id = "(Landroid/content/Context;)V";

			// A handle that is already attached means the Java object exists, for instance when
			// Java created it and the runtime is now building the managed peer. In that case no
			// second Java instance is created.
			if (((global::Java.Lang.Object) this).Handle != IntPtr.Zero)
				return;

			try {
				// One argument slot on the stack. stackalloc memory lives until the method
				// returns, which is enough because both JNI calls below complete before then.
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// A null context is sent as a null Java reference rather than rejected here.
				// Whether that is acceptable is decided by the Java constructor.
				__args [0] = new JniArgumentValue ((context == null) ? IntPtr.Zero : ((global::Java.Lang.Object) context).Handle);
				// Passing the runtime type rather than CardStackLayoutManager lets a managed
				// subclass get a Java instance of its own registered class, not of this base
				// class.
				var __r = _members.InstanceMethods.StartCreateInstance (__id, ((object) this).GetType (), __args);
				// The wrapper takes over the local reference returned by StartCreateInstance. The
				// handle must be set before FinishCreateInstance, which runs the Java constructor
				// on this object's handle.
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance (__id, this, __args);
			} finally {
				// Keeps the managed context reachable until the JNI calls are done. Only its raw
				// handle sits in the argument slot, so without this the peer could be collected
				// mid-call.
				GC.KeepAlive (context);
			}
		}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.pridalin.android.cardstackview']/class[@name='CardStackLayoutManager']/constructor[@name='CardStackLayoutManager' and count(parameter)=2 and parameter[1][@type='android.content.Context'] and parameter[2][@type='com.pridalin.android.cardstackview.CardStackListener']]"
		[Register (".ctor", "(Landroid/content/Context;Lcom/pridalin/android/cardstackview/CardStackListener;)V", "")]
		public unsafe CardStackLayoutManager (global::Android.Content.Context context, global::Com.Pridalin.Android.CardStackView.ICardStackListener listener) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// Signature of the two-argument constructor, which hands the Java object a listener at
			// creation time instead of requiring a later call.
			const string __id = "(Landroid/content/Context;Lcom/pridalin/android/cardstackview/CardStackListener;)V";

			// Same early return as the one-argument constructor: an attached handle means the Java
			// peer already exists.
			if (((global::Java.Lang.Object) this).Handle != IntPtr.Zero)
				return;

			try {
				// Two slots filled in the order of the Java parameters, context first and listener
				// second. Swapping them would mismatch the JNI signature in __id.
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue ((context == null) ? IntPtr.Zero : ((global::Java.Lang.Object) context).Handle);
				// The listener is cast to Java.Lang.Object to reach its handle, so an
				// implementation that is not a Java.Lang.Object makes this cast throw. A null
				// listener is sent as a null reference.
				__args [1] = new JniArgumentValue ((listener == null) ? IntPtr.Zero : ((global::Java.Lang.Object) listener).Handle);
				var __r = _members.InstanceMethods.StartCreateInstance (__id, ((object) this).GetType (), __args);
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance (__id, this, __args);
			} finally {
				// Both arguments stay reachable until the constructor call has returned, for the
				// same reason as in the one-argument constructor.
				GC.KeepAlive (context);
				GC.KeepAlive (listener);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.pridalin.android.cardstackview']/class[@name='CardStackLayoutManager']/method[@name='getCardStackListener' and count(parameter)=0]"
		public virtual unsafe global::Com.Pridalin.Android.CardStackView.ICardStackListener CardStackListener {
			// Register names the Java getter together with the handler method the runtime uses to
			// route Java calls of getCardStackListener to this property.
			[Register ("getCardStackListener", "()Lcom/pridalin/android/cardstackview/CardStackListener;", "GetGetCardStackListenerHandler")]
			get {
				// Key format is the Java name, a dot, then the JNI signature; _members uses it to
				// find the method ID.
				const string __id = "getCardStackListener.()Lcom/pridalin/android/cardstackview/CardStackListener;";
				try {
					// Invoked as a virtual Java call on this object's handle with no arguments,
					// hence null for the argument pointer.
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
					// GetObject takes ownership of the returned local reference and yields the
					// registered managed peer or a new wrapper. A null Java result gives null.
					return global::Java.Lang.Object.GetObject<global::Com.Pridalin.Android.CardStackView.ICardStackListener> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.pridalin.android.cardstackview']/class[@name='CardStackLayoutManager']/method[@name='getCardStackSetting' and count(parameter)=0]"
		public virtual unsafe global::Com.Pridalin.Android.CardStackView.Internal.CardStackSetting CardStackSetting {
			[Register ("getCardStackSetting", "()Lcom/pridalin/android/cardstackview/internal/CardStackSetting;", "GetGetCardStackSettingHandler")]
			get {
				// This wrapper keeps no field for the setting, so every read crosses JNI and
				// returns whatever the Java getter returns at that moment.
				const string __id = "getCardStackSetting.()Lcom/pridalin/android/cardstackview/internal/CardStackSetting;";
				try {
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
					// Wrapped with TransferLocalRef like the listener, so the wrapper, not this
					// getter, is responsible for releasing the local reference.
					return global::Java.Lang.Object.GetObject<global::Com.Pridalin.Android.CardStackView.Internal.CardStackSetting> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.pridalin.android.cardstackview']/class[@name='CardStackLayoutManager']/method[@name='getCardStackState' and count(parameter)=0]"
		public virtual unsafe global::Com.Pridalin.Android.CardStackView.Internal.CardStackState CardStackState {
			[Register ("getCardStackState", "()Lcom/pridalin/android/cardstackview/internal/CardStackState;", "GetGetCardStackStateHandler")]
			get {
				// Same pattern as CardStackSetting. Reading this property repeatedly, for example
				// in a loop, costs one JNI call per read.
				const string __id = "getCardStackState.()Lcom/pridalin/android/cardstackview/internal/CardStackState;";
				try {
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
					// The state object is returned as a wrapper around the Java object; null from
					// Java gives null.
					return global::Java.Lang.Object.GetObject<global::Com.Pridalin.Android.CardStackView.Internal.CardStackState> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.pridalin.android.cardstackview']/class[@name='CardStackLayoutManager']/method[@name='getTopPosition' and count(parameter)=0]"
		public virtual unsafe int TopPosition {
			// Getter and setter are registered separately, each with its own handler, because Java
			// sees getTopPosition and setTopPosition as two methods.
			[Register ("getTopPosition", "()I", "GetGetTopPositionHandler")]
			get {
				const string __id = "getTopPosition.()I";
				try {
					// An int comes back as the direct call result, so no reference is created and
					// nothing needs releasing.
					var __rm = _members.InstanceMethods.InvokeVirtualInt32Method (__id, this, null);
					return __rm;
				} finally {
				}
			}
			// Registered with the setter's own handler, GetSetTopPosition_IHandler, so Java calls
			// of setTopPosition can reach a managed override.
			[Register ("setTopPosition", "(I)V", "GetSetTopPosition_IHandler")]
			set {
				const string __id = "setTopPosition.(I)V";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// The int is copied into the slot unchanged, and this wrapper makes no range
					// check. For example, -1 or a value past the item count is passed through as
					// is.
					__args [0] = new JniArgumentValue (value);
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				} finally {
				}
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.pridalin.android.cardstackview']/class[@name='CardStackLayoutManager']/method[@name='getTopView' and count(parameter)=0]"
		public virtual unsafe global::Android.Views.View TopView {
			[Register ("getTopView", "()Landroid/view/View;", "GetGetTopViewHandler")]
			get {
				const string __id = "getTopView.()Landroid/view/View;";
				try {
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
					// Returns the Java View as an Android.Views.View wrapper. A null Java result
					// gives null, so callers should check before using it.
					return global::Java.Lang.Object.GetObject<global::Android.Views.View> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.pridalin.android.cardstackview']/class[@name='CardStackLayoutManager']/method[@name='computeScrollVectorForPosition' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("computeScrollVectorForPosition", "(I)Landroid/graphics/PointF;", "GetComputeScrollVectorForPosition_IHandler")]
		public virtual unsafe global::Android.Graphics.PointF ComputeScrollVectorForPosition (int targetPosition)
		{
			// This member fulfils IScrollVectorProvider. targetPosition is sent as a plain int and
			// the result comes back as a Java PointF.
			const string __id = "computeScrollVectorForPosition.(I)Landroid/graphics/PointF;";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (targetPosition);
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
				// The PointF is a managed wrapper around the Java object that
				// computeScrollVectorForPosition returns, taking over its local reference; null
				// stays null.
				return global::Java.Lang.Object.GetObject<global::Android.Graphics.PointF> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.pridalin.android.cardstackview']/class[@name='CardStackLayoutManager']/method[@name='generateDefaultLayoutParams' and count(parameter)=0]"
		[Register ("generateDefaultLayoutParams", "()Landroidx/recyclerview/widget/RecyclerView$LayoutParams;", "GetGenerateDefaultLayoutParamsHandler")]
		public override unsafe global::AndroidX.RecyclerView.Widget.RecyclerView.LayoutParams GenerateDefaultLayoutParams ()
		{
			// Overrides the RecyclerView.LayoutManager member, so a managed caller holding a
			// LayoutManager reference gets this Java class's implementation rather than the base
			// one.
			const string __id = "generateDefaultLayoutParams.()Landroidx/recyclerview/widget/RecyclerView$LayoutParams;";
			try {
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
				// The layout params object is wrapped as RecyclerView.LayoutParams, the return
				// type declared in the JNI signature.
				return global::Java.Lang.Object.GetObject<global::AndroidX.RecyclerView.Widget.RecyclerView.LayoutParams> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.pridalin.android.cardstackview']/class[@name='CardStackLayoutManager']/method[@name='setCanScrollHorizontal' and count(parameter)=1 and parameter[1][@type='boolean']]"
		[Register ("setCanScrollHorizontal", "(Z)V", "GetSetCanScrollHorizontal_ZHandler")]
		public virtual unsafe void SetCanScrollHorizontal (bool canScrollHorizontal)
		{
			// Void setters like this one have no result to wrap. The only work is packing the
			// argument and invoking the Java method.
			const string __id = "setCanScrollHorizontal.(Z)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// The bool is carried as a JNI boolean, one slot, with no further conversion.
				__args [0] = new JniArgumentValue (canScrollHorizontal);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.pridalin.android.cardstackview']/class[@name='CardStackLayoutManager']/method[@name='setCanScrollVertical' and count(parameter)=1 and parameter[1][@type='boolean']]"
		[Register ("setCanScrollVertical", "(Z)V", "GetSetCanScrollVertical_ZHandler")]
		public virtual unsafe void SetCanScrollVertical (bool canScrollVertical)
		{
			// Independent of the horizontal flag: each axis is set by its own Java call, so
			// changing one leaves the other as it was.
			const string __id = "setCanScrollVertical.(Z)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (canScrollVertical);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.pridalin.android.cardstackview']/class[@name='CardStackLayoutManager']/method[@name='setDirections' and count(parameter)=1 and parameter[1][@type='java.util.List&lt;com.pridalin.android.cardstackview.Direction&gt;']]"
		[Register ("setDirections", "(Ljava/util/List;)V", "GetSetDirections_Ljava_util_List_Handler")]
		public virtual unsafe void SetDirections (global::System.Collections.Generic.IList<global::Com.Pridalin.Android.CardStackView.Direction> directions)
		{
			const string __id = "setDirections.(Ljava/util/List;)V";
			// Converts the managed list into a Java list and gets a local reference to it. This
			// happens before the try, so the finally only deletes a reference that was actually
			// created.
			var native_directions = global::Android.Runtime.JavaList<global::Com.Pridalin.Android.CardStackView.Direction>.ToLocalJniHandle (directions);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// The Java method receives the converted list, typed as java.util.List in the
				// signature.
				__args [0] = new JniArgumentValue (native_directions);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				// JNI local references are limited per thread, so the one made for the list is
				// deleted as soon as the call returns, even if the call throws.
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_directions);
				// Keeps the managed list reachable until the JNI call has finished.
				GC.KeepAlive (directions);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.pridalin.android.cardstackview']/class[@name='CardStackLayoutManager']/method[@name='setMaxDegree' and count(parameter)=1 and parameter[1][@type='float']]"
		[Register ("setMaxDegree", "(F)V", "GetSetMaxDegree_FHandler")]
		public virtual unsafe void SetMaxDegree (float maxDegree)
		{
			const string __id = "setMaxDegree.(F)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// The float is passed as a JNI float; this wrapper neither converts nor validates
				// it.
				__args [0] = new JniArgumentValue (maxDegree);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.pridalin.android.cardstackview']/class[@name='CardStackLayoutManager']/method[@name='setOverlayInterpolator' and count(parameter)=1 and parameter[1][@type='android.view.animation.Interpolator']]"
		[Register ("setOverlayInterpolator", "(Landroid/view/animation/Interpolator;)V", "GetSetOverlayInterpolator_Landroid_view_animation_Interpolator_Handler")]
		public virtual unsafe void SetOverlayInterpolator (global::Android.Views.Animations.IInterpolator overlayInterpolator)
		{
			const string __id = "setOverlayInterpolator.(Landroid/view/animation/Interpolator;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// An interface-typed argument is cast to Java.Lang.Object to reach its handle;
				// null is sent as a null Java reference.
				__args [0] = new JniArgumentValue ((overlayInterpolator == null) ? IntPtr.Zero : ((global::Java.Lang.Object) overlayInterpolator).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				// Keeps the interpolator reachable until the call returns, since only its raw
				// handle is in the slot.
				GC.KeepAlive (overlayInterpolator);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.pridalin.android.cardstackview']/class[@name='CardStackLayoutManager']/method[@name='setRewindAnimationSetting' and count(parameter)=1 and parameter[1][@type='com.pridalin.android.cardstackview.RewindAnimationSetting']]"
		[Register ("setRewindAnimationSetting", "(Lcom/pridalin/android/cardstackview/RewindAnimationSetting;)V", "GetSetRewindAnimationSetting_Lcom_pridalin_android_cardstackview_RewindAnimationSetting_Handler")]
		public virtual unsafe void SetRewindAnimationSetting (global::Com.Pridalin.Android.CardStackView.RewindAnimationSetting rewindAnimationSetting)
		{
			const string __id = "setRewindAnimationSetting.(Lcom/pridalin/android/cardstackview/RewindAnimationSetting;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// RewindAnimationSetting is a class, so its Handle is read directly, without the
				// Java.Lang.Object cast used for interface-typed arguments.
				__args [0] = new JniArgumentValue ((rewindAnimationSetting == null) ? IntPtr.Zero : rewindAnimationSetting.Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				// Held alive until after the call for the same reason as the other reference
				// arguments.
				GC.KeepAlive (rewindAnimationSetting);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.pridalin.android.cardstackview']/class[@name='CardStackLayoutManager']/method[@name='setScaleInterval' and count(parameter)=1 and parameter[1][@type='float']]"
		[Register ("setScaleInterval", "(F)V", "GetSetScaleInterval_FHandler")]
		public virtual unsafe void SetScaleInterval (float scaleInterval)
		{
			const string __id = "setScaleInterval.(F)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// Sent as a JNI float, unchanged, like the other float setters in this class.
				__args [0] = new JniArgumentValue (scaleInterval);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.pridalin.android.cardstackview']/class[@name='CardStackLayoutManager']/method[@name='setStackFrom' and count(parameter)=1 and parameter[1][@type='com.pridalin.android.cardstackview.StackFrom']]"
		[Register ("setStackFrom", "(Lcom/pridalin/android/cardstackview/StackFrom;)V", "GetSetStackFrom_Lcom_pridalin_android_cardstackview_StackFrom_Handler")]
		public virtual unsafe void SetStackFrom (global::Com.Pridalin.Android.CardStackView.StackFrom stackFrom)
		{
			const string __id = "setStackFrom.(Lcom/pridalin/android/cardstackview/StackFrom;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// StackFrom is reached through a cast to Java.Lang.Object for its handle; null
				// becomes a null reference.
				__args [0] = new JniArgumentValue ((stackFrom == null) ? IntPtr.Zero : ((global::Java.Lang.Object) stackFrom).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				GC.KeepAlive (stackFrom);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.pridalin.android.cardstackview']/class[@name='CardStackLayoutManager']/method[@name='setSwipeAnimationSetting' and count(parameter)=1 and parameter[1][@type='com.pridalin.android.cardstackview.SwipeAnimationSetting']]"
		[Register ("setSwipeAnimationSetting", "(Lcom/pridalin/android/cardstackview/SwipeAnimationSetting;)V", "GetSetSwipeAnimationSetting_Lcom_pridalin_android_cardstackview_SwipeAnimationSetting_Handler")]
		public virtual unsafe void SetSwipeAnimationSetting (global::Com.Pridalin.Android.CardStackView.SwipeAnimationSetting swipeAnimationSetting)
		{
			const string __id = "setSwipeAnimationSetting.(Lcom/pridalin/android/cardstackview/SwipeAnimationSetting;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// Handled like the rewind setting: the argument is class-typed, so Handle is read
				// without a cast.
				__args [0] = new JniArgumentValue ((swipeAnimationSetting == null) ? IntPtr.Zero : swipeAnimationSetting.Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				GC.KeepAlive (swipeAnimationSetting);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.pridalin.android.cardstackview']/class[@name='CardStackLayoutManager']/method[@name='setSwipeThreshold' and count(parameter)=1 and parameter[1][@type='float']]"
		[Register ("setSwipeThreshold", "(F)V", "GetSetSwipeThreshold_FHandler")]
		public virtual unsafe void SetSwipeThreshold (float swipeThreshold)
		{
			const string __id = "setSwipeThreshold.(F)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// No clamping happens here. For example, 0 or a value above 1 reaches the Java
				// setter exactly as given.
				__args [0] = new JniArgumentValue (swipeThreshold);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.pridalin.android.cardstackview']/class[@name='CardStackLayoutManager']/method[@name='setSwipeableMethod' and count(parameter)=1 and parameter[1][@type='com.pridalin.android.cardstackview.SwipeableMethod']]"
		[Register ("setSwipeableMethod", "(Lcom/pridalin/android/cardstackview/SwipeableMethod;)V", "GetSetSwipeableMethod_Lcom_pridalin_android_cardstackview_SwipeableMethod_Handler")]
		public virtual unsafe void SetSwipeableMethod (global::Com.Pridalin.Android.CardStackView.SwipeableMethod swipeableMethod)
		{
			const string __id = "setSwipeableMethod.(Lcom/pridalin/android/cardstackview/SwipeableMethod;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// Cast to Java.Lang.Object for the handle; a null argument becomes a null Java
				// reference rather than an exception here.
				__args [0] = new JniArgumentValue ((swipeableMethod == null) ? IntPtr.Zero : ((global::Java.Lang.Object) swipeableMethod).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				GC.KeepAlive (swipeableMethod);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.pridalin.android.cardstackview']/class[@name='CardStackLayoutManager']/method[@name='setTranslationInterval' and count(parameter)=1 and parameter[1][@type='float']]"
		[Register ("setTranslationInterval", "(F)V", "GetSetTranslationInterval_FHandler")]
		public virtual unsafe void SetTranslationInterval (float translationInterval)
		{
			const string __id = "setTranslationInterval.(F)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// The value crosses JNI unchanged, as for the other float setters in this class.
				__args [0] = new JniArgumentValue (translationInterval);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.pridalin.android.cardstackview']/class[@name='CardStackLayoutManager']/method[@name='setVisibleCount' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("setVisibleCount", "(I)V", "GetSetVisibleCount_IHandler")]
		public virtual unsafe void SetVisibleCount (int visibleCount)
		{
			const string __id = "setVisibleCount.(I)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// The count is sent unchanged, and this wrapper does not reject zero or negative
				// values.
				__args [0] = new JniArgumentValue (visibleCount);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
			}
		}

		/// <summary>
		/// Cached delegate for Java calls to getCardStackListener. It stays null until the handler
		/// is first requested.
		/// </summary>
		static Delegate? cb_getCardStackListener;
#pragma warning disable 0169
		/// <summary>
		/// Named in the getter's Register attribute. The runtime calls it to obtain the delegate it
		/// binds to the Java method when a managed subclass is registered.
		/// </summary>
		static Delegate GetGetCardStackListenerHandler ()
		{
			// Built once and reused afterwards, so each later request gets the same delegate. The
			// static field also keeps the delegate from being collected.
			if (cb_getCardStackListener == null)
				cb_getCardStackListener = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetCardStackListener);
			return cb_getCardStackListener;
		}

		/// <summary>
		/// Entry point from Java: it finds the managed peer of the Java object without taking over
		/// its reference, then reads the virtual property, so a managed override runs.
		/// </summary>
		static IntPtr n_GetCardStackListener (IntPtr jnienv, IntPtr native__this)
		{
			// ToLocalJniHandle gives Java a new local reference to return; a null listener becomes
			// a zero handle.
			return JNIEnv.ToLocalJniHandle (global::Java.Lang.Object.GetObject<CardStackLayoutManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!.CardStackListener);
		}
#pragma warning restore 0169

		/// <summary>
		/// Cache for the getCardStackSetting callback delegate, created on first request.
		/// </summary>
		static Delegate? cb_getCardStackSetting;
#pragma warning disable 0169
		/// <summary>
		/// Returns the delegate the runtime binds to Java's getCardStackSetting for managed
		/// subclasses.
		/// </summary>
		static Delegate GetGetCardStackSettingHandler ()
		{
			if (cb_getCardStackSetting == null)
				cb_getCardStackSetting = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetCardStackSetting);
			return cb_getCardStackSetting;
		}

		static IntPtr n_GetCardStackSetting (IntPtr jnienv, IntPtr native__this)
		{
			// DoNotTransfer because the reference to the Java object belongs to the caller; only
			// the returned setting gets a new local reference.
			return JNIEnv.ToLocalJniHandle (global::Java.Lang.Object.GetObject<CardStackLayoutManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!.CardStackSetting);
		}
#pragma warning restore 0169

		/// <summary>
		/// Cache for the getCardStackState callback delegate.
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
		/// Reads the managed property, so an override in a managed subclass decides what Java
		/// receives.
		/// </summary>
		static IntPtr n_GetCardStackState (IntPtr jnienv, IntPtr native__this)
		{
			return JNIEnv.ToLocalJniHandle (global::Java.Lang.Object.GetObject<CardStackLayoutManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!.CardStackState);
		}
#pragma warning restore 0169

		/// <summary>
		/// Cache for the getTopPosition callback; its delegate type returns int rather than a
		/// handle.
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
		/// The int result goes straight back to Java with no handle conversion.
		/// </summary>
		static int n_GetTopPosition (IntPtr jnienv, IntPtr native__this)
		{
			return global::Java.Lang.Object.GetObject<CardStackLayoutManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!.TopPosition;
		}
#pragma warning restore 0169

		/// <summary>
		/// Cache for the setTopPosition callback, the setter half of the TopPosition pair.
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
		/// Java's setter call lands here and assigns the managed property, so a managed override of
		/// TopPosition receives the new value.
		/// </summary>
		static void n_SetTopPosition_I (IntPtr jnienv, IntPtr native__this, int topPosition)
		{
			global::Java.Lang.Object.GetObject<CardStackLayoutManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!.TopPosition = topPosition;
		}
#pragma warning restore 0169

		/// <summary>
		/// Cache for the getTopView callback delegate.
		/// </summary>
		static Delegate? cb_getTopView;
#pragma warning disable 0169
		static Delegate GetGetTopViewHandler ()
		{
			if (cb_getTopView == null)
				cb_getTopView = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetTopView);
			return cb_getTopView;
		}

		static IntPtr n_GetTopView (IntPtr jnienv, IntPtr native__this)
		{
			// The View from the managed getter is handed back to Java as a new local reference;
			// null becomes zero.
			return JNIEnv.ToLocalJniHandle (global::Java.Lang.Object.GetObject<CardStackLayoutManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!.TopView);
		}
#pragma warning restore 0169

		/// <summary>
		/// Cache for the computeScrollVectorForPosition callback, whose delegate takes the target
		/// position as a third argument.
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
		/// Lets Java's scroll code obtain the vector from a managed override. The PointF returned
		/// is handed back as a new local reference.
		/// </summary>
		static IntPtr n_ComputeScrollVectorForPosition_I (IntPtr jnienv, IntPtr native__this, int targetPosition)
		{
			return JNIEnv.ToLocalJniHandle (global::Java.Lang.Object.GetObject<CardStackLayoutManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!.ComputeScrollVectorForPosition (targetPosition));
		}
#pragma warning restore 0169

		/// <summary>
		/// Cache for the generateDefaultLayoutParams callback delegate.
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
		/// Calls the managed override, so a subclass's layout params reach Java through a new local
		/// reference.
		/// </summary>
		static IntPtr n_GenerateDefaultLayoutParams (IntPtr jnienv, IntPtr native__this)
		{
			return JNIEnv.ToLocalJniHandle (global::Java.Lang.Object.GetObject<CardStackLayoutManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!.GenerateDefaultLayoutParams ());
		}
#pragma warning restore 0169

		/// <summary>
		/// Cache for the setCanScrollHorizontal callback; the delegate receives the flag as a bool.
		/// </summary>
		static Delegate? cb_setCanScrollHorizontal_Z;
#pragma warning disable 0169
		static Delegate GetSetCanScrollHorizontal_ZHandler ()
		{
			if (cb_setCanScrollHorizontal_Z == null)
				cb_setCanScrollHorizontal_Z = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, bool>) n_SetCanScrollHorizontal_Z);
			return cb_setCanScrollHorizontal_Z;
		}

		static void n_SetCanScrollHorizontal_Z (IntPtr jnienv, IntPtr native__this, bool canScrollHorizontal)
		{
			// Forwards the flag to the virtual managed method, so a managed override sees every
			// Java call.
			global::Java.Lang.Object.GetObject<CardStackLayoutManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!.SetCanScrollHorizontal (canScrollHorizontal);
		}
#pragma warning restore 0169

		/// <summary>
		/// Cache for the setCanScrollVertical callback delegate.
		/// </summary>
		static Delegate? cb_setCanScrollVertical_Z;
#pragma warning disable 0169
		static Delegate GetSetCanScrollVertical_ZHandler ()
		{
			if (cb_setCanScrollVertical_Z == null)
				cb_setCanScrollVertical_Z = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, bool>) n_SetCanScrollVertical_Z);
			return cb_setCanScrollVertical_Z;
		}

		static void n_SetCanScrollVertical_Z (IntPtr jnienv, IntPtr native__this, bool canScrollVertical)
		{
			global::Java.Lang.Object.GetObject<CardStackLayoutManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!.SetCanScrollVertical (canScrollVertical);
		}
#pragma warning restore 0169

		/// <summary>
		/// Cache for the setDirections callback, which receives the list as a raw handle.
		/// </summary>
		static Delegate? cb_setDirections_Ljava_util_List_;
#pragma warning disable 0169
		static Delegate GetSetDirections_Ljava_util_List_Handler ()
		{
			if (cb_setDirections_Ljava_util_List_ == null)
				cb_setDirections_Ljava_util_List_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetDirections_Ljava_util_List_);
			return cb_setDirections_Ljava_util_List_;
		}

		static void n_SetDirections_Ljava_util_List_ (IntPtr jnienv, IntPtr native__this, IntPtr native_directions)
		{
			// DoNotTransfer because the Java caller still owns this reference.
			var __this = global::Java.Lang.Object.GetObject<CardStackLayoutManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Wraps the incoming Java list as a managed IList without taking ownership, since the
			// reference belongs to the Java caller for the length of this call.
			var directions = global::Android.Runtime.JavaList<global::Com.Pridalin.Android.CardStackView.Direction>.FromJniHandle (native_directions, JniHandleOwnership.DoNotTransfer);
			// The ! operator only affects compiler nullability warnings and adds no check at run
			// time.
			__this.SetDirections (directions!);
		}
#pragma warning restore 0169

		/// <summary>
		/// Cache for the setMaxDegree callback delegate.
		/// </summary>
		static Delegate? cb_setMaxDegree_F;
#pragma warning disable 0169
		static Delegate GetSetMaxDegree_FHandler ()
		{
			if (cb_setMaxDegree_F == null)
				cb_setMaxDegree_F = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, float>) n_SetMaxDegree_F);
			return cb_setMaxDegree_F;
		}

		static void n_SetMaxDegree_F (IntPtr jnienv, IntPtr native__this, float maxDegree)
		{
			global::Java.Lang.Object.GetObject<CardStackLayoutManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!.SetMaxDegree (maxDegree);
		}
#pragma warning restore 0169

		/// <summary>
		/// Cache for the setOverlayInterpolator callback delegate.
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
			var __this = global::Java.Lang.Object.GetObject<CardStackLayoutManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// GetObject reuses the registered managed peer of the interpolator if there is one;
			// otherwise it creates a wrapper, without taking ownership.
			var overlayInterpolator = global::Java.Lang.Object.GetObject<global::Android.Views.Animations.IInterpolator> (native_overlayInterpolator, JniHandleOwnership.DoNotTransfer);
			__this.SetOverlayInterpolator (overlayInterpolator!);
		}
#pragma warning restore 0169

		/// <summary>
		/// Cache for the setRewindAnimationSetting callback delegate.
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
			var __this = global::Java.Lang.Object.GetObject<CardStackLayoutManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// The setting is wrapped without taking over the reference, then passed to the virtual
			// managed setter.
			var rewindAnimationSetting = global::Java.Lang.Object.GetObject<global::Com.Pridalin.Android.CardStackView.RewindAnimationSetting> (native_rewindAnimationSetting, JniHandleOwnership.DoNotTransfer);
			__this.SetRewindAnimationSetting (rewindAnimationSetting!);
		}
#pragma warning restore 0169

		/// <summary>
		/// Cache for the setScaleInterval callback delegate.
		/// </summary>
		static Delegate? cb_setScaleInterval_F;
#pragma warning disable 0169
		static Delegate GetSetScaleInterval_FHandler ()
		{
			if (cb_setScaleInterval_F == null)
				cb_setScaleInterval_F = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, float>) n_SetScaleInterval_F);
			return cb_setScaleInterval_F;
		}

		static void n_SetScaleInterval_F (IntPtr jnienv, IntPtr native__this, float scaleInterval)
		{
			global::Java.Lang.Object.GetObject<CardStackLayoutManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!.SetScaleInterval (scaleInterval);
		}
#pragma warning restore 0169

		/// <summary>
		/// Cache for the setStackFrom callback delegate.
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
			var __this = global::Java.Lang.Object.GetObject<CardStackLayoutManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// The Java argument is turned into its managed StackFrom wrapper before the managed
			// setter is called.
			var stackFrom = global::Java.Lang.Object.GetObject<global::Com.Pridalin.Android.CardStackView.StackFrom> (native_stackFrom, JniHandleOwnership.DoNotTransfer);
			__this.SetStackFrom (stackFrom!);
		}
#pragma warning restore 0169

		/// <summary>
		/// Cache for the setSwipeAnimationSetting callback delegate.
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
			var __this = global::Java.Lang.Object.GetObject<CardStackLayoutManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Wrapped with DoNotTransfer like every incoming reference argument in this class.
			var swipeAnimationSetting = global::Java.Lang.Object.GetObject<global::Com.Pridalin.Android.CardStackView.SwipeAnimationSetting> (native_swipeAnimationSetting, JniHandleOwnership.DoNotTransfer);
			__this.SetSwipeAnimationSetting (swipeAnimationSetting!);
		}
#pragma warning restore 0169

		/// <summary>
		/// Cache for the setSwipeThreshold callback delegate.
		/// </summary>
		static Delegate? cb_setSwipeThreshold_F;
#pragma warning disable 0169
		static Delegate GetSetSwipeThreshold_FHandler ()
		{
			if (cb_setSwipeThreshold_F == null)
				cb_setSwipeThreshold_F = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, float>) n_SetSwipeThreshold_F);
			return cb_setSwipeThreshold_F;
		}

		static void n_SetSwipeThreshold_F (IntPtr jnienv, IntPtr native__this, float swipeThreshold)
		{
			global::Java.Lang.Object.GetObject<CardStackLayoutManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!.SetSwipeThreshold (swipeThreshold);
		}
#pragma warning restore 0169

		/// <summary>
		/// Cache for the setSwipeableMethod callback delegate.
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
			var __this = global::Java.Lang.Object.GetObject<CardStackLayoutManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// The Java argument is converted to its managed wrapper and handed to the virtual
			// setter.
			var swipeableMethod = global::Java.Lang.Object.GetObject<global::Com.Pridalin.Android.CardStackView.SwipeableMethod> (native_swipeableMethod, JniHandleOwnership.DoNotTransfer);
			__this.SetSwipeableMethod (swipeableMethod!);
		}
#pragma warning restore 0169

		/// <summary>
		/// Cache for the setTranslationInterval callback delegate.
		/// </summary>
		static Delegate? cb_setTranslationInterval_F;
#pragma warning disable 0169
		static Delegate GetSetTranslationInterval_FHandler ()
		{
			if (cb_setTranslationInterval_F == null)
				cb_setTranslationInterval_F = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, float>) n_SetTranslationInterval_F);
			return cb_setTranslationInterval_F;
		}

		static void n_SetTranslationInterval_F (IntPtr jnienv, IntPtr native__this, float translationInterval)
		{
			global::Java.Lang.Object.GetObject<CardStackLayoutManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!.SetTranslationInterval (translationInterval);
		}
#pragma warning restore 0169

		/// <summary>
		/// Cache for the setVisibleCount callback; the count arrives as a plain int.
		/// </summary>
		static Delegate? cb_setVisibleCount_I;
#pragma warning disable 0169
		static Delegate GetSetVisibleCount_IHandler ()
		{
			if (cb_setVisibleCount_I == null)
				cb_setVisibleCount_I = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int>) n_SetVisibleCount_I);
			return cb_setVisibleCount_I;
		}

		static void n_SetVisibleCount_I (IntPtr jnienv, IntPtr native__this, int visibleCount)
		{
			// Forwards the count unchanged to the managed method, which a subclass may override.
			global::Java.Lang.Object.GetObject<CardStackLayoutManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!.SetVisibleCount (visibleCount);
		}
#pragma warning restore 0169

	}
}
