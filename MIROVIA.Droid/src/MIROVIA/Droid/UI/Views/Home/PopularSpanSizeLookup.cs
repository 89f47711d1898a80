using AndroidX.RecyclerView.Widget;

namespace MIROVIA.Droid.UI.Views.Home;

/// <summary>
/// Suggestion cells take one column; headers, carousels, "view more" buttons, ads and paddings
/// take the whole row.
/// </summary>
public class PopularSpanSizeLookup : GridLayoutManager.SpanSizeLookup
{
    private readonly RecyclerView.Adapter _adapter;

    public PopularSpanSizeLookup(RecyclerView.Adapter adapter)
    {
        _adapter = adapter;
    }

    public override int GetSpanSize(int position)
    {
        if (_adapter == null)
            return 1;

        // Both popular adapters give their suggestion cells the same view type.
        return _adapter.GetItemViewType(position) == PopularShowsRecyclerAdapter.ViewTypeItem
            ? 1
            : HomeView_Popular.HowMuchColumn;
    }
}
