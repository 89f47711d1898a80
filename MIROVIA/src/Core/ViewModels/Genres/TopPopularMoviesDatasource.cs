/*
 * Keeps the popular movies of one genre as a bindable collection that grows a page at a time. The
 * constructor starts the first page. Each LoadMoreItemsAsync call derives the next page number
 * from Count, appends the results and recomputes HasMoreItems from the reported total. IsLoading
 * turns calls away while a load runs, and the async lock serialises calls that pass that check
 * together. DataLoading and DataLoaded let listeners follow each attempt.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using MIROVIA.AsyncHelpers;
using MIROVIA.Common;
using MIROVIA.Core.ViewModels.MovieDetails;
using MIROVIA.DataAccess;
using MIROVIA.DataAccess.Infra;
using MIROVIA.DataAccess.Search;
using MIROVIA.Domain;
using MIROVIA.Enumerables;
using MIROVIA.i18n;

namespace MIROVIA.Core.ViewModels.Genres
{
    public class TopPopularMoviesDatasource : ObservableCollectionExtended<MovieSuggestion>, ITopGenreItemsDataSource
    {
        readonly CancellationTokenSource _cancellationTokenSource;
        bool _hasMoreItems;
        string _errorMessage;
        bool _isInError;
        bool _isLoading;
        public string Genre { get; }

        public string ErrorMessage
        {
            get => _errorMessage;
            set
            {
                _errorMessage = value;
                OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs(nameof(ErrorMessage)));
            }
        }

        public bool IsInError
        {
            get => _isInError;
            set
            {
                _isInError = value;
                OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs(nameof(IsInError)));
            }
        }

        public bool IsLoading
        {
            get => _isLoading;
            set
            {
                // Each assignment, true or false, raises DataLoading, so it fires at both the
                // start and the end of a load.
                _isLoading = value;
                RaiseDataLoading();
                OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs(nameof(IsLoading)));
            }
        }

        public bool HasMoreItems
        {
            get => _hasMoreItems;
            // Raises no PropertyChanged, unlike the other properties.
            private set
            {
                _hasMoreItems = value;
            }
        }

        public event EventHandler DataLoaded;

        void RaiseDataLoaded()
        {
            DataLoaded?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler DataLoading;

        void RaiseDataLoading()
        {
            DataLoading?.Invoke(this, EventArgs.Empty);
        }

        readonly AsyncLock _loadMoreItemsInternalAsyncLock = new AsyncLock();

        public TopPopularMoviesDatasource(string genre, bool forceLoading = false)
        {
            Genre = genre;
            _cancellationTokenSource = new CancellationTokenSource();

            if (!string.IsNullOrEmpty(genre))
            {
                // Started before IsLoading is set, because LoadMoreItemsAsync returns at once
                // while IsLoading is true.
                LoadMoreItemsAsync().FireAndForgetSafeAsync();

                IsLoading = true;
                HasMoreItems = true;
            }

            // Sets the loading state even when an empty genre started no load; while it stays
            // true, LoadMoreItemsAsync does nothing.
            if (forceLoading)
                IsLoading = true;
        }

        public async Task LoadMoreItemsAsync()
        {
            if (IsLoading)
                return;

            using (var releaser = await _loadMoreItemsInternalAsyncLock.LockAsync())
            {
                try
                {
                    IsLoading = true;
                    IsInError = false;

                    // Integer division: with a page size of 10, 20 items request page 3, and 25
                    // items also request page 3.
                    var pageToLoad = (Count / PerformShowSearchQuery.PageSize) + 1;

                    var results = await new GetPopularMoviesQuery(true, string.Empty, genres: Genre, page: pageToLoad)
                        .ExecuteAsync(_cancellationTokenSource.Token);
                    // A cancellation requested during the query discards its results even if the
                    // query returned normally.
                    _cancellationTokenSource.Token.ThrowIfCancellationRequested();

                    // Notifications stay off during the adds and are turned back on in finally,
                    // even when adding throws.
                    SupressNotification = true;
                    foreach (var topSlug in results.MovieResults)
                        Add(new MovieSuggestion(topSlug));

                    // A total of 45 with 30 items loaded keeps paging; at 45 items it stops.
                    HasMoreItems = results.PaginationInfo.TotalNumberOfItems > Count;
                }
                catch (OperationCanceledException)
                {
                    HasMoreItems = false;
                }
                catch (Exception ex)
                {
                    IsInError = true;
                    HasMoreItems = false;
                    // A Trakt outage gets its own message; any other failure gets the generic one.
                    ErrorMessage = ex is TraktNotAvailableException ? Translations.Global_Error_SyncFailureBecauseOfTrakt : Translations.Search_CannotLoadFromTrakt;
                    ErrorManagementService.RecordExceptionForAnalytic(ex, $"TopGenreDatasource::LoadMoreItemsInternalAsync", Genre);
                }
                finally
                {
                    SupressNotification = false;
                    IsLoading = false;
                    RaiseDataLoaded();
                }
            }
        }
    }
}
