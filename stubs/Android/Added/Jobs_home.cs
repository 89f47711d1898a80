// Stands in for the Android API members the home jobs need and the other stand-in files lack: a long press on a view
// (View.PerformLongClick) and the swipe of a list item that an ItemTouchHelper attached to its RecyclerView takes.
using System.Linq;
using Android.Views;

namespace Android.Views
{
    public partial class View
    {
        /// <summary>Raises LongClick and the long-click listener; false when nobody listens.</summary>
        public virtual bool PerformLongClick()
        {
            if (_longClick == null && _longClickListener == null)
            {
                return false;
            }
            _longClick?.Invoke(this, new LongClickEventArgs(true));
            _longClickListener?.OnLongClick(this);
            return true;
        }
    }
}

namespace AndroidX.RecyclerView.Widget
{
    public partial class RecyclerView
    {
        internal ItemTouchHelper StandInItemTouchHelper { get; set; }

        /// <summary>Stand-in only: the user swipes the item whose row is that view (ItemTouchHelper.Left/Right); false when the list takes no such swipe.</summary>
        public bool StandInSwipe(View row, int direction)
        {
            var holder = _holders.FirstOrDefault(h => h.ItemView == row);
            return holder != null && StandInItemTouchHelper != null && StandInItemTouchHelper.StandInSwipe(this, holder, direction);
        }
    }

    public partial class ItemTouchHelper
    {
        RecyclerView _standInRecyclerView;

        void StandInAttach(RecyclerView recyclerView)
        {
            if (_standInRecyclerView != null)
            {
                _standInRecyclerView.StandInItemTouchHelper = null;
            }
            _standInRecyclerView = recyclerView;
            if (recyclerView != null)
            {
                recyclerView.StandInItemTouchHelper = this;
            }
        }

        internal bool StandInSwipe(RecyclerView recyclerView, RecyclerView.ViewHolder holder, int direction)
        {
            var allowed = (_standInCallback as SimpleCallback)?.GetSwipeDirs(recyclerView, holder) ?? 0;
            if ((allowed & direction) == 0)
            {
                return false;
            }
            _standInCallback.OnSwiped(holder, direction);
            return true;
        }
    }
}
