/*
 * Wraps a Java animation-settings object so managed code can read its direction, duration and
 * interpolator, and build one through the nested Builder. Each managed getter or setter forwards
 * to the matching Java method through the shared static _members lookup table. Each n_ method runs
 * the other way: Java calls it when a managed subclass overrides a member, reaching it through a
 * delegate that is created once and then cached. A typical use is to create a Builder, call any of
 * its setters (each returns a builder for chaining) and then call Build.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Pridalin.Android.Cardstackview
{
    /// <summary>
    /// Register maps this managed type to the Java class name; DoNotGenerateAcw means no Java
    /// callable wrapper is produced for this type itself, because the Java class already exists.
    /// </summary>
    [global::Android.Runtime.Register("com/pridalin/android/cardstackview/SwipeAnimationSetting", DoNotGenerateAcw = true)]
    public class SwipeAnimationSetting : global::Java.Lang.Object, global::Com.Pridalin.Android.CardStackView.Internal.IAnimationSetting
    {
        /// <summary>
        /// Handle of the Java class that _members resolved, shared by every instance of this type.
        /// </summary>
        internal static new IntPtr class_ref
        {
            get
            {
                return _members.JniPeerType.PeerReference.Handle;
            }
        }

        /// <summary>
        /// Hidden from the debugger and editor; the base Java.Lang.Object uses it to find this
        /// type's JNI method table.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        public override global::Java.Interop.JniPeerMembers JniPeerMembers
        {
            get
            {
                return _members;
            }
        }

        /// <summary>
        /// ThresholdClass and ThresholdType describe this binding type, which lets the base
        /// Java.Lang.Object tell calls on this exact type apart from calls on a managed subclass of
        /// it.
        /// </summary>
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
        /// Wraps an existing Java object; transfer says whether this wrapper takes over the passed
        /// reference and releases it later, or leaves it with the caller.
        /// </summary>
        protected SwipeAnimationSetting(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Binds the JNI class name to the managed type; every call below finds its Java member
        /// through this object with a "name.signature" key, so those strings must match the Java
        /// signatures exactly or the lookup fails when the member is first used.
        /// </summary>
        static readonly JniPeerMembers _members = new XAPeerMembers("com/pridalin/android/cardstackview/SwipeAnimationSetting", typeof(SwipeAnimationSetting));

        /// <summary>
        /// Cached callback delegate, created on first request and then reused.
        /// </summary>
        static Delegate cb_getDirection;
#pragma warning disable 0169
        /// <summary>
        /// Reached by name through the connector string in the Register attribute on the Direction
        /// getter, not called directly, which is why the unused-member warning is suppressed around
        /// it.
        /// </summary>
        static Delegate GetGetDirectionHandler()
        {
            if (cb_getDirection == null)
                cb_getDirection = JNINativeWrapper.CreateDelegate((Func<IntPtr, IntPtr, IntPtr>) n_GetDirection);
            return cb_getDirection;
        }

        /// <summary>
        /// Java passes its environment and object pointers; the managed peer is looked up with
        /// DoNotTransfer because Java still owns that reference, then the virtual Direction
        /// property runs so any override is used, and the result goes back to Java as a new local
        /// reference.
        /// </summary>
        static IntPtr n_GetDirection(IntPtr jnienv, IntPtr native__this)
        {
            global::Com.Pridalin.Android.Cardstackview.SwipeAnimationSetting __this = global::Java.Lang.Object.GetObject<global::Com.Pridalin.Android.Cardstackview.SwipeAnimationSetting>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.ToLocalJniHandle(__this.Direction);
        }
#pragma warning restore 0169

        public virtual unsafe global::Com.Pridalin.Android.Cardstackview.Direction Direction
        {
            // Names the Java getter, its JNI signature and the handler that supplies the callback
            // for managed overrides.
            [global::Android.Runtime.Register("getDirection", "()Lcom/pridalin/android/cardstackview/Direction;", "GetGetDirectionHandler")]
            get
            {
                // Calls getDirection virtually on the Java object; TransferLocalRef lets the
                // returned wrapper own, and later release, the local reference the call produced.
                return global::Java.Lang.Object.GetObject<global::Com.Pridalin.Android.Cardstackview.Direction>(_members.InstanceMethods.InvokeVirtualObjectMethod("getDirection.()Lcom/pridalin/android/cardstackview/Direction;", this, null).Handle, JniHandleOwnership.TransferLocalRef);
            }
        }

        /// <summary>
        /// Same lazy caching as for getDirection, for the int-returning getDuration.
        /// </summary>
        static Delegate cb_getDuration;
#pragma warning disable 0169
        static Delegate GetGetDurationHandler()
        {
            if (cb_getDuration == null)
                cb_getDuration = JNINativeWrapper.CreateDelegate((Func<IntPtr, IntPtr, int>) n_GetDuration);
            return cb_getDuration;
        }

        /// <summary>
        /// The int is returned as is, since a primitive needs no reference conversion.
        /// </summary>
        static int n_GetDuration(IntPtr jnienv, IntPtr native__this)
        {
            global::Com.Pridalin.Android.Cardstackview.SwipeAnimationSetting __this = global::Java.Lang.Object.GetObject<global::Com.Pridalin.Android.Cardstackview.SwipeAnimationSetting>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return __this.Duration;
        }
#pragma warning restore 0169

        /// <summary>
        /// The signature "()I" means a Java int; the property passes it through with no range check
        /// here.
        /// </summary>
        public virtual unsafe int Duration
        {
            [global::Android.Runtime.Register("getDuration", "()I", "GetGetDurationHandler")]
            get
            {
                // Virtual dispatch on the Java side, so an override of getDuration in a Java
                // subclass is honored.
                return _members.InstanceMethods.InvokeVirtualInt32Method("getDuration.()I", this, null);
            }
        }

        static Delegate cb_getInterpolator;
#pragma warning disable 0169
        static Delegate GetGetInterpolatorHandler()
        {
            if (cb_getInterpolator == null)
                cb_getInterpolator = JNINativeWrapper.CreateDelegate((Func<IntPtr, IntPtr, IntPtr>) n_GetInterpolator);
            return cb_getInterpolator;
        }

        /// <summary>
        /// Mirrors n_GetDirection, converting the interface-typed result to a local handle for
        /// Java.
        /// </summary>
        static IntPtr n_GetInterpolator(IntPtr jnienv, IntPtr native__this)
        {
            global::Com.Pridalin.Android.Cardstackview.SwipeAnimationSetting __this = global::Java.Lang.Object.GetObject<global::Com.Pridalin.Android.Cardstackview.SwipeAnimationSetting>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.ToLocalJniHandle(__this.Interpolator);
        }
#pragma warning restore 0169

        /// <summary>
        /// Exposed through the IInterpolator interface, so the caller sees the Java interpolator
        /// without knowing its concrete class.
        /// </summary>
        public virtual unsafe global::Android.Views.Animations.IInterpolator Interpolator
        {
            [global::Android.Runtime.Register("getInterpolator", "()Landroid/view/animation/Interpolator;", "GetGetInterpolatorHandler")]
            get
            {
                // Wraps the returned Java Interpolator and takes ownership of the local reference.
                return global::Java.Lang.Object.GetObject<global::Android.Views.Animations.IInterpolator>(_members.InstanceMethods.InvokeVirtualObjectMethod("getInterpolator.()Landroid/view/animation/Interpolator;", this, null).Handle, JniHandleOwnership.TransferLocalRef);
            }
        }

        /// <summary>
        /// Binds the nested Java class SwipeAnimationSetting$Builder; it has its own _members
        /// because it names a different Java class.
        /// </summary>
        [global::Android.Runtime.Register("com/pridalin/android/cardstackview/SwipeAnimationSetting$Builder", DoNotGenerateAcw = true)]
        public class Builder : global::Java.Lang.Object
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
            /// Wraps an existing Java builder object without creating a new one.
            /// </summary>
            protected Builder(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
            {
            }

            /// <summary>
            /// Its own class_ref and Threshold members read from this table, not from the outer
            /// class's.
            /// </summary>
            static readonly JniPeerMembers _members = new XAPeerMembers("com/pridalin/android/cardstackview/SwipeAnimationSetting$Builder", typeof(Builder));

            /// <summary>
            /// The empty connector means the Java constructor offers no managed override hook.
            /// </summary>
            [global::Android.Runtime.Register(".ctor", "()V", "")]
            public unsafe Builder() : base(IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
            {
                // A non-zero handle means this object already has its Java peer, so creating a
                // second Java instance here would leave one of them unused.
                if (Handle != IntPtr.Zero)
                    return;

                try
                {
                    // GetType() is passed so a managed subclass gets an instance of its own Java
                    // peer class rather than a plain Builder; the handle is attached to this
                    // object before FinishCreateInstance runs the Java no-argument constructor.
                    var __rm = _members.InstanceMethods.StartCreateInstance("()V", GetType(), null);
                    SetHandle(__rm.Handle, JniHandleOwnership.TransferLocalRef);
                    _members.InstanceMethods.FinishCreateInstance("()V", this, null);
                }
                finally
                {
                }
            }

            /// <summary>
            /// Cached delegate for Java calls to an overridden Build.
            /// </summary>
            static Delegate cb_build;
#pragma warning disable 0169
            static Delegate GetBuildHandler()
            {
                if (cb_build == null)
                    cb_build = JNINativeWrapper.CreateDelegate((Func<IntPtr, IntPtr, IntPtr>) n_Build);
                return cb_build;
            }

            /// <summary>
            /// Java-side entry when a managed subclass overrides Build; the result goes back to
            /// Java as a local reference.
            /// </summary>
            static IntPtr n_Build(IntPtr jnienv, IntPtr native__this)
            {
                global::Com.Pridalin.Android.Cardstackview.SwipeAnimationSetting.Builder __this = global::Java.Lang.Object.GetObject<global::Com.Pridalin.Android.Cardstackview.SwipeAnimationSetting.Builder>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
                return JNIEnv.ToLocalJniHandle(__this.Build());
            }
#pragma warning restore 0169

            /// <summary>
            /// Build takes no arguments; the result depends only on the state the setters stored on
            /// the Java builder.
            /// </summary>
            [global::Android.Runtime.Register("build", "()Lcom/pridalin/android/cardstackview/SwipeAnimationSetting;", "GetBuildHandler")]
            public virtual unsafe global::Com.Pridalin.Android.Cardstackview.SwipeAnimationSetting Build()
            {
                // Calls Java build() and wraps the returned setting, taking ownership of its local
                // reference.
                return global::Java.Lang.Object.GetObject<global::Com.Pridalin.Android.Cardstackview.SwipeAnimationSetting>(_members.InstanceMethods.InvokeVirtualObjectMethod("build.()Lcom/pridalin/android/cardstackview/SwipeAnimationSetting;", this, null).Handle, JniHandleOwnership.TransferLocalRef);
            }

            /// <summary>
            /// One cached delegate per setter, following the same lazy pattern as the getters.
            /// </summary>
            static Delegate cb_setDirection_Lcom_pridalin_android_cardstackview_Direction_;
#pragma warning disable 0169
            static Delegate GetSetDirection_Lcom_pridalin_android_cardstackview_Direction_Handler()
            {
                if (cb_setDirection_Lcom_pridalin_android_cardstackview_Direction_ == null)
                    cb_setDirection_Lcom_pridalin_android_cardstackview_Direction_ = JNINativeWrapper.CreateDelegate((Func<IntPtr, IntPtr, IntPtr, IntPtr>) n_SetDirection_Lcom_pridalin_android_cardstackview_Direction_);
                return cb_setDirection_Lcom_pridalin_android_cardstackview_Direction_;
            }

            /// <summary>
            /// Both the builder and the argument are looked up with DoNotTransfer, since Java keeps
            /// those references for the duration of the call.
            /// </summary>
            static IntPtr n_SetDirection_Lcom_pridalin_android_cardstackview_Direction_(IntPtr jnienv, IntPtr native__this, IntPtr native_direction)
            {
                global::Com.Pridalin.Android.Cardstackview.SwipeAnimationSetting.Builder __this = global::Java.Lang.Object.GetObject<global::Com.Pridalin.Android.Cardstackview.SwipeAnimationSetting.Builder>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
                global::Com.Pridalin.Android.Cardstackview.Direction direction = global::Java.Lang.Object.GetObject<global::Com.Pridalin.Android.Cardstackview.Direction>(native_direction, JniHandleOwnership.DoNotTransfer);
                return JNIEnv.ToLocalJniHandle(__this.SetDirection(direction));
            }
#pragma warning restore 0169

            /// <summary>
            /// The JNI signature takes a Direction and returns a Builder, which is what allows
            /// chained setter calls.
            /// </summary>
            [global::Android.Runtime.Register("setDirection", "(Lcom/pridalin/android/cardstackview/Direction;)Lcom/pridalin/android/cardstackview/SwipeAnimationSetting$Builder;", "GetSetDirection_Lcom_pridalin_android_cardstackview_Direction_Handler")]
            public virtual unsafe global::Com.Pridalin.Android.Cardstackview.SwipeAnimationSetting.Builder SetDirection(global::Com.Pridalin.Android.Cardstackview.Direction direction)
            {
                try
                {
                    JniArgumentValue* __args = stackalloc JniArgumentValue[1];
                    // A null direction becomes IntPtr.Zero, which Java receives as null; how null
                    // is handled is decided on the Java side.
                    __args[0] = new JniArgumentValue(((object) direction) == null ? IntPtr.Zero : ((global::Java.Lang.Object) direction).Handle);
                    var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod("setDirection.(Lcom/pridalin/android/cardstackview/Direction;)Lcom/pridalin/android/cardstackview/SwipeAnimationSetting$Builder;", this, __args);
                    // The wrapper takes over the local reference for the builder that Java
                    // returned; chaining continues on that returned object.
                    return global::Java.Lang.Object.GetObject<global::Com.Pridalin.Android.Cardstackview.SwipeAnimationSetting.Builder>(__rm.Handle, JniHandleOwnership.TransferLocalRef);
                }
                finally
                {
                    // Keeps the direction wrapper reachable until the JNI call has returned, so it
                    // cannot be collected, releasing its Java reference, while Java still uses the
                    // handle stored in __args.
                    global::System.GC.KeepAlive(direction);
                }
            }

            /// <summary>
            /// Delegate for Java calls to an overridden SetDuration(int).
            /// </summary>
            static Delegate cb_setDuration_I;
#pragma warning disable 0169
            static Delegate GetSetDuration_IHandler()
            {
                if (cb_setDuration_I == null)
                    cb_setDuration_I = JNINativeWrapper.CreateDelegate((Func<IntPtr, IntPtr, int, IntPtr>) n_SetDuration_I);
                return cb_setDuration_I;
            }

            /// <summary>
            /// The duration arrives as a plain int, so only the builder needs a lookup.
            /// </summary>
            static IntPtr n_SetDuration_I(IntPtr jnienv, IntPtr native__this, int duration)
            {
                global::Com.Pridalin.Android.Cardstackview.SwipeAnimationSetting.Builder __this = global::Java.Lang.Object.GetObject<global::Com.Pridalin.Android.Cardstackview.SwipeAnimationSetting.Builder>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
                return JNIEnv.ToLocalJniHandle(__this.SetDuration(duration));
            }
#pragma warning restore 0169

            [global::Android.Runtime.Register("setDuration", "(I)Lcom/pridalin/android/cardstackview/SwipeAnimationSetting$Builder;", "GetSetDuration_IHandler")]
            public virtual unsafe global::Com.Pridalin.Android.Cardstackview.SwipeAnimationSetting.Builder SetDuration(int duration)
            {
                // One stack slot holds the int argument; no KeepAlive is needed because no managed
                // wrapper's handle is passed.
                JniArgumentValue* __args = stackalloc JniArgumentValue[1];
                __args[0] = new JniArgumentValue(duration);
                var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod("setDuration.(I)Lcom/pridalin/android/cardstackview/SwipeAnimationSetting$Builder;", this, __args);
                    return global::Java.Lang.Object.GetObject<global::Com.Pridalin.Android.Cardstackview.SwipeAnimationSetting.Builder>(__rm.Handle, JniHandleOwnership.TransferLocalRef);
            }

            /// <summary>
            /// Cached delegate for Java calls to an overridden SetInterpolator.
            /// </summary>
            static Delegate cb_setInterpolator_Landroid_view_animation_Interpolator_;
#pragma warning disable 0169
            static Delegate GetSetInterpolator_Landroid_view_animation_Interpolator_Handler()
            {
                if (cb_setInterpolator_Landroid_view_animation_Interpolator_ == null)
                    cb_setInterpolator_Landroid_view_animation_Interpolator_ = JNINativeWrapper.CreateDelegate((Func<IntPtr, IntPtr, IntPtr, IntPtr>) n_SetInterpolator_Landroid_view_animation_Interpolator_);
                return cb_setInterpolator_Landroid_view_animation_Interpolator_;
            }

            /// <summary>
            /// Like the direction handler, it wraps both references without taking ownership before
            /// calling the virtual setter.
            /// </summary>
            static IntPtr n_SetInterpolator_Landroid_view_animation_Interpolator_(IntPtr jnienv, IntPtr native__this, IntPtr native_interpolator)
            {
                global::Com.Pridalin.Android.Cardstackview.SwipeAnimationSetting.Builder __this = global::Java.Lang.Object.GetObject<global::Com.Pridalin.Android.Cardstackview.SwipeAnimationSetting.Builder>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
                global::Android.Views.Animations.IInterpolator interpolator = global::Java.Lang.Object.GetObject<global::Android.Views.Animations.IInterpolator>(native_interpolator, JniHandleOwnership.DoNotTransfer);
                return JNIEnv.ToLocalJniHandle(__this.SetInterpolator(interpolator));
            }
#pragma warning restore 0169

            [global::Android.Runtime.Register("setInterpolator", "(Landroid/view/animation/Interpolator;)Lcom/pridalin/android/cardstackview/SwipeAnimationSetting$Builder;", "GetSetInterpolator_Landroid_view_animation_Interpolator_Handler")]
            public virtual unsafe global::Com.Pridalin.Android.Cardstackview.SwipeAnimationSetting.Builder SetInterpolator(global::Android.Views.Animations.IInterpolator interpolator)
            {
                try
                {
                    JniArgumentValue* __args = stackalloc JniArgumentValue[1];
                    // Same null-to-IntPtr.Zero mapping as SetDirection; the cast to
                    // Java.Lang.Object expects the interpolator to be a Java-backed object.
                    __args[0] = new JniArgumentValue(((object) interpolator) == null ? IntPtr.Zero : ((global::Java.Lang.Object) interpolator).Handle);
                    var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod("setInterpolator.(Landroid/view/animation/Interpolator;)Lcom/pridalin/android/cardstackview/SwipeAnimationSetting$Builder;", this, __args);
                    return global::Java.Lang.Object.GetObject<global::Com.Pridalin.Android.Cardstackview.SwipeAnimationSetting.Builder>(__rm.Handle, JniHandleOwnership.TransferLocalRef);
                }
                finally
                {
                    // Same reason as in SetDirection: the interpolator must stay reachable until
                    // Java has finished with its handle.
                    global::System.GC.KeepAlive(interpolator);
                }
            }
        }
    }
}
