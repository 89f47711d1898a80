using System.Threading.Tasks;

namespace MIROVIA.Droid.UI.Views
{
    /// <summary>
    /// The adapter of a list whose cells (ISwipableItem) can be swiped.
    /// </summary>
    public interface ISwipableItemsAdapter
    {
        Task OnItemSwippedFromRightAsync(int position);
    }
}
