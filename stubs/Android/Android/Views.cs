// Stand-in for Mono.Android's Android.Views (with .Animations, .InputMethods and Android.Animation): views keep their properties, listeners and children; nothing is drawn.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views.Animations;

namespace Android.Views
{
    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8,
    }

    [Flags]
    public enum GravityFlags
    {
        CenterHorizontal = 1,
        Center = 17,
        Bottom = 80,
    }

    public enum MeasureSpecMode
    {
        Unspecified = 0,
        Exactly = 1073741824,
    }

    public enum WindowFeatures
    {
        NoTitle = 1,
    }

    [Flags]
    public enum WindowManagerFlags
    {
        LayoutNoLimits = 512,
        Fullscreen = 1024,
    }

    public enum MotionEventActions
    {
        Down = 0,
        Up = 1,
        Move = 2,
        Cancel = 3,
        PointerUp = 6,
        Mask = 255,
    }

    public partial interface IViewParent : IJavaObject
    {
    }

    /// <summary>The visible texts under a view, in order, on one line; buttons in brackets.</summary>
    internal static partial class ViewText
    {
        public static string Describe(View view)
        {
            var texts = new List<string>();
            Collect(view, texts);
            return string.Join(" | ", texts);
        }

        static void Collect(View view, List<string> texts)
        {
            if (view == null || view.Visibility != ViewStates.Visible)
            {
                return;
            }
            if (view is Android.Widget.TextView text && !string.IsNullOrEmpty(text.Text))
            {
                texts.Add(view is Android.Widget.Button ? "[" + text.Text + "]" : text.Text);
            }
            if (view is ViewGroup group)
            {
                for (int i = 0; i < group.ChildCount; i++)
                {
                    Collect(group.GetChildAt(i), texts);
                }
            }
        }
    }

    [Register("android/view/View", DoNotGenerateAcw = true)]
    public partial class View : Java.Lang.Object
    {
        EventHandler _click;
        EventHandler<LongClickEventArgs> _longClick;
        IOnLongClickListener _longClickListener;
        int _paddingLeft, _paddingTop, _paddingRight, _paddingBottom;
        int _width, _height;

        public View(Context context)
        {
            Context = context;
        }

        public View(Context context, IAttributeSet attrs)
            : this(context)
        {
            ApplyViewAttributes(attrs as LayoutAttributes);
        }

        public View(Context context, IAttributeSet attrs, int defStyleAttr)
            : this(context, attrs)
        {
        }

        public View(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
            : this(context, attrs)
        {
        }

        protected View(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
            Context = Application.Context;
        }

        public virtual int Id { get; set; } = -1;

        protected virtual void OnAttachedToWindow()
        {
        }

        protected virtual void OnDetachedFromWindow()
        {
        }

        public virtual Context Context { get; }

        public virtual Resources Resources => Context?.Resources ?? Resources.System;

        public virtual IViewParent Parent => StandInParent;

        internal ViewGroup StandInParent { get; set; }

        public virtual ViewGroup.LayoutParams LayoutParameters { get; set; }

        public virtual ViewStates Visibility { get; set; }

        public virtual bool Clickable { get; set; }

        public virtual bool LongClickable { get; set; }

        public virtual float Alpha { get; set; } = 1f;

        public virtual float Rotation { get; set; }

        public virtual float TranslationX { get; set; }

        public virtual float TranslationY { get; set; }

        public virtual Drawable Background { get; set; }

        public virtual string ContentDescription { get; set; }

        public int Top { get; set; }

        public virtual int Width => _width;

        public virtual int Height => _height;

        public virtual int MeasuredWidth { get; private set; }

        public virtual int MeasuredHeight { get; private set; }

        public virtual int PaddingLeft => _paddingLeft;

        public virtual int PaddingTop => _paddingTop;

        public virtual int PaddingRight => _paddingRight;

        public virtual int PaddingBottom => _paddingBottom;

        public event EventHandler Click
        {
            add
            {
                _click += value;
                Clickable = true;
            }
            remove
            {
                _click -= value;
            }
        }

        public event EventHandler<LongClickEventArgs> LongClick
        {
            add
            {
                _longClick += value;
                LongClickable = true;
            }
            remove
            {
                _longClick -= value;
            }
        }

        public virtual void SetOnLongClickListener(IOnLongClickListener l)
        {
            _longClickListener = l;
            LongClickable = true;
        }

        /// <summary>Raises Click; false when nobody listens.</summary>
        public virtual bool PerformClick()
        {
            var handler = _click;
            if (handler == null)
            {
                return false;
            }
            handler(this, EventArgs.Empty);
            return true;
        }

        public virtual bool CallOnClick()
        {
            return PerformClick();
        }

        /// <summary>
        /// Always false here, even for a clickable view. On Android a clickable view consumes the
        /// touch and a completed tap ends in PerformClick, so in this stub touches never click
        /// anything.
        /// </summary>
        public virtual bool OnTouchEvent(MotionEvent e)
        {
            return false;
        }

        public virtual bool CanScrollHorizontally(int direction)
        {
            return false;
        }

        /// <summary>Queues the action on Android.OS.MainThread.</summary>
        public virtual bool Post(Action action)
        {
            MainThread.Post(action);
            return true;
        }

        /// <summary>
        /// Always true here, even for a view that cannot take focus; Android returns false in that
        /// case.
        /// </summary>
        public virtual bool RequestFocus()
        {
            return true;
        }

        public virtual void Invalidate()
        {
        }

        public virtual void Draw(Canvas canvas)
        {
        }

        public virtual void StartAnimation(Animations.Animation animation)
        {
        }

        public virtual void SetBackgroundColor(Color color)
        {
            Background = new ColorDrawable(color);
        }

        /// <summary>
        /// The minimum is dropped, here and in SetMinimumWidth, so Measure never raises a size to
        /// it. Android's default measuring does.
        /// </summary>
        public virtual void SetMinimumHeight(int minHeight)
        {
        }

        public virtual void SetMinimumWidth(int minWidth)
        {
        }

        public virtual void SetPadding(int left, int top, int right, int bottom)
        {
            _paddingLeft = left;
            _paddingTop = top;
            _paddingRight = right;
            _paddingBottom = bottom;
        }

        /// <summary>Takes the size the spec offers, or the layout size when the spec leaves it free.</summary>
        public virtual void Measure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // Android's default OnMeasure gives the suggested minimum size for an unspecified
            // spec. Here a non-negative LayoutParameters size is taken instead, so MatchParent
            // (-1) and WrapContent (-2) both measure as 0, and no OnMeasure override is ever
            // called.
            MeasuredWidth = MeasureSpec.GetMode(widthMeasureSpec) != MeasureSpecMode.Unspecified
                ? MeasureSpec.GetSize(widthMeasureSpec)
                : System.Math.Max(0, LayoutParameters?.Width ?? 0);
            MeasuredHeight = MeasureSpec.GetMode(heightMeasureSpec) != MeasureSpecMode.Unspecified
                ? MeasureSpec.GetSize(heightMeasureSpec)
                : System.Math.Max(0, LayoutParameters?.Height ?? 0);
        }

        public virtual void Layout(int l, int t, int r, int b)
        {
            // Only Top and the size are kept, and no OnLayout runs. Android also records Left,
            // Right and Bottom and lays out children through OnLayout.
            Top = t;
            _width = r - l;
            _height = b - t;
        }

        public virtual View FindViewById(int id)
        {
            return id != -1 && id == Id ? this : null;
        }

        public T FindViewById<T>(int id) where T : View
        {
            return (T)FindViewById(id);
        }

        public static View Inflate(Context context, int resource, ViewGroup root)
        {
            return LayoutInflater.From(context).Inflate(resource, root);
        }

        void ApplyViewAttributes(LayoutAttributes attrs)
        {
            if (attrs == null)
            {
                return;
            }
            Id = attrs.GetId("android:id", Id);
            switch (attrs.Get("android:visibility"))
            {
                case "invisible":
                    Visibility = ViewStates.Invisible;
                    break;
                case "gone":
                    Visibility = ViewStates.Gone;
                    break;
            }
            Clickable = attrs.GetBool("android:clickable", Clickable);
            LongClickable = attrs.GetBool("android:longClickable", LongClickable);
            Alpha = attrs.GetFloat("android:alpha", Alpha);
            ContentDescription = attrs.GetText("android:contentDescription") ?? ContentDescription;
            // Here the most specific attribute wins: paddingLeft, then paddingStart, then
            // paddingHorizontal, then padding. On Android, android:padding, when present,
            // overrides all the edge attributes.
            int padding = attrs.GetDimension("android:padding", 0);
            SetPadding(
                attrs.GetDimension("android:paddingLeft", attrs.GetDimension("android:paddingStart", attrs.GetDimension("android:paddingHorizontal", padding))),
                attrs.GetDimension("android:paddingTop", attrs.GetDimension("android:paddingVertical", padding)),
                attrs.GetDimension("android:paddingRight", attrs.GetDimension("android:paddingEnd", attrs.GetDimension("android:paddingHorizontal", padding))),
                attrs.GetDimension("android:paddingBottom", attrs.GetDimension("android:paddingVertical", padding)));
        }

        /// <summary>Applies the View-level attributes to a view made without an attribute set.</summary>
        internal void StandInApplyViewAttributes(LayoutAttributes attrs)
        {
            ApplyViewAttributes(attrs);
        }

        public partial class LongClickEventArgs : EventArgs
        {
            public LongClickEventArgs(bool handled)
            {
                Handled = handled;
            }

            public bool Handled { get; set; }
        }

        public partial interface IOnLongClickListener : IJavaObject
        {
            bool OnLongClick(View v);
        }

        public static partial class MeasureSpec
        {
            const int ModeMask = unchecked((int)0xC0000000);

            public static int MakeMeasureSpec(int size, MeasureSpecMode mode)
            {
                return (size & ~ModeMask) | ((int)mode & ModeMask);
            }

            internal static int GetSize(int measureSpec) => measureSpec & ~ModeMask;

            internal static MeasureSpecMode GetMode(int measureSpec) => (MeasureSpecMode)(measureSpec & ModeMask);
        }
    }

    [Register("android/view/ViewGroup", DoNotGenerateAcw = true)]
    public abstract partial class ViewGroup : View, IViewParent
    {
        readonly List<View> _children = new List<View>();

        public ViewGroup(Context context)
            : base(context)
        {
        }

        public ViewGroup(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
        }

        public ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
            : base(context, attrs, defStyleAttr, defStyleRes)
        {
        }

        protected ViewGroup(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public virtual int ChildCount => _children.Count;

        public virtual View GetChildAt(int index)
        {
            return index >= 0 && index < _children.Count ? _children[index] : null;
        }

        public virtual void AddView(View child)
        {
            AddView(child, -1, null);
        }

        /// <summary>As on a phone, a view that already has a parent cannot be added again.</summary>
        public virtual void AddView(View child, int index, LayoutParams @params)
        {
            if (child == null)
            {
                throw new ArgumentNullException(nameof(child));
            }
            if (child.StandInParent != null)
            {
                // Android reports this as Java.Lang.IllegalStateException. This stub throws
                // InvalidOperationException, so catch blocks written for the Java exception do not
                // see it.
                throw new InvalidOperationException("The specified child already has a parent. You must call removeView() on the child's parent first.");
            }
            if (@params != null)
            {
                child.LayoutParameters = @params;
            }
            else if (child.LayoutParameters == null)
            {
                child.LayoutParameters = GenerateDefaultLayoutParams();
            }
            child.StandInParent = this;
            // An index past the end is appended here, while Android throws an index-out-of-bounds
            // error; only a negative index appends there.
            if (index < 0 || index > _children.Count)
            {
                _children.Add(child);
            }
            else
            {
                _children.Insert(index, child);
            }
        }

        public virtual void RemoveView(View view)
        {
            if (view != null && _children.Remove(view))
            {
                view.StandInParent = null;
            }
        }

        public virtual void RemoveViewAt(int index)
        {
            if (index >= 0 && index < _children.Count)
            {
                var view = _children[index];
                _children.RemoveAt(index);
                view.StandInParent = null;
            }
        }

        public virtual void RemoveAllViews()
        {
            foreach (var child in _children)
            {
                child.StandInParent = null;
            }
            _children.Clear();
        }

        public virtual bool OnInterceptTouchEvent(MotionEvent ev)
        {
            return false;
        }

        public static int GetChildMeasureSpec(int spec, int padding, int childDimension)
        {
            int size = System.Math.Max(0, MeasureSpec.GetSize(spec) - padding);
            if (childDimension >= 0)
            {
                return MeasureSpec.MakeMeasureSpec(childDimension, MeasureSpecMode.Exactly);
            }
            // Android gives WrapContent, and MatchParent under a non-exact parent, an AtMost spec;
            // here they get Unspecified, so Measure falls back to the layout size. For example,
            // WrapContent under Exactly 300 with padding 20 gives Unspecified 280, which Measure
            // turns into 0.
            if (childDimension == LayoutParams.MatchParent && MeasureSpec.GetMode(spec) == MeasureSpecMode.Exactly)
            {
                return MeasureSpec.MakeMeasureSpec(size, MeasureSpecMode.Exactly);
            }
            return MeasureSpec.MakeMeasureSpec(size, MeasureSpecMode.Unspecified);
        }

        public override View FindViewById(int id)
        {
            var found = base.FindViewById(id);
            if (found != null || id == -1)
            {
                return found;
            }
            foreach (var child in _children.ToArray())
            {
                found = child.FindViewById(id);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>The layout parameters for a child inflated into this group (layout_width, layout_height, margins).</summary>
        internal virtual LayoutParams StandInGenerateLayoutParams(LayoutAttributes attrs)
        {
            return new MarginLayoutParams(attrs);
        }

        internal virtual LayoutParams GenerateDefaultLayoutParams()
        {
            return new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);
        }

        public partial class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }

            internal LayoutParams(LayoutAttributes attrs)
            {
                Width = attrs.GetLayoutSize("android:layout_width");
                Height = attrs.GetLayoutSize("android:layout_height");
            }

            public int Width { get; set; }

            public int Height { get; set; }
        }

        public partial class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height)
                : base(width, height)
            {
            }

            internal MarginLayoutParams(LayoutAttributes attrs)
                : base(attrs)
            {
                // As with padding, the specific margin wins here. On Android,
                // android:layout_margin overrides every edge attribute.
                int margin = attrs.GetDimension("android:layout_margin", 0);
                LeftMargin = attrs.GetDimension("android:layout_marginLeft", attrs.GetDimension("android:layout_marginStart", attrs.GetDimension("android:layout_marginHorizontal", margin)));
                TopMargin = attrs.GetDimension("android:layout_marginTop", attrs.GetDimension("android:layout_marginVertical", margin));
                RightMargin = attrs.GetDimension("android:layout_marginRight", attrs.GetDimension("android:layout_marginEnd", attrs.GetDimension("android:layout_marginHorizontal", margin)));
                BottomMargin = attrs.GetDimension("android:layout_marginBottom", attrs.GetDimension("android:layout_marginVertical", margin));
            }

            public int LeftMargin { get; set; }

            public int TopMargin { get; set; }

            public int RightMargin { get; set; }

            public int BottomMargin { get; set; }
        }
    }

    /// <summary>An empty placeholder that Inflate replaces with the android:layout it names.</summary>
    [Register("android/view/ViewStub", DoNotGenerateAcw = true)]
    public sealed partial class ViewStub : View
    {
        readonly int _layoutResource;
        readonly int _inflatedId;

        public ViewStub(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            var a = attrs as LayoutAttributes;
            _layoutResource = a?.GetResourceId("android:layout") ?? 0;
            _inflatedId = a?.GetId("android:inflatedId", -1) ?? -1;
            Visibility = ViewStates.Gone;
        }

        public View Inflate()
        {
            // Android throws Java.Lang.IllegalStateException here, not InvalidOperationException.
            // It also rejects a stub without a layout resource, which this one passes to the
            // inflater unchecked.
            var parent = StandInParent ?? throw new InvalidOperationException("ViewStub must have a non-null ViewGroup viewParent");
            int index = 0;
            while (parent.GetChildAt(index) != this)
            {
                index++;
            }
            var view = LayoutInflater.From(Context).Inflate(_layoutResource, parent, false);
            if (_inflatedId != -1)
            {
                view.Id = _inflatedId;
            }
            parent.RemoveViewAt(index);
            parent.AddView(view, index, LayoutParameters ?? view.LayoutParameters);
            return view;
        }
    }

    public abstract partial class Window : Java.Lang.Object
    {
        WindowManagerFlags _flags;

        public abstract View DecorView { get; }

        public virtual void AddFlags(WindowManagerFlags flags)
        {
            _flags |= flags;
        }

        public virtual void ClearFlags(WindowManagerFlags flags)
        {
            _flags &= ~flags;
        }
    }

    /// <summary>Inflates layouts from the app's layout XML (see ResourceRegistry).</summary>
    public abstract partial class LayoutInflater : Java.Lang.Object
    {
        protected LayoutInflater(Context context)
        {
            Context = context;
        }

        public virtual Context Context { get; }

        public static LayoutInflater From(Context context)
        {
            return new StandInLayoutInflater(context);
        }

        public static LayoutInflater FromContext(Context context)
        {
            return From(context);
        }

        public virtual View Inflate(int resource, ViewGroup root)
        {
            return Inflate(resource, root, root != null);
        }

        public virtual View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            return LayoutXml.Inflate(Context, resource, root, attachToRoot);
        }

        sealed class StandInLayoutInflater : LayoutInflater
        {
            public StandInLayoutInflater(Context context)
                : base(context)
            {
            }
        }
    }

    public abstract partial class InputEvent : Java.Lang.Object
    {
        internal InputEvent()
        {
        }
    }

    public partial class KeyEvent : InputEvent
    {
        internal KeyEvent()
        {
        }
    }

    public sealed partial class MotionEvent : InputEvent
    {
        readonly float _x;
        readonly float _y;

        internal MotionEvent(MotionEventActions action, float x, float y)
        {
            Action = action;
            _x = x;
            _y = y;
        }

        public MotionEventActions Action { get; }

        public float GetX() => _x;

        /// <summary>
        /// Only one pointer exists: every index gives the same coordinates and GetPointerId always
        /// gives 0. Android throws for an index beyond the event's pointers.
        /// </summary>
        public float GetX(int pointerIndex) => _x;

        public float GetY() => _y;

        public float GetY(int pointerIndex) => _y;

        public int GetPointerId(int pointerIndex) => 0;

        public int FindPointerIndex(int pointerId) => pointerId == 0 ? 0 : -1;
    }

    /// <summary>No touch events reach the stand-in, so gestures are never detected.</summary>
    public partial class GestureDetector : Java.Lang.Object
    {
        public GestureDetector(Context context, IOnGestureListener listener)
        {
        }

        public virtual bool OnTouchEvent(MotionEvent ev)
        {
            return false;
        }

        public partial interface IOnGestureListener : IJavaObject
        {
        }

        public partial class SimpleOnGestureListener : Java.Lang.Object, IOnGestureListener
        {
            public SimpleOnGestureListener()
            {
            }

            public virtual bool OnSingleTapUp(MotionEvent e)
            {
                return false;
            }
        }
    }

    public partial class ScaleGestureDetector : Java.Lang.Object
    {
        public ScaleGestureDetector(Context context, IOnScaleGestureListener listener)
        {
        }

        public virtual bool IsInProgress => false;

        public virtual float FocusX => 0f;

        public virtual float FocusY => 0f;

        public virtual float ScaleFactor => 1f;

        public virtual bool OnTouchEvent(MotionEvent e)
        {
            return false;
        }

        public partial interface IOnScaleGestureListener : IJavaObject
        {
            bool OnScale(ScaleGestureDetector detector);

            bool OnScaleBegin(ScaleGestureDetector detector);

            void OnScaleEnd(ScaleGestureDetector detector);
        }
    }
}

