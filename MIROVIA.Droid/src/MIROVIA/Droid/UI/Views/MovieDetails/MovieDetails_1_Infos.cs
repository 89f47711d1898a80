/*
 * Shows the information tab of a movie details screen as an AndroidX fragment that reads
 * everything from the MovieDetailsViewModel owned by its host MovieDetailsView activity.
 * OnCreateView only inflates a scroll view and wraps a ViewStub in a Lazy. LoadView, which runs
 * when the tab becomes visible, inflates that stub, looks up and wires its views and subscribes to
 * view-model events. After that, the Fill methods and ManageMovieCastChange repopulate the views
 * whenever the view model raises PropertyChanged for the matching property, and OnDestroy removes
 * those subscriptions. Outgoing links use a Chrome custom tab manager when one could be bound, and
 * fall back to an ACTION_VIEW intent otherwise.
 */
namespace MIROVIA.Droid.UI.Views.MovieDetails {
    using System;
    using System.ComponentModel;
    using System.Globalization;
    using System.Linq;
    using System.Threading.Tasks;
    
    using AndroidX.Core.Widget;
    using AndroidX.Fragment.App;
    using AndroidX.RecyclerView.Widget;
    
    using Android.App;
    using Android.Content;
    using Android.Content.Res;
    using Android.Graphics;
    using Android.Net;
    using Android.OS;
    using Android.Provider;
    using Android.Text;
    using Android.Text.Method;
    using Android.Util;
    using Android.Views;
    using Android.Widget;
    using com.lorvavex.mirovia.Helpers;
    using Google.Android.Material.AppBar;
    using Google.Android.Material.BottomNavigation;
    
    using Java.Util;
    using Java.Interop;
    
    using MIROVIA;
    using MIROVIA.Common;
    using MIROVIA.Core.Common;
    using MIROVIA.Core.ViewModels;
    using MIROVIA.Core.ViewModels.MovieDetails;
    using MIROVIA.Core.ViewModels.ShowDetails;
    using MIROVIA.Domain;
    using MIROVIA.Domain.Enums;
    using MIROVIA.Droid.UI.Infra;
    using MIROVIA.Droid.UI.Views.Home;
    using MIROVIA.Droid.UI.Views.ShowDetails;
    using MIROVIA.Helpers.IOC;
    using MIROVIA.i18n;
    using MIROVIA.MVVM;
    
    using TVDroid = MIROVIA.Droid;
    using CastToDisplay = MIROVIA.Core.ViewModels.ShowDetails.CastToDisplay;
    
    /// <summary>
    /// Holds a reference to every view of the lazily inflated info content. Those fields stay null
    /// until LoadView has run, so methods that touch them must only be reached after it; FillInfos
    /// guards this with the genres container check, and the event handlers are only subscribed by
    /// LoadView.
    /// </summary>
    public class MovieDetails_1_Infos : AndroidX.Fragment.App.Fragment {

        #region View Model
        /// <summary>
        /// Taken from the host activity in OnCreateView. Every fill method and click handler reads
        /// from it, and LoadView subscribes to its PropertyChanged and to its two image URL
        /// managers.
        /// </summary>
        private MovieDetailsViewModel _MovieDetailsViewModel;
        #endregion

        /// <summary>
        /// Null when no custom tabs service could be bound, or after ClearChromeTabInfra. OpenUrl
        /// and the trailer click then fall back to a plain view intent.
        /// </summary>
        private MiroviaCustomTabActivityManager _customTabsActivityManager;

        /// <summary>
        /// Created in OnCreateView. Reading Value the first time inflates the ViewStub, so
        /// IsValueCreated tells whether LoadView has already built the content for the current
        /// view.
        /// </summary>
        private Lazy<View>? _inflatedView;
        private View InflatedView => this._inflatedView.Value;

        /// <summary>
        /// Both flags start false and become true on the first empty cast or crew result in
        /// ManageMovieCastChange. Only empty results after that hide the matching group header and
        /// separator.
        /// </summary>
        private bool _crewProcessDoneOnce = false;
        private bool _castProcessDoneOnce = false;

        private LinearLayout _castLinearLayout;
        private LinearLayout _crewLinearLayout;

        private TextView _crewGroupHeader;
        private TextView _castGroupHeader;

        private View _castGroupHeaderSeparator; 
        private View _crewGroupHeaderSeparator;

        private View _castLoader;
        private View _crewLoader;

        private TextView _infosOverview;
        private TextView _tagLine;

        private TextView _infosRuntime;

        private TextView _tmdbRating;

        private TextView _tmdbRatingHeader;

        private ImageView _trailerPlayButton;

        private ImageView _trailerImage;

        private TextView _emptyTrailerText;

        private ImageView _infosImage;

        private TextView _infosRating;

        private Com.Google.Android.Flexbox.FlexboxLayout _infosGenresContainer;

        private TextView _infosRatingNumber;

        /// <summary>
        /// Set by LoadView when it is called before OnCreateView has created the Lazy, or after the
        /// content already exists, so that OnCreateView knows to run LoadView itself.
        /// </summary>
        private bool _loadAfteViewCreation = false;
        private View _similarLoader;
        private RecyclerView _similarRecyclerView;
        private TextView _country;
        private TextView _watchlistedTheLabel;
        private View _genreSeparatorToActionDateLabels;
        private TextView _budget;
        private TextView _budgetHeader;
        private TextView _countryHeader;
        private TextView _originalName;
        private TextView _originalNameHeader;
        private TextView _infosReleaseDate;
        private View _userRatingIconNotRated;
        private View _userRatingIconRated;
        private TextView _rateActionHeader;
        private TextView _rateActionFooter;
        private TextView _seenTheLabel;
        private TextView _collectedTheLabel;
        private TextView _openInImdb;
        private TextView _certification;
        private TextView _certificationHeader;
        private Com.Google.Android.Flexbox.FlexboxLayout _infos_DirectorsContainer;
        private TextView _infos_DirectorsHeader;
        private TextView _openHomePage;
        private TextView _openTrailer;

        /// <summary>
        /// Only the outer scroll view is inflated here; the heavy content stays in a ViewStub until
        /// LoadView reads InflatedView. The cast to MovieDetailsView means the fragment expects to
        /// be hosted by that activity, whose ViewModel must already be set when this runs.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) {
            base.OnCreateView(inflater, container, savedInstanceState);
            TypedValue typedValue = new TypedValue();
            this.Activity.Theme.ResolveAttribute(Resource.Attribute.primaryColorLight, typedValue, true);
            var movieDetailsView = this.Activity as MovieDetailsView;

            this._MovieDetailsViewModel = movieDetailsView.ViewModel;

            NestedScrollView scrollView = inflater.Inflate(Resource.Layout.content_movie_details_infos, container, false) as NestedScrollView;

