// Stands in for the Android API members the home screens call and the other stand-in files lack: ItemTouchHelper's swipe callback, RecyclerView scroll states, Picasso's pause/resume by tag and IMenu.RemoveItem.
using Android.Views;

namespace AndroidX.RecyclerView.Widget
{
    public partial class RecyclerView
    {
        public const int ScrollStateIdle = 0;
        public const int ScrollStateDragging = 1;
        public const int ScrollStateSettling = 2;

        public abstract partial class OnScrollListener
        {
            /// <summary>No finger reaches the stand-in, so the state never changes and this is never called.</summary>
            public virtual void OnScrollStateChanged(RecyclerView recyclerView, int newState)
            {
            }
        }
    }

    public partial class ItemTouchHelper
    {
        public const int Left = 4;
        public const int Right = 8;

        readonly Callback _standInCallback;

        public ItemTouchHelper(Callback callback)
            : this()
        {
            _standInCallback = callback;
        }

        /// <summary>Keeps what to do on a swipe; the phone's swipe on a list item calls it (Added/Jobs_home.cs).</summary>
        public abstract partial class Callback : Java.Lang.Object
        {
            protected Callback()
            {
            }

            public abstract bool OnMove(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, RecyclerView.ViewHolder target);

            public abstract void OnSwiped(RecyclerView.ViewHolder viewHolder, int direction);
        }

        public abstract partial class SimpleCallback : Callback
        {
            readonly int _swipeDirs;

            protected SimpleCallback(int dragDirs, int swipeDirs)
            {
                _swipeDirs = swipeDirs;
            }

            public virtual int GetSwipeDirs(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder)
            {
                return _swipeDirs;
            }
        }
    }
}

namespace Square.Picasso
{
    public partial class Picasso
    {
        /// <summary>Images load at once in the stand-in, so there is nothing to hold back.</summary>
        public virtual void PauseTag(Java.Lang.Object tag)
        {
        }

        public virtual void ResumeTag(Java.Lang.Object tag)
        {
        }
    }
}

namespace Android.Views
{
    public partial interface IMenu
    {
        void RemoveItem(int id);
    }

    internal sealed partial class StandInMenu
    {
        public void RemoveItem(int id)
        {
            _items.RemoveAll(item => item.ItemId == id);
        }
    }
}
