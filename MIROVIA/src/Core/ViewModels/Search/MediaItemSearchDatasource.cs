/*
 * Holds the rows of one movie or show search and fills them page by page from remote queries: a
 * text search when text is given, popular lists when it is empty. On the first search page,
 * matching items from the local home store come first under a counted header. Ad placeholder rows
 * are slotted between remote rows unless ads are removed. LoadMoreItemsInternalAsync does all the
 * loading behind an AsyncLock and derives the next page from the remote rows already added.
 * Loading, error and no-result state go out through property changes plus DataLoading and
 * DataLoaded, and Cancel trips the one token source that every load uses.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MIROVIA.AsyncHelpers;
using MIROVIA.Common;
using MIROVIA.DataAccess;
using MIROVIA.DataAccess.InfoOnHomeLocal;
using MIROVIA.DataAccess.Infra;
using MIROVIA.DataAccess.Search;
using MIROVIA.Domain;
using MIROVIA.Domain.Enums;
using MIROVIA.Enumerables;
using MIROVIA.Helpers.IOC;
using MIROVIA.i18n;

namespace MIROVIA.Core.ViewModels.Search
{
    public class MediaItemSearchDatasource : ObservableCollectionExtended<SearchResultViewModel>
    {
        /// <summary>
        /// True when the searched text is null or empty; it selects the popular queries, skips the
        /// local matches and turns off ad rows.
        /// </summary>
        private readonly bool _isPopularItemsDisplay;
        /// <summary>
        /// Count of ad placeholder rows added over all pages, taken out of Count when deciding
        /// whether more pages remain.
        /// </summary>
        private int _globallyAddedAds;
        /// <summary>
        /// Count of remote result rows added over all pages; headers, local rows and ads are left
        /// out, so it alone sets the next page number.
        /// </summary>
        private int _remoteResultsAdded;
        private readonly MediaItemType _mediaItemType;
        /// <summary>
        /// One source for the life of the instance: it is never replaced, so after Cancel every
        /// later load gets an already cancelled token.
        /// </summary>
        private readonly CancellationTokenSource _cancellationTokenSource;

        public MediaItemSearchDatasource(string searchedText, string genre, string year, string rating, MediaItemType mediaItemType, bool forceLoading = false)
        {
            _isPopularItemsDisplay = string.IsNullOrEmpty(searchedText);
            SearchedText = searchedText;
            Genre = genre;
            Year = year;
            Rating = rating;
            _mediaItemType = mediaItemType;
            _cancellationTokenSource = new CancellationTokenSource();
            // Only a text search starts loading here; an empty-text source waits for an outside
            // call to LoadMoreItemsInternalAsync.
            if (!string.IsNullOrEmpty(searchedText))
            {
                // The async method runs synchronously up to its first incomplete await, so its
                // IsLoading guard still sees false at this point and the load goes ahead.
                TaskUtilities.FireAndForgetSafeAsync(LoadMoreItemsInternalAsync());
                IsLoading = true;
                HasMoreItems = true;
            }

            // forceLoading only sets IsLoading, which raises DataLoading and PropertyChanged; it
            // starts no load of its own.
            if (forceLoading)
            {
                IsLoading = true;
            }
        }

        public string SearchedText { get; }

        private bool _hasMoreItems;
        private string _errorMessage;
        private bool _isInError;
        private bool _isLoading;
        private bool _isNoResultSearch;

        /// <summary>
        /// Set at the start of each load; after a failure it is reset to whether any row is held,
        /// so an empty failed search reads as not yet asked.
        /// </summary>
        public bool IsFirstLoadAsked { get; set; }


        /// <summary>
        /// Counts the local header plus local matches. It starts at null, so the
        /// local-results branch in the loader, which needs null, is taken on the first load.
        /// </summary>
        private int? _addedFromLocalSource = null;

        /// <summary>
        /// Lifted comparison: a null count gives false, as does zero.
        /// </summary>
        public bool HasLocalItems => _addedFromLocalSource > 0;

        public string Genre { get; }

        public string Year { get; }

        public string Rating { get; }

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
                // DataLoading is raised on every set, so it fires both when a load starts and when
                // it ends, before PropertyChanged.
                RaiseDataLoading();
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsLoading)));
            }
        }

        public bool IsNoResultSearch
        {
            get { return _isNoResultSearch; }
            set
            {
                _isNoResultSearch = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsNoResultSearch)));
            }
        }

        public bool HasMoreItems
        {
            get { return _hasMoreItems; }
            private set
            {
                _hasMoreItems = value;
                // When a source with no rows runs out of pages it is flagged as a no-result
                // search, unless an error is showing; this setter raises no PropertyChanged for
                // itself and never clears IsNoResultSearch.
                if (!value && Count <= 0)
                {
                    IsNoResultSearch = !IsInError;
                }
            }
        }

        public event EventHandler DataLoaded;

        private void RaiseDataLoaded()
        {
            var handler = DataLoaded;
            handler?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler DataLoading;

        private void RaiseDataLoading()
        {
            var handler = DataLoading;
            handler?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Removes the header row from the local count, e.g. 3 matches store 4 and give 3; null and
        /// 0 both give 0.
        /// </summary>
        public int NumberOfLocalItems => (_addedFromLocalSource ?? 0) - 1 > 0 ? (_addedFromLocalSource ?? 0) - 1 : 0;

        /// <summary>
        ///     We should not do multiple calls to this method at the same time so we lock them to avoid concurrency issues.
        /// </summary>
        private readonly AsyncLock _loadMoreItemsInternalAsyncLock = new AsyncLock();

        /// <summary>
        /// Cancel(true) can throw when a registered callback throws; the empty catch swallows any
        /// exception, so callers need no guard.
        /// </summary>
        public void Cancel()
        {
            try
            {
                _cancellationTokenSource.Cancel(true);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Loads one page and appends its rows. The remote query is started before the local
        /// matches are gathered, so both run at once, and it is awaited only after the local rows
        /// are in. A cancelled load ends with HasMoreItems false, and other failures set the error
        /// state and message. Every path past the guard clears the suppression flag and IsLoading
        /// and raises DataLoaded.
        /// </summary>
        public async Task LoadMoreItemsInternalAsync()
        {
            // Returns at once, touching no state and raising no events, while IsLoading is true,
            // whether a running load or the constructor set it.
            if (IsLoading)
            {
                return;
            }

            using (await _loadMoreItemsInternalAsyncLock.LockAsync())
            {
                try
                {
                    IsFirstLoadAsked = true;
                    IsLoading = true;
                    IsInError = false;
                    // Derives the page from the remote results already held, e.g. 0 rows gives page 1.
                    // Headers, local rows and ads are not counted.
                    var page = (_remoteResultsAdded / PerformShowSearchQuery.PageSize) + 1;

                    // Exactly one of these two tasks is started per call, picked by the mode and
                    // the media type; any type other than Movie uses the show queries.
                    Task<MediaSearchResultPage> remoteSearchTask = null;
                    Task<TopGenreResultPage> remotePopularsTask = null;

                    var cancellationToken = _cancellationTokenSource.Token;

                    if (!_isPopularItemsDisplay)
                    {
                        if (_mediaItemType == MediaItemType.Movie)
                        {
                            remoteSearchTask = new PerformMovieSearchQuery(SearchedText, Genre, Year, Rating, page).ExecuteAsync(cancellationToken);
                        }
                        else
                        {
                            remoteSearchTask = new PerformShowSearchQuery(SearchedText, Genre, Year, Rating, null, page).ExecuteAsync(cancellationToken);
                        }
                    }
                    else
                    {
                        if (_mediaItemType == MediaItemType.Movie)
                        {
                            // The popular queries take Year and Rating ahead of Genre, unlike the
                            // search queries.
                            remotePopularsTask = new GetPopularMoviesQuery(true, Year, Rating, Genre, page).ExecuteAsync(cancellationToken);
                        }
                        else
                        {
                            remotePopularsTask = new GetPopularShowsQuery(true, Year, Rating, Genre, page: page).ExecuteAsync(cancellationToken);
                        }
                    }

                    // Local matches are gathered only on the first page of a text search, and only
                    // once, because the include methods set the count and later first-page loads
                    // then skip this. If the local store is empty or the lookup throws before the
                    // count is set, it stays null and a later first-page load tries again.
                    if (page <= 1 && !_addedFromLocalSource.HasValue && !_isPopularItemsDisplay)
                    {
                        SupressNotification = true;
                        switch (_mediaItemType)
                        {
                            case MediaItemType.Show:
                                await IncludeShowLocalResultsAsync(cancellationToken);
                                break;
                            case MediaItemType.Movie:
                                await IncludeMovieLocalResultsAsync(cancellationToken);
                                break;
                        }

                        // A cancellation here jumps to the catch and finally, which clear the
                        // suppression flag that this path would otherwise clear.
                        cancellationToken.ThrowIfCancellationRequested();
                        SupressNotification = false;
                        // Raised now so listeners see the local rows while the remote query may
                        // still be running.
                        RaiseDataLoaded();
                    }

                    MediaSearchResultPage queryResponse = null;
                    // Popular pages are reshaped into a search page: shows come from Results and
                    // movies from MovieResults; any other type leaves the response null.
                    if (_isPopularItemsDisplay && remotePopularsTask != null)
                    {
                        var response = await remotePopularsTask;
                        switch (_mediaItemType)
                        {
                            case MediaItemType.Show:
                                queryResponse = new MediaSearchResultPage(response.Results.Select(it => new MediaSearchResult(it)).ToList(),
                                    response.PaginationInfo);
                                break;
                            case MediaItemType.Movie:
                                queryResponse = new MediaSearchResultPage(response.MovieResults.Select(it => new MediaSearchResult(it)).ToList(),
                                    response.PaginationInfo);
                                break;
                        }
                    }

                    if (remoteSearchTask != null)
                    {
                        queryResponse = await remoteSearchTask;
                    }

                    // With no response the load stops here; finally still clears IsLoading and
                    // raises DataLoaded, but HasMoreItems keeps its value.
                    if (queryResponse == null)
                    {
                        return;
                    }
                    cancellationToken.ThrowIfCancellationRequested();
                    // Starts at 2 and is bumped before each test, so the first ad follows the 6th
                    // remote row of this call and the next ones every 8 rows after, at rows 14, 22
                    // and so on; the spacing restarts with each page.
                    var howMuchAdded = 2;

                    // Popular listings never get ad rows, whatever the purchase state.
                    var adsRemoved = ServiceLocatorMirovia.InAppPurchaseManager.ShouldRemoveAds || _isPopularItemsDisplay;

                    // The remote group gets its header only on the first page and only when that
                    // page has results.
                    if (page <= 1 && queryResponse.Results.Count > 0)
                    {
                        var label = _isPopularItemsDisplay ? Translations.Home_Code_Popular_Popular : Translations.Search_GroupHeader_FoundOnTrakt;
                        Add(new SearchResultViewModel(label));
                    }

                    string[] alreadyManaged = null;

                    // Ids already on the home list, read from the local store on every load; each
                    // remote row is flagged when its id matches one, ignoring case. Types other
                    // than Show and Movie get an empty list, so nothing is flagged.
                    switch (_mediaItemType)
                    {
                        case MediaItemType.Show:
                            alreadyManaged = (await new GetLocalInfoOnHomeQuery().ExecuteLocalAsync()).Select(i => i.Id).ToArray();
                            break;
                        case MediaItemType.Movie:
                            alreadyManaged = (await new DataAccess.MovieInfoOnHomes.GetMovieInfoOnHomeLocalQuery().ExecuteAsync()).Select(i => i.Id).ToArray();
                            break;
                        default:
                            alreadyManaged = new string[0];
                            break;
                    }

                    SupressNotification = true;
                    foreach (var showSearchResult in queryResponse.Results)
                    {
                        Add(new SearchResultViewModel(showSearchResult, alreadyManaged.Any(i => i.Equals(showSearchResult.Id, StringComparison.OrdinalIgnoreCase))));
                        _remoteResultsAdded++;

                        if (!adsRemoved && ++howMuchAdded % 8 == 0)
                        {
                            // A null label makes the row an ad placeholder; the cast picks the
                            // label constructor over the result one.
                            Add(new SearchResultViewModel((string)null));
                            _globallyAddedAds++;
                        }
                    }

                    var totalReturned = queryResponse.PaginationInfo.TotalNumberOfItems;
                    // Remote rows held, found by taking local rows and ads out of Count. A null
                    // local count is taken as no local rows.
                    var totalComputed = (Count - (_addedFromLocalSource ?? 0)) - _globallyAddedAds;

                    // E.g. 30 rows held, with a local count of 3 (header plus two matches) and 2
                    // ads, gives 25; a reported total of 40 leaves more to load. The remote group
                    // header, when present, is inside that 25.
                    HasMoreItems = totalReturned > totalComputed;
                }
                catch (OperationCanceledException)
                {
                    // Cancellation just ends paging; with no rows held, the setter also marks a
                    // no-result search.
                    HasMoreItems = false;
                }
                catch (Exception e)
                {
                    IsFirstLoadAsked = Count > 0;
                    // IsInError is set before HasMoreItems so the setter leaves IsNoResultSearch
                    // false for a failed empty search.
                    IsInError = true;
                    HasMoreItems = false;
                    // A TraktNotAvailableException gets its own message; every other failure
                    // shares the generic one.
                    ErrorMessage = e is TraktNotAvailableException ?
                        Translations.Global_Error_SyncFailureBecauseOfTrakt :
                        Translations.Search_CannotLoadFromTrakt;

                    ErrorManagementService.RecordExceptionForAnalytic(e, "SearchViewModel::LoadMoreItemsInternalAsync", SearchedText);
                }
                finally
                {
                    // Clearing IsLoading here also raises DataLoading a second time, before
                    // DataLoaded.
                    SupressNotification = false;
                    IsLoading = false;
                    RaiseDataLoaded();
                }
            }
        }

        /// <summary>
        /// Adds the local movies whose titles contain the searched text under a header showing
        /// their count, and records the header plus matches in _addedFromLocalSource. Any exception
        /// is recorded and swallowed, so the remote part of the load goes on with whatever rows
        /// were added.
        /// </summary>
        private async Task IncludeMovieLocalResultsAsync(CancellationToken cancellationToken)
        {
            try
            {
                // Text made only of spaces trims to empty, and an empty string is found at index 0
                // of every title, so then every local movie matches.
                var searchedText = SearchedText == null
                    ? string.Empty
                    : SearchedText.Trim();

                List<MovieInfoOnHome> fromLocalResults = await new DataAccess.MovieInfoOnHomes.GetMovieInfoOnHomeLocalQuery().ExecuteAsync();
                if (fromLocalResults == null || !fromLocalResults.Any())
                {
                    return;
                }

                if (cancellationToken.IsCancellationRequested)
                {
                    return;
                }

                // Titles where the text appears earliest come first, e.g. a title starting with
                // the text comes before one containing it later; OrderBy is stable, so ties keep
                // the store's order.
                var filteredResults =
                    fromLocalResults.Where(i => i.Title.IndexOf(searchedText, StringComparison.OrdinalIgnoreCase) != -1)
                                    .OrderBy(i => i.Title.IndexOf(searchedText, StringComparison.OrdinalIgnoreCase)).ToList();

                if (filteredResults.Count > 0)
                {
                    Add(new SearchResultViewModel(Translations.Search_GroupHeader_AlreayInYourCollection + " (" + filteredResults.Count + ")"));
                    // Header plus matches, e.g. 2 matches store 3; zero matches store 0, which
                    // still marks the local step as done.
                    _addedFromLocalSource = filteredResults.Count + 1;
                }
                else
                {
                    _addedFromLocalSource = 0;
                }

                foreach (var result in filteredResults)
                {
                    // The movie's IMDb id is stored in TvdbId, the field the row's movie image
                    // lookup reads first.
                    var showInfo = new MediaSearchResult
                    {
                        Title = result.Title,
                        Id = result.Id,
                        TvdbId = result.ImdbId,
                        Status = SubtitleFor(result),
                        MediaItemType = MediaItemType.Movie
                    };

                    Add(new SearchResultViewModel(showInfo, isLocalResult: true, imageUrl: result.ImageUrl));
                }
            }
            catch (Exception e)
            {
                ErrorManagementService.RecordExceptionForAnalytic(e, "ShowSearchDatasource", "IncludeLocalResultsAsync");
            }
        }

        /// <summary>
        /// Describes the latest of the collected, watched and watchlisted dates. Descending order
        /// puts null dates last, so a missing date never beats a real one, and when all three are
        /// missing the result is an empty string. E.g. watched after collected yields the
        /// watched-at text with the formatted watch date.
        /// </summary>
        private string SubtitleFor(MovieInfoOnHome movieInfo)
        {
            var firstValue =
                new Dictionary<MediaItemStatus, DateTime?>
                    {
                        { MediaItemStatus.Collected, movieInfo.CollectedAt },
                        { MediaItemStatus.Watched, movieInfo.WatchedAt },
                        { MediaItemStatus.Watchlist, movieInfo.WatchlistedAt }
                    }
                    .OrderByDescending(i => i.Value)
                    .FirstOrDefault();

            if (firstValue.Value.HasValue == false)
            {
                return string.Empty;
            }

            if (firstValue.Key == MediaItemStatus.Watched)
            {
                return string.Format(Translations.MovieInList_WatchedAtFormat,
                    Core.Common.DateFormatHelper.GetFormattedValueForDate(firstValue.Value.Value));
            }

            if (firstValue.Key == MediaItemStatus.Collected)
            {
                return string.Format(Translations.MovieInList_CollectedAtFormat,
                    Core.Common.DateFormatHelper.GetFormattedValueForDate(firstValue.Value.Value));
            }

            if (firstValue.Key == MediaItemStatus.Watchlist)
            {
                return string.Format(Translations.MovieInList_WatchlistedAtFormat,
                    Core.Common.DateFormatHelper.GetFormattedValueForDate(firstValue.Value.Value));
            }

            return string.Empty;
        }

        /// <summary>
        /// Same steps as the movie version, over the local show store, with each row's status taken
        /// from the next-episode line.
        /// </summary>
        private async Task IncludeShowLocalResultsAsync(CancellationToken cancellationToken)
        {
            try
            {
                var searchedText = SearchedText == null
                    ? string.Empty
                    : SearchedText.Trim();

                // ConfigureAwait(false) means the rest of this method, including the Add calls,
                // may resume off the caller's context.
                var fromLocalResults = await new GetLocalInfoOnHomeQuery().ExecuteLocalAsync().ConfigureAwait(false);
                if (fromLocalResults == null || !fromLocalResults.Any())
                {
                    return;
                }

                if (cancellationToken.IsCancellationRequested)
                {
                    return;
                }

                var filteredResults =
                    fromLocalResults.Where(i => i.Title.IndexOf(searchedText, StringComparison.OrdinalIgnoreCase) != -1)
                                    .OrderBy(i => i.Title.IndexOf(searchedText, StringComparison.OrdinalIgnoreCase)).ToList();

                if (filteredResults.Count > 0)
                {
                    Add(new SearchResultViewModel(Translations.Search_GroupHeader_AlreayInYourCollection + " (" + filteredResults.Count + ")"));
                    _addedFromLocalSource = filteredResults.Count + 1;
                }
                else
                {
                    _addedFromLocalSource = 0;
                }

                foreach (var result in filteredResults)
                {
                    var showInfo = new MediaSearchResult
                    {
                        Title = result.Title,
                        Id = result.Id,
                        TvdbId = result.TvDbId,
                        Status = result.NextEpisodeOn1Line,
                        MediaItemType = MediaItemType.Show
                    };

                    Add(new SearchResultViewModel(showInfo, isLocalResult: true, imageUrl: result.ImageUrl));
                }

            }
            catch (Exception e)
            {
                ErrorManagementService.RecordExceptionForAnalytic(e, "ShowSearchDatasource", "IncludeLocalResultsAsync");
            }
        }
    }
}
