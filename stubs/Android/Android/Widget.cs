// Stand-in for Mono.Android's Android.Widget: plain views that keep their state (text, checked, selection, image); no real UI. Toasts, popup windows and widget updates are recorded in StandInLog.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Java.Lang;

namespace Android.Widget
{
    public enum Orientation
    {
        Horizontal = 0,
        Vertical = 1,
    }

    [Register("android/widget/TextView", DoNotGenerateAcw = true)]
    public partial class TextView : View
    {
        string _text = string.Empty;

        public TextView(Context context)
            : base(context)
        {
            TextSize = 14f;
        }

        public TextView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            TextSize = 14f;
            ApplyTextAttributes(attrs as LayoutAttributes);
        }

        public TextView(Context context, IAttributeSet attrs, int defStyleAttr)
            : this(context, attrs)
        {
        }

        public TextView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
            : this(context, attrs)
        {
        }

        protected TextView(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        /// <summary>Raised on every set of Text, as on a phone (the device's "type" command sets Text).</summary>
        public event EventHandler<TextChangedEventArgs> TextChanged;

        public string Text
        {
            get => _text;
            set
            {
                _text = value ?? string.Empty;
                TextChanged?.Invoke(this, new TextChangedEventArgs(_text));
            }
        }

        public virtual ICharSequence TextFormatted
        {
            get => new Java.Lang.String(_text);
            // Only the plain string is kept, so spans set through a formatted value are lost,
            // unlike on Android. The getter also builds a new Java.Lang.String on each read.
            set => Text = value?.ToString();
        }

        public string Hint { get; set; }

        public virtual Typeface Typeface { get; set; }

        public virtual float TextScaleX { get; set; } = 1f;

        /// <summary>Read in pixels; set in scaled pixels (sp), as on a phone.</summary>
        public virtual float TextSize
        {
            get => StandInTextSizePx;
            set => StandInTextSizePx = TypedValue.ApplyDimension(ComplexUnitType.Sp, value, Resources.DisplayMetrics);
        }

        internal float StandInTextSizePx { get; private set; }

        internal Color StandInTextColor { get; private set; }

        public virtual void SetTextSize(ComplexUnitType unit, float size)
        {
            StandInTextSizePx = TypedValue.ApplyDimension(unit, size, Resources.DisplayMetrics);
        }

        public virtual void SetTextColor(Color color)
        {
            StandInTextColor = color;
        }

        void ApplyTextAttributes(LayoutAttributes attrs)
        {
            if (attrs == null)
            {
                return;
            }
            var text = attrs.GetText("android:text");
            if (text != null)
            {
                _text = text;
            }
            Hint = attrs.GetText("android:hint") ?? Hint;
            var size = attrs.GetDimension("android:textSize", -1);
            if (size > 0)
            {
                StandInTextSizePx = size;
            }
        }
    }

    [Register("android/widget/Button", DoNotGenerateAcw = true)]
    public partial class Button : TextView
    {
        public Button(Context context)
            : base(context)
        {
        }

        public Button(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }
    }

    [Register("android/widget/EditText", DoNotGenerateAcw = true)]
    public partial class EditText : TextView
    {
        public EditText(Context context)
            : base(context)
        {
        }

        public EditText(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }
    }

    [Register("android/widget/CheckedTextView", DoNotGenerateAcw = true)]
    public partial class CheckedTextView : TextView
    {
        public CheckedTextView(Context context)
            : base(context)
        {
        }