namespace Android.Animation
{
    public partial interface ITimeInterpolator : IJavaObject
    {
    }
}

namespace Android.Views.Animations
{
    public partial interface IInterpolator : Android.Animation.ITimeInterpolator
    {
    }

    /// <summary>Animations are not played; views keep their state.</summary>
    public abstract partial class Animation : Java.Lang.Object
    {
        public virtual long Duration { get; set; }

        public virtual bool FillAfter { get; set; }
    }

    public partial class AnimationSet : Animation
    {
        readonly List<Animation> _animations = new List<Animation>();

        public AnimationSet(bool shareInterpolator)
        {
        }

        public virtual void AddAnimation(Animation a)
        {
            _animations.Add(a);
        }
    }

    public partial class ScaleAnimation : Animation
    {
        public ScaleAnimation(float fromX, float toX, float fromY, float toY, float pivotX, float pivotY)
        {
        }
    }

    public partial class TranslateAnimation : Animation
    {
        public TranslateAnimation(float fromXDelta, float toXDelta, float fromYDelta, float toYDelta)
        {
        }
    }
}

namespace Android.Views.InputMethods
{
    public enum ShowFlags
    {
        Implicit = 1,
    }

    /// <summary>There is no soft keyboard: the device types with its "type" command.</summary>
    public sealed partial class InputMethodManager : Java.Lang.Object
    {
        internal InputMethodManager()
        {
        }

        public bool ShowSoftInput(View view, ShowFlags flags)
        {
            // True even when the view has no focus; Android returns false for a view it is not
            // serving.
            return true;
        }
    }
}