            // The lambda captures this scroll view, so each OnCreateView gets its own Lazy whose
            // stub is inflated at most once.
            this._inflatedView = new Lazy<View>(() => scrollView.FindViewById<ViewStub>(Resource.Id.MovieDetails_infosContent_lazy).Inflate());

            // Covers the case where the tab was made visible before the view existed:
            // UserVisibleHint called LoadView, which only set the flag at that point.
            if (this._loadAfteViewCreation) {
                this.LoadView(); 
            }

            return scrollView;
        }

        /// <summary>
        /// Setting the hint to true is what triggers LoadView. LoadView returns early when the
        /// content is already built, so repeated visibility changes do not look the views up again.
        /// </summary>
        public override bool UserVisibleHint {
            get {
                return base.UserVisibleHint;
            }
            set {
                base.UserVisibleHint = value;

                if (value) {
                    this.LoadView();
                }
            }
        }

        /// <summary>
        /// Refreshes the info fields on resume, but only once LoadView has inflated the content.
        /// Because the method is async void, the 600 ms delay returns control to the framework
        /// first. FillInfos then runs on resumption, and any exception it throws is dropped by the
        /// empty catch.
        /// </summary>
        public async override void OnResume() {
            base.OnResume();
            if(this._inflatedView.IsValueCreated == false) {
                return;
            }
            await Task.Delay(600);
            try {
                this.FillInfos();
            }
            catch (Exception) { }
        }

