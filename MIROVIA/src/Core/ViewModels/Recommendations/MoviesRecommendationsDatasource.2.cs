/*
 * An observable list of movie suggestions that fills itself once from a recommendations query,
 * starting that load from its constructor. LoadMoreItemsAsync runs under an async lock, can drop
 * and hide anime titles, skips entries without overview or already listed, and adds the rest while
 * collection notifications are suppressed. IsLoading raises DataLoading on every set, and
 * DataLoaded fires after each attempt whether it succeeded, was cancelled or failed. HasMoreItems
 * ends false after any attempt, so one pass per instance.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using MIROVIA.AsyncHelpers;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using MIROVIA.Core.Common;
using MIROVIA.Core.DataManagement;
using MIROVIA.Core.ViewModels.MovieDetails;
using MIROVIA.DataAccess.Recommandations;
using MIROVIA.DataManagement;
using MIROVIA.Domain;
using MIROVIA.Domain.Enums;
using MIROVIA.Helpers;
using MIROVIA.i18n;
using MIROVIA.Common;
using Tasks = System.Threading.Tasks;

namespace MIROVIA.Core.ViewModels.Recommendations
{
    public class MoviesRecommendationsDatasource : MIROVIA.Enumerables.ObservableCollectionExtended<MovieSuggestion>, IRecommendationsItemsDataSource
    {
        /// <summary>
        /// Serialises load runs; the IsLoading check happens before the lock is taken, so a
        /// concurrent caller usually returns instead of queuing.
        /// </summary>
        private readonly AsyncLock _loadMoreItemsInternalAsyncLock = new AsyncLock();

        // We use cancellationTokenSource to cancel a task.
        private readonly CancellationTokenSource _cancellationTokenSource;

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
        public MoviesRecommendationsDatasource()
        {
            _cancellationTokenSource = new CancellationTokenSource();

            // The load is started while IsLoading is still false so its guard lets it through;
            // setting the flag first would make the call return immediately.
            Tasks.TaskUtilities.FireAndForgetSafeAsync(LoadMoreItemsAsync());

            IsLoading = true;
            HasMoreItems = true;
        }

        public async Task LoadMoreItemsAsync()
        {
            if (IsLoading)
                return;


            using (await _loadMoreItemsInternalAsyncLock.LockAsync())
            {
                try
                {
                    IsLoading = true;
                    IsInError = false;

                    // Timed only for the debug line written after filtering.
                    var timer = new Stopwatch();
                    timer.Start();

                    var query = new GetMovieRecommendationsQuery(true);

                    var queryResponse = await query.ExecuteAsync(_cancellationTokenSource.Token);

                    // A cancelled token ends the load through the OperationCanceledException
                    // branch, without setting the error state.
                    _cancellationTokenSource.Token.ThrowIfCancellationRequested();

                    if (LocalSettingsService.Instance.RemoveAnimeFromRecommendations)
                    {
                        // This Where captures the original response list, so it still yields the
                        // anime titles after queryResponse is replaced below; matching is a
                        // case-insensitive substring, so "Anime" or "Japanese anime" both count.
                        var animeMoviesToRemove = queryResponse.Where(s => s.Genres.IndexOf("anime", StringComparison.InvariantCultureIgnoreCase) >= 0);
                        queryResponse = queryResponse.Where(s => s.Genres.IndexOf("anime", StringComparison.InvariantCultureIgnoreCase) < 0).ToList();

                        foreach (var animeMovie in animeMoviesToRemove)
                        {
                            // Each removed title is deleted from the local movie table if present
                            // and then recorded as hidden; both are awaited in turn, so a failure
                            // here sends the whole load to the error branch.
                            var db = DataAccess.Database.DatabaseManager.Instance.GetMovieDb();

                            var existingItem = db.GetItem(animeMovie.Id);

                            if (existingItem != null)
                            {
                                await DataAccess.Database.DatabaseManager.Instance.GetMovieDb().DeleteItemAsync(existingItem);
                            }


                            var query2 = new AddRecommendationToHiddenQuery(animeMovie, MediaItemType.Movie, AddRecommendationOperation.Add);
                            await query2.ExecuteAsync(_cancellationTokenSource.Token);
                        }
                    }

                    // Batches the additions below; the finally block turns notifications back on
                    // even on failure.
                    SupressNotification = true;

                    System.Diagnostics.Debug.WriteLine("#### MoviesRecommendationsDatasource recommendations loaded after {0}", timer.Elapsed);
       
                    for (var resultShowsIndex = 0; resultShowsIndex < queryResponse.Count; resultShowsIndex++)
                    {
                        var searchResult = queryResponse[resultShowsIndex];

                        // Entries without an overview are skipped but, unlike in the shows list,
                        // not hidden.
                        if (string.IsNullOrEmpty(searchResult.Overview))
                        {
                            continue;
                        }

                        // Dedupes by id against items already in the list, one linear scan per
                        // result.
                        if (this.Any(r => r.MovieInfo.Id == searchResult.Id))
                            continue;

                        var movieSuggestion = new MovieSuggestion(searchResult, null, false, true);

                        // Only the first response entry waits, up to 2400 ms or until its wide
                        // image URL resolves; if that entry was skipped, nothing waits.
                        if (resultShowsIndex == 0)
                        {
                            var dt = Task.Delay(2400);
                            await Task.WhenAny(new[]
                            {
                                dt, movieSuggestion.WideImageUrlManager.WaitFinalUrlAsync()
                            });
                        }


                        Add(movieSuggestion);
                    }

                    // Cleared after one pass, so the list never pages further.
                    HasMoreItems = false;

                }
                catch (OperationCanceledException )
                {
                    HasMoreItems = false;
                }
                catch (Exception e)
                {
                    IsInError = true;
                    HasMoreItems = false;

                    // A TraktNotAvailableException gets its own message; any other failure gets
                    // the generic load message.
                    ErrorMessage = e is TraktNotAvailableException
                        ? Translations.Global_Error_SyncFailureBecauseOfTrakt
                        : Translations.Search_CannotLoadFromTrakt;

                    ErrorManagementService.RecordExceptionForAnalytic(e, "MoviesRecommendationsDatasource::LoadMoreItemsInternalAsync");
                }
                finally
                {
                    // Order matters: notifications resume before IsLoading drops, so listeners
                    // reacting to DataLoading or DataLoaded see the added items.
                    SupressNotification = false;

                    IsLoading = false;
                    RaiseDataLoaded();
                }
            }
        }


        public string ErrorMessage
        {
            get => _errorMessage;
            set
            {
                _errorMessage = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ErrorMessage)));
            }
        }

        public bool IsInError
        {
            get => _isInError;
            set
            {
                _isInError = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsInError)));
            }
        }

        public bool IsLoading
        {
            get => _isLoading;
            set
            {
                _isLoading = value;
                RaiseDataLoading();
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsLoading)));
            }
        }

        /// <summary>
        /// Unlike the other state properties, this setter raises no change notification.
        /// </summary>
        public bool HasMoreItems
        {
            get => _hasMoreItems;
            private set
            {
                _hasMoreItems = value;
            }
        }

        private bool _hasMoreItems;
        private string _errorMessage;
        private bool _isInError;
        private bool _isLoading;
    }
}
