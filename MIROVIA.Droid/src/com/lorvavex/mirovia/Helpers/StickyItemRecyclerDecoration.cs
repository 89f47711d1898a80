/*
 * Draws one sticky section header over a RecyclerView by reusing a single view holder. The caller
 * supplies three delegates: whether an adapter position is a section, which header position to
 * show for a given position, and how to create the holder. On every OnDrawOver the visible
 * children are scanned and the header position is chosen. The adapter then binds the holder to it,
 * and the holder's view is drawn at the top of the canvas. LastSeenHeaderPosition carries the last
 * bound header between frames, and FixLayoutSize measures the holder and records LastSeenHeight.
 */
namespace com.lorvavex.mirovia.Helpers
{
    using Android.Graphics;
    using Android.Views;
    using AndroidX.RecyclerView.Widget;
    using System;
    using MIROVIA.Common;

    public class StickyItemRecyclerDecoration : RecyclerView.ItemDecoration
    {
        private readonly Predicate<int> _isSectionPredicate;
        private readonly Func<int, int?> _findPreviousHeaderToDisplay;
        private readonly Func<RecyclerView, RecyclerView.ViewHolder> _viewHolderCreation;

        /// <summary>
        /// Created lazily in OnDrawOver; setting it back to null makes the next frame create and
        /// measure a new one.
        /// </summary>
        internal RecyclerView.ViewHolder _viewholder;
        private bool _sizeFixed;

        public float LastSeenHeight { get; internal set; }

        /// <summary>
        /// int.MaxValue means no header is recorded; Reset restores it.
        /// </summary>
        public int LastSeenHeaderPosition { get; private set; } = int.MaxValue;

        private int _lastDrawn;

        public StickyItemRecyclerDecoration(Predicate<int> isSectionPredicate, Func<int, int?> findPreviousHeaderToDisplay, Func<RecyclerView, RecyclerView.ViewHolder> viewHolderCreation)
        {
            _isSectionPredicate = isSectionPredicate;
            _findPreviousHeaderToDisplay = findPreviousHeaderToDisplay;
            _viewHolderCreation = viewHolderCreation;
        }


