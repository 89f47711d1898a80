/*
 * Builds and refreshes the information tab of a show's detail screen: overview, genres, creators,
 * ratings, air times, external links, trailer thumbnail, top image, per-season rating bars, cast,
 * crew and similar shows. OnCreateView only inflates an outer scroll view and wraps a ViewStub in
 * a Lazy. LoadView runs when the fragment is made visible, or on the next OnCreateView if no fresh
 * view exists yet; it inflates the stub, binds every widget, subscribes to the view model and its
 * three image URL managers, then runs each fill step once. After that, PropertyChanged
 * notifications go through ViewModel_PropertyChanged and the image handlers, which refresh only
 * the affected section. Link clicks go through OpenUrl, which prefers a bound custom tabs manager
 * and otherwise falls back to an ACTION_VIEW intent; OnDestroy removes the subscriptions and
 * unbinds that service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.Core.Widget;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using com.lorvavex.mirovia.Helpers;
using Com.Google.Android.Flexbox;
using PopupMenu = Android.Widget.PopupMenu;
using Square.Picasso;
using System.ComponentModel;
using System.Threading.Tasks;
using MIROVIA.Common;
using MIROVIA.Core.Common;
using MIROVIA.Core.ViewModels.ShowDetails;
using MIROVIA.Domain;
using MIROVIA.Domain.Enums;
using MIROVIA.Droid.UI.Infra;
using MIROVIA.Droid.UI.Views.Home;
using MIROVIA.Helpers.IOC;
using MIROVIA.i18n;
using MIROVIA.Views.Show;
using Debug = System.Diagnostics.Debug;
using Console = System.Console;

namespace MIROVIA.Droid.UI.Views.ShowDetails
{
    public class ShowDetails_1_Infos : Fragment
    {
        /// <summary>
        /// A new Lazy is created on each OnCreateView, and its IsValueCreated flag doubles as the
        /// marker that LoadView has already bound widgets for the current view.
        /// </summary>
        Lazy<View> _inflatedView;

        /// <summary>
        /// The first read inflates the ViewStub, which replaces the stub in the hierarchy; later
        /// reads return that same inflated view without inflating again.
        /// </summary>
        View InflatedView
        {
            get { return _inflatedView.Value; }
        }

        private LinearLayout _castLinearLayout;
        private LinearLayout _crewLinearLayout;
        private TextView _crewGroupHeader;
        private TextView _castGroupHeader;
        private View _castGroupHeaderSeparator;
        private View _crewGroupHeaderSeparator;
        private View _castLoader;
        private View _crewLoader;
        private TextView _infosOverview;
        private TextView _infosAirDay;
        private TextView _infosStatus;
        private TextView _infosNetwork;
        private View _userRatingIconRated;
        private View _userRatingIconNotRated;
        private TextView _infosAirTime;
        private TextView _infosRuntime;
        private TextView _infosTotalRuntime;
        private TextView _infosYear;
        private TextView _tmdbRating;
        private TextView _tmdbRatingHeader;
        private ImageView _trailerPlayButton;
        private ImageView _trailerImage;
        private TextView _emptyTrailerText;
        private ImageView _infosImage;
        /// <summary>
        /// One drawable instance, built in LoadView from the selected theme colour, is used as the
        /// background of every season rating bar.
        /// </summary>
        private ColorDrawable _foregroundColorBackgroundDrawable;
        private Color _labelColor;
        /// <summary>
        /// These two flags stay false until ManageShowCastChange first sees an empty crew or cast
        /// list; only empty lists that arrive after that hide the matching group header.
        /// </summary>
        private bool _crewProcessDoneOnce;
        private bool _castProcessDoneOnce;
        private LinearLayout _seasonRatingContainer;
        private TextView _seasonRatingHeader;
        private View _seasonRatingSeparator;
        private TextView _infosRating;
        private FlexboxLayout _infosGenresContainer;
        private TextView _infosRatingNumber;
        private ShowDetailsViewModel _showDetailsViewModel;
        private MiroviaCustomTabActivityManager _customTabsActivityManager;
        /// <summary>
        /// Set when LoadView is asked to run but cannot use the current view; OnCreateView checks
        /// it and performs the deferred load on the new view.
        /// </summary>
        private bool _loadAfteViewCreation;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            var tv = new TypedValue();
            Activity.Theme.ResolveAttribute(Resource.Attribute.colorRatingsBackground, tv, true);

            // The host activity must be a ShowDetailsView, or this cast throws; the fragment reads
            // from and subscribes to that activity's view model rather than owning one.
            _showDetailsViewModel = ((ShowDetailsView) Activity).ViewModel;
            var scrollView = inflater.Inflate(Resource.Layout.show_Infos, container, false) as NestedScrollView;
            // The stub is not inflated here; that happens on the first read of InflatedView inside
            // LoadView, so an unseen tab never pays for the full layout.
            _inflatedView = new Lazy<View>(() => scrollView.FindViewById<ViewStub>(Resource.Id.show_info_layout_stub).Inflate());

            // Covers the case where the fragment was marked visible before this view existed:
            // LoadView then only set the flag, and the real load happens now.
            if (_loadAfteViewCreation)
            {
                LoadView();
            }

            return scrollView;
        }

        public override bool UserVisibleHint
        {
            get => base.UserVisibleHint;
            set
            {
                base.UserVisibleHint = value;

                // Only a true hint triggers loading; LoadView itself decides whether to bind now
                // or defer, so repeated true values after loading only set the deferral flag.
                if (value)
                {
                    LoadView();
                }
            }
        }

        public override async void OnResume()
        {
            base.OnResume();
            // Skips the refresh when LoadView hasn't inflated the stub for this view, because the
            // widget fields would still be unbound.
            if (_inflatedView.IsValueCreated)
            {
                // FillInfos runs after a 600 ms pause; it returns early on its own when ShowInfo
                // is missing or the genre container was never bound.
                await Task.Delay(600);
                FillInfos();
            }
        }

        private void LoadView()
        {
            // Two cases defer: no Lazy yet because OnCreateView hasn't run, or the stub was
            // already inflated for this view. Either way the flag makes the next OnCreateView,
            // which builds a fresh Lazy, run the load.
            if (_inflatedView == null || _inflatedView.IsValueCreated)
            {
                _loadAfteViewCreation = true;
                return;
            }

            // The flag is cleared before binding, and the read of InflatedView on the next line is
            // what actually inflates the stub.
            _loadAfteViewCreation = false;
            var layout = InflatedView;
            _infosOverview = layout.FindViewById<TextView>(Resource.Id.show_info_overview);
            _infosGenresContainer = layout.FindViewById<FlexboxLayout>(Resource.Id.show_info_genre_container);
            _infosRating = layout.FindViewById<TextView>(Resource.Id.show_info);
            _infosRatingNumber = layout.FindViewById<TextView>(Resource.Id.show_info_votes_count);
            var starsContainer = layout.FindViewById<View>(Resource.Id.show_info_rating_action_container);
            starsContainer.Clickable = true;
            // The whole star area is the rate action; tapping it opens the rate dialog through
            // RateTheShowAsync.
            starsContainer.Click += (_, __) => RateTheShowAsync();
            _infosStatus = layout.FindViewById<TextView>(Resource.Id.show_info_status);
            var statusLabel = layout.FindViewById<TextView>(Resource.Id.show_info_status_label);
            statusLabel.Text = Translations.ShowDetails_ShowInfo_Status_Text;

            var genreHeader = layout.FindViewById<TextView>(Resource.Id.show_info_genre_header);
            // The translated label is lowercased, then capitalised, then suffixed with " : "; the
            // same normalisation is applied to several headers below.
            genreHeader.Text = Translations.ShowDetails_ShowInfo_Genre.ToLower().Capitalize() + " : "; 
            
            _infosAirDay = layout.FindViewById<TextView>(Resource.Id.show_info_airday);
            var airDayHeader = layout.FindViewById<TextView>(Resource.Id.show_info_airday_header);
            airDayHeader.Text = Translations.ShowDetails_ShowInfo_Air_Text;
            var channelHeader = layout.FindViewById<TextView>(Resource.Id.show_info_network_label);
            // The channel label gets one space on each side so it does not run into the text
            // around it.
            channelHeader.Text = " " + Translations.Home_Incoming_OnChannelLink_Text + " ";
            var firstYearHeader = layout.FindViewById<TextView>(Resource.Id.show_info_year_label);
            firstYearHeader.Text = Translations.ShowDetails_ShowInfo_FirstYear_Text;

            // These are the default texts for a show the user has not rated; FillInfosRating
            // replaces them once a user rating exists and restores them otherwise.
            _rateActionHeader = layout.FindViewById<TextView>(Resource.Id.show_info_rate_action_header);
            _rateActionHeader.Text = Translations.RateAShow_ActionButton_Content;
            _rateActionFooter = layout.FindViewById<TextView>(Resource.Id.show_info_rate_action_footer);
            _rateActionFooter.Text = Translations.Global_WhatDoYouThinkOfIt;

            _airAt = layout.FindViewById<TextView>(Resource.Id.show_info_airday_on_text);
            _airAt.Text = Translations.ShowDetails_ShowInfo_AirAt_Text;
            _userRatingIconNotRated = layout.FindViewById(Resource.Id.show_info_rating_action_icon_notrated);
            _userRatingIconRated = layout.FindViewById(Resource.Id.show_info_rating_action_icon_rated);
            _infosAirTime = layout.FindViewById<TextView>(Resource.Id.show_info_airtime);
            _infosNetwork = layout.FindViewById<TextView>(Resource.Id.show_info_network);
            _infosRuntime = layout.FindViewById<TextView>(Resource.Id.show_info_runtime);
            var runtimeHeader = layout.FindViewById<TextView>(Resource.Id.show_info_episode_runtime_header);
            runtimeHeader.Text = Translations.ShowDetails_ShowInfo_Runtime_Text.ToLowerInvariant().Capitalize()
                .TrimEnd()+" ";
            var minLabel = layout.FindViewById<TextView>(Resource.Id.show_info_runtime_min_header);
            // The plural minute pattern is formatted with an empty argument, then trimmed and
            // lowercased, so only the unit word remains, preceded by one space.
            minLabel.Text = " "+ string.Format(Translations.Global_TimeSpan_Minute_Plural, string.Empty).Trim().ToLowerInvariant();
            _infosTotalRuntime = layout.FindViewById<TextView>(Resource.Id.show_info_total_runtime);
            var totalRuntimeHeader = layout.FindViewById<TextView>(Resource.Id.show_info_total_runtime_header);
            totalRuntimeHeader.Text = Translations.ShowDetails_ShowInfo_TotalRuntime.ToLowerInvariant().Capitalize()
                .TrimEnd() + " : ";

            _infos_CreatorsContainer = layout.FindViewById<FlexboxLayout>(Resource.Id.show_infos_creators_container);
            _infos_CreatorsHeader = layout.FindViewById<TextView>(Resource.Id.show_infos_creators_header);
            _infos_CreatorsHeader.Text = Translations.ShowDetails_Info_Creator_Single.ToLowerInvariant().Capitalize()
                .TrimEnd() +" : ";

            _infosYear = layout.FindViewById<TextView>(Resource.Id.show_info_year);
            _tmdbRating = layout.FindViewById<TextView>(Resource.Id.show_info_tmdb_rating);
            _tmdbRatingHeader = layout.FindViewById<TextView>(Resource.Id.show_info_tmdb_rating_label);
            _tmdbRatingHeader.Text = Translations.ShowDetails_ShowInfo_TmdbRatingHeader.ToLowerInvariant().Capitalize()
                .TrimEnd() + " : ";
            var openInTmdbButton = layout.FindViewById<TextView>(Resource.Id.show_info_OpenInTmdb_button);
            openInTmdbButton.Text = Translations.ShowDetails_OpenInTmdb;
            openInTmdbButton.Clickable = true;
            openInTmdbButton.Click += OpenInTmdb_Click;
            var openInTraktButton = layout.FindViewById<TextView>(Resource.Id.show_info_OpenInTrakt_button);
            openInTraktButton.Text = Translations.ShowDetails_OpenInTrakt;
            openInTraktButton.Clickable = true;
            openInTraktButton.Click += OpenInTrakt_Click;
            var openInJustWatch = layout.FindViewById<TextView>(Resource.Id.show_info_open_justwatch);
            // The JustWatch, Trailer and TVDB buttons use fixed untranslated labels, unlike the
            // other link buttons.
            openInJustWatch.Text = "JustWatch";
            openInJustWatch.Clickable = true;
            openInJustWatch.Click += OpenInJustWatch_Click;
            // Homepage, trailer and TVDB buttons are kept in fields because ComputeLinkVisibility
            // hides them when the show lacks the matching data.
            _openHomePage = layout.FindViewById<TextView>(Resource.Id.show_info_OpenHomePage_button);
            _openHomePage.Text = Translations.ShowDetails_OpenHomePage;
            _openHomePage.Clickable = true;
            _openHomePage.Click += OpenHomePage_Click;
            
            _openTrailer = layout.FindViewById<TextView>(Resource.Id.show_info_OpenTrailer_button);
            _openTrailer.Text = "Trailer";
            _openTrailer.Clickable = true;
            _openTrailer.Click += OpenTrailer_Click;
            _openTvdb = layout.FindViewById<TextView>(Resource.Id.show_info_OpenInTvdb_button);
            _openTvdb.Text = "TVDB";
            _openTvdb.Clickable = true;
            _openTvdb.Click += OpenTvDb_Click;

            _country = layout.FindViewById<TextView>(Resource.Id.show_info_country);
            _countryHeader = layout.FindViewById<TextView>(Resource.Id.show_info_countryHeader);
            _countryHeader.Text = Translations.ShowDetails_ShowInfo_OriginalCountryHeader.TrimEnd() + " : ";
            _certification = layout.FindViewById<TextView>(Resource.Id.show_info_certification);
            _certificationHeader = layout.FindViewById<TextView>(Resource.Id.show_info_certification_header);
            _certificationHeader.Text = Translations.MediaItemDetails_ShowInfo_CertificationHeader.TrimEnd() + " : ";
            _originalName = layout.FindViewById<TextView>(Resource.Id.show_info_original_name);
            _originalNameHeader = layout.FindViewById<TextView>(Resource.Id.show_info_original_name_header);
            _originalNameHeader.Text = Translations.ShowDetails_ShowInfo_OriginalNameHeader.TrimEnd() + " : ";
            _trailerPlayButton = layout.FindViewById<ImageView>(Resource.Id.show_info_trailer_overlay);
            _trailerImage = layout.FindViewById<ImageView>(Resource.Id.show_info_trailer_image);
            _trailerImage.Clickable = true;
            _trailerImage.Click += _trailerImage_Click;
            _emptyTrailerText = layout.FindViewById<TextView>(Resource.Id.show_info_trailer_empty_text);
            _emptyTrailerText.Text = Translations.ShowDetails_ShowInfo_CastOrCrewEmpty_Text;
            _infosImage = layout.FindViewById<ImageView>(Resource.Id.show_info_image);
            _infosImage.Clickable = true;
            _infosImage.Click += TopInfosImage_Click;
            // The top image gets a minimum height of 563/1000 of the screen width, close to 9/16;
            // on a 1080 px wide screen that is (int)(1080 × 0.563) = 608 px.
            var width = Resources.System.DisplayMetrics.WidthPixels;
            _infosImage.SetMinimumHeight((int)(width * 563F / 1000));
            // Both colours are resolved once here and reused by FillSeasonsRating for every bar
            // and label.
            _foregroundColorBackgroundDrawable = new ColorDrawable(new Color(ContextCompat.GetColor(Context, ThemeHelper.SelectedColor)));
            _labelColor = new Color(ContextCompat.GetColor(Context, Resource.Color.white));

            _seasonRatingContainer = layout.FindViewById<LinearLayout>(Resource.Id.showinfo_seasons_rating_container);
            _seasonRatingHeader = layout.FindViewById<TextView>(Resource.Id.showinfo_seasons_rating_label);
            _seasonRatingHeader.Text = Translations.ShowDetails_ShowInfo_SeasonsRatingGroupHeader_Text;
            _seasonRatingSeparator = layout.FindViewById(Resource.Id.show_info_seasons_separator);

            _castLinearLayout = layout.FindViewById<LinearLayout>(Resource.Id.show_info_cast_container);
            _castGroupHeader = layout.FindViewById<TextView>(Resource.Id.show_info_cast_group_header);
            _castGroupHeader.Text = Translations.ShowDetails_ShowInfo_CastGroupHeader_Text;
            _castGroupHeaderSeparator = layout.FindViewById(Resource.Id.show_info_cast_group_separator);
            _castLoader = layout.FindViewById(Resource.Id.show_info_cast_group_loader);
            _crewLinearLayout = layout.FindViewById<LinearLayout>(Resource.Id.show_info_crew_container);
            _crewGroupHeader = layout.FindViewById<TextView>(Resource.Id.show_info_crew_group_header);
            _crewGroupHeader.Text = Translations.ShowDetails_ShowInfo_CrewGroupHeader_Text;
            _crewGroupHeaderSeparator = layout.FindViewById(Resource.Id.show_info_crew_group_separator);
            _crewLoader = layout.FindViewById(Resource.Id.show_info_crew_group_loader);
            var similarHeader=layout.FindViewById<TextView>(Resource.Id.show_info_similar_group_header_header);
            similarHeader.Text = Translations.ShowDetails_Similar_PanelHeader_Header;
            _similarLoader = layout.FindViewById(Resource.Id.show_info_similar_group_loader);
            _similarRecyclerView = layout.FindViewById<RecyclerView>(Resource.Id.show_info_similar_recycler);
            // Similar shows scroll horizontally; the adapter is set later by
            // SetSimilarShowAdapter.
            _similarRecyclerView.SetLayoutManager(new LinearLayoutManager(Activity, LinearLayoutManager.Horizontal,false));
            
            // Each handler is removed before being added so that, if LoadView runs again for a
            // recreated view while the view model lives on, each subscription exists only once.
            _showDetailsViewModel.PropertyChanged -= ViewModel_PropertyChanged;
            _showDetailsViewModel.PropertyChanged += ViewModel_PropertyChanged;
            _showDetailsViewModel.ClearArtImageUrlManager.PropertyChanged -= BannerImageUrlManager_PropertyChanged;
            _showDetailsViewModel.ClearArtImageUrlManager.PropertyChanged += BannerImageUrlManager_PropertyChanged;
            _showDetailsViewModel.TvBannerImageUrlManager.PropertyChanged -= TvBannerImageUrlManager_PropertyChanged;
            _showDetailsViewModel.TvBannerImageUrlManager.PropertyChanged += TvBannerImageUrlManager_PropertyChanged;
            _showDetailsViewModel.BackgroundImageUrlManager.PropertyChanged -= BackgroundImageUrlManager_PropertyChanged;
            _showDetailsViewModel.BackgroundImageUrlManager.PropertyChanged += BackgroundImageUrlManager_PropertyChanged;
            // All sections are filled once with the view model's current data, because later fills
            // only happen on change notifications.
            FillTrailer();
            FillInfos();
            FillTopImage();
            ComputeLinkVisibility(_showDetailsViewModel?.ShowInfo);
            // Called once for cast and once for crew; with empty lists these first calls only set
            // the matching flag and leave the headers as laid out.
            ManageShowCastChange();
            ManageShowCastChange(true);
            // The custom tabs service is bound after the fills, so links tapped before it connects
            // still go through it, or through an intent if binding failed.
            CreateChromeTabInfra();
            SetSimilarShowAdapter();
            ManageCastOrCrewLoaderVisibility();
            ManagerSimilarShowLoaderVisibility();
            FillSeasonsRating();
        }

        private void OpenInJustWatch_Click(object sender, EventArgs e)
        {
            // Only the show title is passed; a missing ShowInfo passes null on to the message
            // service.
            ServiceLocatorMirovia.MessageService.OpenJustWatchAsync(_showDetailsViewModel?.ShowInfo?.Title);
        }

        private void BackgroundImageUrlManager_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Unlike the other two image handlers, every property change on the background manager
            // reloads the top image, not only FinalImageUrl.
            FillTopImage();
        }

        private void OpenInTrakt_Click(object sender, EventArgs e)
        {
            // The slug is preferred over the id, and nothing opens when both are missing.
            var idOrSlug =  _showDetailsViewModel?.ShowInfo?.SlugId ?? _showDetailsViewModel?.ShowInfo?.Id;
            if(idOrSlug==null)
                return;
            var url = $"https://trakt.tv/shows/{idOrSlug}";
            OpenUrl(url);
        }


        private void OpenTrailer_Click(object sender, EventArgs e)
        {
            OpenUrl(_showDetailsViewModel?.ShowInfo?.Trailer);
        }

        private void OpenTvDb_Click(object sender, EventArgs e)
        {
            // Returns without opening anything when the show has no TVDB id; ComputeLinkVisibility
            // also hides this button in that case.
            if (string.IsNullOrEmpty(_showDetailsViewModel?.ShowInfo?.TvdbId))
                return;
            var url = $"https://www.thetvdb.com/dereferrer/series/{_showDetailsViewModel?.ShowInfo?.TvdbId}";
            OpenUrl(url);
        }

        private void OpenHomePage_Click(object sender, EventArgs e)
        {
            OpenUrl(_showDetailsViewModel?.ShowInfo?.Homepage);
        }

        private void OpenUrl(string url)
        {
            // A null or empty address, such as a missing homepage or trailer, is silently ignored,
            // before any toast is shown.
            if (string.IsNullOrEmpty(url))
                return;
            
            // The toast is shown for both opening paths below.
            ServiceLocatorMirovia.MessageService.DisplayToastAsync(Translations.Global_openingPage, false);
            // The manager is null when binding failed or after ClearChromeTabInfra; the intent
            // fallback then needs an app that handles the URL.
            if (_customTabsActivityManager != null)
            {
                _customTabsActivityManager.LaunchUrl(url, null, false);
                return;
            }

            var intent = new Intent(Intent.ActionView);
            intent.SetData(Android.Net.Uri.Parse(url));
            Activity.StartActivity(intent);
        }


        private void OpenInTmdb_Click(object sender, EventArgs e)
        {
            // The pattern both checks for null and binds ShowInfo; the TMDB id is appended to the
            // address as it is.
            if (_showDetailsViewModel?.ShowInfo is not { } showInfo) return;
            var url = "https://www.themoviedb.org/tv/"+showInfo.TmdbId;
            OpenUrl(url);
        }

        private void TopInfosImage_Click(object sender, EventArgs e)
        {
            // Uses the same priority as FillTopImage: clear art first, then the background image;
            // with neither, nothing opens.
            var url = _showDetailsViewModel?.ClearArtImageUrlManager?.FinalImageUrl;
            if (string.IsNullOrEmpty(url))
            {
                url = _showDetailsViewModel?.BackgroundImageUrlManager?.FinalImageUrl;
                if (string.IsNullOrEmpty(url))
                {
                    return;
                }
            }

            ServiceLocatorMirovia.NavigationService.DisplayImageFullScreen(url);
        }

        private void _trailerImage_Click(object sender, EventArgs e)
        {
            // The guard uses IsTrailerEmpty and opens Trailer, while the thumbnail's visibility in
            // FillTrailer depends on TrailerToEmbed; unlike OpenUrl, no toast is shown.
            if (_showDetailsViewModel?.ShowInfo is not { } showInfo || showInfo.IsTrailerEmpty)
                return;
            if (_customTabsActivityManager != null)
            {
                _customTabsActivityManager.LaunchUrl(showInfo.Trailer, null, false);
                return;
            }

            var intent = new Intent(Intent.ActionView);
            intent.SetData(Android.Net.Uri.Parse(showInfo.Trailer));
            Activity.StartActivity(intent);
        }

        private void CreateChromeTabInfra()
        {
            // Binding happens at most once per manager; ClearChromeTabInfra sets the field back to
            // null so a later call can bind again.
            if (_customTabsActivityManager != null)
            {
                return;
            }

            // The local copy is captured by the callback below so it can tell whether this manager
            // is still the current one when the service connects.
            var manager = _customTabsActivityManager = new MiroviaCustomTabActivityManager(Activity);
            if (_customTabsActivityManager.BindService(null))
            {
                _customTabsActivityManager.CustomTabsServiceConnected += (_, __) =>
                {
                    // A connection arriving after the field was cleared or replaced is ignored, so
                    // a stale manager is never warmed up.
                    if (_customTabsActivityManager == manager)
                    {
                        // Enable pre-fetch
                        _customTabsActivityManager?.Warmup(0);
                    }
                };
            }
            else
            {
                // A failed bind leaves the field null, which makes OpenUrl and the trailer click
                // fall back to ACTION_VIEW intents.
                _customTabsActivityManager = null;
            }
        }

        private void ClearChromeTabInfra()
        {
            // The service is unbound only when a connection object exists; the field is cleared
            // either way.
            if (_customTabsActivityManager?.Connection != null)
            {
                Activity.UnbindService(_customTabsActivityManager.Connection);
            }
            _customTabsActivityManager = null;
        }

        private void RateTheShowAsync()
        {
            // The rate dialog task is not awaited; FireAndForgetSafeAsync runs it in the
            // background, and a missing ShowInfo passes null id and title.
            ServiceLocatorMirovia.MessageService.DisplayRateShowAsync(_showDetailsViewModel?.ShowInfo?.Id,
                _showDetailsViewModel?.ShowInfo?.Title).FireAndForgetSafeAsync();
        }


        private void TvBannerImageUrlManager_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only FinalImageUrl changes on the TV banner manager matter, since that URL is the
            // trailer thumbnail.
            if (e.PropertyName == nameof(_showDetailsViewModel.TvBannerImageUrlManager.FinalImageUrl))
            {
                FillTrailer();
            }
        }

        private void BannerImageUrlManager_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only FinalImageUrl changes on the clear art manager trigger a reload of the top
            // image.
            if (e.PropertyName == nameof(_showDetailsViewModel.ClearArtImageUrlManager.FinalImageUrl))
            {
                FillTopImage();
            }
        }

        private void FillTopImage()
        {
            try
            {
                // Clear art wins over the background image; the background is only used when the
                // clear art URL is empty.
                var remoteUrl = _showDetailsViewModel.ClearArtImageUrlManager.FinalImageUrl;
                if (string.IsNullOrEmpty(remoteUrl))
                {
                    var bg = _showDetailsViewModel?.BackgroundImageUrlManager?.FinalImageUrl;
                    if (string.IsNullOrEmpty(bg))
                    {
                        // With neither image the placeholder itself is loaded as the picture.
                        Picasso.Get().Load(ThemeHelper.WidePlaceholder).Fit().Into(_infosImage);
                    }
                    else
                    {
                        Picasso.Get().Load(bg).Priority(Picasso.Priority.High).Placeholder(ThemeHelper.WidePlaceholder)
                            .Fit()
                            .CenterInside().Into(_infosImage);
                    }
                }
                else
                {
                    // Any load still pending for the top image view is cancelled before the clear
                    // art load is queued.
                    Picasso.Get().CancelRequest(_infosImage);
                    Picasso.Get().Load(remoteUrl).Priority(Picasso.Priority.High)
                        .Placeholder(ThemeHelper.WidePlaceholder)
                        .Fit().CenterInside()
                        .Into(_infosImage);
                }
            }
            catch (Exception e)
            {
                // Any exception, including one from a null manager, is recorded for analytics and
                // swallowed, leaving the previous image in place.
                ErrorManagementService.RecordExceptionForAnalytic(e, nameof(ShowDetails_1_Infos), nameof(FillTopImage));
            }
        }

        private void FillTrailer()
        {
            try
            {
                // With no ShowInfo, the empty-trailer text is shown and the play overlay and
                // thumbnail are removed from layout.
                if (_showDetailsViewModel?.ShowInfo is not { } showInfo)
                {
                    _emptyTrailerText.Visibility = ViewStates.Visible;
                    _trailerPlayButton.Visibility = _trailerImage.Visibility = ViewStates.Gone;
                    return;
                }

                // The thumbnail section is shown only when there is an embeddable trailer; its
                // image comes from the TV banner manager, not from the trailer itself.
                if (!string.IsNullOrEmpty(showInfo.TrailerToEmbed))
                {
                    _emptyTrailerText.Visibility = ViewStates.Gone;
                    _trailerPlayButton.Visibility = _trailerImage.Visibility = ViewStates.Visible;

                    var remoteUrl = _showDetailsViewModel.TvBannerImageUrlManager.FinalImageUrl;
                    if (string.IsNullOrEmpty(remoteUrl))
                    {
                        // No banner URL yet: the placeholder is shown until
                        // TvBannerImageUrlManager_PropertyChanged calls this again.
                        Picasso.Get().Load(ThemeHelper.WidePlaceholder).Fit().Into(_trailerImage);
                    }
                    else
                    {
                        Picasso.Get().Load(remoteUrl).Priority(Picasso.Priority.High).Placeholder(ThemeHelper.WidePlaceholder)
                            .Fit()
                            .Into(_trailerImage);
                    }
                }
                else
                {
                    _emptyTrailerText.Visibility = ViewStates.Visible;
                    _trailerPlayButton.Visibility = _trailerImage.Visibility = ViewStates.Gone;
                }
            }
            catch (Exception e)
            {
                ErrorManagementService.RecordExceptionForAnalytic(e, nameof(ShowDetails_1_Infos), nameof(FillTrailer));
            }
        }

        private void FillTotalRuntime()
        {
            if (_showDetailsViewModel?.ShowInfo == null) return;
            // TotalRuntime is a ready-made display string from the view model, set as it is; its
            // own change notification also calls this.
            _infosTotalRuntime.Text = _showDetailsViewModel.TotalRuntime;
        }

        private void FillInfos()
        {
            // Returns when there is no ShowInfo yet; ViewModel_PropertyChanged calls this again
            // when ShowInfo changes.
            if (_showDetailsViewModel?.ShowInfo is not { } info) return;
            // A null genre container means LoadView hasn't bound the widgets, so none of the fill
            // steps below could run.
            if (_infosGenresContainer == null) return;

            FillCreators();
            ComputeLinkVisibility(info);
            FillInfosOverview(info);
            FillInfosStatus();
            FillInfosGenres(info);
            // The display decision is computed once and passed to the TMDB line, so both ratings
            // follow the same hide rule.
            var shouldDisplayRating = FillInfosRating(info);
            FillInfosAirTimes(info);
            FillTotalRuntime();
            FillInfosCountry(info);
            FillInfosCertification(info);
            FillInfosOriginalName(info);
            // Every step below reads the same ShowInfo snapshot, except those that read the view
            // model directly.
            FillInfosTmdbRating(info, shouldDisplayRating);
        }

        private void FillInfosStatus()
        {
            // The status text comes from the view model rather than ShowInfo and is lowercased; a
            // null status clears the text.
            if (_infosStatus != null) _infosStatus.Text = _showDetailsViewModel.ShowInfoStatus?.ToLowerInvariant();
        }

        private void FillInfosOverview(ShowInfo info)
        {
            // When the user has a non-blank personal note, it is appended after a blank line with
            // a translated header, for example "Overview text", blank line, "Note : my note".
            if (string.IsNullOrWhiteSpace(_showDetailsViewModel.UserPersonalNote))
            { 
                _infosOverview.Text = info.Overview; 
            }
            else
            {
                _infosOverview.Text = info.Overview + Environment.NewLine + Environment.NewLine + Translations.MediaItem_PersonalNoteHeader +" : "+ _showDetailsViewModel.UserPersonalNote; 
            }
        }

        private void FillInfosCountry(ShowInfo info)
        {
            if (string.IsNullOrEmpty(info.Country))
            {
                // The chained assignment gives header and value the same visibility, so the label
                // never shows without its value.
                _countryHeader.Visibility = _country.Visibility = ViewStates.Gone;
            }
            else
            {
                _countryHeader.Visibility = _country.Visibility = ViewStates.Visible;
                // The country code is shown uppercased, the same treatment FillInfosCertification
                // gives certifications.
                _country.Text = info.Country.ToUpperInvariant();
            }
        }
        
        private void FillInfosCertification(ShowInfo info)
        {
            if (string.IsNullOrEmpty(info.Certification))
            {
                _certificationHeader.Visibility = _certification.Visibility = ViewStates.Gone;
            }
            else
            {
                _certificationHeader.Visibility = _certification.Visibility = ViewStates.Visible;
                _certification.Text = info.Certification.ToUpperInvariant();
            }
        }
        
        private void FillInfosOriginalName(ShowInfo info)
        {
            if (string.IsNullOrEmpty(info.OrignalName))
            {
                _originalNameHeader.Visibility = _originalName.Visibility = ViewStates.Gone;
            }
            else
            {
                _originalNameHeader.Visibility = _originalName.Visibility = ViewStates.Visible;
                _originalName.Text = info.OrignalName;
            }
        }

        private void FillInfosTmdbRating(ShowInfo info, bool shouldDisplayRating)
        {
            // The TMDB line shows only when both vote count and rating are present; otherwise
            // header and value are removed from layout.
            if (info is { VotesTmdb: not null , RatingTmdb: not null})
            {
                _tmdbRatingHeader.Visibility = _tmdbRating.Visibility = ViewStates.Visible;
                // With the hide rule active the rating becomes the translated "hidden" text,
                // giving for example "hidden text - 12 votes".
                var ratingString = shouldDisplayRating ? info.RatingTmdbPercent : Translations.Global_RatingHidedBecauseNotRatedYourself;
                // The plural vote label is used only for more than one vote; zero or one use the
                // singular.
                _tmdbRating.Text = $"{ratingString} - {info.VotesTmdb} {string.Format(info.VotesTmdb > 1 ? Translations.Global_VotePlural : Translations.Global_VoteSingle)}";
            }
            else
            {
                _tmdbRatingHeader.Visibility = _tmdbRating.Visibility = ViewStates.Gone;
            }
        }

        private void FillInfosAirTimes(ShowInfo info)
        {
            _infosAirDay.Text = info.Airday?.ToLowerInvariant();
            string airTime;
            // When the air time parses as a DateTime it is formatted by DateFormatHelper;
            // otherwise the show's localised air time string is used as it is.
            if (info.TryToGetAirtimeAsDateTime(out var time))
            {
                airTime = DateFormatHelper.GetFormattedValueForHour(time);
            }
            else
            {
                airTime = info.AirtimeLocalCulture;
            }
            _infosAirTime.Text = airTime;

            _infosNetwork.Text = info.Network;
            // The runtime number is set alone; the minute unit label next to it was set once in
            // LoadView.
            _infosRuntime.Text = info.Runtime.ToString();
            _infosYear.Text = info.Year.HasValue ? info.Year.ToString() : string.Empty;
            // The "air at" connector is hidden when no air time is available, so the air day does
            // not end in a dangling word.
            _airAt.Visibility = string.IsNullOrEmpty(airTime) ? ViewStates.Gone : ViewStates.Visible;
        }

        private bool FillInfosRating(ShowInfo info)
        {
            // Ratings are shown unless the setting to hide ratings of unrated items is on and the
            // user has no rating: setting off shows, setting on with a user rating shows, setting
            // on without one hides.
            var shouldDisplayRating = !LocalSettingsService.Instance.HideRatingsOfNotYetRatedItems ||
                                      _showDetailsViewModel.UserRating != null;
            _infosRating.Text = shouldDisplayRating ? info.RatingPercent : Translations.Global_RatingHidedBecauseNotRatedYourself;
            // The community vote count is always shown, even when the rating itself is hidden; the
            // singular and plural rule matches the TMDB line.
            _infosRatingNumber.Text = info.Votes + " " + string.Format(info.Votes > 1 ? Translations.Global_VotePlural : Translations.Global_VoteSingle);


            // A user rating replaces the "rate it" prompt with the formatted rating, uppercased,
            // and a description of that value, and swaps the not-rated icon for the rated one.
            if (_showDetailsViewModel.UserRating.HasValue)
            {
                _rateActionHeader.Text = string.Format(Translations.MediaItem_YourRatingFormat, _showDetailsViewModel.UserRating.Value).ToUpperInvariant();
                _rateActionFooter.Text = StringHelpers.GetDescriptionForRatingValue(_showDetailsViewModel.UserRating.Value);
                _userRatingIconRated.Visibility = ViewStates.Visible;
                _userRatingIconNotRated.Visibility = ViewStates.Gone;
            }
            else
            {
                _rateActionHeader.Text = Translations.RateAShow_ActionButton_Content;
                _rateActionFooter.Text = Translations.Global_WhatDoYouThinkOfIt;
                _userRatingIconRated.Visibility = ViewStates.Gone;
                _userRatingIconNotRated.Visibility = ViewStates.Visible;
            }
            // The same flag is reused by FillInfosTmdbRating, which FillInfos calls afterwards.
            return shouldDisplayRating;
        }


        private void FillInfosGenres(ShowInfo info)
        {
            
            if (info == null) return;

            // Without an attached activity there is no inflater, and the genre list is left
            // unchanged.
            var inflator = (Activity as Android.App.Activity)?.LayoutInflater;
            if (inflator == null) return;
            var container =_infosGenresContainer;
            if(container == null)return;
            
            // Children are removed from the end down to index 1, so indices stay valid while
            // removing and the first child of the container is kept.
            for (int i = container.ChildCount - 1; i > 0; i--)
            {
                container.RemoveViewAt(i);
            }

            IList<string> genreList = info.GenresEnumerables;
            // An empty genre list is replaced by a single "TV SHOW" entry; a union with an empty
            // list is just that one element.
            if (genreList.Count <= 0)
                genreList = genreList.Union(new[] { "TV SHOW" }).ToList();
            
            for (var i = 0; i < genreList.Count; i++)
            {
                var genre = genreList[i];
                // isLast is computed before skipping blank entries, so only the view for the last
                // list position omits the trailing comma.
                var isLast = i == genreList.Count - 1;
                if (string.IsNullOrWhiteSpace(genre))
                    continue;
                var genreView = inflator.Inflate(Resource.Layout.warpPlainText, container, false) as TextView;
                if (genreView == null)
                    continue;
                // Each genre slug is shown translated, with ", " after every entry but the last,
                // for example "Drama, Comedy".
                genreView.Text = genre.TranslateGenreSlug() + (isLast ? string.Empty : ", ");
                genreView.Clickable = true;
                genreView.Click += (_, __) =>
                    ServiceLocatorMirovia.NavigationService.NavigateToTopGenrePage(genre == "TV SHOW"?string.Empty: genre, MediaItemType.Show);
                container.AddView(genreView);
            }
        }
        
        /// <summary>
        /// These widget fields are bound in LoadView and stay null until the stub is inflated.
        /// </summary>
        private FlexboxLayout _infos_CreatorsContainer;
        private TextView _infos_CreatorsHeader;
        private TextView _country;
        private TextView _countryHeader;
        private TextView _originalName;
        private TextView _originalNameHeader;
        private TextView _rateActionFooter;
        private TextView _rateActionHeader;
        private TextView _airAt;
        private TextView _certification;
        private TextView _certificationHeader;
        private TextView _openHomePage;
        private TextView _openTrailer;
        private TextView _openTvdb;
        private View _similarLoader;
        private RecyclerView _similarRecyclerView;

        private void FillCreators()
        {
            try
            {
                // The plural header is used only for more than one creator; a null list compares
                // as false and gets the singular one.
                _infos_CreatorsHeader.Text = (_showDetailsViewModel?.Creators?.Length > 1
                    ? Translations.ShowDetails_Info_Creator_Plural.ToLowerInvariant().Capitalize().TrimEnd()
                    : Translations.ShowDetails_Info_Creator_Single.ToLowerInvariant().Capitalize().TrimEnd()) + " : ";
                // An empty or null creator list returns before clearing, so creator views from an
                // earlier fill stay in place.
                if (_showDetailsViewModel?.Creators == null ||
                    _showDetailsViewModel?.Creators?.Any() != true)
                    return;
                // As with genres, children are removed from the end, keeping the container's first
                // child.
                for (int i = _infos_CreatorsContainer.ChildCount - 1; i > 0; i--)
                {
                    _infos_CreatorsContainer.RemoveViewAt(i);
                }

                if (_showDetailsViewModel?.Creators == null)
                    return;
                for (int i = 0; i < _showDetailsViewModel.Creators.Length; i++)
                {
                    var isLast = (i == _showDetailsViewModel.Creators.Length - 1);
                    var creator = _showDetailsViewModel.Creators[i];
                    // Creators whose person or person id is null are skipped, while isLast still
                    // refers to the full array position.
                    if (creator.ShowPeople?.Id == null)
                        continue;
                    var genreView =
                        Activity.LayoutInflater.Inflate(
                            Resource.Layout.warpPlainText, _infos_CreatorsContainer,
                            false) as TextView;
                    genreView.Text = creator.ShowPeople.RealName + (isLast ? string.Empty : ", ");
                    // A creator with an empty id is listed but not clickable; only a non-empty id
                    // opens the person page.
                    if (!string.IsNullOrEmpty(creator.ShowPeople.Id))
                    {
                        genreView.Clickable = true;
                        genreView.Click += (_, __) =>
                            ServiceLocatorMirovia.NavigationService.NavigateToPeoplePage(creator);
                    }
                    _infos_CreatorsContainer.AddView(genreView);
                }

            }
            catch (Exception e)
            {
                // Failures are only written out when a debugger is attached, leaving the creator
                // list partly built.
                e.WriteLineIfDebuggerAttached();
            }

        }

        private void ComputeLinkVisibility(ShowInfo info)
        {
            if (info == null)
                return;
            // Each link button is removed from layout when the show lacks the data it would open;
            // the TMDB, Trakt and JustWatch buttons are not handled here.
            _openHomePage.Visibility = string.IsNullOrEmpty(info.Homepage) ? ViewStates.Gone : ViewStates.Visible;
            _openTrailer.Visibility = info.IsTrailerEmpty ? ViewStates.Gone : ViewStates.Visible;
            _openTvdb.Visibility = string.IsNullOrEmpty(info.TvdbId) ? ViewStates.Gone : ViewStates.Visible;
        }

        /// <summary>
        /// Removes every handler LoadView added and unbinds the custom tabs service. Otherwise the
        /// longer-lived view model would keep calling into this destroyed fragment.
        /// </summary>
        public override void OnDestroy()
        {
            // The view model is null when the fragment is destroyed before OnCreateView; removing
            // handlers that LoadView never added is harmless.
            if (_showDetailsViewModel != null)
            {
                _showDetailsViewModel.PropertyChanged -= ViewModel_PropertyChanged;
                _showDetailsViewModel.ClearArtImageUrlManager.PropertyChanged -=
                    BannerImageUrlManager_PropertyChanged;
                _showDetailsViewModel.TvBannerImageUrlManager.PropertyChanged -=
                    TvBannerImageUrlManager_PropertyChanged;
                _showDetailsViewModel.BackgroundImageUrlManager.PropertyChanged -=
                    BackgroundImageUrlManager_PropertyChanged;
            }

            ClearChromeTabInfra();
            base.OnDestroy();
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Each notification refreshes only its own section; names not listed here are ignored,
            // and both UserPersonalNote and UserRating rebuild the whole info block.
            switch (e.PropertyName)
            {
                case nameof(ShowDetailsViewModel.Cast):
                    ManageShowCastChange();
                    break;
                case nameof(ShowDetailsViewModel.TotalRuntime):
                    FillTotalRuntime();
                    break;
                case nameof(ShowDetailsViewModel.UserPersonalNote):
                    FillInfos();
                    break;
                case nameof(ShowDetailsViewModel.Creators):
                    FillCreators();
                    break;
                // A new ShowInfo refreshes the text block, trailer section and link buttons;
                // FillInfos already recomputes link visibility, so the third call repeats it.
                case nameof(ShowDetailsViewModel.ShowInfo):
                    FillInfos();
                    FillTrailer();
                    ComputeLinkVisibility(_showDetailsViewModel?.ShowInfo);
                    break;
                case nameof(ShowDetailsViewModel.SeasonsForRatingDisplay):
                    FillSeasonsRating();
                    break;
                // Crew goes through the same method as cast, with the crew flag set.
                case nameof(ShowDetailsViewModel.Crew):
                    ManageShowCastChange(true);
                    break;
                case nameof(ShowDetailsViewModel.IsLoadingCast):
                    ManageCastOrCrewLoaderVisibility();
                    break;
                case nameof(ShowDetailsViewModel.IsLoadingSimilarShows):
                    ManagerSimilarShowLoaderVisibility();
                    break;
                case nameof(ShowDetailsViewModel.SimilarShows):
                    SetSimilarShowAdapter();
                    break;
                case nameof(ShowDetailsViewModel.UserRating):
                    FillInfos();
                    break;
            }
        }

        private void FillSeasonsRating()
        {
            // All bars are rebuilt from scratch on each call, so earlier bars never remain.
            _seasonRatingContainer.RemoveAllViews();
            var vm = _showDetailsViewModel;
            // With no season ratings, header, container and separator disappear together.
            if (vm.IsSeasonRatingsEmpty)
            {
                _seasonRatingHeader.Visibility = _seasonRatingContainer.Visibility = _seasonRatingSeparator.Visibility = ViewStates.Gone;
                return;
            }

            _seasonRatingHeader.Visibility = _seasonRatingContainer.Visibility = _seasonRatingSeparator.Visibility = ViewStates.Visible;
            // A season rated 10 gets a bar of this full height in pixels.
            var MaxSeasonHeight = 460;
            // The weight sum equals the number of seasons and each column has weight 1, so every
            // season column gets an equal share of the width.
            _seasonRatingContainer.WeightSum = vm.SeasonsForRatingDisplay.Count;
            for (int i = 0; i < vm.SeasonsForRatingDisplay.Count; i++)
            {
                var season = vm.SeasonsForRatingDisplay[i];
                var container = new LinearLayout(Context)
                { Orientation = Android.Widget.Orientation.Vertical }; 
                container.LayoutParameters =
                    new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent,
                        1F)
                    {
                        RightMargin = 2,
                        Weight = 1
                    };
                // Bottom gravity lines the bars up on a common baseline, so shorter bars hang down
                // from the top of their percentage label.
                container.SetVerticalGravity(GravityFlags.Bottom);
                container.SetHorizontalGravity(GravityFlags.CenterHorizontal);
                var seasonBar = new View(Context) { Background = _foregroundColorBackgroundDrawable };
                // The bar height scales linearly with the rating; a rating of 8.5 gives (int)(460
                // × 8.5 / 10) = 391 px.
                var heigth = (int)(MaxSeasonHeight * season.Key.Season.Rating / 10f);
                seasonBar.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, heigth)
                { };

                var textViewRatingPercent = new LightTypeFacedTextView(Context)
                {
                    Text = season.Key.Season.RatingPercent,
                    TextSize = 12,
                    LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent,
                        ViewGroup.LayoutParams.WrapContent)
                };
                textViewRatingPercent.SetTextColor(_labelColor);
                var textViewSeasonNumber = new LightTypeFacedTextView(Context)
                {
                    Text = season.Key.Season.NumberLabel,
                    TextSize = 12,
                    LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent,
                        ViewGroup.LayoutParams.WrapContent) { TopMargin = -50 }
                };
                textViewSeasonNumber.SetTextColor(_labelColor);
                // Each column stacks the percentage label, then the bar, then the season number.
                container.AddView(textViewRatingPercent);
                container.AddView(seasonBar);
                container.AddView(textViewSeasonNumber);
                _seasonRatingContainer.AddView(container);

            }
        }
        
        private void ManagerSimilarShowLoaderVisibility()
        {
            _similarLoader.Visibility = _showDetailsViewModel.IsLoadingSimilarShows
                ? ViewStates.Visible
                : ViewStates.Gone;
        }
        
        private void ManageCastOrCrewLoaderVisibility()
        {
            // Both the crew and the cast loader follow the single IsLoadingCast flag.
            _crewLoader.Visibility = _showDetailsViewModel.IsLoadingCast
                ? ViewStates.Visible
                : ViewStates.Gone;
            _castLoader.Visibility = _showDetailsViewModel.IsLoadingCast
                ? ViewStates.Visible
                : ViewStates.Gone;
        }

        private void SetSimilarShowAdapter()
        {
            if(_showDetailsViewModel?.SimilarShows == null)
                return;
            // A new adapter is created for each non-null list; a null list keeps the previous
            // adapter.
            _similarRecyclerView.SetAdapter(new MediaItemInfoRecyclerAdapter(_showDetailsViewModel.SimilarShows));
        }

        private void ManageShowCastChange(bool crew = false)
        {
            List<CastToDisplay> persons;
            LinearLayout linearLayout;
            // The flag selects which list to render and which container and header to update; the
            // rest of the method is shared.
            if (crew)
            {
                persons = _showDetailsViewModel.Crew;
                linearLayout = _crewLinearLayout;
            }
            else
            {
                linearLayout = _castLinearLayout;
                persons = _showDetailsViewModel.Cast;
            }

            // The layout is cleared first, so each non-empty change replaces any rows already
            // present.
            if (persons != null && persons.Any())
            {
                // A non-empty list clears the container and rebuilds every row, so a new list
                // replaces the old rows; the group header and separator are shown.
                linearLayout.RemoveAllViews();
                if(crew)
                    _crewGroupHeaderSeparator.Visibility = _crewGroupHeader.Visibility = ViewStates.Visible;
                else
                    _castGroupHeaderSeparator.Visibility = _castGroupHeader.Visibility = ViewStates.Visible;
                
                for (var i = 0; i < persons.Count; i++)
                {
                    var createdItem = persons[i];
                    // One row is inflated per person, showing real name, character name and
                    // display age.
                    var view = LayoutInflater.From(Context).Inflate(Resource.Layout.show_Info_people_row,null,false);
                    view.FindViewById<TextView>(Resource.Id.show_Infos_peopleRow_RealName).Text =
                        createdItem.ShowPeople?.RealName;
                    view.FindViewById<TextView>(Resource.Id.show_Infos_peopleRow_Tagline).Text =
                        createdItem.ShowPeople?.CharacterName;
                    view.FindViewById<TextView>(Resource.Id.show_Infos_peopleRow_Age).Text =
                        createdItem.DisplayableAge;
                    view.Clickable = true;
                    // Each handler captures its own row's person, so every row opens that person's
                    // details.
                    view.Click += (_, __) => ServiceLocatorMirovia.MessageService.DisplayPersonDetails(createdItem);
                    if (crew)
                    {
                        // Crew rows hide the photo slot; only cast rows load a profile image.
                        view.FindViewById<ImageView>(Resource.Id.show_Infos_peopleRow_Image).Visibility =
                            ViewStates.Gone; 
                    }
                    else
                    {
                        if (createdItem.ShowPeople is not null)
                        {
                            // The profile image is loaded with a placeholder and corners rounded
                            // by RoundedRectangleTransformation(4).
                            Picasso.Get().Load(createdItem.ShowPeople.ImageProfile)
                                .Priority(Picasso.Priority.High)
                                .Placeholder(Resource.Drawable.RecentlyItemPlaceholderRect34).Fit()
                                .Transform(new RoundedRectangleTransformation(4)).Into(
                                    view.FindViewById<ImageView>(Resource.Id.show_Infos_peopleRow_Image));
                        }
                    }
                    linearLayout.AddView(view);
                }
            }
            else
            {
                // An empty or null list clears the container; the group header is hidden only on
                // the second and later empty calls, because the flag is set at the end of the
                // first one.
                linearLayout.RemoveAllViews();
                // The single & evaluates both operands, which gives the same result as && here
                // because both are plain booleans.
                if (_crewProcessDoneOnce & crew)
                {
                    var _ = _showDetailsViewModel.Crew;
                    _crewGroupHeaderSeparator.Visibility = _crewGroupHeader.Visibility = ViewStates.Gone;
                    _crewProcessDoneOnce = true;
                }
                if (_castProcessDoneOnce & !crew)
                {
                    var _ = _showDetailsViewModel.Cast;
                    _castGroupHeaderSeparator.Visibility = _castGroupHeader.Visibility = ViewStates.Gone;
                    _castProcessDoneOnce = true;
                }

                // The flag is set after the checks above, so the first empty call, which LoadView
                // makes, leaves the header as laid out.
                if (crew)
                    _crewProcessDoneOnce = true;
                if (!crew)
                    _castProcessDoneOnce = true;
            }

            // The fragment's view is redrawn after rows change; any exception from that call is
            // ignored.
            if (View != null)
            {
                try
                {
                    View.Invalidate();
                }
                catch
                {
                }
            }

            try
            {
                // The activity's root coordinator layout is redrawn too; this requires the host to
                // be a ShowDetailsView, and failures are only written when a debugger is attached.
                if (Activity != null && ((ShowDetailsView)Activity).RootCoordinatorLayout != null)
                    ((ShowDetailsView)Activity).RootCoordinatorLayout.Invalidate();
            }
            catch (Exception e)
            {
                e.WriteLineIfDebuggerAttached();
            }
        }
    }
}