        private void LoadView() {
            // Two cases end here: OnCreateView has not yet created the Lazy, or the content was
            // already inflated. In both cases the flag is raised, so the next OnCreateView, which
            // creates a fresh Lazy, calls LoadView again.
            if (this._inflatedView == null || this._inflatedView.IsValueCreated) {
                this._loadAfteViewCreation = true;
                return;
            }
            this._loadAfteViewCreation = false;
            // Reading InflatedView inflates the ViewStub now. All lookups below are made on this
            // inflated content, not on the scroll view.
            var rootInfosView = this.InflatedView;

            this._infosOverview = rootInfosView.FindViewById<TextView>(Resource.Id.ShowDetails_ShowInfoContent_OverviewValue);
            this._tagLine = rootInfosView.FindViewById<TextView>(Resource.Id.ShowDetails_ShowInfoContent_Tagline);

            this._infosGenresContainer = rootInfosView.FindViewById<Com.Google.Android.Flexbox.FlexboxLayout>(Resource.Id.ShowDetails_ShowInfoContent_GenresValue);

            this._infosRating = rootInfosView.FindViewById<TextView>(Resource.Id.ShowDetails_ShowInfoContent_ShowRatingValue);

            _infosRatingNumber = rootInfosView.FindViewById<TextView>(Resource.Id.ShowDetails_ShowInfoContent_ShowRatingVotes);

            View userRatingAction = rootInfosView.FindViewById<View>(Resource.Id.showDetails_userRatingAction);
            userRatingAction.Clickable = true;
            // RateTheMovieAsync does not return a task, so the rating dialog runs as
            // fire-and-forget work.
            userRatingAction.Click += (_, __) => {
                this.RateTheMovieAsync();
            };
            TextView genreValueHeader = rootInfosView.FindViewById<TextView>(Resource.Id.ShowDetails_ShowInfoContent_GenreHeader);
            // Header labels are the translation lowercased and then capitalised, with " : "
            // appended. Most of the headers below also trim trailing spaces before the suffix.
            genreValueHeader.Text = StringHelpers.Capitalize(Translations.ShowDetails_ShowInfo_Genre.ToLower()) + " : " ;

            _userRatingIconNotRated = rootInfosView.FindViewById(Resource.Id.userRatingAction_iconNotRated_Icon);
            _userRatingIconRated = rootInfosView.FindViewById(Resource.Id.userRatingAction_iconYouRated_Icon);
            _rateActionHeader = rootInfosView.FindViewById<TextView>(Resource.Id.showDetails_userRatingAction_Header);
            // These defaults show the not-yet-rated state. FillInfos overwrites them when the view
            // model holds a user rating.
            _rateActionHeader.Text = Translations.RateAMovie_ActionButton_Content;
            _rateActionFooter = rootInfosView.FindViewById<TextView>(Resource.Id.showDetails_userRatingAction_Footer);
            _rateActionFooter.Text = Translations.Global_WhatDoYouThinkOfIt;

            this._infosRuntime = rootInfosView.FindViewById<TextView>(Resource.Id.ShowDetails_ShowInfoContent_Runtime);
            TextView infoRuntimeHeader = rootInfosView.FindViewById<TextView>(Resource.Id.ShowDetails_ShowInfoContent_RuntimeHeader);
            infoRuntimeHeader.Text = StringHelpers.Capitalize(Translations.MovieDetails_Runtime_Text.ToLowerInvariant()).TrimEnd() + " : ";

            this._infosReleaseDate = rootInfosView.FindViewById<TextView>(Resource.Id.ShowDetails_ShowInfoContent_ReleasedDate);
            TextView _infosReleaseDateHeader = rootInfosView.FindViewById<TextView>(Resource.Id.ShowDetails_ShowInfoContent_ReleasedDateHeader);
            _infosReleaseDateHeader.Text = StringHelpers.Capitalize(Translations.MovieDetails_ReleaseDateHeader.ToLowerInvariant()).TrimEnd() + " : ";

            this._infos_DirectorsContainer = rootInfosView.FindViewById<Com.Google.Android.Flexbox.FlexboxLayout>(Resource.Id.ShowDetails_ShowInfoContent_Directors);
            _infos_DirectorsHeader = rootInfosView.FindViewById<TextView>(Resource.Id.ShowDetails_ShowInfoContent_DirectorHeader);
            _infos_DirectorsHeader.Text = StringHelpers.Capitalize(Translations.MovieDetails_Info_Director_Single.ToLowerInvariant()).TrimEnd() + " : ";

            this._tmdbRating = rootInfosView.FindViewById<TextView>(Resource.Id.ShowDetails_ShowInfoContent_ShowRatingTmdb);
            this._tmdbRatingHeader = rootInfosView.FindViewById<TextView>(Resource.Id.ShowDetails_ShowInfoContent_ShowRatingTmdbHeader);
            _tmdbRatingHeader.Text = StringHelpers.Capitalize(Translations.ShowDetails_ShowInfo_TmdbRatingHeader.ToLowerInvariant()).TrimEnd() + " : ";
            
            TextView openInTrakt = rootInfosView.FindViewById<TextView>(Resource.Id.showDetails_openInTrakt);
            openInTrakt.Text = Translations.ShowDetails_OpenInTrakt;
            openInTrakt.Clickable = true;
            openInTrakt.Click += OpenInTrakt_Click;
            
            _openInImdb = rootInfosView.FindViewById<TextView>(Resource.Id.showDetails_openInImdb);
            _openInImdb.Text = Translations.ShowDetails_OpenInImdb;
            _openInImdb.Clickable = true;
            _openInImdb.Click += OpenInImdb_Click;

            TextView openInTmDb = rootInfosView.FindViewById<TextView>(Resource.Id.showDetails_openInTmdb);
            openInTmDb.Text = Translations.ShowDetails_OpenInTmdb;
            openInTmDb.Clickable = true;
            openInTmDb.Click += OpenInTmdb_Click;

            _openTrailer = rootInfosView.FindViewById<TextView>(Resource.Id.openTrailer);
            // Unlike the other link labels, these two captions are literal text rather than
            // translations.
            _openTrailer.Text = "Trailer";
            _openTrailer.Clickable = true;
            _openTrailer.Click += OpenTrailer_Click;

            TextView openInJustWatch = rootInfosView.FindViewById<TextView>(Resource.Id.openJustWatch);
            openInJustWatch.Text = "JustWatch";
            openInJustWatch.Clickable = true;
            openInJustWatch.Click += OpenInJustWatch_Click;

            this._openHomePage = rootInfosView.FindViewById<TextView>(Resource.Id.ShowDetails_OpenHomePage);
            _openHomePage.Text = Translations.ShowDetails_OpenHomePage;
            _openHomePage.Clickable = true;
            _openHomePage.Click += OpenHomePage_Click;

            this._country = rootInfosView.FindViewById<TextView>(Resource.Id.showDetails_countryValue);
            this._countryHeader = rootInfosView.FindViewById<TextView>(Resource.Id.showDetails_country_Header);
            _countryHeader.Text = Translations.ShowDetails_ShowInfo_OriginalCountryHeader.TrimEnd() + " : ";

            this._certification = rootInfosView.FindViewById<TextView>(Resource.Id.showDetails_certification_value);
            this._certificationHeader = rootInfosView.FindViewById<TextView>(Resource.Id.showDetails_certification_Header);
            _certificationHeader.Text = Translations.MediaItemDetails_ShowInfo_CertificationHeader.TrimEnd() + " : ";

            this._seenTheLabel = rootInfosView.FindViewById<TextView>(Resource.Id.showDetails_seenThe);
            this._collectedTheLabel = rootInfosView.FindViewById<TextView>(Resource.Id.showDetails_collectedThe);
            this._watchlistedTheLabel = rootInfosView.FindViewById<TextView>(Resource.Id.ShowDetails_WatchlistedThe);
            this._genreSeparatorToActionDateLabels = rootInfosView.FindViewById(Resource.Id.ShowDetails_infoGenres_SeparatorForActionDates);

            this._budget = rootInfosView.FindViewById<TextView>(Resource.Id.showDetails_budget);
            this._budgetHeader = rootInfosView.FindViewById<TextView>(Resource.Id.ShowDetails_ShowInfoContent_BugdetHeader);
            _budgetHeader.Text = Translations.MovieDetails_Info_BudgetHeader_Text.TrimEnd() + " : ";
            
            this._originalName = rootInfosView.FindViewById<TextView>(Resource.Id.ShowDetails_ShowInfoContent_OriginalName);
            this._originalNameHeader = rootInfosView.FindViewById<TextView>(Resource.Id.ShowDetails_ShowInfoContent_OriginalNameHeader);
            _originalNameHeader.Text = Translations.ShowDetails_ShowInfo_OriginalNameHeader.TrimEnd() + " : ";
            
            this._trailerPlayButton = rootInfosView.FindViewById<ImageView>(Resource.Id.showDetails_trailer_playIcon);
            this._trailerImage = rootInfosView.FindViewById<ImageView>(Resource.Id.showDetails_trailer);
            this._trailerImage.Clickable = true;
            // The trailer image opens MovieInfo.Trailer directly, without the toast that OpenUrl
            // shows.
            this._trailerImage.Click += this._trailerImage_Click;

            this._emptyTrailerText = rootInfosView.FindViewById<TextView>(Resource.Id.showDetails_trailerEmpty);
            this._emptyTrailerText.Text = Translations.ShowDetails_ShowInfo_CastOrCrewEmpty_Text;

            this._infosImage = rootInfosView.FindViewById<ImageView>(Resource.Id.ShowDetails_ShowInfoContent_Infos_Image);

            this._infosImage.Clickable = true;
            this._infosImage.Click += TopInfosImage_Click;

            var screenWidth = Android.Content.Res.Resources.System.DisplayMetrics.WidthPixels;
            // The minimum height is 563/1000 of the device width. On a 1080 px wide screen that is
            // (1080 * 563.0) / 1000 = 608.04, truncated to 608 px. The system display metrics are
            // used, not the fragment's own width.
            this._infosImage.SetMinimumHeight((int)((screenWidth * 563.0) / 1000));

            this._castLinearLayout = rootInfosView.FindViewById<LinearLayout>(Resource.Id.showDetails_infosContent_cast);
            this._castGroupHeader = rootInfosView.FindViewById<TextView>(Resource.Id.showDetails_infosContent_cast_groupHeader);
            this._castGroupHeader.Text = Translations.ShowDetails_ShowInfo_CastGroupHeader_Text;
            this._castGroupHeaderSeparator = rootInfosView.FindViewById(Resource.Id.showDetails_infosContent_cast_groupHeader_separator);
            this._castLoader = rootInfosView.FindViewById(Resource.Id.showDetails_infosContent_cast_loader);


            this._crewLinearLayout = rootInfosView.FindViewById<LinearLayout>(Resource.Id.showDetails_infosContent_cast_crew);
            this._crewGroupHeader = rootInfosView.FindViewById<TextView>(Resource.Id.showDetails_infosContent_crew_groupHeader);
            this._crewGroupHeader.Text = Translations.ShowDetails_ShowInfo_CrewGroupHeader_Text;
            this._crewGroupHeaderSeparator = rootInfosView.FindViewById(Resource.Id.showDetails_infosContent_crew_groupHeader_separator);
            this._crewLoader = rootInfosView.FindViewById(Resource.Id.showDetails_infosContent_crew_loader);

            //Similar section
            TextView similarMoviesHeader = rootInfosView.FindViewById<TextView>(Resource.Id.similarMovies_GroupHeader);
            similarMoviesHeader.Text = Translations.MovieDetails_Similar_PanelHeader_Header;
            this._similarLoader = rootInfosView.FindViewById(Resource.Id.MovieDetails_infosContent_SimilarMovies_loader);
            this._similarRecyclerView = rootInfosView.FindViewById<RecyclerView>(Resource.Id.similarMoviesLinearList);
            // Similar movies scroll horizontally. SetSimilarMovieAdapter supplies the adapter once
            // the view model has a list.
            this._similarRecyclerView.SetLayoutManager(new LinearLayoutManager(this.Activity, LinearLayoutManager.Horizontal, false));

            // Removing before adding keeps a single subscription per handler if LoadView runs
            // again for a recreated view against the same view model.
            this._MovieDetailsViewModel.PropertyChanged -= ViewModel_PropertyChanged;
            this._MovieDetailsViewModel.PropertyChanged += ViewModel_PropertyChanged;

            this._MovieDetailsViewModel.TopInfoImageUrlManager.PropertyChanged -= BannerImageUrlManager_PropertyChanged;
            this._MovieDetailsViewModel.TopInfoImageUrlManager.PropertyChanged += BannerImageUrlManager_PropertyChanged;

            this._MovieDetailsViewModel.TvBannerImageUrlManager.PropertyChanged -= this.TvBannerImageUrlManager_PropertyChanged;
            this._MovieDetailsViewModel.TvBannerImageUrlManager.PropertyChanged += this.TvBannerImageUrlManager_PropertyChanged;
            
            // These fills use whatever the view model already holds. Later changes arrive through
            // the handlers subscribed just above.
            this.FillTrailer();
            this.FillInfos();
            this.FillTopImage();

            //For new value
            this.ManageMovieCastChange(crew: false);
            // Called for both lists. If a list is still null or empty at this first pass, the call
            // only sets the matching ProcessDoneOnce flag and leaves the header visibility
            // untouched.
            this.ManageMovieCastChange(crew: true);

            // Binding the custom tabs service here means it exists before any link click.
            // OnDestroy unbinds it.
            this.CreateChromeTabInfra();

            this.SetSimilarMovieAdapter();

            this.ManageCastOrCrewLoaderVisibility();
            this.ManagerSimilarMovieLoaderVisibility();
        }

