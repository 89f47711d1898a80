/*
 * Drives the movie details page. Navigation resets all state from the context, resolving a TMDB id
 * into a movie id first if needed. InitAsync then loads the movie info, starts fire-and-forget
 * loads for the images, stored status, rating, cast, similar movies and comments, and finally
 * reloads the translated texts. MovieId is the shared key: each loader captures the id it started
 * with and drops its result if MovieId has changed in the meantime. Async locks keep init, the
 * status computation and the similar-movies load from overlapping. Service and mediator events are
 * subscribed on forward navigation and removed on back navigation, and they update status, rating
 * and recommendation only for the current movie.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Settings;
using MIROVIA.AsyncHelpers;
using MIROVIA.Common;
using MIROVIA.Core.Common;
using MIROVIA.Core.DataManagement;
using MIROVIA.Core.Infra;
using MIROVIA.Core.ViewModels.ShowDetails;
using MIROVIA.DataAccess;
using MIROVIA.DataAccess.MovieInfoOnHomes;
using MIROVIA.DataAccess.Ratings;
using MIROVIA.DataAccess.Related;
using MIROVIA.DataAccess.Search;
using MIROVIA.Domain;
using MIROVIA.Domain.Enums;
using MIROVIA.Helpers;
using MIROVIA.Helpers.IOC;
using MIROVIA.i18n;
using MIROVIA.MVVM.NavigationFramework;

namespace MIROVIA.Core.ViewModels.MovieDetails
{
    public class MovieDetailsViewModel : BaseViewModel, IMovieInfoHolder
    {
        #region props

        #region Movie comments

        /// <summary>
        /// Made by LoadMovieComments and cleared by ResetViewModel, so each movie gets its own data
        /// source.
        /// </summary>
        private MovieCommentsDatasource _movieComments;
        public MovieCommentsDatasource MovieComments
        {
            get { return _movieComments; }
            private set { SetProperty(ref _movieComments, value); }
        }

        /// <summary>
        /// The data source is created once per movie. Later calls reuse it, and reload it when
        /// asked or when its last load failed.
        /// </summary>
        public void LoadMovieComments(bool reload = false)
        {
            if (MovieComments != null)
            {
                // A failed data source is retried even when no reload was asked for, but not while
                // it is still loading.
                if (MovieComments.IsInError && !MovieComments.IsLoading)
                {
                    reload = true;
                }

                if (reload)
                {
                    // A reload asks the existing data source to load more items; no new data
                    // source is built.
                    TaskUtilities.FireAndForgetSafeAsync(MovieComments.LoadMoreItemsAsync());
                }

                return;
            }

            // While the id is empty, as during a TMDB id lookup, no data source is made, and a
            // later call creates it.
            if (string.IsNullOrEmpty(MovieId))
            {
                return;
            }

            MovieComments = new MovieCommentsDatasource(MovieId);
        }

        #endregion

        #region Cast

        private bool _isLoadingCast;
        /// <summary>
        /// Set while a cast load is running, so LoadCastAsync does not start a second load
        /// alongside it.
        /// </summary>
        public bool IsLoadingCast
        {
            get { return _isLoadingCast; }
            set { SetProperty(ref _isLoadingCast, value); }
        }

        private List<CastToDisplay> _cast;
        public List<CastToDisplay> Cast
        {
            get { return _cast; }
            set { SetProperty(ref _cast, value); }
        }

        private List<CastToDisplay> _crew;
        public List<CastToDisplay> Crew
        {
            get { return _crew; }
            set { SetProperty(ref _crew, value); }
        }

        private CastToDisplay[] _directors;
        public CastToDisplay[] Directors
        {
            get { return _directors; }
            set { SetProperty(ref _directors, value); }
        }

        private async Task LoadCastAsync(MovieInfo movieInfo, CancellationToken cancellationToken)
        {
            // A second call made while a load is running simply returns.
            if (IsLoadingCast)
            {
                return;
            }

            // Cast already loaded for this movie is kept and not fetched again.
            if (Cast != null && Cast.Any())
            {
                return;
            }

            try
            {
                IsLoadingCast = true;

                // Asks for the people by both the trakt id and the TMDB id; the cancellation token
                // stops the request when the page is left.
                var people = await new GetMovieCastQuery(movieInfo.Id, movieInfo.TmdbId, false).ExecuteAsync(cancellationToken);

                // A result for a movie the page has since left is dropped.
                if (movieInfo.Id != MovieId || people == null)
                {
                    return;
                }

                // The people query gives the actors as guests, and the actors found only on TMDB
                // as cast: both are the cast here, everyone else is the crew.
                var crew = people
                    .Where(c => c.Type != ShowPeopleType.Cast && c.Type != ShowPeopleType.Guest)
                    .Select(c => new CastToDisplay(c))
                    .ToList();

                // Directors are the directing crew whose job names a director.
                Directors = crew
                    .Where(c => c.ShowPeople.Type == ShowPeopleType.Direction
                                && c.ShowPeople.CharacterName?.IndexOf("Director", StringComparison.InvariantCultureIgnoreCase) >= 0)
                    .ToArray();

                // Crew and Directors are set before Cast. A non-empty Cast is what the guard above
                // checks, so a load counts as done only once all three are set. The director
                // filter matches any job containing "Director", such as "Director of Photography",
                // and drops people with no job.
                Crew = crew;
                Cast = people
                    .Where(c => c.Type == ShowPeopleType.Cast || c.Type == ShowPeopleType.Guest)
                    .Select(c => new CastToDisplay(c))
                    .ToList();
            }
            catch (OperationCanceledException)
            {
                // The page was left before the cast arrived.
            }
            catch (Exception e)
            {
                // Any other failure is recorded. Cast stays as it was, so if it is still empty the
                // next InitAsync tries again.
                ErrorManagementService.RecordExceptionForAnalytic(e, nameof(MovieDetailsViewModel), nameof(LoadCastAsync));
            }
            finally
            {
                // Cleared in every case, even after a drop or a cancellation, so later calls are
                // not blocked.
                IsLoadingCast = false;
            }
        }

        #endregion

        #region Sections infos

        /// <summary>
        /// Set by ResetViewModel and replaced with the resolved id by InitAsync. Every async loader
        /// and event handler compares against it.
        /// </summary>
        private string MovieId { get; set; }

        private MovieInfo _movieInfo;
        public MovieInfo MovieInfo
        {
            get { return _movieInfo; }
            set { SetProperty(ref _movieInfo, value); }
        }

        private MovieInfoOnHome _movieInfoOnHome;
        /// <summary>
        /// The stored record of a movie the user has: watched, collected or watchlisted, with the
        /// dates. Null for any other movie.
        /// </summary>
        public MovieInfoOnHome MovieInfoOnHome
        {
            get { return _movieInfoOnHome; }
            set { SetProperty(ref _movieInfoOnHome, value); }
        }

        private int? _userRating;
        /// <summary>
        /// Null when no rating is stored for this movie.
        /// </summary>
        public int? UserRating
        {
            get { return _userRating; }
            set { SetProperty(ref _userRating, value); }
        }

        /// <summary>
        /// Notes are stored in settings under a key per movie id, apart from the show notes.
        /// </summary>
        public string UserPersonalNote => CrossSettings.Current.GetValueOrDefault($"PersonalNotes_Movie_{MovieId}", string.Empty);

        public async Task<string> AskUserPersonalNoteUpdateAsync()
        {
            // The dialog opens with the current note filled in, and whatever it returns is stored
            // and returned.
            string message = await ServiceLocatorMirovia.MessageService.AskForTextAsync(Translations.MediaItem_AskPersonalNoteTitle,
                MovieInfo?.Title ?? MovieInfoOnHome?.Title, UserPersonalNote);

            // Uses the same key format as UserPersonalNote, so the property reads back the new
            // note.
            CrossSettings.Current.AddOrUpdateValue($"PersonalNotes_Movie_{MovieId}", message);

            RaisePropertyChanged(nameof(UserPersonalNote));

            return message;
        }

        /// <summary>
        /// The top area looks for a movie background, with thumb, banner and poster as fallbacks;
        /// the banner manager looks for a thumb, then a banner. ResetViewModel cancels and blanks
        /// both.
        /// </summary>
        public ImageUrlManager TopInfoImageUrlManager { get; } = new ImageUrlManager(false) { TargetMediaItemType = MediaItemType.Movie };
        public ImageUrlManager TvBannerImageUrlManager { get; } = new ImageUrlManager(false) { TargetMediaItemType = MediaItemType.Movie };

        #endregion

        #region Movie status

        private bool _isWatched;
        public bool IsWatched
        {
            get { return _isWatched; }
            set { SetProperty(ref _isWatched, value); }
        }

        private bool _isCollected;
        public bool IsCollected
        {
            get { return _isCollected; }
            set { SetProperty(ref _isCollected, value); }
        }

        private bool _isWatchlisted;
        public bool IsWatchlisted
        {
            get { return _isWatchlisted; }
            set { SetProperty(ref _isWatchlisted, value); }
        }

        private bool _isMovieManagedComputedOnce;
        /// <summary>
        /// False until the first status computation for the current movie has finished; reset for
        /// each movie.
        /// </summary>
        public bool IsMovieManagedComputedOnce
        {
            get { return _isMovieManagedComputedOnce; }
            set { SetProperty(ref _isMovieManagedComputedOnce, value); }
        }

        private bool _isRecommended;
        public bool IsRecommended
        {
            get { return _isRecommended; }
            set
            {
                SetProperty(ref _isRecommended, value);
                // Any assignment, even of the same value, marks the flag as computed. The two
                // properties below have no field of their own, so their changes are raised by
                // hand.
                IsRecommendedComputed = true;

                RaisePropertyChanged(nameof(IsRecommendedComputed));
                RaisePropertyChanged(nameof(IsRecommendShouldBeHided));
            }
        }

        public bool IsRecommendedComputed { get; private set; }

        public bool IsRecommendShouldBeHided => IsRecommendShouldBeHidedFor(MovieId);

        /// <summary>
        /// The hide preference lives in its own settings group, under a key per movie.
        /// </summary>
        internal static bool IsRecommendShouldBeHidedFor(string movieId)
        {
            // Defaults to false when nothing is stored; the third argument is the settings group.
            return CrossSettings.Current.GetValueOrDefault($"IsRecommendShouldBeHided_{movieId}", false, "MovieDetailsRecommendationHide");
        }

        #endregion

        #region Similar movies

        private bool _isLoadingSimilarMovies;
        public bool IsLoadingSimilarMovies
        {
            get { return _isLoadingSimilarMovies; }
            set { SetProperty(ref _isLoadingSimilarMovies, value); }
        }

        private readonly AsyncLock _loadSimilarMoviesAsyncLock = new AsyncLock();

        private ObservableCollection<MovieSuggestion> _similarMovies;
        public ObservableCollection<MovieSuggestion> SimilarMovies
        {
            get { return _similarMovies; }
            set { SetProperty(ref _similarMovies, value); }
        }

        private async Task LoadSimilarMoviesAsync(string movieId, CancellationToken cancellationToken)
        {
            // A second call waits here and then finds the list already loaded, so only one request
            // is made per movie.
            using (await _loadSimilarMoviesAsyncLock.LockAsync())
            {
                // A list already loaded for this movie is kept.
                if (SimilarMovies?.Any() == true)
                {
                    return;
                }

                try
                {
                    IsLoadingSimilarMovies = true;

                    var similarMovies = await new GetRelatedMoviesQuery(movieId).ExecuteAsync(cancellationToken);

                    // A result for another movie is dropped, and a null result leaves the current
                    // list as it is.
                    if (movieId != MovieId || similarMovies == null)
                    {
                        return;
                    }

                    SimilarMovies = new ObservableCollection<MovieSuggestion>(similarMovies.Select(m => new MovieSuggestion(m)));
                }
                catch (OperationCanceledException)
                {
                    // The page was left before the list arrived.
                }
                catch (Exception e)
                {
                    ErrorManagementService.RecordExceptionForAnalytic(e, nameof(MovieDetailsViewModel), nameof(LoadSimilarMoviesAsync));
                }
                finally
                {
                    IsLoadingSimilarMovies = false;
                }
            }
        }

        #endregion

        #endregion

        #region Auto-creation

        private readonly INavigationService _navigationService;

        public MovieDetailsViewModel()
        {
            _navigationService = ServiceLocatorMirovia.NavigationService;
            // The page shows as loading from construction, before navigation supplies a movie.
            IsLoading = true;
        }

        private async Task InitFromTmdbIdAsync(PageNavigationMode navMode, IDictionary<string, string> context, string tmdbId)
        {
            try
            {
                // Resetting with an empty id clears the previous movie at once, and keeps
                // LoadMovieComments from building a data source until the id is known.
                ResetViewModel(context, string.Empty);

                var movieSearchResults = await new SearchByIdQuery(tmdbId, SearchByIdQuery.IdType.TmDb, MediaItemType.Movie).ExecuteAsync();

                var result = movieSearchResults?.FirstOrDefault();

                // No result, or a result with no id, shows an error toast and leaves the page.
                if (string.IsNullOrEmpty(result?.Id))
                {
                    TaskUtilities.FireAndForgetSafeAsync(ServiceLocatorMirovia.MessageService.DisplayErrorToastAsync());
                    _navigationService.NavigateBack();
                    return;
                }

                // Only the resolved id is passed on, with the texts already shown.
                var contexte = new Dictionary<string, string>(context) { [NavigationParameter.ItemId] = result.Id };
                // The copy leaves the caller's context untouched. With ItemId set, the call below
                // takes the id branch, which is checked before TmdbId.
                contexte.Remove(NavigationParameter.TmdbId);

                // Repeats the full forward navigation for the resolved id, including the event
                // subscriptions and InitAsync.
                await OnNavigatedToCoreAsync(navMode, contexte);
            }
            catch (Exception e)
            {
                ErrorManagementService.RecordExceptionForAnalytic(e, nameof(MovieDetailsViewModel), "InitFromTmdbIdAsync / " + tmdbId);
                TaskUtilities.FireAndForgetSafeAsync(ServiceLocatorMirovia.MessageService.DisplayErrorToastAsync(e));
                _navigationService.NavigateBack();
            }
        }

        #endregion

        #region Loading

        protected override Task OnNavigatedToCoreAsync(PageNavigationMode navMode, IDictionary<string, string> context)
        {
            // Coming back from a child page keeps everything, and the event handlers are still
            // attached because only back navigation away from this page removes them.
            if (navMode == PageNavigationMode.Back)
            {
                return base.OnNavigatedToCoreAsync(navMode, context);
            }

            // A null context is treated as empty and falls to the error branch.
            context ??= new Dictionary<string, string>();

            if (context.TryGetValue(NavigationParameter.ItemId, out var id) && !string.IsNullOrEmpty(id))
            {
                ResetViewModel(context, id);
            }
            else if (context.TryGetValue(NavigationParameter.TmdbId, out var tmdbId) && !string.IsNullOrEmpty(tmdbId))
            {
                // The lookup by Tmdb id resolves the movie and calls this method again with an
                // "id" context.
                TaskUtilities.FireAndForgetSafeAsync(InitFromTmdbIdAsync(navMode, context, tmdbId));
                // Returns before InitAsync and the subscriptions; the nested call made by the
                // lookup does both.
                return base.OnNavigatedToCoreAsync(navMode, context);
            }
            else
            {
                TaskUtilities.FireAndForgetSafeAsync(ServiceLocatorMirovia.MessageService.DisplayErrorToastAsync());
                _navigationService.NavigateBack();
                return base.OnNavigatedToCoreAsync(navMode, context);
            }

            ServiceLocatorMirovia.AnalyticsService.SendAction("movie", "moviedetails");
            // Not awaited, so navigation finishes right away while the loads continue.
            TaskUtilities.FireAndForgetSafeAsync(InitAsync());

            // Each handler is removed before it is added, so repeated forward navigations never
            // attach it twice.
            SynchronisationService.SynchronisationEnded -= OnSynchronisationEnded;
            SynchronisationService.SynchronisationEnded += OnSynchronisationEnded;
            MovieManagementService.MovieCollected -= MovieManagementService_MovieStatusUpdated;
            MovieManagementService.MovieCollected += MovieManagementService_MovieStatusUpdated;
            MovieManagementService.MovieUnCollected -= MovieManagementService_MovieStatusUpdated;
            MovieManagementService.MovieUnCollected += MovieManagementService_MovieStatusUpdated;
            MovieManagementService.MovieWatched -= MovieManagementService_MovieStatusUpdated;
            MovieManagementService.MovieWatched += MovieManagementService_MovieStatusUpdated;
            MovieManagementService.MovieUnWatched -= MovieManagementService_MovieStatusUpdated;
            MovieManagementService.MovieUnWatched += MovieManagementService_MovieStatusUpdated;
            MovieManagementService.MovieWatchlisted -= MovieManagementService_MovieStatusUpdated;
            MovieManagementService.MovieWatchlisted += MovieManagementService_MovieStatusUpdated;
            MovieManagementService.MovieUnWatchlisted -= MovieManagementService_MovieStatusUpdated;
            MovieManagementService.MovieUnWatchlisted += MovieManagementService_MovieStatusUpdated;
            Mediator.MediaElementRated -= Mediator_MediaElementRated;
            Mediator.MediaElementRated += Mediator_MediaElementRated;
            RatingManagementService.Instance.ItemRated -= RatingManagementService_ItemRated;
            RatingManagementService.Instance.ItemRated += RatingManagementService_ItemRated;
            // Both recommendation handlers are removed before either is added again, with the same
            // effect.
            PersonalRecommendationsManagementService.Instance.PersonalRecommendationAdded -= OnPersonalRecommendationAdded;
            PersonalRecommendationsManagementService.Instance.PersonalRecommendationRemoved -= OnPersonalRecommendationRemoved;
            PersonalRecommendationsManagementService.Instance.PersonalRecommendationAdded += OnPersonalRecommendationAdded;
            PersonalRecommendationsManagementService.Instance.PersonalRecommendationRemoved += OnPersonalRecommendationRemoved;

            return base.OnNavigatedToCoreAsync(navMode, context);
        }

        protected override Task OnNavigatedFromCoreAsync(PageNavigationMode navMode)
        {
            // Handlers are removed only when leaving by back navigation. Going forward to another
            // page keeps them, so this page stays up to date behind it.
            if (navMode == PageNavigationMode.Back)
            {
                SynchronisationService.SynchronisationEnded -= OnSynchronisationEnded;
                MovieManagementService.MovieCollected -= MovieManagementService_MovieStatusUpdated;
                MovieManagementService.MovieUnCollected -= MovieManagementService_MovieStatusUpdated;
                MovieManagementService.MovieWatched -= MovieManagementService_MovieStatusUpdated;
                MovieManagementService.MovieUnWatched -= MovieManagementService_MovieStatusUpdated;
                MovieManagementService.MovieWatchlisted -= MovieManagementService_MovieStatusUpdated;
                MovieManagementService.MovieUnWatchlisted -= MovieManagementService_MovieStatusUpdated;
                Mediator.MediaElementRated -= Mediator_MediaElementRated;
                RatingManagementService.Instance.ItemRated -= RatingManagementService_ItemRated;
                PersonalRecommendationsManagementService.Instance.PersonalRecommendationAdded -= OnPersonalRecommendationAdded;
                PersonalRecommendationsManagementService.Instance.PersonalRecommendationRemoved -= OnPersonalRecommendationRemoved;
            }

            return base.OnNavigatedFromCoreAsync(navMode);
        }

        private void OnSynchronisationEnded(object sender, bool success)
        {
            // After a successful sync the whole init runs again without reload. A failed sync
            // changes nothing.
            if (success)
            {
                TaskUtilities.FireAndForgetSafeAsync(InitAsync());
            }
        }

        private void MovieManagementService_MovieStatusUpdated(object sender, MovieManagementEventArgs e)
        {
            // Status events for other movies are ignored; a matching one recomputes all the flags
            // from local data.
            if (e?.MovieId == MovieId)
            {
                TaskUtilities.FireAndForgetSafeAsync(ComputeIsMovieManagedAsync());
            }
        }

        private void Mediator_MediaElementRated(object sender, string elementId)
        {
            if (elementId == MovieId)
            {
                // This event reloads the rating from the local store, while ItemRated below
                // carries the new value itself.
                TaskUtilities.FireAndForgetSafeAsync(LoadRatingAsync(MovieId));
            }
        }

        private void RatingManagementService_ItemRated(object sender, RatingManagementService.ItemRatedEventArgs e)
        {
            if (e.ItemId == MovieId)
            {
                UserRating = e.Value;
            }
        }

        private void OnPersonalRecommendationAdded(object sender, string id)
        {
            if (MovieId == id)
            {
                IsRecommended = true;
            }
        }

        private void OnPersonalRecommendationRemoved(object sender, string id)
        {
            if (MovieId == id)
            {
                IsRecommended = false;
            }
        }

        /// <summary>
        /// Id, title, overview, tagline and year come from the navigation context, so the page
        /// shows them before the real info arrives. Title and overview arrive URL-escaped.
        /// </summary>
        private void ResetViewModel(IDictionary<string, string> context, string movieId)
        {
            // Set before any await, so loaders and handlers compare against the new id from this
            // point on.
            MovieId = movieId;

            IsLoading = true;
            IsMovieManagedComputedOnce = false;
            IsWatched = false;
            IsCollected = false;
            IsWatchlisted = false;
            IsRecommendedComputed = false;
            MovieInfoOnHome = null;
            UserRating = null;

            Cast = null;
            Crew = null;
            Directors = null;
            SimilarMovies = null;
            MovieComments = null;

            // Loads for the previous movie are cancelled and their URLs blanked, so its images
            // cannot show on the new page.
            TopInfoImageUrlManager.CancelLoad();
            TvBannerImageUrlManager.CancelLoad();
            TopInfoImageUrlManager.FinalImageUrl = string.Empty;
            TvBannerImageUrlManager.FinalImageUrl = string.Empty;

            // A missing or non-numeric year leaves Year null.
            int? year = null;
            if (int.TryParse(context.GetValueOrDefault(NavigationParameter.ShowYear, string.Empty), out var yearConverted))
            {
                year = yearConverted;
            }

            // Missing keys give empty texts, not null. The tagline is used as given, without
            // unescaping.
            MovieInfo = new MovieInfo
            {
                Id = movieId,
                Year = year,
                Title = Uri.UnescapeDataString(context.GetValueOrDefault(NavigationParameter.DataPreloadTitle, string.Empty) ?? string.Empty),
                Overview = Uri.UnescapeDataString(context.GetValueOrDefault(NavigationParameter.MediaItemOverview, string.Empty) ?? string.Empty),
                Tagline = context.GetValueOrDefault(NavigationParameter.Tagline, string.Empty)
            };

            // The note's key depends on MovieId, so it is read again for the new movie.
            RaisePropertyChanged(nameof(UserPersonalNote));
        }

        private readonly AsyncLock _initAsyncLock = new AsyncLock();

        private async Task InitAsync(bool reload = false)
        {
            // The token is read before waiting on the lock, so a call queued behind another stops
            // at the check below if the page was left meanwhile.
            var cancellationToken = OnPageCts.Token;

            // All InitAsync calls for this page run one at a time.
            using (await _initAsyncLock.LockAsync())
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    return;
                }

                // The id is captured and compared with MovieId after every await.
                var movieId = MovieId;

                try
                {
                    IsLoading = true;

                    var userSelectedLanguage = LocalSettingsService.Instance.UI_SelectedDataLanguage;

                    // A reload only skips reading from the cache.
                    var movieInfo = await new GetMovieInfoQuery(movieId, userSelectedLanguage) { DisableReadFromCache = reload }.ExecuteAsync(cancellationToken);

                    // If the page was left or the movie changed, nothing is updated; the finally
                    // block still clears IsLoading.
                    if (cancellationToken.IsCancellationRequested || movieId != MovieId)
                    {
                        return;
                    }

                    // Without an answer the texts from the navigation context stay on screen.
                    if (movieInfo != null)
                    {
                        MovieInfo = movieInfo;
                        // A page opened from a trakt link knows the movie by its slug until its info is loaded.
                        MovieId = movieId = movieInfo.Id;
                    }
                    else
                    {
                        // Falls back to the preloaded info, whose Id is the navigation id, so the
                        // loaders below still run with it.
                        movieInfo = MovieInfo;
                    }

                    // None of these are awaited. Each one checks the movie id again itself, and
                    // images, cast and similar movies are skipped or dropped if it has changed.
                    TaskUtilities.FireAndForgetSafeAsync(LoadImagesAsync(movieInfo, reload));
                    TaskUtilities.FireAndForgetSafeAsync(ComputeIsMovieManagedAsync());
                    TaskUtilities.FireAndForgetSafeAsync(LoadRatingAsync(movieId));
                    TaskUtilities.FireAndForgetSafeAsync(LoadCastAsync(movieInfo, cancellationToken));
                    TaskUtilities.FireAndForgetSafeAsync(LoadSimilarMoviesAsync(movieId, cancellationToken));
                    // Without reload, this creates the comments data source the first time, or
                    // retries one whose last load failed.
                    LoadMovieComments();

                    // The translation is stored by its query, so the movie is read again to get
                    // the translated texts.
                    if (userSelectedLanguage != AvailableLanguages.English)
                    {
                        try
                        {
                            // Its result is not used here; only what the query stores matters.
                            await new GetTranslationForMovieQuery(movieId, userSelectedLanguage).ExecuteAsync(cancellationToken);

                            var getMovieInfoQuery = new GetMovieInfoQuery(movieId, userSelectedLanguage);
                            // Clearing the memory cache makes the second read pick up the stored
                            // translation instead of the object already held in memory.
                            getMovieInfoQuery.ClearMemoryCacheForQuery();
                            movieInfo = await getMovieInfoQuery.ExecuteAsync(cancellationToken);

                            if (cancellationToken.IsCancellationRequested || movieId != MovieId)
                            {
                                return;
                            }

                            if (movieInfo != null)
                            {
                                MovieInfo = movieInfo;
                            }
                        }
                        catch (Exception e)
                        {
                            // A translation failure is only written to the debugger output, and
                            // the texts already shown stay.
                            e.WriteLineIfDebuggerAttached();
                        }
                    }
                }
                catch (Exception e)
                {
                    // Failures of the main load show an error toast and are recorded along with
                    // the movie id.
                    TaskUtilities.FireAndForgetSafeAsync(ServiceLocatorMirovia.MessageService.DisplayErrorToastAsync(e));
                    ErrorManagementService.RecordExceptionForAnalytic(e, nameof(MovieDetailsViewModel), "InitAsync / " + movieId);
                }
                finally
                {
                    IsLoading = false;
                }
            }
        }

        /// <summary>
        /// Movie images are stored under the IMDb id, with the TMDB id as the second source.
        /// </summary>
        private Task LoadImagesAsync(MovieInfo movieInfo, bool reload = false)
        {
            // Skipped when there is no info or the page has moved to another movie.
            if (movieInfo == null || movieInfo.Id != MovieId)
            {
                return Task.CompletedTask;
            }

            TaskUtilities.FireAndForgetSafeAsync(TopInfoImageUrlManager.InitImageUrlAsync(
                movieInfo.ImdbId,
                ShowImageType.MovieBackground,
                new List<ShowImageType>
                {
                    ShowImageType.MovieThumb,
                    ShowImageType.MovieBanner,
                    ShowImageType.MoviePoster
                },
                movieInfo.TmdbId,
                reload));

            TaskUtilities.FireAndForgetSafeAsync(TvBannerImageUrlManager.InitImageUrlAsync(
                movieInfo.ImdbId,
                ShowImageType.MovieThumb,
                ShowImageType.MovieBanner,
                movieInfo.TmdbId,
                reload));

            // The image loads are not awaited, so the returned task is already complete.
            return Task.CompletedTask;
        }

        private async Task LoadRatingAsync(string movieId)
        {
            // Reads only the locally stored rating.
            var rating = await new GetRatingLocalQuery(movieId).ExecuteAsync();

            if (movieId != MovieId)
            {
                return;
            }

            // No stored rating clears UserRating to null.
            UserRating = rating == null ? null : (int?)rating.Value;
        }

        private readonly AsyncLock _computeIsMovieManagedAsyncLock = new AsyncLock();

        private async Task ComputeIsMovieManagedAsync()
        {
            // The id is captured so a result computed for a movie the page has since left is
            // discarded.
            var movieIdWhenLaunched = MovieId;

            // Status events can arrive in bursts; the lock makes their computations run one after
            // another.
            using (await _computeIsMovieManagedAsyncLock.LockAsync())
            {
                // Checked again after waiting for the lock, since the movie may have changed
                // during the wait.
                if (movieIdWhenLaunched != MovieId)
                {
                    return;
                }

                // The four local reads run one after another. The stored home record matches by id
                // and is null when the user does not have the movie.
                var isWatched = (await new IsMovieWatchedLocalQuery(movieIdWhenLaunched).ExecuteAsync()).Result;
                var isCollected = (await new IsMovieCollectedLocalQuery(movieIdWhenLaunched).ExecuteAsync()).Result;
                var isWatchlisted = (await new IsMovieWatchlistedLocalQuery(movieIdWhenLaunched).ExecuteAsync()).Result;
                var movieInfoOnHome = (await new GetMovieInfoOnHomeLocalQuery().ExecuteAsync())?.FirstOrDefault(m => m.Id == movieIdWhenLaunched);

                // Checked once more after the reads, so flags computed for a previous movie are
                // never applied.
                if (movieIdWhenLaunched != MovieId)
                {
                    return;
                }

                IsWatched = isWatched;
                IsCollected = isCollected;
                IsWatchlisted = isWatchlisted;
                MovieInfoOnHome = movieInfoOnHome;
                // A per-movie preference to hide the recommendation overrides the stored flag.
                IsRecommended = !IsRecommendShouldBeHided && (movieInfoOnHome?.IsRecommended ?? false);
                // Set last, so the page sees the flag only when every status value above is
                // already in place.
                IsMovieManagedComputedOnce = true;
            }
        }

        #endregion
    }
}
