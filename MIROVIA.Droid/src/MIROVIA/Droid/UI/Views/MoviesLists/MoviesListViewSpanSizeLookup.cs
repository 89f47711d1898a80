using AndroidX.RecyclerView.Widget;
using MIROVIA.Droid.UI.Views.ListContent;

namespace MIROVIA.Droid.UI.Views.MoviesLists
{
    /// <summary>
    /// Gives the header of a movie list the whole row and every movie one cell.
    /// </summary>
    class MoviesListViewSpanSizeLookup : GridLayoutManager.SpanSizeLookup
    {
        private readonly RecyclerView _recyclerView;

        /// <summary>
        /// The same column count as the list contents: the user setting, or as many 130 dp cells
        /// as the screen width holds.
        /// </summary>
        internal static int HowMuchColumn => ListContentViewSpanSizeLookup.HowMuchColumn;

        public MoviesListViewSpanSizeLookup(RecyclerView recyclerView)
        {
            _recyclerView = recyclerView;
        }

        public override int GetSpanSize(int position)
        {
            // The adapter is read from the recycler on every call, so a new adapter is taken
            // into account without a new lookup.
            if (_recyclerView?.GetAdapter() is not MoviesList_RecyclerAdapter adapter)
            {
                return 1;
            }

            if (adapter.GetItemViewType(position) != MoviesList_RecyclerAdapter.HeaderViewType)
            {
                return 1;
            }

            return _recyclerView.GetLayoutManager() is GridLayoutManager gridLayoutManager ? gridLayoutManager.SpanCount : HowMuchColumn;
        }
    }
}
