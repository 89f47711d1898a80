/*
 * Backs the movies home screen in two parts: suggestion rows (personal recommendations,
 * release-month, anticipated, box office, trending, popular and genre rows, with ad placeholders
 * between them) and the user's own movies split into watchlist, collected, watched and to-rate
 * lists. LoadPopularAndTrendingMoviesAsync builds the suggestion rows under its own async lock. It
 * fills the recommendation row from the service right away and gives the other rows load functions
 * that share one cancellation token, which the next load cancels. InitAsync reads the local
 * movies, orders each list through SortList by its stored sort setting, then rebuilds the grouped
 * view and the page title. Handlers subscribed in the constructor either re-run InitAsync or patch
 * items in place, and Exit removes those subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MIROVIA.AsyncHelpers;
using MIROVIA.Common;
using MIROVIA.Core.DataManagement;
using MIROVIA.Core.ViewModels.MovieDetails;
using MIROVIA.DataAccess;
using MIROVIA.DataAccess.Infra;
using MIROVIA.DataAccess.Recommandations;
using MIROVIA.Domain;
using MIROVIA.Domain.Enums;
using MIROVIA.Enumerables;
using MIROVIA.Helpers.IOC;
using MIROVIA.i18n;
using MIROVIA.Core.Infra;
using MIROVIA.Core.Common;
using MIROVIA.Core.ViewModels.Home;
using System.Collections.ObjectModel;
using Plugin.Settings.Abstractions;
using Plugin.Settings;
using MIROVIA.DataAccess.Trending;
using MIROVIA.DataAccess.MovieInfoOnHomes;

namespace MIROVIA.Core.ViewModels.MoviesLists
{
    public class MoviesListsViewModel : BaseViewModel
    {
        /// <summary>
        /// Serializes LoadPopularAndTrendingMoviesAsync: a second call waits until the first has
        /// finished, so two builds never interleave their writes to PopularMovies and
        /// _cancellationTokenSource. It is separate from _initAsyncLock, so the suggestion rows and
        /// the personal lists can load at the same time.
        /// </summary>
        readonly AsyncLock _loadPopularAndTrendingMoviesAsyncLock = new AsyncLock();

        /// <summary>
        /// Cap on the recommendations shown in the first row. It is also the count the first
        /// service call must reach for its result to be used without a second call.
        /// </summary>
        const int HowMuchRecommendationToDisplay = 11;
        /// <summary>
        /// Loop target for the recommendation fetch. It is also the row size at or below which
        /// removing a suggestion triggers a fresh load.
        /// </summary>
        const int MinimumRecommendationToDisplay = 9;
        /// <summary>
        /// Size of the second and last recommendation request. Once askedRecommendations equals it,
        /// the loop accepts whatever comes back and stops.
        /// </summary>
        const int HowMuchToAskToTheApiTopNumber = 100;

        /// <summary>
        /// Rows of the suggestion screen, each a keyed list whose key is its MovieSuggestionGroup.
        /// Each successful load replaces it as a whole; the only in-place change is
        /// Mediator_MovieSuggestionRemoved taking items out of the first row.
        /// </summary>
        ObservableCollection<ObservableKeyedList<MovieSuggestionGroup, MovieSuggestion>> _popularMovies;
        public ObservableCollection<ObservableKeyedList<MovieSuggestionGroup, MovieSuggestion>> PopularMovies
        {
            get => _popularMovies;
            set => SetProperty(ref _popularMovies, value);
        }

        /// <summary>
        /// Set at the start of a suggestion load and cleared on success, then again in the finally
        /// block, so it drops even when the load returns early on cancellation or throws.
        /// </summary>
        bool _isLoadingSuggestions;
        public bool IsLoadingSuggestions
        {
            get => _isLoadingSuggestions;
            set => SetProperty(ref _isLoadingSuggestions, value);
        }

        /// <summary>
        /// Source of the token that every row's load function captures. A new load cancels the
        /// previous source, so rows of a replaced list stop fetching.
        /// </summary>
        CancellationTokenSource _cancellationTokenSource;

        /// <summary>
        /// Set only when a load fails while no earlier rows with content exist; a failed reload
        /// over visible rows leaves it false.
        /// </summary>
        bool _isLoadingSuggestionsInError;
        public bool IsLoadingSuggestionsInError
        {
            get => _isLoadingSuggestionsInError;
            set => SetProperty(ref _isLoadingSuggestionsInError, value);
        }

        /// <summary>
        /// True once any row holds at least one suggestion, and a null PopularMovies counts as not
        /// loaded. It is used both to skip cached reloads and to decide whether a failure shows as
        /// an error.
        /// </summary>
        public bool IsPopularMoviesLoaded
        {
            get
            {
                if (PopularMovies != null)
                    return PopularMovies.SelectMany(g => g).Any();
                return false;
            }
        }

        /// <summary>
        /// ignoreCache forces a rebuild even when rows exist. It is copied to every query as
        /// DisableReadFromCache, including the queries the row load functions run later.
        /// </summary>
        public async Task LoadPopularAndTrendingMoviesAsync(bool ignoreCache = false)
        {
            using (await _loadPopularAndTrendingMoviesAsyncLock.LockAsync())
            {
                // Checked inside the lock, so a caller that waited behind a finished load returns
                // here instead of building again.
                if (!ignoreCache && IsPopularMoviesLoaded)
                    return;

                IsLoadingSuggestionsInError = false;
                IsLoadingSuggestions = true;

                // Cancelling before replacing the source stops any row of the previous list still
                // fetching with the old token. The first call has no source yet, hence the null
                // check.
                _cancellationTokenSource?.Cancel();
                _cancellationTokenSource = new CancellationTokenSource();
                var token = _cancellationTokenSource.Token;

                try
                {
                    try
                    {
                        // Read once, so every ad placeholder decision in this build agrees even if
                        // the purchase state changes during the load.
                        bool isAdsRemovedBuyed = ServiceLocatorMirovia.InAppPurchaseManager.ShouldRemoveAds;

                        var wholeList = new ObservableCollection<ObservableKeyedList<MovieSuggestionGroup, MovieSuggestion>>();

                        var getMovieInfoOnHomeLocalQuery = new GetMovieInfoOnHomeLocalQuery();
                        // The user's local movies. They split recommendations into owned and not
                        // owned, and each queryable row receives them as MovieInfoOnHome.
                        var moviesInCollection = await getMovieInfoOnHomeLocalQuery.ExecuteAsync();

                        try
                        {
                            ////// Gestion des recommandations perso
                            var recomDisplayed = 0;
                            // The first request asks for 99 and the second for
                            // HowMuchToAskToTheApiTopNumber; the value reaching 100 is what marks
                            // the second pass.
                            var askedRecommendations = 99;
                            bool secondCall = false;
                            // The loop makes at most two passes. Example: if the 99-item call
                            // yields 15 movies not in the collection, 11 are kept, recomDisplayed
                            // becomes 11 and the loop ends. If it yields 7, nothing is added and
                            // the next pass asks for 100. That pass sets secondCall and shows its
                            // result whatever its size, then break stops the loop.
                            while (recomDisplayed < MinimumRecommendationToDisplay)
                            {
                                if (askedRecommendations == HowMuchToAskToTheApiTopNumber)
                                {
                                    secondCall = true;
                                }
                                var recommandationsResultQuery = new GetMovieRecommendationsQuery(true, askedRecommendations)
                                {
                                    DisableReadFromCache = ignoreCache
                                };
                                // Duplicates the service returns are dropped with
                                // MovieInfoEqualityComparer before counting, so one movie cannot
                                // fill two places in the row.
                                var resultsFromWs = (await recommandationsResultQuery.ExecuteAsync(token)).Distinct(MovieInfoEqualityComparer.Instance).ToList();

                                // Split on Id against the local collection. Owned movies go to the
                                // hide request; the rest, capped at
                                // HowMuchRecommendationToDisplay, are the candidates to display.
                                var inCollection = resultsFromWs.Where(rs => moviesInCollection.Any(i => i.Id == rs.Id)).ToList();
                                var notInCollection = resultsFromWs.Where(rs => moviesInCollection.All(i => i.Id != rs.Id)).Take(HowMuchRecommendationToDisplay).ToList();

                                // Not awaited: hiding runs in the background, one request every
                                // two seconds, while this load continues. Its failures are
                                // recorded there and never reach this method.
                                TaskUtilities.FireAndForgetSafeAsync(ExcludeAlreadyInCollectionFromRecommendationsForeverAsync(inCollection));

                                // The first pass is accepted only with a full row of 11. The
                                // second pass is accepted even with fewer candidates, or none.
                                if (notInCollection.Count >= HowMuchRecommendationToDisplay || secondCall)
                                {
                                    recomDisplayed = notInCollection.Count;
                                    var recommendations = new ObservableKeyedList<MovieSuggestionGroup, MovieSuggestion>(new MovieSuggestionGroup(Translations.Home_Code_Popular_Recommandations), notInCollection.Select(s => new MovieSuggestion(s, true, false)
                                    {
                                        IsARecommendation = true
                                    }));
                                    // Appends one extra suggestion, built with true, after the
                                    // recommendations. It counts in the row's Count, which
                                    // Mediator_MovieSuggestionRemoved compares with
                                    // MinimumRecommendationToDisplay.
                                    recommendations.Add(new MovieSuggestion(true));
                                    var recommendationsToAdd = recommendations;
                                    wholeList.Add(recommendationsToAdd);

                                    // An advertising row with an empty title follows the
                                    // recommendations unless ads were removed.
                                    if (recommendationsToAdd.Any() && !isAdsRemovedBuyed)
                                        wholeList.Add(new ObservableKeyedList<MovieSuggestionGroup, MovieSuggestion>(new MovieSuggestionGroup(String.Empty, isAdvertising: true)));
                                }

                                // The next pass, if any, asks for 100 and so becomes the final
                                // one.
                                askedRecommendations = HowMuchToAskToTheApiTopNumber;

                                if (secondCall)
                                    break;
                            }
                        }
                        catch (Exception e)
                        {
                            // A failure anywhere in the recommendation fetch is only written out
                            // when a debugger is attached. The load goes on without that row, so
                            // it does not count as a load error.
                            e.WriteLineIfDebuggerAttached();
                        }

                        // Stops without touching PopularMovies if this load's token was cancelled;
                        // the finally block still clears IsLoadingSuggestions.
                        if (token.IsCancellationRequested)
                            return;

                        // The title uses the current month name in the current culture,
                        // upper-cased. Nothing is fetched now: the query runs only when
                        // LoadFunction is invoked, using the token captured above.
                        var monthForThisMonth = new MovieSuggestionGroup(string.Format(Translations.Home_Code_Popular_MoviesReleasedThisMonthFormat, DateTime.Now.ToString("MMMM").ToUpper()), isQueryable: true)
                        {
                            LoadFunction = () =>
                            {
                                var query = new GetMovieReleasedThisMonthQuery(true)
                                {
                                    DisableReadFromCache = ignoreCache
                                };
                                return query.ExecuteAsync(token);
                            },
                            MovieInfoOnHome = moviesInCollection
                        };

                        // The list takes the group as its key, so the group is created first and
                        // linked back to its list through RelatedList afterwards. Each queryable
                        // row below repeats this pattern.
                        var monthForThisMonthSuggestionList = new ObservableKeyedList<MovieSuggestionGroup, MovieSuggestion>(monthForThisMonth);
                        monthForThisMonth.RelatedList = monthForThisMonthSuggestionList;
                        wholeList.Add(monthForThisMonthSuggestionList);


                        // AddMonths(1) rolls across the year, so in December this row is titled
                        // with January.
                        var monthForNextMonth = new MovieSuggestionGroup(string.Format(Translations.Home_Code_Popular_MoviesReleasedThisMonthFormat, DateTime.Now.AddMonths(1).ToString("MMMM").ToUpper()), isQueryable: true)
                        {
                            LoadFunction = () =>
                            {
                                // The arguments (true, 1) select next month, compared with the
                                // (true) query used for this month.
                                var query = new GetMovieReleasedThisMonthQuery(true, 1)
                                {
                                    DisableReadFromCache = ignoreCache
                                };
                                return query.ExecuteAsync(token);
                            },
                            MovieInfoOnHome = moviesInCollection
                        };

                        var monthForNextMonthSuggestionList = new ObservableKeyedList<MovieSuggestionGroup, MovieSuggestion>(monthForNextMonth);
                        monthForNextMonth.RelatedList = monthForNextMonthSuggestionList;
                        wholeList.Add(monthForNextMonthSuggestionList);


                        var anticipated = new MovieSuggestionGroup(Translations.Home_Code_Popular_Anticipated, isQueryable: true)
                        {
                            LoadFunction = async () =>
                            {
                                var query = new GetAnticipatedMoviesQuery(true)
                                {
                                    DisableReadFromCache = ignoreCache
                                };
                                var topGenreResultPage = await query.ExecuteAsync(token);
                                // Anticipated, box office and popular results come as pages and
                                // are unwrapped to MovieResults. The month and trending lambdas
                                // return their query result directly.
                                return topGenreResultPage.MovieResults;
                            },
                            MovieInfoOnHome = moviesInCollection
                        };

                        var anticipatedSuggestionList = new ObservableKeyedList<MovieSuggestionGroup, MovieSuggestion>(anticipated);
                        anticipated.RelatedList = anticipatedSuggestionList;
                        wholeList.Add(anticipatedSuggestionList);


                        var box = new MovieSuggestionGroup("US BOX OFFICE", isQueryable: true)
                        {
                            LoadFunction = async () =>
                            {
                                var query = new GetBoxOfficedMoviesQuery(true)
                                {
                                    DisableReadFromCache = ignoreCache
                                };
                                var topGenreResultPage = await query.ExecuteAsync(token);
                                return topGenreResultPage.MovieResults;
                            },
                            MovieInfoOnHome = moviesInCollection
                        };

                        var boxSuggestionList = new ObservableKeyedList<MovieSuggestionGroup, MovieSuggestion>(box);
                        box.RelatedList = boxSuggestionList;
                        wholeList.Add(boxSuggestionList);


                        // Ad placeholder between the box office and trending rows, unless ads were
                        // removed.
                        if (!isAdsRemovedBuyed)
                            wholeList.Add(new ObservableKeyedList<MovieSuggestionGroup, MovieSuggestion>(new MovieSuggestionGroup(String.Empty, isAdvertising: true)));


                        var trending = new MovieSuggestionGroup(Translations.Home_Code_Popular_MovieTrending, isQueryable: true)
                        {
                            LoadFunction = () =>
                            {
                                var query = new GetTrendingMoviesQuery(true, "")
                                {
                                    DisableReadFromCache = ignoreCache
                                };
                                return query.ExecuteAsync(token);
                            },
                            MovieInfoOnHome = moviesInCollection
                        };

                        var trendingSuggestionList = new ObservableKeyedList<MovieSuggestionGroup, MovieSuggestion>(trending);
                        trending.RelatedList = trendingSuggestionList;
                        wholeList.Add(trendingSuggestionList);


                        var popular = new MovieSuggestionGroup(Translations.Home_Code_Popular_MoviePopular, isQueryable: true)
                        {
                            LoadFunction = async () =>
                            {
                                var query = new GetPopularMoviesQuery(true, GetPopularMoviesQuery.TodayDefaultyear)
                                {
                                    DisableReadFromCache = ignoreCache
                                };
                                var topGenreResultPage = await query.ExecuteAsync(token);
                                return topGenreResultPage.MovieResults;
                            },
                            MovieInfoOnHome = moviesInCollection
                        };

                        var popularSuggestionList = new ObservableKeyedList<MovieSuggestionGroup, MovieSuggestion>(popular);
                        popular.RelatedList = popularSuggestionList;
                        wholeList.Add(popularSuggestionList);

                        if (!isAdsRemovedBuyed)
                            wholeList.Add(new ObservableKeyedList<MovieSuggestionGroup, MovieSuggestion>(new MovieSuggestionGroup(String.Empty, isAdvertising: true)));

                        // Keys of the genre rows. Each is passed to MovieSuggestionGroup as the
                        // genre value and upper-cased for the title, so the order here is the
                        // display order.
                        var genreValues = new List<string>()
                        {
                            "comedy", "drama", "crime", "horror", "family", "mystery", "fantasy", "action", "science-fiction", "animation", "anime"
                        };

                        // Second cancellation check, before the genre rows are added.
                        if (token.IsCancellationRequested)
                            return;

                        // With 11 genres, placeholders follow indices 0, 2, 4, 6, 8 and 10. That
                        // gives six ad rows: after comedy, crime, family, fantasy, science-fiction
                        // and anime.
                        for (var i = 0; i < genreValues.Count; i++)
                        {
                            var g = genreValues[i];

                            // Genre rows use the constructor that takes the token, the genre value
                            // and the local collection, instead of a LoadFunction set here.
                            var genre = new MovieSuggestionGroup(g.ToUpper(), token, g, moviesInCollection);
                            var genreSuggestionList = new ObservableKeyedList<MovieSuggestionGroup, MovieSuggestion>(genre);
                            genre.RelatedList = genreSuggestionList;
                            wholeList.Add(genreSuggestionList);

                            if (!isAdsRemovedBuyed && i % 2 == 0)
                                wholeList.Add(new ObservableKeyedList<MovieSuggestionGroup, MovieSuggestion>(new MovieSuggestionGroup(String.Empty, isAdvertising: true)));

                        }

                        // Assigned once, after every row is built, so bindings see a single change
                        // and a failure above leaves the previous rows in place.
                        PopularMovies = wholeList;

                        IsLoadingSuggestions = false;
                    }
                    catch (Exception e)
                    {
                        // Earlier rows, if any, stay visible; the error state is raised only when
                        // there is nothing to show.
                        if (!IsPopularMoviesLoaded)
                            IsLoadingSuggestionsInError = true;
                        ErrorManagementService.RecordExceptionForAnalytic(e, nameof(MoviesListsViewModel), nameof(LoadPopularAndTrendingMoviesAsync));
                    }
                }
                finally
                {
                    IsLoadingSuggestions = false;
                }
            }
        }

        #region Cards made with Playground

        /// <summary>
        /// Initial title until InitAsync sets the count-based one.
        /// </summary>
        string _PageTitle = Translations.Home_UserMenu_Movies.ToLower().Capitalize();
        public string PageTitle
        {
            get => _PageTitle;
            set => SetProperty(ref _PageTitle, value);
        }

        /// <summary>
        /// Raises change notifications for the four lists without replacing them, so bindings
        /// re-read the current collections.
        /// </summary>
        public void SimulateMoviesChange()
        {
            RaisePropertyChanged(nameof(WatchedMovies));
            RaisePropertyChanged(nameof(NotRatedMovies));
            RaisePropertyChanged(nameof(WatchlistedMovies));
            RaisePropertyChanged(nameof(CollectedMovies));
        }

        /// <summary>
        /// Serializes InitAsync: each event-driven reload queues behind the one in progress instead
        /// of running alongside it.
        /// </summary>
        readonly AsyncLock _initAsyncLock = new AsyncLock();

        /// <summary>
        /// IsLoading starts true and is cleared only in InitAsync's finally block, so the page
        /// shows loading until the first InitAsync ends.
        /// </summary>
        public MoviesListsViewModel()
        {
            IsLoading = true;

            SynchronisationService.MovieImageSynchronized += SynchronisationService_MovieImageSynchronized;
            SynchronisationService.SynchronisationEnded += SynchronisationService_SynchronisationEnded;

            MovieManagementService.MovieCollected += MovieManagementService_MovieStatusUpdated;
            MovieManagementService.MovieUnCollected += MovieManagementService_MovieStatusUpdated;
            MovieManagementService.MovieUnWatched += MovieManagementService_MovieStatusUpdated;
            MovieManagementService.MovieWatched += MovieManagementService_MovieStatusUpdated;
            MovieManagementService.MovieWatchlisted += MovieManagementService_MovieStatusUpdated;
            MovieManagementService.MovieUnWatchlisted += MovieManagementService_MovieStatusUpdated;

            // The recommendation service is reached through a shared instance. Removing the
            // handlers first leaves exactly one subscription per handler for this object.
            PersonalRecommendationsManagementService.Instance.PersonalRecommendationAdded -= OnPersonalRecommendationAdded;
            PersonalRecommendationsManagementService.Instance.PersonalRecommendationRemoved -= OnPersonalRecommendationRemoved;

            PersonalRecommendationsManagementService.Instance.PersonalRecommendationAdded += OnPersonalRecommendationAdded;
            PersonalRecommendationsManagementService.Instance.PersonalRecommendationRemoved += OnPersonalRecommendationRemoved;

            // Every subscription made here is removed in Exit. Until then, these publishers hold
            // this view model and its handlers keep running for as long as the publishers live.
            Mediator.MediaElementRated += Mediator_MediaElementRated;
            Mediator.MovieSuggestionRemoved += Mediator_MovieSuggestionRemoved;
        }

        /// <summary>
        /// None of these handlers awaits its work. InitAsync(true) forces a full reload of the
        /// personal lists, queued on _initAsyncLock.
        /// </summary>
        void Mediator_MediaElementRated(object sender, string elementId)
        {
            TaskUtilities.FireAndForgetSafeAsync(ManageMediaElementRatedAsync(elementId));
        }

        void SynchronisationService_SynchronisationEnded(object sender, bool e)
        {
            TaskUtilities.FireAndForgetSafeAsync(InitAsync(true));
        }

        void MovieManagementService_MovieStatusUpdated(object sender, MovieManagementEventArgs e)
        {
            TaskUtilities.FireAndForgetSafeAsync(InitAsync(true));
        }

        /// <summary>
        /// A null array carries no list of changed movies, so everything is reloaded; otherwise
        /// only the listed movies get fresh data.
        /// </summary>
        void SynchronisationService_MovieImageSynchronized(object sender, MovieInfoOnHome[] movies)
        {
            if (movies == null)
            {
                TaskUtilities.FireAndForgetSafeAsync(InitAsync(true));
                return;
            }
            TaskUtilities.FireAndForgetSafeAsync(RefreshImagesForMoviesAsync(movies));
        }

        /// <summary>
        /// The four lists are replaced with new collections by SortList on each InitAsync that
        /// loads. ManageMediaElementRatedAsync is the only code here that edits one of them,
        /// NotRatedMovies, in place.
        /// </summary>
        public ObservableCollection<MovieInListViewModel> CollectedMovies
        {
            get => _collectedMovies;
            set => SetProperty(ref _collectedMovies, value);
        }
        ObservableCollection<MovieInListViewModel> _collectedMovies;
        public ObservableCollection<MovieInListViewModel> WatchedMovies
        {
            get => _watchedMovies;
            set => SetProperty(ref _watchedMovies, value);
        }
        ObservableCollection<MovieInListViewModel> _watchedMovies;
        public ObservableCollection<MovieInListViewModel> WatchlistedMovies
        {
            get => _watchlistedMovies;
            set => SetProperty(ref _watchlistedMovies, value);
        }
        ObservableCollection<MovieInListViewModel> _watchlistedMovies;
        public ObservableCollection<MovieInListViewModel> NotRatedMovies
        {
            get => _notRatedMovies;
            set => SetProperty(ref _notRatedMovies, value);
        }
        ObservableCollection<MovieInListViewModel> _notRatedMovies;
        /// <summary>
        /// Every local movie, wrapped once and ordered by TitleForSort. The filtered lists share
        /// these same item objects, so a change made through AllMovies, as by the recommendation
        /// handlers, shows in every list holding that movie.
        /// </summary>
        public List<MovieInListViewModel> AllMovies { get; private set; }

        /// <summary>
        /// True until a load has found at least one movie.
        /// </summary>
        public bool IsEmpty => AllMovies == null || !AllMovies.Any();

        Dictionary<HomeMovieGroup, ObservableCollection<MovieInListViewModel>> _allMoviesGrouped;
        /// <summary>
        /// The movies of the home screen, by group: the movies still to watch (watchlisted or
        /// collected, not watched), then the watched ones, then the watched ones to rate. A group
        /// without movies is left out.
        /// </summary>
        public Dictionary<HomeMovieGroup, ObservableCollection<MovieInListViewModel>> AllMoviesGrouped
        {
            get => _allMoviesGrouped;
            set => SetProperty(ref _allMoviesGrouped, value);
        }

        void BuildAllMoviesGrouped()
        {
            // Each part keeps the order of its own list; a collected movie that is also
            // watchlisted comes once, with the watchlist.
            var toWatch = (WatchlistedMovies ?? Enumerable.Empty<MovieInListViewModel>()).Where(m => !m.IsWatched)
                .Concat((CollectedMovies ?? Enumerable.Empty<MovieInListViewModel>()).Where(m => !m.IsWatched && !m.IsWatchlisted));

            // The to-watch group is a new collection, but the watched and to-rate groups are the
            // WatchedMovies and NotRatedMovies instances themselves. Later removals from
            // NotRatedMovies therefore also show in the to-rate group.
            var groups = new List<KeyValuePair<HomeMovieGroup, ObservableCollection<MovieInListViewModel>>>
            {
                new(new HomeMovieGroup(Translations.MoviesLists_PanelHeader_Watchlist + " / " + Translations.MoviesLists_PanelHeader_Collected, MovieStartupPage.collectionAndWatchList), new ObservableCollection<MovieInListViewModel>(toWatch)),
                new(new HomeMovieGroup(Translations.MoviesLists_PanelHeader_Watched, MovieStartupPage.Watched), WatchedMovies),
                new(new HomeMovieGroup(Translations.MoviesLists_PanelHeader_MoviesToRate, MovieStartupPage.ToRate), NotRatedMovies),
            };

            // Null or empty groups are dropped, so the dictionary holds from zero to three
            // entries.
            AllMoviesGrouped = groups.Where(g => g.Value != null && g.Value.Any()).ToDictionary(g => g.Key, g => g.Value);
        }

        public async Task InitAsync(bool reload = false)
        {
            using (await _initAsyncLock.LockAsync())
            {
                try
                {
                    // Runs when a reload is requested or nothing has loaded yet. A plain
                    // InitAsync() after a successful load changes nothing except clearing
                    // IsLoading.
                    if (!(!reload && AllMovies != null))
                    {
                        var getMovieInfoOnHomeLocalQuery = new GetMovieInfoOnHomeLocalQuery();
                        var movieInfoOnHomes = await getMovieInfoOnHomeLocalQuery.ExecuteAsync();

                        // Reads all local movies in one query and wraps each in a
                        // MovieInListViewModel; the per-list filters below work on this single
                        // result.
                        AllMovies = movieInfoOnHomes.Select(mi => new MovieInListViewModel(mi)).OrderBy(m => m.MovieInfo.TitleForSort).ToList();

                        //store in var because database can change in the thread
                        var allMoviesForThisRun = AllMovies;

                        // SortList is called for every enum value except None, and values it has
                        // no filter for return unchanged. BuildAllMoviesGrouped must come after,
                        // because it reads the lists this loop sets.
                        foreach (var startupPage in ((MovieStartupPage[])Enum.GetValues(typeof(MovieStartupPage))).Where(v => v != MovieStartupPage.None))
                        {
                            SortList(startupPage, allMoviesForThisRun);
                        }
                        BuildAllMoviesGrouped();
                        // The plural text is used only above one movie; zero and one both use the
                        // single form.
                        PageTitle = string.Format(allMoviesForThisRun.Count > 1
                           ? Translations.Home_MoviesListsPageTitlePlural
                           : Translations.Home_MoviesListsPageTitleSingle, allMoviesForThisRun.Count);
                    }
                }
                catch (Exception e)
                {
                    // On failure the previous lists stay, the error is recorded and a toast is
                    // started without waiting for it.
                    ErrorManagementService.RecordExceptionForAnalytic(e, nameof(MoviesListsViewModel), nameof(InitAsync));

                    TaskUtilities.FireAndForgetSafeAsync(ServiceLocatorMirovia.MessageService.DisplayErrorToastAsync());
                }
                finally
                {
                    IsLoading = false;
                }
            }
        }

        /// <summary>
        /// Filters the movies for one list, orders them by the setting stored for that list and
        /// replaces the matching property. A value with no filter, such as collectionAndWatchList,
        /// or a sort option not handled here, leaves the property unchanged.
        /// </summary>
        void SortList(MovieStartupPage startupPage, List<MovieInListViewModel> allMovies)
        {
            IEnumerable<MovieInListViewModel> startupMovies = null;

            switch (startupPage)
            {
                case MovieStartupPage.Watchlist:
                    startupMovies = allMovies.Where(m => m.IsWatchlisted);
                    break;

                case MovieStartupPage.Collected:
                    startupMovies = allMovies.Where(m => m.IsCollected);
                    break;

                case MovieStartupPage.Watched:
                    startupMovies = allMovies.Where(m => m.IsWatched);
                    break;

                case MovieStartupPage.ToRate:
                    // ToRate feeds NotRatedMovies: watched movies that have no rating.
                    startupMovies = allMovies.Where(m => m.IsWatched && !m.IsRated);
                    break;

                default:
                    break;
            }

            if (startupMovies == null)
                return;

            List<MovieInListViewModel> sortedList = null;

            // The sort setting is read per list, so each list can keep its own order.
            switch (LocalSettingsService.Instance.MovieSortFor(startupPage))
            {
                case MovieSortOption.Alphabetic:
                    sortedList = startupMovies.OrderBy(m => m.MovieInfo.TitleForSort).ToList();
                    break;
                case MovieSortOption.AlphabeticReverse:
                    sortedList = startupMovies.OrderByDescending(m => m.MovieInfo.TitleForSort).ToList();
                    break;
                case MovieSortOption.LastActionTime: //action time
                    // LastActionTime puts the oldest action first; the reverse option puts the
                    // newest first.
                    sortedList = startupMovies.OrderBy(m => m.MovieInfo.LastActionDate).ToList();
                    break;
                case MovieSortOption.LastActionTimeReverse: //action time reverse
                    sortedList = startupMovies.OrderByDescending(m => m.MovieInfo.LastActionDate).ToList();
                    break;
                case MovieSortOption.ReleaseDate: //date
                    // In both date orders, movies with a ReleasedAt value come first and those
                    // without one stay at the end. ReleasedAt itself is compared as a string.
                    sortedList = startupMovies.OrderByDescending(m => !String.IsNullOrEmpty(m.MovieInfo.ReleasedAt)).ThenBy(m => m.MovieInfo.ReleasedAt).ToList();
                    break;
                case MovieSortOption.ReleaseDateReverse: //date reverse
                    sortedList = startupMovies.OrderByDescending(m => !String.IsNullOrEmpty(m.MovieInfo.ReleasedAt)).ThenByDescending(m => m.MovieInfo.ReleasedAt).ToList();
                    break;
                default:
                    break;
            }

            if (sortedList == null)
                return;

            switch (startupPage)
            {
                case MovieStartupPage.Watchlist:
                    WatchlistedMovies = new ObservableCollection<MovieInListViewModel>(sortedList);
                    break;

                case MovieStartupPage.Collected:
                    CollectedMovies = new ObservableCollection<MovieInListViewModel>(sortedList);
                    break;

                case MovieStartupPage.Watched:
                    WatchedMovies = new ObservableCollection<MovieInListViewModel>(sortedList);
                    break;

                case MovieStartupPage.ToRate:
                    NotRatedMovies = new ObservableCollection<MovieInListViewModel>(sortedList);
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Reads the local rows again and swaps MovieInfo on the in-memory items whose Id appears
        /// in movies. Ids missing on either side are skipped, and the lists are not rebuilt.
        /// </summary>
        async Task RefreshImagesForMoviesAsync(MovieInfoOnHome[] movies)
        {
            var getMovieInfoOnHomeLocalQuery = new GetMovieInfoOnHomeLocalQuery();
            var movieInfoOnHomes = await getMovieInfoOnHomeLocalQuery.ExecuteAsync();
            if (AllMovies is null)
                return;
            foreach (var movie in movies)
            {
                var savedMovie = movieInfoOnHomes.FirstOrDefault(i => i.Id == movie.Id);
                if (savedMovie is null)
                    continue;
                var movieToModifyImage = AllMovies.FirstOrDefault(i => i.MovieInfo.Id == movie.Id);
                if (movieToModifyImage is null)
                    continue;
                movieToModifyImage.MovieInfo = savedMovie;
            }
        }

        /// <summary>
        /// Only NotRatedMovies changes: a rated movie leaves that list in place, and leaves the
        /// to-rate group too, since the group shares that collection. Other lists catch up on the
        /// next InitAsync.
        /// </summary>
        async Task ManageMediaElementRatedAsync(string elementId)
        {
            // Is there a corresponding movie in DB?
            var getMovieInfoOnHomeLocalQuery = new GetMovieInfoOnHomeLocalQuery();
            var movieInfoOnHomes = await getMovieInfoOnHomeLocalQuery.ExecuteAsync();
            if (movieInfoOnHomes.FirstOrDefault(i => i.Id == elementId) is null)
                return;

            // Is there a corresponding movie in memory?
            if (AllMovies.FirstOrDefault(i => i.MovieInfo.Id == elementId) is null)
                return;

            // The movie is present in NotRatedMovies?
            var toRemove = NotRatedMovies.FirstOrDefault(i => i.MovieInfo.Id == elementId);
            if (toRemove is null)
                return;

            // Remove the movie from NotRatedMovies
            NotRatedMovies.Remove(toRemove);
        }

        /// <summary>
        /// Shows the six sort labels, stores the chosen option for startupPage and reloads the
        /// lists so the new order takes effect.
        /// </summary>
        public async Task ChangeSortAsync(MovieStartupPage startupPage)
        {
            var result = await ServiceLocatorMirovia.MessageService.OpenChooserAsync(Translations.MoviesLists_SortChoice_Title, String.Empty, new[]
            {
                Translations.MoviesLists_SortChoice_SortOption_Alphabetic,
                Translations.MoviesLists_SortChoice_SortOption_AlphabeticReverse,
                Translations.MoviesLists_SortChoice_SortOption_ActionTime,
                Translations.MoviesLists_SortChoice_SortOption_ActionTimeReverse,
                Translations.MoviesLists_SortChoice_SortOption_ReleaseDate,
                Translations.MoviesLists_SortChoice_SortOption_ReleaseDateReverse,
            });

            // A null reply means the chooser was dismissed, and nothing happens. The reply is
            // matched case-insensitively against the same translated labels; text matching none
            // stores nothing but still reloads.
            if (result == null)
                return;

            if (result.Equals(Translations.MoviesLists_SortChoice_SortOption_Alphabetic, StringComparison.OrdinalIgnoreCase))
            {
                LocalSettingsService.Instance.SetMovieSortFor(startupPage, MovieSortOption.Alphabetic);
            }
            else if (result.Equals(Translations.MoviesLists_SortChoice_SortOption_AlphabeticReverse, StringComparison.OrdinalIgnoreCase))
            {
                LocalSettingsService.Instance.SetMovieSortFor(startupPage, MovieSortOption.AlphabeticReverse);
            }
            else if (result.Equals(Translations.MoviesLists_SortChoice_SortOption_ActionTime, StringComparison.OrdinalIgnoreCase))
            {
                LocalSettingsService.Instance.SetMovieSortFor(startupPage, MovieSortOption.LastActionTime);
            }
            else if (result.Equals(Translations.MoviesLists_SortChoice_SortOption_ActionTimeReverse, StringComparison.OrdinalIgnoreCase))
            {
                LocalSettingsService.Instance.SetMovieSortFor(startupPage, MovieSortOption.LastActionTimeReverse);
            }
            else if (result.Equals(Translations.MoviesLists_SortChoice_SortOption_ReleaseDate, StringComparison.OrdinalIgnoreCase))
            {
                LocalSettingsService.Instance.SetMovieSortFor(startupPage, MovieSortOption.ReleaseDate);
            }
            else if (result.Equals(Translations.MoviesLists_SortChoice_SortOption_ReleaseDateReverse, StringComparison.OrdinalIgnoreCase))
            {
                LocalSettingsService.Instance.SetMovieSortFor(startupPage, MovieSortOption.ReleaseDateReverse);
            }

            TaskUtilities.FireAndForgetSafeAsync(InitAsync(true));
        }

        /// <summary>
        /// Marks only the first in-memory movie with this id and stops. A null AllMovies, before
        /// the first InitAsync, is ignored.
        /// </summary>
        void OnPersonalRecommendationAdded(object sender, string id)
        {
            if (AllMovies is null)
                return;
            foreach (var movie in AllMovies)
            {
                // An item with a null MovieInfo yields a null id, so it is skipped unless id is
                // itself null; the next check skips it in that case.
                if (movie?.MovieInfo?.Id != id)
                    continue;
                if (movie?.MovieInfo is null)
                    continue;
                movie.IsRecommended = true;
                break;
            }
        }

        /// <summary>
        /// Same walk as OnPersonalRecommendationAdded, but it clears IsRecommended.
        /// </summary>
        void OnPersonalRecommendationRemoved(object sender, string id)
        {
            if (AllMovies is null)
                return;
            foreach (var movie in AllMovies)
            {
                if (movie?.MovieInfo?.Id != id)
                    continue;
                if (movie?.MovieInfo is null)
                    continue;
                movie.IsRecommended = false;
                break;
            }
        }

        /// <summary>
        /// Acts only when the first row is the recommendation row, recognized by comparing its key
        /// with the recommendations title.
        /// </summary>
        void Mediator_MovieSuggestionRemoved(object sender, string movieId)
        {
            // Read into a local once, so a load replacing PopularMovies meanwhile cannot mix two
            // lists in this handler.
            var popularMovies = PopularMovies;
            if (popularMovies is null || !popularMovies.Any())
                return;
            if (popularMovies[0].Key.Key != Translations.Home_Code_Popular_Recommandations)
                return;
            var item = popularMovies[0].FirstOrDefault(s => s.Id == movieId);
            if (item != null)
                popularMovies[0].Remove(item);

            // Count includes the trailing item added by the load, so a row of 11 recommendations
            // holds 12 and the third removal brings it to 9. That triggers a reload that skips the
            // cache, and it happens even when movieId was not found.
            if (popularMovies[0].Count <= MinimumRecommendationToDisplay)
                TaskUtilities.FireAndForgetSafeAsync(LoadPopularAndTrendingMoviesAsync(true));
        }

        /// <summary>
        /// Runs on the thread pool and hides each owned movie from future recommendations, one
        /// after another, pausing two seconds after each: five movies take at least ten seconds.
        /// The first failing request ends the loop and is recorded, while analytics failures are
        /// ignored so hiding still proceeds.
        /// </summary>
        async Task ExcludeAlreadyInCollectionFromRecommendationsForeverAsync(List<MovieInfo> inCollection)
        {
            await Task.Run(async () =>
            {
                try
                {
                    try
                    {
                        ServiceLocatorMirovia.AnalyticsService.SendAction("auto-action", nameof(ExcludeAlreadyInCollectionFromRecommendationsForeverAsync));
                    }
                    catch (Exception)
                    {
                        //Ignore
                    }
                    foreach (var notMyMovie in inCollection)
                    {
                        var query = new HideRecommendationQuery(notMyMovie.Id, MediaItemType.Movie);
                        await query.ExecuteAsync();
                        await Task.Delay(TimeSpan.FromSeconds(2)); // Delay to not kill wifi
                    }
                }
                catch (Exception e)
                {
                    ErrorManagementService.RecordExceptionForAnalytic(e, nameof(MoviesListsViewModel), nameof(ExcludeAlreadyInCollectionFromRecommendationsForeverAsync));
                }
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Undoes every subscription made in the constructor; call it once the view model is no
        /// longer used.
        /// </summary>
        public void Exit()
        {
            SynchronisationService.MovieImageSynchronized -= SynchronisationService_MovieImageSynchronized;
            SynchronisationService.SynchronisationEnded -= SynchronisationService_SynchronisationEnded;

            MovieManagementService.MovieCollected -= MovieManagementService_MovieStatusUpdated;
            MovieManagementService.MovieUnCollected -= MovieManagementService_MovieStatusUpdated;
            MovieManagementService.MovieUnWatched -= MovieManagementService_MovieStatusUpdated;
            MovieManagementService.MovieWatched -= MovieManagementService_MovieStatusUpdated;
            MovieManagementService.MovieWatchlisted -= MovieManagementService_MovieStatusUpdated;
            MovieManagementService.MovieUnWatchlisted -= MovieManagementService_MovieStatusUpdated;

            Mediator.MediaElementRated -= Mediator_MediaElementRated;
            Mediator.MovieSuggestionRemoved -= Mediator_MovieSuggestionRemoved;
            PersonalRecommendationsManagementService.Instance.PersonalRecommendationAdded -= OnPersonalRecommendationAdded;
            PersonalRecommendationsManagementService.Instance.PersonalRecommendationRemoved -= OnPersonalRecommendationRemoved;
        }
        #endregion
    }
}