        /// <summary>
        /// A missing view model, movie or homepage yields null, which OpenUrl ignores.
        /// </summary>
        private void OpenHomePage_Click(object sender, EventArgs e) {
            this.OpenUrl(this._MovieDetailsViewModel?.MovieInfo?.Homepage);
        }

        /// <summary>
        /// Builds the IMDb title page URL from the movie's IMDb id. A null id does nothing here,
        /// and OpenUrl would not reach an empty id because the button is hidden by FillInfos.
        /// </summary>
        private void OpenInImdb_Click(object sender, EventArgs e) {
            string imdbId = this._MovieDetailsViewModel?.MovieInfo?.ImdbId;
            if (imdbId == null) {
                return;
            }
            string url = $"https://www.imdb.com/title/{imdbId}";
            this.OpenUrl(url);
        }

        /// <summary>
        /// Shared link opener. Null or empty input is ignored. Otherwise a toast is shown, and the
        /// URL opens in a custom tab when the manager is bound, or in whatever app handles an
        /// ACTION_VIEW intent. The toast task is not awaited.
        /// </summary>
        private void OpenUrl(string url) {
            if (string.IsNullOrEmpty(url)) {
                return;
            }
            ServiceLocatorMirovia.MessageService.DisplayToastAsync(Translations.Global_openingPage);
            if (this._customTabsActivityManager != null) {
                this._customTabsActivityManager.LaunchUrl(url, null, false);
                return;
            }
            Intent intent = new Intent(Intent.ActionView);
            intent.SetData(Android.Net.Uri.Parse(url));
            this.Activity.StartActivity(intent);
        }

        /// <summary>
        /// Trakt movie pages are addressed here by the slug rather than a numeric id.
        /// </summary>
        private void OpenInTrakt_Click(object sender, EventArgs e) {
            string slug = this._MovieDetailsViewModel?.MovieInfo?.SlugId;
            if (slug == null) {
                return;
            }
            string url = $"https://trakt.tv/movies/{slug}";
            this.OpenUrl(url);
        }

        /// <summary>
        /// Only the movie itself is checked; TmdbId is written into the URL as it is.
        /// </summary>
        private void OpenInTmdb_Click(object sender, EventArgs e) {
            MovieInfo movieInfo = this._MovieDetailsViewModel?.MovieInfo;
            if (movieInfo == null) {
                return;
            }

            string url = $"https://www.themoviedb.org/movie/{movieInfo.TmdbId}";
            this.OpenUrl(url);
        }
        
        /// <summary>
        /// Opens the URL the top image was loaded from in a full-screen viewer. Nothing happens
        /// before the URL manager has produced a final URL.
        /// </summary>
        private void TopInfosImage_Click(object sender, EventArgs e) {
            string imageUrl = this._MovieDetailsViewModel?.TopInfoImageUrlManager?.FinalImageUrl;
            if (string.IsNullOrEmpty(imageUrl)) {
                return;
            }

            ServiceLocatorMirovia.NavigationService.DisplayImageFullScreen(imageUrl);
        }

        /// <summary>
        /// Shares OpenUrl's custom tab or intent fallback, but skips its toast and its empty-string
        /// check and relies on IsTrailerEmpty instead.
        /// </summary>
        private void _trailerImage_Click(object sender, EventArgs e) {
            var movieInfo = _MovieDetailsViewModel?.MovieInfo;
            if (movieInfo == null || movieInfo.IsTrailerEmpty) {
                return;
            }
            if (this._customTabsActivityManager != null) {
                this._customTabsActivityManager.LaunchUrl(movieInfo.Trailer, null, false);
                return;
            }

            Intent intent = new Intent(Intent.ActionView);
            intent.SetData(Android.Net.Uri.Parse(movieInfo.Trailer));
            this.Activity.StartActivity(intent);
        }

        /// <summary>
        /// Creates and binds the custom tabs manager at most once, until ClearChromeTabInfra resets
        /// the field. If BindService fails, the field is cleared so the link handlers use intents.
        /// The warm-up is deferred to the later connected event.
        /// </summary>
        private void CreateChromeTabInfra() {
            if (this._customTabsActivityManager != null) {
                return;
            }

            // The local copy lets the callback tell whether the field still holds this same
            // manager when the connection arrives.
            var refToActivityManager = this._customTabsActivityManager = new MiroviaCustomTabActivityManager(this.Activity);
            if (this._customTabsActivityManager.BindService(null)) {
                this._customTabsActivityManager.CustomTabsServiceConnected += (_, __) => {
                    //Check whether it's still our activity manager as this is couple of seconds afterwards
                    if (this._customTabsActivityManager == refToActivityManager) {
                        // Warmup(0) is only sent to the manager that is still current. If
                        // ClearChromeTabInfra or a new manager has replaced it in the meantime,
                        // the call is skipped.
                        this._customTabsActivityManager?.Warmup(0);
                    }
                };
            } else {
                this._customTabsActivityManager = null;
            }
        }