        public CheckedTextView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }
    }

    /// <summary>A tap (PerformClick) toggles Checked, then raises Click.</summary>
    public abstract partial class CompoundButton : Button
    {
        bool _checked;

        protected CompoundButton(Context context)
            : base(context)
        {
        }

        protected CompoundButton(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            _checked = (attrs as LayoutAttributes)?.GetBool("android:checked", false) ?? false;
        }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public virtual bool Checked
        {
            get => _checked;
            set
            {
                if (_checked == value)
                {
                    return;
                }
                _checked = value;
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
            }
        }

        public override bool PerformClick()
        {
            Checked = !Checked;
            base.PerformClick();
            // Always true here. Android returns whether a click listener ran, so there a toggle
            // with no Click handler returns false.
            return true;
        }

        public partial class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked)
            {
                IsChecked = isChecked;
            }

            public bool IsChecked { get; }
        }
    }

    [Register("android/widget/CheckBox", DoNotGenerateAcw = true)]
    public partial class CheckBox : CompoundButton
    {
        public CheckBox(Context context)
            : base(context)
        {
        }

        public CheckBox(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }
    }

    [Register("android/widget/Switch", DoNotGenerateAcw = true)]
    public partial class Switch : CompoundButton
    {
        public Switch(Context context)
            : base(context)
        {
        }

        public Switch(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }
    }

    /// <summary>Keeps the image it was given: a resource id, or the URL Picasso loaded into it.</summary>
    [Register("android/widget/ImageView", DoNotGenerateAcw = true)]
    public partial class ImageView : View
    {
        public ImageView(Context context)
            : base(context)
        {
        }

        public ImageView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            var a = attrs as LayoutAttributes;
            if (a != null)
            {
                StandInImageResource = a.GetResourceId(a.Has("app:srcCompat") ? "app:srcCompat" : "android:src");
            }
        }

        /// <summary>Stand-in only: the URL of the image Picasso loaded into this view, or null.</summary>
        public string StandInImageUrl { get; internal set; }

        /// <summary>Stand-in only: the drawable resource shown (SetImageResource, android:src, Picasso placeholder or resource load), or 0.</summary>
        public int StandInImageResource { get; internal set; }

        public virtual void SetImageResource(int resId)
        {
            StandInImageResource = resId;
            StandInImageUrl = null;
        }

        public void SetColorFilter(Color color, PorterDuff.Mode mode)
        {
        }

        public virtual void SetMaxHeight(int maxHeight)
        {
        }
    }

    [Register("android/widget/ImageButton", DoNotGenerateAcw = true)]
    public partial class ImageButton : ImageView
    {
        public ImageButton(Context context)
            : base(context)
        {
        }

        public ImageButton(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }
    }

    [Register("android/widget/ProgressBar", DoNotGenerateAcw = true)]
    public partial class ProgressBar : View
    {
        int _progress;

        public ProgressBar(Context context)
            : base(context)
        {
        }

        public ProgressBar(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            var a = attrs as LayoutAttributes;
            if (a != null)
            {
                Indeterminate = a.GetBool("android:indeterminate", Indeterminate);
                Max = a.GetInt("android:max", Max);
                // Kept as written, even outside 0..Max. Android clamps the XML progress as the
                // Progress setter does.
                _progress = a.GetInt("android:progress", 0);
            }
        }

        public ProgressBar(Context context, IAttributeSet attrs, int defStyleAttr)
            : this(context, attrs)
        {
        }

        public ProgressBar(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
            : this(context, attrs)
        {
        }

        protected ProgressBar(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public virtual bool Indeterminate { get; set; }

        public virtual Drawable IndeterminateDrawable { get; set; } = new ColorDrawable(new Color(0));

        public virtual Drawable ProgressDrawable { get; set; } = new ColorDrawable(new Color(0));

        /// <summary>
        /// Lowering Max leaves a larger Progress as it is; Android clamps the progress to the new
        /// maximum.
        /// </summary>
        public virtual int Max { get; set; } = 100;

        public virtual int Progress
        {
            get => _progress;
            // Applies even while Indeterminate; Android ignores progress changes until the bar is
            // determinate again.
            set => _progress = System.Math.Max(0, System.Math.Min(Max, value));
        }
    }

    public abstract partial class AbsSeekBar : ProgressBar
    {
        protected AbsSeekBar(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }
    }

    [Register("android/widget/SeekBar", DoNotGenerateAcw = true)]
    public partial class SeekBar : AbsSeekBar
    {
        public SeekBar(Context context)
            : this(context, null)
        {
        }

        public SeekBar(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public event EventHandler<ProgressChangedEventArgs> ProgressChanged;

        public override int Progress
        {
            get => base.Progress;
            set
            {
                int old = base.Progress;
                base.Progress = value;
                if (base.Progress != old)
                {
                    ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(this, base.Progress, false));
                }
            }
        }

        public partial class ProgressChangedEventArgs : EventArgs
        {
            public ProgressChangedEventArgs(SeekBar seekBar, int progress, bool fromUser)
            {
                SeekBar = seekBar;
                Progress = progress;
                FromUser = fromUser;
            }

            public SeekBar SeekBar { get; }

            public int Progress { get; }

            public bool FromUser { get; }
        }
    }

    [Register("android/widget/FrameLayout", DoNotGenerateAcw = true)]
    public partial class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context)
            : base(context)
        {
        }

        public FrameLayout(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public FrameLayout(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
        }

        public FrameLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
            : base(context, attrs, defStyleAttr, defStyleRes)
        {
        }

        protected FrameLayout(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        internal override ViewGroup.LayoutParams StandInGenerateLayoutParams(LayoutAttributes attrs)
        {
            return new LayoutParams(attrs);
        }

        internal override ViewGroup.LayoutParams GenerateDefaultLayoutParams()
        {
            return new LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
        }

        public new partial class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height)
                : base(width, height)
            {
            }

            /// <summary>
            /// android:layout_gravity is not read, so inflated children keep Gravity 0. Android
            /// takes it from the XML.
            /// </summary>
            internal LayoutParams(LayoutAttributes attrs)
                : base(attrs)
            {
            }

            public GravityFlags Gravity { get; set; }
        }
    }

    [Register("android/widget/ScrollView", DoNotGenerateAcw = true)]
    public partial class ScrollView : FrameLayout
    {
        /// <summary>
        /// Inherits ViewGroup.AddView unchanged, so any number of children can be added. Android's
        /// ScrollView throws on a second direct child.
        /// </summary>
        public ScrollView(Context context)
            : base(context)
        {
        }

        public ScrollView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public ScrollView(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
        }

        public ScrollView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
            : base(context, attrs, defStyleAttr, defStyleRes)
        {
        }

        protected ScrollView(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }
    }

    [Register("android/widget/LinearLayout", DoNotGenerateAcw = true)]
    public partial class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context)
            : base(context)
        {
        }

        public LinearLayout(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            if ((attrs as LayoutAttributes)?.Get("android:orientation") == "vertical")
            {
                Orientation = Orientation.Vertical;
            }
        }

        public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr)
            : this(context, attrs)
        {
        }

        public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
            : this(context, attrs)
        {
        }

        protected LinearLayout(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public virtual Orientation Orientation { get; set; }

        public virtual float WeightSum { get; set; } = -1f;

        public virtual void SetHorizontalGravity(GravityFlags horizontalGravity)
        {
        }

        public virtual void SetVerticalGravity(GravityFlags verticalGravity)
        {
        }

        internal override ViewGroup.LayoutParams StandInGenerateLayoutParams(LayoutAttributes attrs)
        {
            return new LayoutParams(attrs);
        }

        internal override ViewGroup.LayoutParams GenerateDefaultLayoutParams()
        {
            return Orientation == Orientation.Vertical
                ? new LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent)
                : new LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
        }

        public new partial class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height)
                : base(width, height)
            {
            }

            public LayoutParams(int width, int height, float weight)
                : base(width, height)
            {
                Weight = weight;
            }

            internal LayoutParams(LayoutAttributes attrs)
                : base(attrs)
            {
                Weight = attrs.GetFloat("android:layout_weight", 0f);
            }

            public float Weight { get; set; }
        }
    }

    [Register("android/widget/RelativeLayout", DoNotGenerateAcw = true)]
    public partial class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public RelativeLayout(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
        }
    }

    public partial interface IAdapter : IJavaObject
    {
        int Count { get; }

        View GetView(int position, View convertView, ViewGroup parent);
    }

    public partial interface IListAdapter : IAdapter
    {
        bool AreAllItemsEnabled();

        bool IsEnabled(int position);
    }

    public partial interface ISpinnerAdapter : IAdapter
    {
        View GetDropDownView(int position, View convertView, ViewGroup parent);
    }

    public abstract partial class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter
    {
        readonly List<Action> _observers = new List<Action>();

        protected BaseAdapter()
        {
        }

        public abstract int Count { get; }

        public abstract View GetView(int position, View convertView, ViewGroup parent);

        public virtual View GetDropDownView(int position, View convertView, ViewGroup parent)
        {
            return GetView(position, convertView, parent);
        }

        public virtual bool AreAllItemsEnabled()
        {
            return true;
        }

        public virtual bool IsEnabled(int position)
        {
            return true;
        }

        public virtual void NotifyDataSetChanged()
        {
            foreach (var observer in _observers.ToArray())
            {
                observer();
            }
        }

        internal void StandInObserve(Action observer)
        {
            _observers.Add(observer);
        }
    }

    /// <summary>Without an override, a row is the inflated resource (or a plain TextView) showing the item's ToString().</summary>
    public partial class ArrayAdapter : BaseAdapter
    {
        readonly int _resource;
        int _dropDownResource;

        internal ArrayAdapter(Context context, int resource, IList items)
        {
            Context = context;
            _resource = resource;
            _dropDownResource = resource;
            StandInItems = items;
        }

        internal IList StandInItems { get; }

        public virtual Context Context { get; }

        public override int Count => StandInItems?.Count ?? 0;

        public virtual void SetDropDownViewResource(int resource)
        {
            _dropDownResource = resource;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            return CreateView(position, convertView, parent, _resource);
        }

        public override View GetDropDownView(int position, View convertView, ViewGroup parent)
        {
            return CreateView(position, convertView, parent, _dropDownResource);
        }

        View CreateView(int position, View convertView, ViewGroup parent, int resource)
        {
            // Android's ArrayAdapter needs the row itself to be a TextView and fails otherwise.
            // This one fills the first TextView found depth-first, and resource 0 yields a plain
            // TextView instead of failing.
            var view = convertView ?? (resource != 0 ? LayoutInflater.From(Context).Inflate(resource, parent, false) : new TextView(Context));
            var text = view as TextView ?? FirstTextView(view);
            if (text != null)
            {
                text.Text = StandInItems[position]?.ToString();
            }
            return view;
        }

        static TextView FirstTextView(View view)
        {
            if (view is TextView text)
            {
                return text;
            }
            if (view is ViewGroup group)
            {
                for (int i = 0; i < group.ChildCount; i++)
                {
                    var found = FirstTextView(group.GetChildAt(i));
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return null;
        }
    }

    public partial class ArrayAdapter<T> : ArrayAdapter
    {
        public ArrayAdapter(Context context, int textViewResourceId, IList<T> objects)
            : base(context, textViewResourceId, objects as IList ?? objects?.ToList())
        {
        }

        public T GetItem(int position)
        {
            return (T)StandInItems[position];
        }
    }

    public abstract partial class AdapterView : ViewGroup
    {
        protected AdapterView(Context context)
            : base(context)
        {
        }

        protected AdapterView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public event EventHandler<ItemSelectedEventArgs> ItemSelected;

        public abstract void SetSelection(int position);

        public virtual int SelectedItemPosition => -1;

        internal void StandInRaiseItemSelected(int position)
        {
            ItemSelected?.Invoke(this, new ItemSelectedEventArgs(this, GetChildAt(0), position, position));
        }

        public partial class ItemSelectedEventArgs : EventArgs
        {
            public ItemSelectedEventArgs(AdapterView parent, View view, int position, long id)
            {
                Parent = parent;
                View = view;
                Position = position;
                Id = id;
            }

            public AdapterView Parent { get; }

            public View View { get; }

            public int Position { get; }

            public long Id { get; }
        }
    }

    public abstract partial class AdapterView<T> : AdapterView where T : IAdapter
    {
        protected AdapterView(Context context)
            : base(context)
        {
        }

        protected AdapterView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public abstract T Adapter { get; set; }
    }

    /// <summary>
    /// Shows the selected item's view as its only child. As on a phone, ItemSelected comes from the
    /// main-thread queue after the adapter or the selection changed (also for the first item).
    /// </summary>
    public abstract partial class AbsSpinner : AdapterView<ISpinnerAdapter>
    {
        ISpinnerAdapter _adapter;
        int _selected = -1;
        int _notified = -1;
        bool _posted;

        protected AbsSpinner(Context context)
            : base(context)
        {
        }

        protected AbsSpinner(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public override ISpinnerAdapter Adapter
        {
            get => _adapter;
            set
            {
                _adapter = value;
                (value as BaseAdapter)?.StandInObserve(Refresh);
                _selected = value != null && value.Count > 0 ? 0 : -1;
                _notified = -1;
                Refresh();
            }
        }

        public override int SelectedItemPosition => _selected;

        public override void SetSelection(int position)
        {
            _selected = position;
            Refresh();
        }

        void Refresh()
        {
            if (_posted)
            {
                return;
            }
            _posted = true;
            MainThread.Post(() =>
            {
                _posted = false;
                RemoveAllViews();
                int count = _adapter?.Count ?? 0;
                if (_selected >= count)
                {
                    _selected = count - 1;
                }
                if (_adapter != null && _selected >= 0)
                {
                    AddView(_adapter.GetView(_selected, null, this));
                }
                if (_selected != _notified && _selected >= 0)
                {
                    _notified = _selected;
                    StandInRaiseItemSelected(_selected);
                }
            });
        }
    }

    [Register("android/widget/Spinner", DoNotGenerateAcw = true)]
    public partial class Spinner : AbsSpinner
    {
        public Spinner(Context context)
            : base(context)
        {
        }

        public Spinner(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }
    }

    public enum ToastLength
    {
        Short = 0,
        Long = 1,
    }

    /// <summary>Show records the text in StandInLog ("toast").</summary>
    public partial class Toast : Java.Lang.Object
    {
        readonly string _text;

        Toast(string text)
        {
            _text = text;
        }

        public static Toast MakeText(Context context, string text, ToastLength duration)
        {
            // The context and duration are dropped; only the text is kept, for Show and ToString.
            return new Toast(text);
        }

        public virtual void Show()
        {
            StandInLog.Add("toast", _text, this);
        }

        public virtual void Cancel()
        {
        }

        public override string ToString() => _text;
    }

    /// <summary>Showing puts the window in StandInScreen.OpenPopups and StandInLog ("popup-window").</summary>
    public partial class PopupWindow : Java.Lang.Object
    {
        public PopupWindow(View contentView, int width, int height)
            : this(contentView, width, height, false)
        {
        }

        public PopupWindow(View contentView, int width, int height, bool focusable)
        {
            // Width, height and focusable are dropped, unlike Android, which keeps them on the
            // window.
            ContentView = contentView;
        }

        public virtual View ContentView { get; set; }

        public virtual bool IsShowing { get; private set; }

        public event EventHandler DismissEvent;

        public virtual void ShowAtLocation(View parent, GravityFlags gravity, int x, int y)
        {
            Show();
        }

        public virtual void ShowAsDropDown(View anchor)
        {
            Show();
        }

        public virtual void Dismiss()
        {
            if (!IsShowing)
            {
                return;
            }
            IsShowing = false;
            StandInScreen.RemovePopup(this);
            DismissEvent?.Invoke(this, EventArgs.Empty);
        }

        void Show()
        {
            // Showing a window that is already shown adds and records it again. Android returns
            // without doing anything while the window is showing.
            IsShowing = true;
            StandInScreen.AddPopup(this);
            StandInLog.Add("popup-window", ViewText.Describe(ContentView), this);
        }
    }

    /// <summary>
    /// The views of a home-screen widget, kept as a list of operations. The device gets a view tree
    /// with StandInApply; list adapters set with SetRemoteAdapter are in StandInRemoteAdapters, and
    /// the lists' click templates set with SetPendingIntentTemplate in StandInPendingIntentTemplates.
    /// </summary>
    public partial class RemoteViews : Java.Lang.Object, IParcelable
    {
        readonly int _layoutId;
        readonly List<Action<View>> _actions = new List<Action<View>>();
        readonly Dictionary<int, Intent> _adapters = new Dictionary<int, Intent>();
        readonly Dictionary<int, PendingIntent> _templates = new Dictionary<int, PendingIntent>();
        bool _listItem;
        PendingIntent _template;

        public RemoteViews(string packageName, int layoutId)
        {
            _layoutId = layoutId;
        }

        /// <summary>Stand-in only: the intents given to SetRemoteAdapter, by view id.</summary>
        public IReadOnlyDictionary<int, Intent> StandInRemoteAdapters => new Dictionary<int, Intent>(_adapters);

        /// <summary>Stand-in only: the pending intents given to SetPendingIntentTemplate, by view id.</summary>
        public IReadOnlyDictionary<int, PendingIntent> StandInPendingIntentTemplates => new Dictionary<int, PendingIntent>(_templates);

        /// <summary>
        /// Stand-in only: inflates the layout and applies what was set on it. As an item of a list (listItem), a click
        /// on a view with a fill-in intent sends the list's template with it filled in, and click pending intents are
        /// ignored, as Android does; otherwise a click sends the view's pending intent.
        /// </summary>
        public View StandInApply(Context context, bool listItem = false, PendingIntent template = null)
        {
            var view = LayoutInflater.From(context).Inflate(_layoutId, null);
            _listItem = listItem;
            _template = template;
            foreach (var action in _actions)
            {
                action(view);
            }
            return view;
        }

        public void SetTextViewText(int viewId, string text)
        {
            On<TextView>(viewId, v => v.Text = text);
        }

        public virtual void SetTextColor(int viewId, Color color)
        {
            On<TextView>(viewId, v => v.SetTextColor(color));
        }

        public virtual void SetTextViewTextSize(int viewId, int units, float size)
        {
            On<TextView>(viewId, v => v.SetTextSize((ComplexUnitType)units, size));
        }

        public virtual void SetViewVisibility(int viewId, ViewStates visibility)
        {
            On<View>(viewId, v => v.Visibility = visibility);
        }

        public virtual void SetImageViewBitmap(int viewId, Bitmap bitmap)
        {
            On<ImageView>(viewId, v => v.StandInImageUrl = bitmap?.StandInSource);
        }

        public virtual void SetInt(int viewId, string methodName, Color value)
        {
            // Only setBackgroundColor is applied; any other method name is dropped. Android calls
            // the named method on the view by reflection.
            if (methodName == "setBackgroundColor")
            {
                On<View>(viewId, v => v.SetBackgroundColor(value));
            }
        }

        public virtual void SetOnClickPendingIntent(int viewId, PendingIntent pendingIntent)
        {
            On<View>(viewId, v =>
            {
                if (!_listItem)
                {
                    v.Click += (sender, e) => pendingIntent.Send(v.Context, Result.Ok, null);
                }
            });
        }

        public virtual void SetOnClickFillInIntent(int viewId, Intent fillInIntent)
        {
            On<View>(viewId, v =>
            {
                if (_listItem && _template is PendingIntent template)
                {
                    v.Click += (sender, e) => template.Send(v.Context, Result.Ok, fillInIntent);
                }
            });
        }

        public virtual void SetPendingIntentTemplate(int viewId, PendingIntent pendingIntentTemplate)
        {
            _templates[viewId] = pendingIntentTemplate;
        }

        public virtual void SetRemoteAdapter(int viewId, Intent intent)
        {
            _adapters[viewId] = intent;
        }

        void On<T>(int viewId, Action<T> action) where T : View
        {
            _actions.Add(root =>
            {
                if (root.FindViewById(viewId) is T view)
                {
                    action(view);
                }
            });
        }
    }

    [Register("android/widget/RemoteViewsService", DoNotGenerateAcw = true)]
    public abstract partial class RemoteViewsService : Service
    {
        public RemoteViewsService()
        {
        }

        public override IBinder OnBind(Intent intent)
        {
            // Android's RemoteViewsService returns a binder through which the launcher reaches the
            // factory. Here it is null, and StandInBind asks OnGetViewFactory directly.
            return null;
        }

        public abstract IRemoteViewsFactory OnGetViewFactory(Intent intent);

        /// <summary>
        /// Stand-in only: what the launcher does to fill a widget's list: creates the service the adapter intent names
        /// (OnCreate), takes its factory and calls the factory's OnCreate, all on the calling (main) thread.
        /// </summary>
        public static IRemoteViewsFactory StandInBind(Intent intent)
        {
            var service = (RemoteViewsService)Activator.CreateInstance(intent.ComponentType, nonPublic: true);
            service.StandInAttach(Application.Context);
            service.OnCreate();
            service.OnBind(intent);
            var factory = service.OnGetViewFactory(intent);
            factory.OnCreate();
            return factory;
        }

        public partial interface IRemoteViewsFactory : IJavaObject
        {
            int Count { get; }

            bool HasStableIds { get; }

            RemoteViews LoadingView { get; }

            int ViewTypeCount { get; }

            long GetItemId(int position);

            RemoteViews GetViewAt(int position);

            void OnCreate();

            void OnDataSetChanged();

            void OnDestroy();
        }
    }
}
