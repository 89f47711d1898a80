using AndroidX.RecyclerView.Widget;

namespace MIROVIA.Droid.UI.Views.Home;

/// <summary>
/// Grid of the "my shows" tab: show cells take one column, group headers and paddings the whole
/// row.
/// </summary>
public class HomeViewSpanSizeLookup : GridLayoutManager.SpanSizeLookup
{
    private readonly HomeView_Shows_RecyclerAdapter _adapter;
    private readonly RecyclerView _recyclerView;

    /// <summary>
    /// The same count as the movie grid, so both home grids line up.
    /// </summary>
    internal static int HowMuchColumn => HomeView_Movies_SpanSizeLookup.HowMuchColumn;

    public HomeViewSpanSizeLookup(HomeView_Shows_RecyclerAdapter adapter, RecyclerView recyclerView)
    {
        _adapter = adapter;
        _recyclerView = recyclerView;
    }

    public override int GetSpanSize(int position)
    {
        if (_adapter == null)
            return 1;

        var itemViewType = _adapter.GetItemViewType(position);
        if (itemViewType == HomeView_Shows_RecyclerAdapter.ItemAsGridViewType
            || itemViewType == HomeView_Shows_RecyclerAdapter.ItemAsGrid3LinesViewType)
            return 1;

        return _recyclerView.GetLayoutManager() is GridLayoutManager gridLayoutManager
            ? gridLayoutManager.SpanCount
            : HowMuchColumn;
    }
}
