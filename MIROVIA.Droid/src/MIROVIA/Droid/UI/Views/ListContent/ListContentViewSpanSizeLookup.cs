/*
 * Tells a GridLayoutManager how many columns each position of a ListContentRecyclerAdapter spans.
 * Ad items fill the whole row and every other item takes one column. HowMuchColumn supplies the
 * column count, either from a saved setting or from the screen width.
 */
using AndroidX.RecyclerView.Widget;
using Android.Content.Res;
using MIROVIA.Core.Common;

namespace MIROVIA.Droid.UI.Views.ListContent
{
    class ListContentViewSpanSizeLookup : GridLayoutManager.SpanSizeLookup
    {
        private readonly ListContentRecyclerAdapter _adapter;
        private readonly RecyclerView _recyclerView;

        internal static int HowMuchColumn
        {
            get
            {
                // A positive saved setting wins. Otherwise the count is the screen width divided
                // by 130 dp in pixels, rounded down. Example: density 2 and 1080 px width give
                // 1080 / 260.5 = 4.14, so 4 columns.
                if (LocalSettingsService.Instance.GridModeItemsByRow > 0)
                {
                    return LocalSettingsService.Instance.GridModeItemsByRow;
                }

                float scale = Resources.System.DisplayMetrics.Density;
                var minimumMarginlinearInvariant = 130 * scale + 0.5f;
                var result = (int)Math.Floor(Resources.System.DisplayMetrics.WidthPixels / minimumMarginlinearInvariant);

                return result;
            }
        }

        public ListContentViewSpanSizeLookup(ListContentRecyclerAdapter adapter, RecyclerView recyclerView)
        {
            _adapter = adapter;
            _recyclerView = recyclerView;
        }

        public override int GetSpanSize(int position)
        {
            if (_adapter == null)
            {
                return 1;
            }

            var type = _adapter.GetItemViewType(position);

            // Uses the grid's current SpanCount, and falls back to HowMuchColumn when the manager
            // is not a GridLayoutManager.
            var spanCount = _recyclerView.GetLayoutManager() is not GridLayoutManager gridLayout ? HowMuchColumn : gridLayout.SpanCount;
            return type == ListContentRecyclerAdapter.AdType
               ? spanCount
               : 1;
        }

    }
}
