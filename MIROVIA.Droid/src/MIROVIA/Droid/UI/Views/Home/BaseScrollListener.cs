using AndroidX.RecyclerView.Widget;
using Square.Picasso;
using Object = Java.Lang.Object;

namespace MIROVIA.Droid.UI.Views.Home;

/// <summary>
/// Scroll listener of the home lists: image loads tagged with the list's tag are held back while
/// the list flings and resumed once it slows down or stops.
/// </summary>
public class BaseScrollListener : RecyclerView.OnScrollListener
{
    private readonly Object _tag;

    public BaseScrollListener(Object tag)
    {
        _tag = tag;
    }

    public override void OnScrollStateChanged(RecyclerView recyclerView, int newState)
    {
        base.OnScrollStateChanged(recyclerView, newState);

        if (newState == RecyclerView.ScrollStateSettling)
        {
            Picasso.Get().PauseTag(_tag);
        }
        else
        {
            Picasso.Get().ResumeTag(_tag);
        }
    }
}
