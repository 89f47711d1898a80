// Stand-in for AndroidX RecyclerView: after SetAdapter or a Notify call (from the main-thread queue, as after a phone's layout pass) every item gets a view holder, bound and added as a child.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace AndroidX.RecyclerView.Widget
{
    [Register("androidx/recyclerview/widget/RecyclerView", DoNotGenerateAcw = true)]
    public partial class RecyclerView : ViewGroup
    {
        public const int NoPosition = -1;

        readonly List<ViewHolder> _holders = new List<ViewHolder>();
        readonly List<ItemDecoration> _decorations = new List<ItemDecoration>();
        readonly List<OnScrollListener> _scrollListeners = new List<OnScrollListener>();
        readonly List<IOnItemTouchListener> _touchListeners = new List<IOnItemTouchListener>();
        Adapter _adapter;
        LayoutManager _layoutManager;
        bool _layoutPosted;
        bool _inLayout;

        public RecyclerView(Context context)
            : base(context)
        {
        }

        public RecyclerView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public RecyclerView(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
        }

        protected RecyclerView(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public virtual bool HasFixedSize { get; set; }

        internal int StandInScrollPosition { get; private set; }

        public virtual Adapter GetAdapter() => _adapter;

        public virtual void SetAdapter(Adapter adapter)
        {
            if (_adapter != null)
            {
                _adapter.StandInDetach(this);
                foreach (var holder in _holders)
                {
                    Recycle(_adapter, holder);
                }
                _holders.Clear();
                RemoveAllViews();
            }
            _adapter = adapter;
            _adapter?.StandInAttach(this);
            StandInRequestLayout();
        }

        public virtual LayoutManager GetLayoutManager() => _layoutManager;

        public virtual void SetLayoutManager(LayoutManager layout)
        {
            _layoutManager = layout;
            if (layout != null)
            {
                layout.StandInRecyclerView = this;
            }
            StandInRequestLayout();
        }

        public virtual void AddItemDecoration(ItemDecoration decor)
        {
            _decorations.Add(decor);
        }

        public virtual void AddOnItemTouchListener(IOnItemTouchListener listener)
        {
            _touchListeners.Add(listener);
        }

        public virtual void AddOnScrollListener(OnScrollListener listener)
        {
            _scrollListeners.Add(listener);
        }

        public virtual void ScrollToPosition(int position)
        {
            StandInScrollPosition = System.Math.Max(0, position);
            foreach (var listener in _scrollListeners.ToList())
            {
                listener.OnScrolled(this, 0, 0);
            }
        }

        public virtual void SmoothScrollToPosition(int position)
        {
            // In this stub the jump is instant, with no animation, unlike AndroidX, where a smooth
            // scroll animates toward the position.
            ScrollToPosition(position);
        }

        public virtual ViewHolder FindViewHolderForAdapterPosition(int position)
        {
            // Every item holds a bound holder here, so any position below the item count finds
            // one; in AndroidX, only items that are currently laid out have a holder, and others
            // give null.
            return _holders.FirstOrDefault(h => h.AdapterPosition == position);
        }

        public virtual int GetChildAdapterPosition(View child)
        {
            return _holders.FirstOrDefault(h => h.ItemView == child)?.AdapterPosition ?? NoPosition;
        }

        internal int StandInItemCount => _adapter?.ItemCount ?? 0;

        internal override ViewGroup.LayoutParams StandInGenerateLayoutParams(LayoutAttributes attrs)
        {
            return new LayoutParams(attrs);
        }

        /// <summary>A notification while the items are being bound is ignored: the pass binds the current data anyway.</summary>
        internal void StandInRequestLayout()
        {
            if (_layoutPosted || _inLayout)
            {
                return;
            }
            _layoutPosted = true;
            MainThread.Post(LayoutPass);
        }

        /// <summary>Binds every item, reusing the holder of the same position when its view type is unchanged.</summary>
        void LayoutPass()
        {
            _layoutPosted = false;
            _inLayout = true;
            try
            {
                BindAll();
                StandInAfterLayout();
            }
            finally
            {
                _inLayout = false;
            }
            foreach (var listener in _scrollListeners.ToList())
            {
                listener.OnScrolled(this, 0, 0);
            }
        }

        void BindAll()
        {
            var adapter = _adapter;
            var old = _holders.ToList();
            _holders.Clear();
            RemoveAllViews();
            int count = adapter?.ItemCount ?? 0;
            for (int position = 0; position < count; position++)
            {
                int viewType = adapter.GetItemViewType(position);
                ViewHolder holder = null;
                if (position < old.Count && old[position] != null && old[position].StandInViewType == viewType)
                {
                    holder = old[position];
                    old[position] = null;
                }
                holder ??= adapter.StandInCreateViewHolder(this, viewType);
                adapter.BindViewHolder(holder, position);
                if (holder.ItemView.Parent is ViewGroup parent)
                {
                    parent.RemoveView(holder.ItemView);
                }
                AddView(holder.ItemView);
                _holders.Add(holder);
                adapter.OnViewAttachedToWindow(holder);
            }
            foreach (var holder in old.Where(h => h != null))
            {
                Recycle(adapter, holder);
            }
        }

        static void Recycle(Adapter adapter, ViewHolder holder)
        {
            holder.StandInPosition = NoPosition;
            adapter?.OnViewDetachedFromWindow(holder);
            adapter?.OnViewRecycled(holder);
        }

        public abstract partial class Adapter : Java.Lang.Object
        {
            readonly List<RecyclerView> _views = new List<RecyclerView>();

            public Adapter()
            {
            }

            public abstract int ItemCount { get; }

            public virtual bool HasStableIds { get; set; }

            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);

            public abstract void OnBindViewHolder(ViewHolder holder, int position);

            public virtual int GetItemViewType(int position)
            {
                return 0;
            }

            public virtual long GetItemId(int position)
            {
                return -1;
            }

            public void BindViewHolder(ViewHolder holder, int position)
            {
                holder.StandInPosition = position;
                OnBindViewHolder(holder, position);
            }

            public virtual void OnViewAttachedToWindow(Java.Lang.Object holder)
            {
            }

            public virtual void OnViewDetachedFromWindow(Java.Lang.Object holder)
            {
            }

            public virtual void OnViewRecycled(Java.Lang.Object holder)
            {
            }

            /// <summary>
            /// Every Notify call in this stub ignores its position and rebinds the whole list on
            /// the next pass; AndroidX rebinds or animates only the items named.
            /// </summary>
            public void NotifyDataSetChanged() => RequestLayout();

            public void NotifyItemChanged(int position) => RequestLayout();

            public void NotifyItemInserted(int position) => RequestLayout();

            public void NotifyItemRemoved(int position) => RequestLayout();

            internal ViewHolder StandInCreateViewHolder(ViewGroup parent, int viewType)
            {
                var holder = OnCreateViewHolder(parent, viewType);
                holder.StandInViewType = viewType;
                return holder;
            }

            internal void StandInAttach(RecyclerView view) => _views.Add(view);

            internal void StandInDetach(RecyclerView view) => _views.Remove(view);

            void RequestLayout()
            {
                foreach (var view in _views.ToList())
                {
                    view.StandInRequestLayout();
                }
            }
        }

        public abstract partial class ViewHolder : Java.Lang.Object
        {
            public ViewHolder(View itemView)
            {
                ItemView = itemView ?? throw new ArgumentNullException(nameof(itemView), "itemView may not be null");
            }

            public View ItemView { get; set; }

            public int AdapterPosition => StandInPosition;

            internal int StandInPosition { get; set; } = NoPosition;

            internal int StandInViewType { get; set; }
        }

        public abstract partial class LayoutManager : Java.Lang.Object
        {
            protected LayoutManager(IntPtr javaReference, JniHandleOwnership transfer)
                : base(javaReference, transfer)
            {
            }

            internal RecyclerView StandInRecyclerView { get; set; }

            public abstract LayoutParams GenerateDefaultLayoutParams();
        }

        public new partial class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height)
                : base(width, height)
            {
            }

            internal LayoutParams(LayoutAttributes attrs)
                : base(attrs)
            {
            }
        }

        public partial class State : Java.Lang.Object
        {
            internal State()
            {
            }
        }

        /// <summary>Decorations are kept; nothing is drawn or offset.</summary>
        public abstract partial class ItemDecoration : Java.Lang.Object
        {
            protected ItemDecoration()
            {
            }

            public virtual void GetItemOffsets(Rect outRect, View view, RecyclerView parent, State state)
            {
            }

            public virtual void OnDrawOver(Canvas c, RecyclerView parent, State state)
            {
            }
        }

        public abstract partial class OnScrollListener : Java.Lang.Object
        {
            protected OnScrollListener()
            {
            }

            public virtual void OnScrolled(RecyclerView recyclerView, int dx, int dy)
            {
            }
        }

        public partial interface IOnItemTouchListener : IJavaObject
        {
        }

        public partial class SimpleOnItemTouchListener : Java.Lang.Object, IOnItemTouchListener
        {
            public SimpleOnItemTouchListener()
            {
            }

            public virtual bool OnInterceptTouchEvent(RecyclerView rv, MotionEvent e)
            {
                return false;
            }
        }
    }

    /// <summary>Every item is bound, but a screen shows ten of them, from the scrolled-to position on.</summary>
    public partial class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public const int Horizontal = 0;
        const int Vertical = 1;
        const int ItemsOnScreen = 10;

        readonly int _orientation;

        public LinearLayoutManager(Context context)
            : this(context, Vertical, false)
        {
        }

        public LinearLayoutManager(Context context, int orientation, bool reverseLayout)
            : base(IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
        {
            // In this stub reverseLayout is ignored, so items never run in reverse order as they
            // do in AndroidX.
            _orientation = orientation;
        }

        public override RecyclerView.LayoutParams GenerateDefaultLayoutParams()
        {
            return _orientation == Horizontal
                ? new RecyclerView.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.MatchParent)
                : new RecyclerView.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
        }

        public virtual int FindFirstVisibleItemPosition()
        {
            int count = StandInRecyclerView?.StandInItemCount ?? 0;
            return count == 0 ? RecyclerView.NoPosition : System.Math.Min(StandInRecyclerView.StandInScrollPosition, count - 1);
        }

        public virtual int FindLastVisibleItemPosition()
        {
            int count = StandInRecyclerView?.StandInItemCount ?? 0;
            return count == 0 ? RecyclerView.NoPosition : System.Math.Min(count - 1, FindFirstVisibleItemPosition() + ItemsOnScreen - 1);
        }

        public virtual void ScrollToPositionWithOffset(int position, int offset)
        {
            // The offset is ignored here; AndroidX places the item that far from the start edge.
            StandInRecyclerView?.ScrollToPosition(position);
        }
    }

    public partial class GridLayoutManager : LinearLayoutManager
    {
        SpanSizeLookup _spanSizeLookup;

        /// <summary>
        /// SpanCount and the span-size lookup are only stored in this stub and items are not
        /// arranged in columns; AndroidX lays items out across SpanCount spans.
        /// </summary>
        public GridLayoutManager(Context context, int spanCount)
            : base(context)
        {
            SpanCount = spanCount;
        }

        public virtual int SpanCount { get; set; }

        public virtual void SetSpanSizeLookup(SpanSizeLookup spanSizeLookup)
        {
            _spanSizeLookup = spanSizeLookup;
        }

        public abstract partial class SpanSizeLookup : Java.Lang.Object
        {
            protected SpanSizeLookup()
            {
            }

            public abstract int GetSpanSize(int position);
        }
    }

    /// <summary>No touch reaches the stand-in: attaching does nothing.</summary>
    public partial class ItemTouchHelper : RecyclerView.ItemDecoration
    {
        internal ItemTouchHelper()
        {
        }

        public virtual void AttachToRecyclerView(RecyclerView recyclerView)
        {
            StandInAttach(recyclerView);
        }
    }

    /// <summary>The difference is not computed: dispatching tells the adapter that everything changed.</summary>
    public partial class DiffUtil : Java.Lang.Object
    {
        DiffUtil()
        {
        }

        public static DiffResult CalculateDiff(Callback cb)
        {
            return new DiffResult();
        }

        public abstract partial class Callback : Java.Lang.Object
        {
            protected Callback()
            {
            }

            public abstract int OldListSize { get; }

            public abstract int NewListSize { get; }

            public abstract bool AreItemsTheSame(int oldItemPosition, int newItemPosition);

            public abstract bool AreContentsTheSame(int oldItemPosition, int newItemPosition);
        }

        public partial class DiffResult : Java.Lang.Object
        {
            internal DiffResult()
            {
            }

            public virtual void DispatchUpdatesTo(RecyclerView.Adapter adapter)
            {
                adapter?.NotifyDataSetChanged();
            }
        }
    }
}
