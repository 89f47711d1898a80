/*
 * Shows or hides a "scroll to next" view as a RecyclerView scrolls. The view is visible only while
 * the target item position is off screen. It is gone when the list has no LinearLayoutManager,
 * when the target is zero or less, or when ForceHide is set. The last scroll deltas are stored so
 * that Refresh can run the same check again without a real scroll event.
 */
using Android.Views;
using AndroidX.RecyclerView.Widget;

namespace MIROVIA.Droid.UI.Services;

internal class EpisodeDetailsRecyclerViewScrollListener : RecyclerView.OnScrollListener
{
    private readonly LinearLayoutManager? _layoutManager;
    private readonly View _scrollToNextView;

    private int _lastSeenDx;
    private int _lastSeenDy;

    public bool ForceHide { get; internal set; }
    public int PositionOfNextToSeeItem { get; internal set; }

    public EpisodeDetailsRecyclerViewScrollListener(RecyclerView recyclerView, View scrollToNextView)
    {
        // Null when the list uses a layout manager of another type; OnScrolled then always hides
        // the view.
        _layoutManager = recyclerView.GetLayoutManager() as LinearLayoutManager;
        _scrollToNextView = scrollToNextView;
    }

    /// <summary>
    /// Replays the last deltas. OnScrolled only stores them, so the result depends only on the
    /// current properties and the visible range.
    /// </summary>
    internal void Refresh(RecyclerView recyclerView)
    {
        OnScrolled(recyclerView, _lastSeenDx, _lastSeenDy);
    }

    public override void OnScrolled(RecyclerView recyclerView, int dx, int dy)
    {
        base.OnScrolled(recyclerView, dx, dy);

        _lastSeenDx = dx;
        _lastSeenDy = dy;

        if (_layoutManager is null || PositionOfNextToSeeItem <= 0)
        {
            _scrollToNextView.Visibility = ViewStates.Gone;
            return;
        }

        if (ForceHide)
        {
            _scrollToNextView.Visibility = ViewStates.Gone;
            return;
        }

        var firstItemShowed = _layoutManager!.FindFirstVisibleItemPosition();
        var lastItemShowed = _layoutManager.FindLastVisibleItemPosition();
        // Example: with items 3 to 8 visible, a target of 2 or 9 shows the view, and a target of
        // 5 hides it. The view is hidden only while the target is on screen.
        if (PositionOfNextToSeeItem > lastItemShowed || PositionOfNextToSeeItem < firstItemShowed)
        {
            _scrollToNextView.Visibility = ViewStates.Visible;
            return;
        }

        _scrollToNextView.Visibility = ViewStates.Gone;
    }
}
