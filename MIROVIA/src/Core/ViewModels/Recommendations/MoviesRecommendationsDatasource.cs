/*
 * Loads one batch of up to 100 movie recommendations into an observable collection that the UI
 * binds to. Entries with no overview, entries already present and, when the local setting asks for
 * it, anime entries are dropped, and the recommendation service is asked to hide the dropped ones
 * except the duplicates. The constructor starts the first load. IsLoading, IsInError, ErrorMessage
 * and HasMoreItems report its state, DataLoading fires on every IsLoading change and DataLoaded
 * fires after every attempt. An async lock serialises loads, and the IsLoading check turns away a
 * call made while a load is marked as running.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MIROVIA.AsyncHelpers;
using MIROVIA.Common;
using MIROVIA.Core.Common;
using MIROVIA.Core.DataManagement;
using MIROVIA.Core.ViewModels.MovieDetails;
using MIROVIA.DataAccess;
using MIROVIA.DataAccess.Infra;
using MIROVIA.DataAccess.Recommandations;
using MIROVIA.Domain;
using MIROVIA.Enumerables;
using MIROVIA.Helpers;
using MIROVIA.i18n;

namespace MIROVIA.Core.ViewModels.Recommendations
{
    public class MoviesRecommendationsDatasource : ObservableCollectionExtended<MovieSuggestion>,
        IRecommendationsItemsDataSource
    {

        public string ErrorMessage
        {
            get { return _errorMessage; }
            set
            {
                _errorMessage = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ErrorMessage)));
            }
        }

        public bool IsInError
        {
            get { return _isInError; }
            set
            {
                _isInError = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsInError)));
            }
        }

        public bool IsLoading
        {
            get { return _isLoading; }
            set
            {
                _isLoading = value;
                // DataLoading is raised on every assignment, so it fires both when a load starts
                // and when it ends; listeners must read IsLoading to tell the two apart.
                RaiseDataLoading();
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsLoading)));
            }
        }

        /// <summary>
        /// Starts true and is set to false at the end of every load attempt, whether it succeeded,
        /// was cancelled or failed.
        /// </summary>
        public bool HasMoreItems
        {
            get { return _hasMoreItems; }
            private set
            {
                _hasMoreItems = value;
            }
        }

        public event EventHandler DataLoaded;

        private void RaiseDataLoaded()
        {
            DataLoaded?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler DataLoading;

        private void RaiseDataLoading()
        {
            DataLoading?.Invoke(this, EventArgs.Empty);
        }


        /// <summary>
        /// Its token is passed to the recommendations query and checked again before any item is
        /// added.
        /// </summary>
        private readonly CancellationTokenSource _cancellationTokenSource;
        private bool _hasMoreItems;
        private string _errorMessage;
        private bool _isInError;
        private bool _isLoading;
        /// <summary>
        /// Ensures two loads never add items at the same time, so the duplicate check by Id sees
        /// every item already added.
        /// </summary>
        private readonly AsyncLock _loadMoreItemsInternalAsyncLock = new AsyncLock();

        /// <summary>
        /// LoadMoreItemsAsync runs up to its first await before IsLoading is set to true here, so
        /// the IsLoading guard does not block this first load; a load that already ended is left
        /// as it ended.
        /// </summary>
        public MoviesRecommendationsDatasource()
        {
            _cancellationTokenSource = new CancellationTokenSource();
            // Set before the first load starts so bindings see more items pending until that load
            // finishes.
            HasMoreItems = true;
            var loadTask = LoadMoreItemsAsync();
            loadTask.FireAndForgetSafeAsync();
            if (!loadTask.IsCompleted)
                IsLoading = true;
        }

        public async Task LoadMoreItemsAsync()
        {
            // Checked before taking the lock, so a second call during a running load returns at
            // once instead of queueing a repeat load.
            if (IsLoading)
                return;

            using (await _loadMoreItemsInternalAsyncLock.LockAsync())
            {
                try
                {
                    IsLoading = true;
                    IsInError = false;
                    List<MovieInfo> queryResponse =
                        await new GetMovieRecommendationsQuery(true, 100).ExecuteAsync(_cancellationTokenSource.Token);

                    // Genres is searched as text, case-insensitively, so any genre string
                    // containing "anime" marks the entry to be hidden.
                    if (LocalSettingsService.Instance.RemoveAnimeFromRecommendations)
                    {
                        // The Where source is bound to the original list when Where is called, so
                        // the hide loop below still enumerates the anime entries after
                        // queryResponse is replaced by the filtered list.
                        var recommendedShowsToHide =
                            queryResponse.Where(s => s.Genres.IndexOf("anime", StringComparison.InvariantCultureIgnoreCase) >= 0);
                        queryResponse = queryResponse.Where(s => s.Genres.IndexOf("anime", StringComparison.InvariantCultureIgnoreCase) < 0).ToList();

                        foreach (var recommendedShow in recommendedShowsToHide)
                        {
                            HideRecommendationQueryAsync(recommendedShow).FireAndForgetSafeAsync();
                        }
                    }
                    // Stops before any item is added if the token was cancelled during the query;
                    // the catch below then treats it as a quiet end.
                    _cancellationTokenSource.Token.ThrowIfCancellationRequested();
                    // Collection notifications are suppressed while items are added; the finally
                    // block turns them back on for every exit path.
                    SupressNotification = true;
                    for (int index = 0; index < queryResponse.Count; index++)
                    {
                        var movieResult = queryResponse[index];
                        // An entry without an overview is hidden on the service and never shown.
                        if (string.IsNullOrEmpty(movieResult.Overview))
                        {
                            HideRecommendationQueryAsync(movieResult).FireAndForgetSafeAsync();
                            continue;
                        }

                        // Skips an Id already in the collection, so a repeated load adds only new
                        // movies.
                        if (this.Any(r => r.MovieInfo.Id == movieResult.Id))
                            continue;

                        var recommendation = new MovieSuggestion(movieResult, preloadPosterImages: false, autoLoadWideImage: true);
                        //Wait the first element
                        if (index == 0)
                        {
                            // Only the item at index 0 waits, for up to 2400 ms, until its wide
                            // image URL is final. If that first entry was skipped, no item waits.
                            var delay = Task.Delay(2400);
                            await Task.WhenAny(delay, recommendation.WideImageUrlManager.WaitFinalUrlAsync());
                        }

                        Add(recommendation);
                    }

                    HasMoreItems = false;
                }
                catch (OperationCanceledException)
                {
                    //NOP
                    HasMoreItems = false;
                }
                catch (Exception e)
                {
                    IsInError = true;
                    HasMoreItems = false;
                    // A Trakt outage gets its own message; every other failure shows the generic
                    // cannot-load text.
                    ErrorMessage = e is TraktNotAvailableException
                        ? Translations.Global_Error_SyncFailureBecauseOfTrakt
                        : Translations.Search_CannotLoadFromTrakt;

                    ErrorManagementService.RecordExceptionForAnalytic(e,
                        $"{nameof(MoviesRecommendationsDatasource)}::LoadMoreItemsInternalAsync",
                        ""
                       );
                }
                finally
                {
                    // Runs on success, cancellation and error alike, so the collection never stays
                    // silenced and listeners always get DataLoaded.
                    SupressNotification = false;
                    IsLoading = false;
                    RaiseDataLoaded();
                }
            }
        }

        /// <summary>
        /// Hides without feedback display because it is called for entries the user never saw.
        /// </summary>
        private Task HideRecommendationQueryAsync(MovieInfo movieResult)
        {
            return RecommendationManagementService.HideAsync(movieResult, withFeedbackDisplay: false);
        }
    }
}