        public override void OnDrawOver(Canvas c, RecyclerView parent, RecyclerView.State state)
        {
            base.OnDrawOver(c, parent, state);

            try
            {
                // A null holder from the factory skips this frame, and creation is tried again on
                // the next draw.
                if (_viewholder == null)
                {
                    var viewHolder = _viewHolderCreation.Invoke(parent);
                    if (viewHolder == null)
                    {
                        return;
                    }

                    _viewholder = viewHolder;
                    FixLayoutSize(_viewholder.ItemView, parent);
                }

                var foundTopSectionView = false;

                View topSectionViewOnScreen = null;
                View closestSectionViewBelow = null;

                var indexFoundTopSectionView = -1;

                var adapter = parent.GetAdapter();

                for (int i = 0; i < parent.ChildCount; i++)
                {
                    if (i >= adapter.ItemCount)
                    {
                        break;
                    }

                    var childView = parent.GetChildAt(i);

                    var childAdapterPosition = parent.GetChildAdapterPosition(childView);
                    // Children being removed or animated can report a negative position; they are
                    // skipped.
                    if (childAdapterPosition < 0)
                    {
                        continue;
                    }

                    var isSection = _isSectionPredicate(childAdapterPosition);

                    if (isSection)
                    {
                        // A section touching or above the top edge counts as stuck; if several
                        // qualify, the last one in child order wins.
                        if (childView.Top <= 0)
                        {
                            // this is the top section that is already on the top
                            foundTopSectionView = true;
                            indexFoundTopSectionView = childAdapterPosition;

                            topSectionViewOnScreen = childView;
                        }
                        else if (LastSeenHeaderPosition == childAdapterPosition && childView.Top >= 0)
                        {
                            // the view is the LAST one we know was here in this flow.
                            // BUT is under the "normal" header and we want it to display
                            // again, without this its disappearing

                            LastSeenHeaderPosition = int.MaxValue;
                        }
                        else if (childView.Top >= 0 && childView != topSectionViewOnScreen)
                        {
                            // top section on screen above ? and child seen before the "currently Stuck" header
                            // this is the closest section to "come" on screen

                            if (closestSectionViewBelow == null || childView.Top < closestSectionViewBelow.Top)
                            {
                                // Keeps the section nearest the top among those still below it.
                                closestSectionViewBelow = childView;
                            }
                        }
                    }
                }

                // A view cannot be both the stuck header and the next one below.
                if (closestSectionViewBelow != null && closestSectionViewBelow == topSectionViewOnScreen)
                {
                    closestSectionViewBelow = null;
                }

                if (foundTopSectionView)
                {
                    // there is one on the top, we can draw it

                    // if we just drew it, draw it moving above the closestSection else
                    // its lost for some reason
                    if (parent.ChildCount > 0)
                    {
                        // we want to find the closest view that is after
                        // not yet in the window. this is the one to move and display
                        var closestViewToMove = topSectionViewOnScreen ?? closestSectionViewBelow ?? parent.GetChildAt(0);

                        // When a header is stuck, topSectionViewOnScreen is set, so its position
                        // is what the delegate receives.
                        var firstVisibleItemPosition = parent.GetChildAdapterPosition(closestViewToMove);

                        // GetValueOrDefault turns a null answer into 0, so a delegate returning
                        // null binds position 0.
                        var foundIndexToDisplay = _findPreviousHeaderToDisplay(firstVisibleItemPosition).GetValueOrDefault();

                        if (foundIndexToDisplay >= 0)
                        {
                            indexFoundTopSectionView = foundIndexToDisplay;
                        }
                    }

                    // Example: a stuck section at position 12 and a delegate answer of 9 bind
                    // position 9; a negative answer keeps 12.
                    adapter.BindViewHolder(_viewholder, indexFoundTopSectionView);
                    LastSeenHeaderPosition = indexFoundTopSectionView;
                    // With childTop at or below 0 and a delta of 0 the header lands at y 0, e.g.
                    // Max(0, -30 - 100) + 0 = 0.
                    DrawHeader(c, _viewholder.ItemView, topSectionViewOnScreen.Top, 0, parent, indexFoundTopSectionView);
                }
                else
                {
                    // With no stuck section, the header for the first visible child is drawn
                    // instead, and nothing is drawn when the delegate answers negative.
                    if (parent.ChildCount > 0)
                    {
                        var firstView = parent.GetChildAt(0);
                        var firstVisibleItemPosition = parent.GetChildAdapterPosition(firstView);

                        var foundIndexToDisplay = _findPreviousHeaderToDisplay(firstVisibleItemPosition).GetValueOrDefault();

                        if (foundIndexToDisplay >= 0)
                        {
                            LastSeenHeaderPosition = foundIndexToDisplay;

                            adapter.BindViewHolder(_viewholder, foundIndexToDisplay);
                            DrawHeader(c, _viewholder.ItemView, 0, 0, parent, foundIndexToDisplay);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorManagementService.RecordExceptionForAnalytic(ex, "StickyItemRecyclerDecoration", nameof(OnDrawOver));
            }
        }

        internal void Reset()
        {
            LastSeenHeaderPosition = int.MaxValue;
        }

        private void DrawHeader(Canvas c, View headerView, int childTop, int deltaToAdd, RecyclerView parent, int indexDrawn)
        {
            // Remeasures when the bound position changes, since new content may change the height.
            // _lastDrawn starts at 0 and the first measure happens on creation, so a first draw of
            // position 0 reuses that size.
            if (!_sizeFixed ||
                (_lastDrawn != indexDrawn))
            {
                FixLayoutSize(_viewholder.ItemView, parent);
                _lastDrawn = indexDrawn;
            }

            // Save and Restore keep the translation from leaking into later drawing on the same
            // canvas.
            c.Save();
            c.Translate(0, Math.Max(0, childTop - headerView.Height) + deltaToAdd);
            headerView.Draw(c);
            c.Restore();
        }

        #region implementation
        private void FixLayoutSize(View view, ViewGroup parent)
        {
            var param = view.LayoutParameters;
            // Width is fixed to the list's width, while the height is left free so the header
            // takes its height from its own layout params.
            int widthSpec = View.MeasureSpec.MakeMeasureSpec(parent.Width, MeasureSpecMode.Exactly);
            int heightSpec = View.MeasureSpec.MakeMeasureSpec(parent.Height, MeasureSpecMode.Unspecified);

            // With null layout params the width falls back to the list's width and the height to
            // an exact 0.
            int childWidthSpec = ViewGroup.GetChildMeasureSpec(widthSpec,
                                parent.PaddingLeft + parent.PaddingRight,
                                param?.Width ?? parent.Width);
            int childHeightSpec = ViewGroup.GetChildMeasureSpec(heightSpec,
                                parent.PaddingTop + parent.PaddingBottom,
                                param?.Height ?? 0);
            view.Measure(childWidthSpec, childHeightSpec);
            view.Layout(0, 0, view.MeasuredWidth, view.MeasuredHeight);
            _sizeFixed = true;

            LastSeenHeight = view.MeasuredHeight;
        }
        #endregion
    }
}
