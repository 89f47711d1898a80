/*
 * Describes an incrementally loaded source of recommendations with loading, error and more-items
 * state.
 */
using System;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Threading.Tasks;

namespace MIROVIA.Core.ViewModels.Recommendations
{
    public interface IRecommendationsItemsDataSource : INotifyPropertyChanged, INotifyCollectionChanged
    {
        bool IsLoading { get; }
        bool IsInError { get; }
        bool HasMoreItems { get; }
        string ErrorMessage { get; set; }
        int Count { get; }

        /// <summary>
        /// Appends the next batch of items. Collection change events and DataLoaded tell listeners
        /// when it is done.
        /// </summary>
        Task LoadMoreItemsAsync();
        event EventHandler DataLoaded;
    }
}
