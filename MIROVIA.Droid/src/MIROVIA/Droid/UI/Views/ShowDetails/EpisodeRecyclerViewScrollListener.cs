/*
 * Shows or hides a "scroll to next" view as an episode list scrolls, so that it is visible only
 * while the item at PositionOfNextToSeeItem lies below the last visible row. Callers set
 * PositionOfNextToSeeItem and ForceHide, then call Refresh to run the check again with the last
 * scroll deltas, without waiting for a real scroll.
 */
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;

namespace MIROVIA.Droid.UI.Views.ShowDetails
{
    class EpisodeRecyclerViewScrollListener : RecyclerView.OnScrollListener
	{
		public bool ForceHide { get; internal set; }
		public int PositionOfNextToSeeItem { get; internal set; }
		
		
		readonly LinearLayoutManager _layoutManager;
		readonly View _scrollToNextView;
		private int _lastSeenDx;
		private int _lastSeenDy;

		public EpisodeRecyclerViewScrollListener(RecyclerView recyclerView, View scrollToNextView)
		{
			this._layoutManager = recyclerView.GetLayoutManager() as LinearLayoutManager;
			this._scrollToNextView = scrollToNextView;
		}

		internal void Refresh(RecyclerView recyclerView)
		{
			OnScrolled(recyclerView, _lastSeenDx, _lastSeenDy);
		}

		public override void OnScrolled(RecyclerView recyclerView, int dx, int dy)
		{
			base.OnScrolled(recyclerView, dx, dy);
			_lastSeenDx = dx;
			_lastSeenDy = dy;
			// A position of 0 or less, or a layout manager that is not a LinearLayoutManager,
			// hides the view.
			if (_layoutManager == null || this.PositionOfNextToSeeItem <= 0)
			{
				this._scrollToNextView.Visibility = ViewStates.Gone;
				return;
			}
			
			if (ForceHide)
			{
				this._scrollToNextView.Visibility = ViewStates.Gone;
				return;
			}


			var position = _layoutManager.FindLastVisibleItemPosition();
			// Example: if the last visible row is 4 and the next item is 7, the view shows; if the
			// next item is 4, it hides.
			if (PositionOfNextToSeeItem > position)
			{
				this._scrollToNextView.Visibility = ViewStates.Visible;
				return;

			}
			
			this._scrollToNextView.Visibility = ViewStates.Gone;
		}
	}
}
