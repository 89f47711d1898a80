/*
 * Describes an incrementally loaded source of top-genre items that raises property and collection
 * change notifications.
 */
using System;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Threading.Tasks;

namespace MIROVIA.Core.ViewModels.Genres
{
    public interface ITopGenreItemsDataSource : INotifyPropertyChanged, INotifyCollectionChanged
    {
        bool IsLoading { get; }
        bool IsInError { get; }
        bool HasMoreItems { get; }
        string ErrorMessage { get; set; }
        int Count { get; }

        /// <summary>
        /// Callers can check HasMoreItems and IsLoading before calling this, and DataLoaded signals
        /// completion.
        /// </summary>
        Task LoadMoreItemsAsync();
        event EventHandler DataLoaded;
    }
}
