/*
 * Defines the episode sort order and a paged comments source with loading, error, empty and
 * indexed access.
 */
using System.Collections.Specialized;
using System.ComponentModel;
using System.Threading.Tasks;

namespace MIROVIA.Core.ViewModels.ShowDetails
{
    public enum EpisodesSortOption
    {
        AiredDateReverse,
        AiredDate
    }
    public interface ICommentsDataSource : INotifyPropertyChanged, INotifyCollectionChanged
    {
        bool IsLoading { get; }
        bool IsInError { get; }
        bool HasMoreItems { get; }
        bool IsCommentSourceEmpty { get; }
        int Count { get; }

        /// <summary>
        /// ForceReloadAsync reloads from the start, while LoadMoreItemsAsync appends the next page.
        /// </summary>
        Task ForceReloadAsync();
        Task LoadMoreItemsAsync();
        /// <summary>
        /// Index runs from 0 to Count minus 1.
        /// </summary>
        CommentViewModel GetItemAt(int index);
    }
}
