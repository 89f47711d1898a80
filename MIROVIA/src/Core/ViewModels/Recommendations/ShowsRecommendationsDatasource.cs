/*
 * Observable list of show suggestions, filled once by a recommendations query started from the
 * constructor. It works like the movie list but requests 100 results. It hides anime titles and
 * entries without an overview through calls that are not awaited, and it does not touch the local
 * database. HasMoreItems is set before the load begins. IsLoading is raised only if the load has
 * not already finished.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MIROVIA.AsyncHelpers;
using MIROVIA.Core.Common;
using MIROVIA.Core.DataManagement;
using MIROVIA.Core.ViewModels.Home;
using MIROVIA.DataAccess.Infra;
using MIROVIA.DataAccess.Recommandations;
using MIROVIA.DataManagement;
using MIROVIA.Domain;
using MIROVIA.Helpers;
using MIROVIA.i18n;
using MIROVIA.Common;
using Tasks = System.Threading.Tasks;

namespace MIROVIA.Core.ViewModels.Recommendations
{
    public class ShowsRecommendationsDatasource : MIROVIA.Enumerables.ObservableCollectionExtended<ShowSuggestion>, IRecommendationsItemsDataSource
    {
        /// <summary>
        /// Serialises load runs behind the IsLoading check.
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
        public ShowsRecommendationsDatasource()
        {
            _cancellationTokenSource = new CancellationTokenSource();

            HasMoreItems = true;
            // IsLoading is still false here, so the guard lets this first load through.
            var loadTask = LoadMoreItemsAsync();
            Tasks.TaskUtilities.FireAndForgetSafeAsync(loadTask);

            // Setting the flag only when the load is still running keeps it from ending true after
            // a load that has already finished and cleared it.
            if (!loadTask.IsCompleted)
                IsLoading = true;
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

                    var query = new GetShowRecommendationsQuery(true, 100);

                    // We re load a large amount to be able to ignore already added
                    var queryResponse = await query.ExecuteAsync(_cancellationTokenSource.Token);

                    // Cancellation ends through the OperationCanceledException branch without the
                    // error state.
                    _cancellationTokenSource.Token.ThrowIfCancellationRequested();

                    if (LocalSettingsService.Instance.RemoveAnimeFromRecommendations)
                    {
                        // Evaluated over the original list in the foreach, after queryResponse is
                        // replaced; matching is a case-insensitive substring of Genres.
                        var animeShowsToRemove = queryResponse.Where(s => s.Genres.IndexOf("anime", StringComparison.InvariantCultureIgnoreCase) >= 0);
                        queryResponse = queryResponse.Where(s => s.Genres.IndexOf("anime", StringComparison.InvariantCultureIgnoreCase) < 0).ToList();

                        foreach (var animeShow in animeShowsToRemove)
                        {
                            // Hiding is not awaited, so the loop and the list fill go on without
                            // waiting for it.
                            Tasks.TaskUtilities.FireAndForgetSafeAsync(HideRecommendationQueryAsync(animeShow));
                        }
                    }

                    // Collection notifications stay off until the finally block.
                    SupressNotification = true;

                    for (var resultShowsIndex = 0; resultShowsIndex < queryResponse.Count; resultShowsIndex++)
                    {
                        var showSearchResult = queryResponse[resultShowsIndex];

                        if (string.IsNullOrEmpty(showSearchResult.Overview))
                        {
                            // Shows without an overview are hidden as well as skipped, so they are
                            // not offered again.
                            Tasks.TaskUtilities.FireAndForgetSafeAsync(HideRecommendationQueryAsync(showSearchResult));
                            continue;
                        }

                        // Dedupes by id against items already listed.
                        if (this.Any(r => r.ShowInfo.Id == showSearchResult.Id))
                            continue;

                        var showSuggestion = new ShowSuggestion(showSearchResult, null, false, true);

                        // Only the first response entry waits, up to 2400 ms or until its wide
                        // image URL resolves; a skipped first entry means no wait.
                        if (resultShowsIndex == 0)
                        {
                            var dt = Task.Delay(2400);

                            await Task.WhenAny(new[]
                            {
                                dt, showSuggestion.WideImageUrlManager.WaitFinalUrlAsync()
                            });
                        }


                        Add(showSuggestion);
                    }

                    // One pass only; the list never pages further.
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

                    // A TraktNotAvailableException picks the Trakt-specific message; other
                    // failures get the generic one.
                    ErrorMessage = e is TraktNotAvailableException
                        ? Translations.Global_Error_SyncFailureBecauseOfTrakt
                        : Translations.Search_CannotLoadFromTrakt;
                    ErrorManagementService.RecordExceptionForAnalytic(e, "ShowsRecommendationsDatasource::LoadMoreItemsInternalAsync", "");
                }
                finally
                {
                    // Notifications resume before IsLoading drops and DataLoaded fires, so
                    // listeners see the final items.
                    SupressNotification = false;

                    IsLoading = false;
                    RaiseDataLoaded();
                }
            }
        }

        /// <summary>
        /// Routes the hide through the shared recommendation service.
        /// </summary>
        private Task HideRecommendationQueryAsync(ShowInfo showSearchResult)
        {
            return RecommendationManagementService.HideAsync(showSearchResult);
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

        /// <summary>
        /// Every set, true or false, also raises DataLoading.
        /// </summary>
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
        /// Changes to this flag raise no notification.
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
