/*
 * Handles taps on a sticky header drawn by a StickyItemRecyclerDecoration over a RecyclerView. The
 * touch listener passes every event it sees to a GestureDetector. It also takes the Up event for
 * itself when its Y lies within the decoration's LastSeenHeight, so the row under the header does
 * not get that tap. On a single tap in the same band, the gesture listener calls HeaderClick on
 * the header's view holder and scrolls the list to that header's adapter position.
 */
using System.Data.SqlTypes;
using System.Numerics;
using Android.Content;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using com.lorvavex.mirovia.Helpers;
using Java.Lang;
using Exception = System.Exception;

namespace MIROVIA.Droid.UI.Views.Home
{
    public class BlockTouchOnTopHeaderTouchListener : RecyclerView.SimpleOnItemTouchListener
    {
        readonly StickyItemRecyclerDecoration _itemRecyclerDecoration;
        readonly GestureDetector _gestureDetector;

        public BlockTouchOnTopHeaderTouchListener(
            RecyclerView recyclerView,
            StickyItemRecyclerDecoration itemRecyclerDecoration)
        {
            _itemRecyclerDecoration = itemRecyclerDecoration;
            _gestureDetector = new GestureDetector(recyclerView.Context, new ClickOnHeaderGestureDetectorListener(recyclerView, itemRecyclerDecoration));
        }

        public override bool OnInterceptTouchEvent(RecyclerView rv, MotionEvent e)
        {
            // The detector gets each event first, including the one about to be intercepted, so it
            // can recognize the tap that OnSingleTapUp handles.
            _gestureDetector.OnTouchEvent(e);

            // Only the Up inside the header band is intercepted, so the header tap does not reach
            // the row beneath; Down and Move still go to the base behaviour.
            if (e.GetY() <= _itemRecyclerDecoration.LastSeenHeight && e.Action == MotionEventActions.Up)
            {
                return true;
            }

            return base.OnInterceptTouchEvent(rv, e);
        }
    }

    class ClickOnHeaderGestureDetectorListener : GestureDetector.SimpleOnGestureListener
    {
        readonly RecyclerView _recyclerView;
        readonly StickyItemRecyclerDecoration _itemRecyclerDecoration;

        public ClickOnHeaderGestureDetectorListener(
            RecyclerView recyclerView,
            StickyItemRecyclerDecoration itemRecyclerDecoration)
        {
            _recyclerView = recyclerView;
            _itemRecyclerDecoration = itemRecyclerDecoration;
        }

        public override bool OnSingleTapUp(MotionEvent e)
        {
            if (e.GetY() > _itemRecyclerDecoration.LastSeenHeight)
            {
                return base.OnSingleTapUp(e);
            }

            // Any action other than Up returns true here without clicking or scrolling.
            if (e.Action != MotionEventActions.Up)
            {
                return true;
            }

            var topPosition = _itemRecyclerDecoration.LastSeenHeaderPosition;
            var viewholder = _recyclerView.FindViewHolderForAdapterPosition(topPosition);

            // When no holder is laid out at that position, the decoration's own _viewholder is
            // used instead.
            IClickableHeader viewHolderClickableHeader = viewholder as IClickableHeader ?? _itemRecyclerDecoration._viewholder as IClickableHeader;
            if (viewHolderClickableHeader is not null)
            {
                viewHolderClickableHeader.HeaderClick();
            }
            // The list scrolls to the header's position whether or not a clickable holder was
            // found.
            _recyclerView.ScrollToPosition(topPosition);

            return true;
        }
    }
}