        /// <summary>
        /// Unbinds through the manager's Connection when it has one, then drops the reference.
        /// </summary>
        private void ClearChromeTabInfra() {
            if (this._customTabsActivityManager?.Connection != null) {
                this.Activity.UnbindService(this._customTabsActivityManager.Connection);
            }

            this._customTabsActivityManager = null;
        }

        /// <summary>
        /// Despite the name, this returns nothing to await. The rating dialog task is handed to
        /// FireAndForgetSafeAsync, with id and title passed as null when the movie is not loaded.
        /// </summary>
        private void RateTheMovieAsync() {
            TaskUtilities.FireAndForgetSafeAsync(ServiceLocatorMirovia.MessageService.DisplayRateMovieAsync(this._MovieDetailsViewModel?.MovieInfo?.Id, this._MovieDetailsViewModel?.MovieInfo?.Title));
        }

        /// <summary>
        /// Only FinalImageUrl changes matter here. FillTrailer then redraws the trailer block,
        /// which takes its picture from TopInfoImageUrlManager.
        /// </summary>
        private void TvBannerImageUrlManager_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            if (e.PropertyName == nameof(this._MovieDetailsViewModel.TvBannerImageUrlManager.FinalImageUrl)) {
                this.FillTrailer();
            }
        }

        /// <summary>
        /// Reloads the top image whenever the top-info manager publishes a new final URL.
        /// </summary>
        private void BannerImageUrlManager_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            if (e.PropertyName == nameof(this._MovieDetailsViewModel.TopInfoImageUrlManager.FinalImageUrl)) {
                this.FillTopImage();
            }
        }

        /// <summary>
        /// Loads the top image with Picasso. An empty URL shows the movie placeholder. Otherwise
        /// the URL loads at high priority, with the placeholder shown until it arrives, fitted and
        /// centred inside the view. Failures are recorded for analytics instead of propagating to
        /// the event that triggered the reload.
        /// </summary>
        private void FillTopImage() {
            try {
                string imageUrl = this._MovieDetailsViewModel.TopInfoImageUrlManager.FinalImageUrl;
                if (string.IsNullOrEmpty(imageUrl)) {
                    Square.Picasso.Picasso.Get().Load(Resource.Drawable.placeholder_movie).Fit().Into(this._infosImage);
                } else {
                    Square.Picasso.Picasso.Get().Load(imageUrl).Placeholder(Resource.Drawable.placeholder_movie)
                        .Priority(Square.Picasso.Picasso.Priority.High).Fit().CenterInside().Into(this._infosImage);
                }
            } catch (Exception exc) {
                Common.ErrorManagementService.RecordExceptionForAnalytic(exc, "MovieDetails_1_Infos", "FillTopImage");
            }
        }
        
        /// <summary>
        /// Shows either the trailer thumbnail with its play icon or the empty text, never both. A
        /// trailer counts as present when TrailerToEmbed is non-empty, while the click handlers use
        /// Trailer and IsTrailerEmpty.
        /// </summary>
        private void FillTrailer() {
            try {
                MovieInfo movieInfo = this._MovieDetailsViewModel?.MovieInfo;
                // Before the movie is loaded, the trailer block is shown as empty.
                if(movieInfo == null) {
                    this._emptyTrailerText.Visibility = ViewStates.Visible;
                    _trailerPlayButton.Visibility = _trailerImage.Visibility = ViewStates.Gone;
                    return;
                }

                bool hasTrailerLink = string.IsNullOrEmpty( movieInfo.TrailerToEmbed ) == false;
                if (hasTrailerLink) {
                    this._emptyTrailerText.Visibility = ViewStates.Gone;
                    _trailerPlayButton.Visibility = _trailerImage.Visibility = ViewStates.Visible;
                    string imageUrl = this._MovieDetailsViewModel.TopInfoImageUrlManager.FinalImageUrl;
                    if (string.IsNullOrEmpty(imageUrl)) {
                        // Without a top-info image, the thumbnail falls back to the theme's wide
                        // placeholder.
                        Square.Picasso.Picasso.Get().Load(ThemeHelper.WidePlaceholder).Fit().Into(this._trailerImage);
                    }
                    else {
                        Square.Picasso.Picasso.Get().Load(imageUrl)
                            .Priority(Square.Picasso.Picasso.Priority.High)
                            .Placeholder(ThemeHelper.WidePlaceholder).Fit()
                            .Into(this._trailerImage);
                    }
                }
                else {
                    this._emptyTrailerText.Visibility = ViewStates.Visible;
                    _trailerPlayButton.Visibility = _trailerImage.Visibility = ViewStates.Gone;
                }
            }
            catch (Exception exc) {
                Common.ErrorManagementService.RecordExceptionForAnalytic(exc, "MovieDetails_1_Infos", "FillTrailer");
            }
        }

        /// <summary>
        /// Passes the title, which is null when the movie is not loaded, to the message service's
        /// JustWatch call. The returned task is not awaited.
        /// </summary>
        private void OpenInJustWatch_Click(object sender, EventArgs e) {
            string title =  this._MovieDetailsViewModel?.MovieInfo?.Title;
            ServiceLocatorMirovia.MessageService.OpenJustWatchAsync(title);
        }

        /// <summary>
        /// Goes through OpenUrl, so a missing trailer URL is ignored there.
        /// </summary>
        private void OpenTrailer_Click(object sender, EventArgs e) {
            string url = this._MovieDetailsViewModel?.MovieInfo?.Trailer;
            this.OpenUrl(url);
        }

        /// <summary>
        /// Rewrites every text field of the info block from MovieInfo, the user rating and the
        /// movie's list entry. It can be called repeatedly from view-model events and from
        /// OnResume, so each branch sets both text and visibility, and the dynamic genre list is
        /// cleared before being rebuilt.
        /// </summary>
        private void FillInfos() {
            MovieInfo _showInfo = this._MovieDetailsViewModel?.MovieInfo;
            if (_showInfo == null) {
                return;
            }

            // The genres container is assigned in LoadView, so this guard turns calls made before
            // the content is inflated into no-ops.
            if(this._infosGenresContainer == null) {
                return;
            }

            this._openHomePage.Visibility = string.IsNullOrEmpty(_showInfo.Homepage) ? ViewStates.Gone : ViewStates.Visible;
            this._openTrailer.Visibility = _showInfo.IsTrailerEmpty ? ViewStates.Gone : ViewStates.Visible;

            if (string.IsNullOrWhiteSpace(this._MovieDetailsViewModel.UserPersonalNote)) {
                this._infosOverview.Text = _showInfo.Overview;
            }
            else {
                // With a personal note, the overview gains a blank line and a labelled note: the
                // overview text, two newlines, then "<note header> : <note>". A note made only of
                // whitespace counts as no note.
                this._infosOverview.Text = $"{_showInfo.Overview}{Environment.NewLine}{Environment.NewLine}{Translations.MediaItem_PersonalNoteHeader} : {this._MovieDetailsViewModel.UserPersonalNote}";
            }

            _openInImdb.Visibility = string.IsNullOrEmpty(_showInfo?.ImdbId) ? ViewStates.Gone : ViewStates.Visible;

            if (string.IsNullOrEmpty(_showInfo.Tagline)) {
                this._tagLine.Visibility = ViewStates.Gone;
            }
            else {
                string tagLineHtml = $"<i>{_showInfo.Tagline}</i>";
                // On API 24 and later the overload with the legacy mode flag is used; older
                // versions only have the single-argument FromHtml. The i tag renders the tagline
                // in italics.
                var spanned = Build.VERSION.SdkInt >= BuildVersionCodes.N ? Html.FromHtml(tagLineHtml, FromHtmlOptions.ModeLegacy) : Html.FromHtml(tagLineHtml);
                this._tagLine.TextFormatted = spanned;
                this._tagLine.Visibility = ViewStates.Visible;
            }

            if (this._MovieDetailsViewModel.UserRating != null) {
                // The header becomes the formatted rating in upper case and the footer a
                // description of that value, and the icons swap to the rated state.
                _rateActionHeader.Text = string.Format(Translations.MediaItem_YourRatingFormat, this._MovieDetailsViewModel.UserRating.Value).ToUpperInvariant();
                _rateActionFooter.Text = StringHelpers.GetDescriptionForRatingValue(this._MovieDetailsViewModel.UserRating.Value);
                _userRatingIconRated.Visibility = ViewStates.Visible;
                _userRatingIconNotRated.Visibility = ViewStates.Gone;
            }
            else {
                _rateActionHeader.Text = Translations.RateAMovie_ActionButton_Content;
                _rateActionFooter.Text = Translations.Global_WhatDoYouThinkOfIt;
                _userRatingIconRated.Visibility = ViewStates.Gone;
                _userRatingIconNotRated.Visibility = ViewStates.Visible;
            }

            MovieInfoOnHome movieInList = this._MovieDetailsViewModel.MovieInfoOnHome;
            if(movieInList?.WatchedAt != null) {
                // The translated format may contain a line break; replacing it with " : " keeps
                // each date label on one line. The watchlisted and collected labels below do the
                // same.
                this._seenTheLabel.Text = String.Format(Translations.MovieInList_WatchedAtFormat, DateFormatHelper.GetFormattedValueForDate(movieInList.WatchedAt.Value)).Replace(Environment.NewLine, " : ");
                this._seenTheLabel.Visibility = ViewStates.Visible;
            }
            else {
                this._seenTheLabel.Visibility = ViewStates.Gone;
            }
            
            if(movieInList?.WatchlistedAt != null) {
                this._watchlistedTheLabel.Text = String.Format(Translations.MovieInList_WatchlistedAtFormat, DateFormatHelper.GetFormattedValueForDate(movieInList.WatchlistedAt.Value)).Replace(Environment.NewLine, " : ");
                this._watchlistedTheLabel.Visibility = ViewStates.Visible;
            }
            else {
                this._watchlistedTheLabel.Visibility = ViewStates.Gone;
            }

            if(movieInList?.CollectedAt != null) {
                this._collectedTheLabel.Visibility = ViewStates.Visible;
                this._collectedTheLabel.Text = String.Format(Translations.MovieInList_CollectedAtFormat, DateFormatHelper.GetFormattedValueForDate(movieInList.CollectedAt.Value)).Replace(Environment.NewLine, " : ");
            }
            else {
                this._collectedTheLabel.Visibility = ViewStates.Gone;
            }

            // The separator between genres and date labels appears when at least one of the three
            // dates is set. It stays hidden when the list entry itself is null.
            if (movieInList?.WatchlistedAt != null || movieInList?.CollectedAt != null || movieInList?.WatchedAt != null) {
                this._genreSeparatorToActionDateLabels.Visibility = ViewStates.Visible;
            }
            else {
                this._genreSeparatorToActionDateLabels.Visibility = ViewStates.Gone;
            }

            var showgenres = _showInfo.GenresEnumerables;
            // With no genres, the list becomes the single pseudo-genre "MOVIE", so the row is
            // never empty. Clicking that entry opens the top genre page with an empty genre.
            if(showgenres.Any() == false) {
                showgenres = showgenres.Union(new string[] { "MOVIE" } ).ToArray();
            }

            // Removes dynamic entries from the end back to index 1, keeping the first child of the
            // container. Going backwards keeps the remaining indices valid while removing.
            for (int i = this._infosGenresContainer.ChildCount - 1; i > 0; i--) {
                this._infosGenresContainer.RemoveViewAt(i);
            }

            // Genres are shown longest first, and every entry except the last gets a trailing ",
            // ". For example, "Drama" and "Action" render as "Action, " followed by "Drama".
            var sortGenreByLength = showgenres.OrderByDescending(g => g.Length).ToList();
            for(var genres = 0; genres < sortGenreByLength.Count; genres++) {
                string genre = sortGenreByLength[genres];
                if (string.IsNullOrWhiteSpace(genre)) {
                    continue;
                }
                var isLast = genres == sortGenreByLength.Count() - 1;
                TextView genreTextView = (TextView)this.Activity.LayoutInflater.Inflate(Resource.Layout.simple_textview, this._infosGenresContainer, false);
                genreTextView.Text = StringHelpers.Capitalize(StringHelpers.TranslateGenreSlug(genre).ToLower()) + (isLast ? string.Empty : ", ");
                genreTextView.Clickable = true;
                // The lambda captures genre, which is declared inside the loop body, so each view
                // navigates with its own genre.
                genreTextView.Click += (_, __) => {
                    ServiceLocatorMirovia.NavigationService.NavigateToTopGenrePage(genre == "MOVIE" ? string.Empty : genre, MediaItemType.Movie);
                };

                this._infosGenresContainer.AddView(genreTextView);
            }

            // With the hide-ratings setting on, community ratings only show once the user has
            // rated the movie; otherwise a notice replaces them. The TMDB rating below uses the
            // same choice.
            bool displayRatings = LocalSettingsService.Instance.HideRatingsOfNotYetRatedItems ? this._MovieDetailsViewModel.UserRating != null : true;
            this._infosRating.Text = displayRatings ? _showInfo.RatingPercent : Translations.Global_RatingHidedBecauseNotRatedYourself;
            // Only counts above 1 use the plural word, so 0 and 1 votes both read as singular.
            this._infosRatingNumber.Text = _showInfo.Votes.ToString() + " " + string.Format(_showInfo.Votes > 1 ? Translations.Global_VotePlural : Translations.Global_VoteSingle);

            // A runtime of 0 or less shows the unknown label. A runtime of 125 becomes
            // TimeSpan.FromMinutes(125), which is then formatted for display.
            _infosRuntime.Text = _showInfo.Runtime > 0 ? TimeSpan.FromMinutes(_showInfo.Runtime).ToHumanReadableTimeSpanString() : Translations.Global_Unknow;

            // Directors are refreshed together with the rest of the info, and also on their own
            // when the Directors property changes.
            FillDirectors();

            _infosReleaseDate.Text = _showInfo.ReleasedDisplayable;

            // Country, certification and original name each hide their header and value together
            // when empty. Country and certification are upper-cased when shown.
            if (string.IsNullOrEmpty(_showInfo.Country)) {
                _countryHeader.Visibility = _country.Visibility = ViewStates.Gone;
            }
            else {
                _countryHeader.Visibility = _country.Visibility = ViewStates.Visible;
                _country.Text =_showInfo.Country.ToUpperInvariant();
            }
            

            if (string.IsNullOrEmpty(_showInfo.Certification)) {
                _certificationHeader.Visibility = _certification.Visibility = ViewStates.Gone;
            }
            else {
                _certificationHeader.Visibility = _certification.Visibility = ViewStates.Visible;
                _certification.Text = _showInfo.Certification.ToUpperInvariant();
            }


            if (string.IsNullOrEmpty(_showInfo.OrignalName)) {
                _originalNameHeader.Visibility = _originalName.Visibility = ViewStates.Gone;
            }
            else {
                _originalNameHeader.Visibility = _originalName.Visibility = ViewStates.Visible;
                _originalName.Text = _showInfo.OrignalName;
            }

            // The budget only shows for positive values. The invariant format with a space as
            // group separator turns 150000000 into "150 000 000", and " $" is then appended.
            if (_showInfo.Budget != null && _showInfo.Budget > 0) {
                _budget.Visibility = _budgetHeader.Visibility = ViewStates.Visible;
                // The clone is needed because the invariant culture's NumberFormatInfo is
                // read-only and its group separator cannot be changed directly.
                var nfi = (NumberFormatInfo)CultureInfo.InvariantCulture.NumberFormat.Clone();
                nfi.NumberGroupSeparator = " ";
                var budgetFormatted = _showInfo.Budget.Value.ToString("#,0", nfi);
                _budget.Text = budgetFormatted + " $";
            }
            else {
                _budget.Visibility = _budgetHeader.Visibility = ViewStates.Gone;
            }

            // The TMDB line needs both a vote count and a rating. It reads as "<rating> - 1234
            // <votes word>", using the same plural rule as the main votes.
            if (_showInfo.VotesTmdb != null && _showInfo.RatingTmdb != null) {
                _tmdbRatingHeader.Visibility = _tmdbRating.Visibility = ViewStates.Visible;
                string displayableRating = displayRatings ? _showInfo.RatingTmdbPercent : Translations.Global_RatingHidedBecauseNotRatedYourself;
                _tmdbRating.Text = $"{displayableRating} - {_showInfo.VotesTmdb}{ " " + String.Format(_showInfo.VotesTmdb > 1 ? Translations.Global_VotePlural : Translations.Global_VoteSingle)}";
            }
            else {
                _tmdbRatingHeader.Visibility = _tmdbRating.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Uses the plural header when there is more than one director and the singular otherwise,
        /// then rebuilds the clickable names. With no directors it returns after setting the
        /// header, leaving the container's existing entries as they are.
        /// </summary>
        private void FillDirectors() {
            _infos_DirectorsHeader.Text = this._MovieDetailsViewModel?.Directors?.Length > 1 ? StringHelpers.Capitalize(Translations.MovieDetails_Info_Director_Plural.ToLowerInvariant()).TrimEnd() + " : " : StringHelpers.Capitalize(Translations.MovieDetails_Info_Director_Single.ToLowerInvariant()).TrimEnd() + " : ";

            if (this._MovieDetailsViewModel?.Directors == null || this._MovieDetailsViewModel?.Directors?.Any() != true) {
                return;
            }

            // Uses the same backward removal as the genres, keeping the container's first child.
            for (int i = this._infos_DirectorsContainer.ChildCount - 1; i > 0; i--) {
                this._infos_DirectorsContainer.RemoveViewAt(i);
            }

            for (var directors = 0; directors < this._MovieDetailsViewModel.Directors.Length; directors++) {
                var isLast = directors == this._MovieDetailsViewModel.Directors.Length - 1;
                CastToDisplay creator = this._MovieDetailsViewModel.Directors[directors];
                TextView creatorTextView = (TextView)this.Activity.LayoutInflater.Inflate(Resource.Layout.simple_textview, this._infos_DirectorsContainer, false);
                // Every name except the last gets a trailing ", ", so two directors render as
                // "<first>, " followed by "<second>".
                creatorTextView.Text = creator.ShowPeople.RealName + (isLast ? string.Empty : ", ");
                creatorTextView.Clickable = true;
                creatorTextView.Click += (_, __) => {
                    // Each click opens the people page for the director captured in this
                    // iteration.
                    ServiceLocatorMirovia.NavigationService.NavigateToPeoplePage(creator);
                };

                this._infos_DirectorsContainer.AddView(creatorTextView);
            }
        }

        /// <summary>
        /// Removes the three handlers LoadView added, so the view model no longer calls into a
        /// destroyed fragment, then unbinds the custom tabs service before the base call.
        /// </summary>
        public override void OnDestroy() {
            if (this._MovieDetailsViewModel != null) {
                this._MovieDetailsViewModel.PropertyChanged -= ViewModel_PropertyChanged;
                this._MovieDetailsViewModel.TopInfoImageUrlManager.PropertyChanged -= BannerImageUrlManager_PropertyChanged;
                this._MovieDetailsViewModel.TvBannerImageUrlManager.PropertyChanged -= TvBannerImageUrlManager_PropertyChanged;
            }
            this.ClearChromeTabInfra();
            base.OnDestroy();
        }

        /// <summary>
        /// Maps each view-model change to the smallest refresh. Cast or crew rebuilds one list.
        /// Rating, note, list entry and watched, collected or watchlisted state refill the info
        /// fields. A new MovieInfo also redraws the trailer, and the loading flags toggle the
        /// spinners.
        /// </summary>
        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            switch (e.PropertyName) {
                //Cast
                case nameof(this._MovieDetailsViewModel.Cast):
                    this.ManageMovieCastChange(crew: false);
                    break;
                case nameof(this._MovieDetailsViewModel.Crew):
                    this.ManageMovieCastChange(crew: true);
                    break;
                case nameof(this._MovieDetailsViewModel.UserRating):
                case nameof(this._MovieDetailsViewModel.UserPersonalNote):
                case nameof(this._MovieDetailsViewModel.MovieInfoOnHome):
                    this.FillInfos();
                    break;
                case nameof(this._MovieDetailsViewModel.IsWatchlisted):
                case nameof(this._MovieDetailsViewModel.IsCollected):
                case nameof(this._MovieDetailsViewModel.IsWatched):
                case nameof(this._MovieDetailsViewModel.IsMovieManagedComputedOnce):
                    this.FillInfos();
                    break;

                case nameof(this._MovieDetailsViewModel.MovieInfo):
                    this.FillInfos();
                    this.FillTrailer();
                    break;

                case nameof(this._MovieDetailsViewModel.Directors):
                    this.FillDirectors();
                    break;

                case nameof(this._MovieDetailsViewModel.IsLoadingCast):
                    this.ManageCastOrCrewLoaderVisibility();
                    break;
                case nameof (this._MovieDetailsViewModel.IsLoadingSimilarMovies):
                    this.ManagerSimilarMovieLoaderVisibility();
                    break;
                case nameof(this._MovieDetailsViewModel.SimilarMovies):
                    this.SetSimilarMovieAdapter();
                    break;
            }
        }

        /// <summary>
        /// The spinner is shown while similar movies are loading.
        /// </summary>
        private void ManagerSimilarMovieLoaderVisibility() {
            this._similarLoader.Visibility = this._MovieDetailsViewModel.IsLoadingSimilarMovies ? ViewStates.Visible : ViewStates.Gone;
        }

        /// <summary>
        /// Both the cast and the crew spinners follow the single IsLoadingCast flag.
        /// </summary>
        private void ManageCastOrCrewLoaderVisibility() {
            this._crewLoader.Visibility = this._MovieDetailsViewModel.IsLoadingCast ? ViewStates.Visible : ViewStates.Gone;
            this._castLoader.Visibility = this._MovieDetailsViewModel.IsLoadingCast ? ViewStates.Visible : ViewStates.Gone;
        }

        /// <summary>
        /// A fresh adapter is built for each new list. A null list keeps whatever adapter is
        /// already set.
        /// </summary>
        private void SetSimilarMovieAdapter() {
            if (this._MovieDetailsViewModel?.SimilarMovies == null) {
                return;
            }

            this._similarRecyclerView.SetAdapter(new MediaItemInfoRecyclerAdapter(this._MovieDetailsViewModel.SimilarMovies));
        }

        /// <summary>
        /// Rebuilds the cast container (crew false) or the crew container (crew true) from scratch.
        /// A non-empty list shows the group header and adds one inflated row per person. An empty
        /// or null list hides the header only if that list was already processed once before.
        /// Afterwards the fragment view and the host's root coordinator layout are invalidated to
        /// force a redraw.
        /// </summary>
        private void ManageMovieCastChange(bool crew = false) {
            var castEnumerable = crew == false ? this._MovieDetailsViewModel.Cast : this._MovieDetailsViewModel.Crew;

            LinearLayout castOrCrewContainer = crew == false ? this._castLinearLayout : this._crewLinearLayout;

            // The container is cleared first, so calling this again for the same list never
            // duplicates rows.
            castOrCrewContainer.RemoveAllViews();
            if (castEnumerable != null && castEnumerable.Any()) {
                if (crew) {
                    this._crewGroupHeaderSeparator.Visibility = this._crewGroupHeader.Visibility = ViewStates.Visible;
                }
                else {
                    this._castGroupHeaderSeparator.Visibility = this._castGroupHeader.Visibility = ViewStates.Visible;
                }

                foreach(var cast in castEnumerable) {
                    // This is the person captured by the click handler, which opens that person's
                    // details.
                    CastToDisplay closure = cast;
                    // The row is inflated without a parent; AddView below attaches it to the
                    // container.
                    View constumeItem = LayoutInflater.From(this.Context).Inflate(Resource.Layout.abc_movie_detail_actors_item, null);
                    constumeItem.FindViewById<TextView>(Resource.Id.abc_movie_detail_actor_item_realName).Text = cast.ShowPeople?.RealName;
                    constumeItem.FindViewById<TextView>(Resource.Id.abc_movie_detail_actor_item_characterName).Text = cast.ShowPeople?.CharacterName;
                    constumeItem.FindViewById<TextView>(Resource.Id.abc_movie_detail_actor_item_age).Text = cast.DisplayableAge;

                    constumeItem.Clickable = true;
                    constumeItem.Click += (_, __) => {
                        ServiceLocatorMirovia.MessageService.DisplayPersonDetails(closure);
                    };

                    //if it's the crew we don't display the image
                    if (crew) {
                        constumeItem.FindViewById<ImageView>(Resource.Id.abc_movie_detail_actor_item_profileImageView).Visibility = ViewStates.Gone;
                    }
                    else if (cast.ShowPeople != null ) {
                        // Cast photos load at high priority with a profile placeholder and a
                        // rounded-rectangle transform with argument 4.
                        Square.Picasso.Picasso.Get().Load(cast.ShowPeople.ImageProfile).Priority(Square.Picasso.Picasso.Priority.High).Placeholder(Resource.Drawable.placeholder_profile)
                                                            .Fit().Transform(new com.lorvavex.mirovia.Helpers.RoundedRectangleTransformation(4))
                                                            .Into(constumeItem.FindViewById<ImageView>(Resource.Id.abc_movie_detail_actor_item_profileImageView));
                    }

                    castOrCrewContainer.AddView(constumeItem);
                }
            }
            else {
                // On the first empty result the flag is still false, so the header keeps its
                // current visibility. For example, LoadView's call with a null list only sets the
                // flag, and a later empty Cast or Crew event then hides the header and separator.
                if (this._crewProcessDoneOnce && crew) {
                    this._crewGroupHeaderSeparator.Visibility = this._crewGroupHeader.Visibility = ViewStates.Gone;
                    this._crewProcessDoneOnce = true;
                }
                if (this._castProcessDoneOnce && crew == false) {
                    this._castGroupHeaderSeparator.Visibility = this._castGroupHeader.Visibility = ViewStates.Gone;
                    this._castProcessDoneOnce = true;
                }

                // The flags are set here for every empty result; the two checks above depend on
                // this.
                if (crew) {
                    this._crewProcessDoneOnce = true;
                }
                if (crew == false) {
                    this._castProcessDoneOnce = true;
                }
            }

            //force the redraw otherwise the container is not displayed when we land on the page
            if (this.View != null) {
                // Invalidation failures on the fragment view are ignored. The activity's layout
                // below is handled the same way, but its exception is written out when a debugger
                // is attached.
                try {
                    this.View.Invalidate();
                }
                catch { }
            }
            try {
                if (this.Activity != null && (this.Activity as MovieDetailsView)?.RootCoordinatorLayout != null) {
                    (this.Activity as MovieDetailsView)?.RootCoordinatorLayout.Invalidate();
                }

            }
            catch(Exception ex) {
                ex.WriteLineIfDebuggerAttached();
            }
        }
    }
}
