/*
 * Drives the search screen for shows and movies. It keeps one result datasource per media type and
 * the genre, year and rating option lists with their current selection. Text input goes through
 * LaunchSearchForAsync, which cancels the previous pending search, serialises runs with an async
 * lock, debounces, and then replaces the datasource of the current TargetMediaType. The
 * replacement only happens when the text or filters differ from that datasource's stored values.
 * Changing any filter forces a new search, and SwitchSearchTargetType changes which datasource is
 * searched. ManageShowAsync resolves the task handed out by WaitCompletionAsync, so
 * WaitCompletionAsync has to be called first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MIROVIA.AsyncHelpers;
using MIROVIA.Common;
using MIROVIA.DataAccess;
using MIROVIA.Domain;
using MIROVIA.Domain.Enums;
using MIROVIA.Core.Infra;
using MIROVIA.DataManagement;
using MIROVIA.Helpers;
using MIROVIA.i18n;

namespace MIROVIA.Core.ViewModels.Search
{
    public class SearchViewModel : BaseViewModel
    {

        /// <summary>
        /// Both start with empty text and filters, so IsSameInput initially matches an empty search
        /// with the "All" options, whose values are empty strings.
        /// </summary>
        MediaItemSearchDatasource _showsSearchResults = new MediaItemSearchDatasource(string.Empty, string.Empty,
            string.Empty, string.Empty, MediaItemType.Show, false);

        MediaItemSearchDatasource _moviesSearchResults = new MediaItemSearchDatasource(string.Empty, string.Empty,
            string.Empty, string.Empty, MediaItemType.Movie, false);

        private AvailableRating _selectedRating;

        public AvailableRating SelectedRating
        {
            get { return _selectedRating; }
            set
            {
                // Only a real change, where SetProperty returns true, relaunches the search. The
                // force flag skips the same-text early exit, so the current text is searched again
                // with the new filter.
                if (SetProperty(ref _selectedRating, value))
                {
                    LaunchSearchForAsync(SearchedText, true).FireAndForgetSafeAsync();
                }
            }
        }

        /// <summary>
        /// Changed only by SwitchSearchTargetType; it decides which datasource
        /// LaunchSearchForAsync, IsSameInput and CancelCurrentSearch act on.
        /// </summary>
        public MediaItemType TargetMediaType { get; private set; }

        public List<AvailableRating> AvailableRatings { get; set; }

        AvailableGenre _selectedGenreMovies;
        public AvailableGenre SelectedGenreMovies
        {
            get { return _selectedGenreMovies; }
            set
            {
                // Used only when TargetMediaType is Movie, where IsSameInput compares it with
                // MovieSearchResults.Genre.
                if (SetProperty(ref _selectedGenreMovies, value))
                {
                    LaunchSearchForAsync(SearchedText, true).FireAndForgetSafeAsync();
                }
            }
        }

        AvailableGenre _selectedGenreShows;
        public AvailableGenre SelectedGenreShows
        {
            get { return _selectedGenreShows; }
            set
            {
                // Used only when TargetMediaType is Show, where IsSameInput compares it with
                // ShowSearchResults.Genre.
                if (SetProperty(ref _selectedGenreShows, value))
                {
                    LaunchSearchForAsync(SearchedText, true).FireAndForgetSafeAsync();
                }
            }
        }

        public List<AvailableGenre> AvailableGenresMovies { get; set; }

        public List<AvailableGenre> AvailableGenres { get; set; }

        private AvailableYear _selectedYear;

        public AvailableYear SelectedYear
        {
            get { return _selectedYear; }
            set
            {
                if (SetProperty(ref _selectedYear, value))
                {
                    LaunchSearchForAsync(SearchedText, true).FireAndForgetSafeAsync();
                }
            }
        }

        public List<AvailableYear> AvailableYears { get; set; }


        private string _searchedText;

        public MediaItemSearchDatasource ShowSearchResults
        {
            get
            {
                return this._showsSearchResults;
            }
            set
            {
                SetProperty(ref this._showsSearchResults, value);
            }
        }

        public MediaItemSearchDatasource MovieSearchResults
        {
            get
            {
                return this._moviesSearchResults;
            }
            set
            {
                SetProperty(ref this._moviesSearchResults, value);
            }
        }

        /// <summary>
        /// Holds the untrimmed input of the last search that got past the early exits; the
        /// early-exit check compares the trimmed new input with it.
        /// </summary>
        private string SearchedText
        {
            get { return this._searchedText; }
            set { SetProperty(ref _searchedText, value); }
        }

        /// <summary>
        /// Lets only one LaunchSearchForAsync body run at a time, so SearchedText and the
        /// datasources are replaced in order.
        /// </summary>
        private readonly AsyncLock _launchSearchForAsyncLock = new AsyncLock();

        public SearchViewModel()
        {
            // The builders assign the backing fields of the selections directly, so building the
            // defaults does not start any search.
            this.BuildGenresOptions();
            this.BuildYearsOptions();
            this.BuildRatingsOptions();
        }


        /// <summary>
        /// The show and movie genre lists are built separately from their own constant sets. Each
        /// gets an "All" entry with an empty value at index 0, and that entry is the default
        /// selection.
        /// </summary>
        private void BuildGenresOptions()
        {
            AvailableGenres = GenresConstants.ShowsGenresNamesAndSlugs
                .Select(g => new AvailableGenre()
                {
                    Value = g.Value,
                    Label = StringHelpers.TranslateGenreSlug(g.Value)
                })
                .ToList();

            AvailableGenres.Insert(0, new AvailableGenre()
            {
                Value = string.Empty,
                Label = Translations.SearchView_Genre_All
            });

            _selectedGenreShows = AvailableGenres.FirstOrDefault();


            AvailableGenresMovies = GenresConstants.MoviesGenresNamesAndSlugs
                .Select(g => new AvailableGenre()
                {
                    Value = g.Value,
                    Label = StringHelpers.TranslateGenreSlug(g.Value)
                })
                .ToList();

            AvailableGenresMovies.Insert(0, new AvailableGenre()
            {
                Value = string.Empty,
                Label = Translations.SearchView_Genre_All
            });

            _selectedGenreMovies = AvailableGenresMovies.FirstOrDefault();
        }

        private void BuildYearsOptions()
        {
            // Range yields 1940 through the current year plus four; for a current year Y that is Y
            // + 5 - 1940 single years, listed newest first.
            AvailableYears = Enumerable.Range(1940, DateTime.Now.Year + 5 - 1940)
                .OrderByDescending(i => i)
                .Select(i =>
                    new AvailableYear()
                    {
                        Value = i.ToString(),
                        Label = i.ToString()
                    })
                .ToList();

            // A decade range such as "1950-1959" is inserted right after the single year 1950.
            // Because the list runs newest first, it follows the decade's oldest year.
            for (int i = 1940; i < DateTime.Now.Year + 5; i = i + 10)
            {
                int indexOfAvailableYear = AvailableYears.FindIndex(av => av.Value == i.ToString());
                AvailableYears.Insert(indexOfAvailableYear + 1, new AvailableYear
                {
                    Value = $"{i}-{i + 9}",
                    Label = $"{i} - {i + 9}",
                });
            }

            // Inserted at the same spot as "2000-2009" but afterwards, so "2000-2029" comes just
            // after 2000 and pushes "2000-2009" one place down.
            int year2000 = AvailableYears.FindIndex(av => av.Value == 2000.ToString());
            AvailableYears.Insert(year2000+1, new AvailableYear
            {
                Value = "2000-2029",
                Label = "2000 - 2029",
            });

            AvailableYears.Insert(0, new AvailableYear
            {
                Value = string.Empty,
                Label = Translations.SearchView_Years_All
            });

            // The empty-valued "All" entry inserted just above becomes the default, so no year
            // filter applies at first.
            _selectedYear = AvailableYears.FirstOrDefault();
        }

        private void BuildRatingsOptions()
        {
            // Range(1, 9) descending gives nine entries. For i = 7 the value is "70-100" and the
            // label formats 7 into the "more than" text.
            AvailableRatings = Enumerable.Range(1, 9)
                .OrderByDescending(i => i)
                .Select(i =>
                    new AvailableRating()
                    {
                        Value = $"{i * 10}-100",
                        Label = string.Format(Translations.Search_Rating_MoreThanFormat, i)
                    })
                .ToList();


            AvailableRatings.Insert(0, new AvailableRating
            {
                Value = string.Empty,
                Label = Translations.SearchView_Ratings_All
            });

            _selectedRating = AvailableRatings.FirstOrDefault();
        }

        /// <summary>
        /// Holds the token source of the newest call, so the next call can cancel its debounce
        /// delay.
        /// </summary>
        CancellationTokenSource _processLaunchSearchForAsyncCancellationTokenSource;
        public async Task LaunchSearchForAsync(string input, bool force = false)
        {
            CancellationToken token;

            // Swapping under the lock makes each call cancel exactly its predecessor. A call still
            // queued on the async lock then fails at its Task.Delay with
            // OperationCanceledException once it gets in.
            lock (this)
            {
                _processLaunchSearchForAsyncCancellationTokenSource?.Cancel();
                var localCancellationTokenSource = new CancellationTokenSource();
                token = localCancellationTokenSource.Token;
                _processLaunchSearchForAsyncCancellationTokenSource = localCancellationTokenSource;
            }

            using (await _launchSearchForAsyncLock.LockAsync())
            {
                try
                {
                    // Repeating the same text ignoring case and surrounding spaces does nothing
                    // unless force is set; filter changes and type switches pass force.
                    if (string.Equals(input?.Trim(), SearchedText, StringComparison.OrdinalIgnoreCase) && !force)
                        return;

                    // Exits when text and all three filters already match the active datasource,
                    // so no new datasource is built for an identical query.
                    if (IsSameInput(input))
                        return;

                    SearchedText = input;
                    switch (TargetMediaType)
                    {
                        case MediaItemType.Show:
                            // The active datasource is cancelled before the debounce, so its
                            // running load stops even if this search is later superseded.
                            ShowSearchResults?.Cancel();
                            break;

                        case MediaItemType.Movie:
                            MovieSearchResults?.Cancel();
                            break;
                    }


                    // Debounce of 300 ms for inputs of three or more characters and 650 ms for
                    // shorter or null input; a newer call cancels it through the token.
                    await Task.Delay(input?.Length >= 3 ? 300 : 650, token);
                    if (token.IsCancellationRequested)
                        return;

                    var currentText = SearchedText;

                    if (!string.Equals(input, currentText, StringComparison.OrdinalIgnoreCase))
                        return;

                    // Empty or whitespace text shows the filtered browse list instead of results.
                    // A new datasource is built only when the filters differ, and its first load
                    // is started if it has not been asked yet.
                    if (string.IsNullOrWhiteSpace(currentText))
                    {
                        switch (TargetMediaType)
                        {
                            case MediaItemType.Show:
                                if (!IsSameInput(input))
                                    ShowSearchResults = new MediaItemSearchDatasource(string.Empty,
                                        SelectedGenreShows.Value, SelectedYear.Value, SelectedRating.Value,
                                        MediaItemType.Show, !string.IsNullOrWhiteSpace(input));

                                if (!ShowSearchResults.IsFirstLoadAsked)
                                    ShowSearchResults.LoadMoreItemsInternalAsync().FireAndForgetSafeAsync();
                                break;

                            case MediaItemType.Movie:
                                if (!IsSameInput(input))
                                    MovieSearchResults = new MediaItemSearchDatasource(string.Empty,
                                        SelectedGenreMovies.Value, SelectedYear.Value, SelectedRating.Value,
                                        MediaItemType.Movie, !string.IsNullOrWhiteSpace(input));

                                if (!MovieSearchResults.IsFirstLoadAsked)
                                    MovieSearchResults.LoadMoreItemsInternalAsync().FireAndForgetSafeAsync();
                                break;
                        }

                        return;
                    }

                    // Checked again after the debounce, because a datasource built in the meantime
                    // can already match this query.
                    if (IsSameInput(input))
                        return;

                    CancelCurrentSearch();

                    switch (TargetMediaType)
                    {
                        case MediaItemType.Movie:
                            MovieSearchResults = new MediaItemSearchDatasource(currentText, SelectedGenreMovies.Value,
                                SelectedYear.Value, SelectedRating.Value, MediaItemType.Movie, true);
                            break;

                        case MediaItemType.Show:
                        // Any type other than Movie falls through to a show search.
                        default:
                            ShowSearchResults = new MediaItemSearchDatasource(currentText, SelectedGenreShows.Value,
                                SelectedYear.Value, SelectedRating.Value, MediaItemType.Show, true);
                            break;
                    }
                }
                catch (OperationCanceledException e)
                {
                    // A call cancelled by a newer one during its delay ends here and does nothing
                    // more.
                    e.WriteLineIfDebuggerAttached();
                    //NOP
                }
            }
        }

        /// <summary>
        /// Compares trimmed input and each selected filter value with what the active datasource
        /// was built with, ignoring case. A type other than Show or Movie counts as the same, so
        /// LaunchSearchForAsync stops early for it.
        /// </summary>
        private bool IsSameInput(string input)
        {
            switch (TargetMediaType)
            {
                case MediaItemType.Show:
                    var sameShow = string.Equals(input?.Trim(), ShowSearchResults.SearchedText, StringComparison.OrdinalIgnoreCase);
                    var sameShowYear = string.Equals(SelectedYear.Value?.Trim(), ShowSearchResults.Year, StringComparison.OrdinalIgnoreCase);
                    var sameShowGenre = string.Equals(SelectedGenreShows.Value?.Trim(), ShowSearchResults.Genre, StringComparison.OrdinalIgnoreCase);
                    var sameShowRating = string.Equals(SelectedRating.Value?.Trim(), ShowSearchResults.Rating, StringComparison.OrdinalIgnoreCase);

                    return sameShow && sameShowYear && sameShowGenre && sameShowRating;

                case MediaItemType.Movie:

                    var sameMovieRating = string.Equals(SelectedRating.Value?.Trim(), MovieSearchResults.Rating, StringComparison.OrdinalIgnoreCase);
                    var sameMovieName = string.Equals(input?.Trim(), MovieSearchResults.SearchedText, StringComparison.OrdinalIgnoreCase);
                    var sameMovieGenre = string.Equals(SelectedGenreMovies?.Value?.Trim(), MovieSearchResults.Genre, StringComparison.OrdinalIgnoreCase);
                    var sameMovieYear = string.Equals(SelectedYear.Value?.Trim(), MovieSearchResults.Year, StringComparison.OrdinalIgnoreCase);

                    return sameMovieName && sameMovieYear && sameMovieGenre && sameMovieRating;
            }
            return true;
        }

        private void CancelCurrentSearch()
        {
            switch (TargetMediaType)
            {
                case MediaItemType.Show:
                    ShowSearchResults?.Cancel();
                    break;

                case MediaItemType.Movie:
                    MovieSearchResults?.Cancel();
                    break;
            }
        }

        /// <summary>
        /// Created by WaitCompletionAsync and completed by ManageShowAsync; it is null until
        /// WaitCompletionAsync has been called.
        /// </summary>
        private TaskCompletionSource<MediaSearchResult> _completionTaskSource;

        public bool IsAddingShow
        {
            get { return _isAddingShow; }
            set { SetProperty(ref _isAddingShow, value); }
        }

        public SearchResultViewModel CurrentShowItem
        {
            get { return _currentShowItem; }
            set { SetProperty(ref _currentShowItem, value); }
        }

        /// <summary>
        /// The setter ignores the value and only raises a property change named
        /// ShouldHideEmptyPlaceholder.
        /// </summary>
        public bool ShouldHideEmptyPlaceholder { set { RaisePropertyChanged(); } }
        private bool _isAddingShow;
        private SearchResultViewModel _currentShowItem;

        public void Release()
        {
        }

        /// <summary>
        /// A null item or a movie resolves the pending completion with null at once. A show goes to
        /// the show management service and then resolves with its data, or with null if the call
        /// throws. IsAddingShow is reset after both outcomes.
        /// </summary>
        public async Task ManageShowAsync(SearchResultViewModel resultItem)
        {
            if (resultItem == null)
            {
                _completionTaskSource.TrySetResult(null);
                return;
            }

            if (resultItem.Data.MediaItemType == MediaItemType.Movie)
            {
                _completionTaskSource.TrySetResult(null);
                return;
            }

            IsAddingShow = true;
            try
            {
                // The delay starts before the service call, so the total wait is at least 1200 ms:
                // a call taking 300 ms completes at about 1200 ms, one taking 2000 ms at about
                // 2000 ms.
                Task delay = Task.Delay(1200);
                CurrentShowItem = resultItem;
                await ShowManagementService.TryToManageShowAsync(resultItem.Data, true);
                await delay;
                _completionTaskSource.TrySetResult(resultItem.Data);
            }
            catch (Exception e)
            {
                ErrorManagementService.RecordExceptionForAnalytic(e, nameof(SearchViewModel), nameof(ManageShowAsync));
                _completionTaskSource.TrySetResult(null);
            }
            IsAddingShow = false;
        }

        /// <summary>
        /// Each call replaces the completion source, so a task returned by an earlier call is no
        /// longer completed by ManageShowAsync.
        /// </summary>
        public Task<MediaSearchResult> WaitCompletionAsync()
        {
            _completionTaskSource = new TaskCompletionSource<MediaSearchResult>();
            return _completionTaskSource.Task;
        }

        /// <summary>
        /// With no text yet, the first load of the newly targeted datasource is started without
        /// being awaited. A forced search with the current text then brings that datasource in line
        /// with the selected filters.
        /// </summary>
        public void SwitchSearchTargetType(MediaItemType targetType)
        {
            TargetMediaType = targetType;

            if (string.IsNullOrEmpty(SearchedText))
            {
                switch (TargetMediaType)
                {
                    case MediaItemType.Show:
                        if (!ShowSearchResults.IsFirstLoadAsked)
                            ShowSearchResults.LoadMoreItemsInternalAsync().ConfigureAwait(false);
                        break;

                    case MediaItemType.Movie:
                        if (!MovieSearchResults.IsFirstLoadAsked)
                            MovieSearchResults.LoadMoreItemsInternalAsync().ConfigureAwait(false);
                        break;
                }
            }

            LaunchSearchForAsync(SearchedText ?? string.Empty, true).FireAndForgetSafeAsync();
        }

        /// <summary>
        /// Replaces the active datasource with an empty-text one using the current filters and
        /// starts its load without awaiting it. SearchedText is left unchanged.
        /// </summary>
        public void ResetSearch()
        {
            switch (TargetMediaType)
            {
                case MediaItemType.Show:
                    ShowSearchResults = new MediaItemSearchDatasource(string.Empty, SelectedGenreShows.Value,
                        SelectedYear.Value, SelectedRating.Value, MediaItemType.Show, false);
                    ShowSearchResults.LoadMoreItemsInternalAsync().ConfigureAwait(false);
                    break;

                case MediaItemType.Movie:
                    MovieSearchResults = new MediaItemSearchDatasource(string.Empty, SelectedGenreMovies.Value,
                        SelectedYear.Value, SelectedRating.Value, MediaItemType.Movie, false);
                    MovieSearchResults.LoadMoreItemsInternalAsync().ConfigureAwait(false);
                    break;
            }
        }
    }
}
