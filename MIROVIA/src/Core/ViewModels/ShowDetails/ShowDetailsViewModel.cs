/*
 * Backs a TV show details page. It loads show info, seasons, episodes, cast, news, similar shows,
 * comments and upcoming episodes, and exposes them as bindable properties. Navigation enters
 * through OnNavigatedToCoreAsync, which resets state, sets ShowId and starts InitAsync plus event
 * subscriptions. InitAsync builds Seasons, whose setter derives FlattenedSeasons and
 * SeasonsForRatingDisplay. The mark-as-seen, hide and manage actions update the watched store,
 * then patch episode view-models in place and recompute progress through
 * ComputeEpisodeSeenPercentInfoAsync. Most async steps capture ShowId or the page cancellation
 * token, so that results for a show the page has since left are dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Plugin.Settings;
using MIROVIA.AsyncHelpers;
using MIROVIA.Common;
using MIROVIA.Core.Common;
using MIROVIA.Core.DataManagement;
using MIROVIA.Core.Helpers;
using MIROVIA.Core.Infra;
using MIROVIA.Core.ViewModels.Home;
using MIROVIA.DataAccess;
using MIROVIA.DataAccess.Models;
using MIROVIA.DataAccess.Season;
using MIROVIA.DataAccess.InfoOnHomeLocal;
using MIROVIA.DataAccess.Ratings;
using MIROVIA.DataAccess.Recommandations;
using MIROVIA.DataAccess.Related;
using MIROVIA.DataAccess.Search;
using MIROVIA.DataAccessS.News;
using MIROVIA.DataManagement;
using MIROVIA.Domain;
using MIROVIA.Domain.Enums;
using MIROVIA.Enumerables;
using MIROVIA.Helpers;
using MIROVIA.Helpers.IOC;
using MIROVIA.i18n;
using MIROVIA.MVVM.NavigationFramework;
using MIROVIA.Views.Show;

namespace MIROVIA.Core.ViewModels.ShowDetails
{
    /// <summary>
    /// Each section of the page has its own loading, empty and error flags. The view can therefore
    /// show a spinner or a placeholder per section, while other sections are still loading or have
    /// failed.
    /// </summary>
    public class ShowDetailsViewModel : BaseViewModel
    {
        /// <summary>
        /// Holds the value of the "mark not-aired episode as seen" setting from the last visit.
        /// Back navigation compares it with the current setting to decide whether every episode
        /// must re-raise CanBeMarkedAsSeen.
        /// </summary>
        private bool _lastLetMeMarkNotAiredEpisodeAsSeen = LocalSettingsService.Instance.Display_LetMeMarkNotAiredEpisodeAsSeen;

        #region props

        #region Showcomments

        /// <summary>
        /// Created lazily by LoadShowComments and kept for the page's lifetime. Later calls only
        /// trigger a reload on this instance; they never replace it.
        /// </summary>
        private ShowCommentsDatasource _showComments;
        public ShowCommentsDatasource ShowComments
        {
            get { return _showComments; }
            private set { SetProperty(ref _showComments, value); }
        }

        /// <summary>
        /// Set when comments were requested in a non-English UI and the user has not yet agreed to
        /// English comments. The view can then ask the user before anything is loaded.
        /// </summary>
        private bool _shouldAskToDisplayCommentsInEnglish;
        public bool ShouldAskToDisplayCommentsInEnglish
        {
            get { return _shouldAskToDisplayCommentsInEnglish; }
            set { SetProperty(ref _shouldAskToDisplayCommentsInEnglish, value); }
        }


        /// <summary>
        /// Gatekeeper for comment loading. Passing forceEvenInNonEnglish persists the user's
        /// consent, so later calls go straight through. Without consent in a non-English UI, it
        /// only raises the ask flag and loads nothing. The first allowed call creates the
        /// datasource. Later calls reload only when asked to or when the previous load ended in
        /// error and is not still running.
        /// </summary>
        public void LoadShowComments(bool forceEvenInNonEnglish = false, bool reload = false)
        {
            if (forceEvenInNonEnglish)
            {
                // The consent is written to settings before the check below, so a forced call both
                // passes now and lets later unforced calls through.
                LocalSettingsService.Instance.IsOkToDisplayCommentsInEnglish = true;
            }

            if (!forceEvenInNonEnglish &&
                !LocalSettingsService.Instance.IsOkToDisplayCommentsInEnglish &&
                LanguageHelper.GetAppCurrentRuntimeLanguage() != Domain.AvailableLanguages.English)
            {
                ShouldAskToDisplayCommentsInEnglish = true;

                return;
            }

            ShouldAskToDisplayCommentsInEnglish = false;

            if (ShowComments != null)
            {
                // A failed load that is no longer running counts as a reload request, so
                // revisiting the section retries automatically.
                if (ShowComments.IsInError && !ShowComments.IsLoading)
                {
                    reload = true;
                }

                if (reload)
                {
                    TaskUtilities.FireAndForgetSafeAsync(ShowComments.LoadMoreItemsAsync());
                }

                return;
            }

            // The second argument is false here; its meaning belongs to ShowCommentsDatasource.
            ShowComments = new ShowCommentsDatasource(ShowId, false);
        }

        #endregion

        #region Cast

        #region Cast

        /// <summary>
        /// Emptiness flags start false and are set only after a successful fetch. A section that
        /// has not loaded yet therefore shows neither content nor an empty state.
        /// </summary>
        private bool _isCastEmpty;
        public bool IsCastEmpty
        {
            get { return _isCastEmpty; }
            set { SetProperty(ref _isCastEmpty, value); }
        }

        private bool _isCrewEmpty;
        public bool IsCrewEmpty
        {
            get { return _isCrewEmpty; }
            set { SetProperty(ref _isCrewEmpty, value); }
        }

        private bool _isLoadingCast;
        public bool IsLoadingCast
        {
            get { return _isLoadingCast; }
            set { SetProperty(ref _isLoadingCast, value); }
        }

        private bool _isCastInError;
        public bool IsCastInError
        {
            get { return _isCastInError; }
            set { SetProperty(ref _isCastInError, value); }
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

        /// <summary>
        /// Assigned from outside the view-model. When true, and ads are not removed, InitAsync
        /// inserts ad season groups into Seasons.
        /// </summary>
        public bool IncludeAdsInSeasons { get; set; }

        /// <summary>
        /// Loads cast and crew once per show. The error flag is cleared first, even on the early
        /// returns. A call made while another is running, or after a non-empty cast arrived, does
        /// nothing. If the cast came back empty, the next call fetches again. The 300 ms delay
        /// starts before the queries and is awaited after the results are assigned, so
        /// IsLoadingCast stays true for at least 300 ms.
        /// </summary>
        public async Task LoadCastAsync()
        {
            this.IsCastInError = false;

            if (this.IsLoadingCast)
            {
                return;
            }

            if (this.Cast != null && this.Cast.Any())
            {
                return;
            }

            try
            {
                this.IsLoadingCast = true;

                var minDelay = Task.Delay(300);

                var userSelectedLanguage = LocalSettingsService.Instance.UI_SelectedDataLanguage;

                // Cast lookup needs both the internal id and TmdbId, so show info is fetched here
                // even though InitAsync may already hold it.
                var showInfo = await new GetShowInfoQuery(this.ShowId, userSelectedLanguage).ExecuteAsync();

                var cast = await new GetMediaItemCastQuery(showInfo.Id, showInfo.TmdbId, MediaItemType.Show).ExecuteAsync();

                // People typed Cast or Guest go to Cast; every other type goes to Crew. Each
                // person lands in exactly one of the two lists.
                var castToDisplayFromCast = cast
                    .Where(c => c.Type == ShowPeopleType.Cast || c.Type == ShowPeopleType.Guest)
                    .Select(c => new CastToDisplay(c))
                    .ToList();

                var crewToDisplayFromCrew = cast
                    .Where(c => c.Type != ShowPeopleType.Cast && c.Type != ShowPeopleType.Guest)
                    .Select(c => new CastToDisplay(c))
                    .ToList();


                this.IsCastEmpty = !castToDisplayFromCast.Any();
                this.IsCrewEmpty = !crewToDisplayFromCrew.Any();

                this.Crew = crewToDisplayFromCrew;
                this.Cast = castToDisplayFromCast;

                // Replaces the Creators list set by InitAsync (from ShowInfo.CreatedBy) with the
                // crew entries whose CharacterName equals "Creator", compared ignoring case. If no
                // crew entry matches, Creators becomes an empty array.
                this.Creators = crewToDisplayFromCrew
                    .Where(c => string.Equals(c.ShowPeople.CharacterName, "Creator", StringComparison.InvariantCultureIgnoreCase))
                    .ToArray();

                await minDelay;
            }
            catch (Exception e)
            {
                ErrorManagementService.RecordExceptionForAnalytic(e, "ShowDetailsViewModel", "LoadCastAsync");

                this.IsCastInError = true;
            }
            finally
            {
                this.IsLoadingCast = false;
            }
        }


        #endregion

        #region Sections infos

        /// <summary>
        /// Stays false until InitAsync runs to its end. OnNavigatedToCoreAsync starts InitAsync
        /// only while this is false, and ResetViewModel and RemoveShowFromCollectionAsync clear it
        /// again.
        /// </summary>
        public bool IsInfoLoaded { get; set; }

        private int _totalSeasonNumber;
        public int TotalSeasonNumber
        {
            get { return _totalSeasonNumber; }
            // Each assignment also rebuilds the upper-cased label. Any value above 1 picks the
            // plural text. The -1 set by ResetViewModel, and 0 or 1, pick the singular.
            private set
            {
                SetProperty(ref _totalSeasonNumber, value);

                this.TotalSeasonNumberLabel = string.Format(value > 1 ? Translations.ShowDetails_Code_Episode_TotalSeasonNumberPlural : Translations.ShowDetails_Code_Episode_TotalSeasonNumberSingle).ToUpperInvariant();
            }
        }

        /// <summary>
        /// Shows " - " until InitAsync or ComputeEpisodeSeenPercentInfoAsync writes a formatted
        /// duration.
        /// </summary>
        private string _totalRuntime = " - ";
        public string TotalRuntime
        {
            get { return _totalRuntime; }
            set { SetProperty(ref _totalRuntime, value); }
        }

        private int? _userRating;
        public int? UserRating
        {
            get { return _userRating; }
            set { SetProperty(ref _userRating, value); }
        }


        private string _totalSeasonNumberLabel;
        public string TotalSeasonNumberLabel
        {
            get { return _totalSeasonNumberLabel; }
            private set { SetProperty(ref _totalSeasonNumberLabel, value); }
        }

        private bool _isLoadingIncomingEpisodes;
        public bool IsLoadingIncomingEpisodes
        {
            get { return _isLoadingIncomingEpisodes; }
            set { SetProperty(ref _isLoadingIncomingEpisodes, value); }
        }

        private bool _isIncomingEpisodesEmpty;
        public bool IsIncomingEpisodesEmpty
        {
            get { return _isIncomingEpisodesEmpty; }
            set { SetProperty(ref _isIncomingEpisodesEmpty, value); }
        }


        /// <summary>
        /// The note is stored in the app settings under a per-show key, PersonalNotes_ plus ShowId.
        /// It is read on each access and never cached in a field.
        /// </summary>
        public string UserPersonalNote => CrossSettings.Current.GetValueOrDefault($"PersonalNotes_{this.ShowId}", string.Empty);

        /// <summary>
        /// Prompts with the current note pre-filled and titles the prompt with the loaded show
        /// title, or with the home entry's title when ShowInfo is null. Whatever the prompt returns
        /// is stored under the same per-show key. Because UserPersonalNote is computed, it must be
        /// announced manually afterwards for bindings to refresh.
        /// </summary>
        public async Task<string> AskUserPersonalNoteUpdateAsync()
        {
            string message = await ServiceLocatorMirovia.MessageService.AskForTextAsync(Translations.MediaItem_AskPersonalNoteTitle,
                this.ShowInfo?.Title ?? this.InfoOnHome?.Title, this.UserPersonalNote);

            CrossSettings.Current.AddOrUpdateValue($"PersonalNotes_{this.ShowId}", message);

            this.RaisePropertyChanged(() => this.UserPersonalNote);

            return message;
        }


        /// <summary>
        /// True only when at least one group holds at least one episode. Null, no groups, or only
        /// empty groups all count as not loaded, so LoadIncomingEpisodesAsync fetches again.
        /// </summary>
        private bool IsIncomingEpisodesLoaded
        {
            get
            {
                if (this.IncomingEpisodes != null)
                {
                    return this.IncomingEpisodes.SelectMany(g => g).Any();
                }

                return false;
            }
        }

        private List<KeyedList<IncomingEpisodeGroupInfo, IncomingEpisodeViewModel>> _incomingEpisodes;
        public List<KeyedList<IncomingEpisodeGroupInfo, IncomingEpisodeViewModel>> IncomingEpisodes
        {
            get { return _incomingEpisodes; }
            set
            {
                SetProperty(ref _incomingEpisodes, value);

                // Empty means a non-null list with no groups. Null, for example after
                // ResetViewModel, means not loaded and gives false.
                this.IsIncomingEpisodesEmpty = _incomingEpisodes != null && !_incomingEpisodes.Any();
            }
        }

        /// <summary>
        /// Gives one tuple per date group: the group's key and only its first episode, or null when
        /// the group has no items. With no groups loaded yet, it returns an empty list rather than
        /// null.
        /// </summary>
        public List<Tuple<IncomingEpisodeGroupInfo, IncomingEpisodeViewModel>> GetIncomingEpisodesFlattened()
        {
            if (this.IncomingEpisodes == null)
            {
                return new List<Tuple<IncomingEpisodeGroupInfo, IncomingEpisodeViewModel>>();
            }

            return this.IncomingEpisodes
                .Select(incomingEpisode =>
                {
                    return new Tuple<IncomingEpisodeGroupInfo, IncomingEpisodeViewModel>(incomingEpisode.Key,
                        incomingEpisode.FirstOrDefault());
                }).ToList();
        }


        private int _totalEpisodeLeft;
        public int TotalEpisodeLeft
        {
            get { return _totalEpisodeLeft; }
            set
            {
                // The label is re-announced only when the number actually changes, because it is
                // derived from TotalEpisodeLeft.
                if (SetProperty(ref _totalEpisodeLeft, value))
                {
                    RaisePropertyChanged(() => TotalEpisodeLeftLabel);
                }
            }
        }

        /// <summary>
        /// Starts at -1 until InitAsync or ComputeEpisodeSeenPercentInfoAsync stores a real count.
        /// </summary>
        private int _totalAiredEpisodes = -1;
        public int TotalAiredEpisodes
        {
            get { return _totalAiredEpisodes; }
            set { SetProperty(ref _totalAiredEpisodes, value); }
        }

        /// <summary>
        /// String.Format is given only the translated text, so no count is placed into it. The
        /// value picks plural above 1 and singular otherwise, including the -1 reset value.
        /// </summary>
        public string TotalEpisodeLeftLabel
        {
            get
            {
                return string.Format(TotalEpisodeLeft > 1
                    ? Translations.ShowDetails_Code_Episode_TotalEpisodeLeftPlural
                    : Translations.ShowDetails_Code_Episode_TotalEpisodeLeftSingle).ToUpperInvariant();
            }
        }

        private InfoOnHome _infoOnHome;
        public InfoOnHome InfoOnHome
        {
            get { return _infoOnHome; }
            set { SetProperty(ref _infoOnHome, value); }
        }

        private bool _isShowManaged;
        public bool IsShowManaged
        {
            get { return _isShowManaged; }
            set { SetProperty(ref _isShowManaged, value); }
        }

        private bool _isShowManagedComputedOnce;
        public bool IsShowManagedComputedOnce
        {
            get { return _isShowManagedComputedOnce; }
            set { SetProperty(ref _isShowManagedComputedOnce, value); }
        }

        private bool _isRecommended;
        public bool IsRecommended
        {
            get { return _isRecommended; }
            // Any assignment marks the value as computed and re-announces
            // IsRecommendShouldBeHided, even when the value did not change. This lets the view
            // switch from its undecided state on the first assignment.
            set
            {
                SetProperty(ref _isRecommended, value);
                this.IsRecommendedComputed = true;

                RaisePropertyChanged(nameof(IsRecommendedComputed));
                RaisePropertyChanged(nameof(IsRecommendShouldBeHided));
            }
        }

        /// <summary>
        /// Persisted per show under IsRecommendShouldBeHided_ plus ShowId, in a settings store
        /// named by the third argument. It survives leaving the page. InitAsync uses it to force
        /// IsRecommended to false.
        /// </summary>
        public bool IsRecommendShouldBeHided
        {
            get => CrossSettings.Current.GetValueOrDefault($"IsRecommendShouldBeHided_{this.ShowId}", false, "ShowDetailsRecommendationHide");
            set => CrossSettings.Current.AddOrUpdateValue($"IsRecommendShouldBeHided_{this.ShowId}", value, "ShowDetailsRecommendationHide");
        }

        public bool IsRecommendedComputed { get; private set; }

        private bool _isShowHidden;
        public bool IsShowHidden
        {
            get { return _isShowHidden; }
            set
            {
                if (SetProperty(ref _isShowHidden, value))
                {
                    this.RaisePropertyChanged(() => this.IsShowHiddenAndComputed);
                    this.RaisePropertyChanged(() => this.IsShowNotHiddenAndComputed);
                }
            }
        }

        /// <summary>
        /// Both derived flags stay false until IsShowHiddenComputedOnce is true. The view therefore
        /// shows neither the hidden nor the visible state while hidden status is unknown or being
        /// changed. Both setters re-announce both flags.
        /// </summary>
        public bool IsShowHiddenAndComputed
        {
            get { return this.IsShowHiddenComputedOnce && this.IsShowHidden; }
        }

        public bool IsShowNotHiddenAndComputed
        {
            get { return this.IsShowHiddenComputedOnce && !this.IsShowHidden; }
        }

        private bool _isShowHiddenComputedOnce;
        public bool IsShowHiddenComputedOnce
        {
            get { return _isShowHiddenComputedOnce; }
            set
            {
                if (SetProperty(ref _isShowHiddenComputedOnce, value))
                {
                    this.RaisePropertyChanged(() => this.IsShowHiddenAndComputed);
                    this.RaisePropertyChanged(() => this.IsShowNotHiddenAndComputed);
                }
            }
        }

        /// <summary>
        /// May briefly hold a value other than the internal show id. InitAsync replaces it with
        /// showInfo.Id once info loads. Several async methods compare it with a captured copy to
        /// detect that the page moved to another show.
        /// </summary>
        public string ShowId { get; set; }

        /// <summary>
        /// Seeded from the IsARecommandation navigation flag and cleared by
        /// HideShowRecommendationAsync.
        /// </summary>
        private bool _isAShowRecommandation;
        public bool IsAShowRecommandation
        {
            get { return _isAShowRecommandation; }
            set { SetProperty(ref _isAShowRecommandation, value); }
        }

        /// <summary>
        /// Set by the view before the season-level actions (mark seen or not seen, hide, unhide)
        /// run. Those actions find the matching group by reference.
        /// </summary>
        private SeasonGroupViewModel _selectedSeason;
        public SeasonGroupViewModel SelectedSeason
        {
            get { return _selectedSeason; }
            set { SetProperty(ref _selectedSeason, value); }
        }

        #endregion

        #region ShowInfos

        /// <summary>
        /// The converted status is lower-cased, then capitalized. It becomes an empty string when
        /// ShowInfo or its converted status is null.
        /// </summary>
        public string ShowInfoStatus
        {
            get { return StringHelpers.ConvertShowStatus(this.ShowInfo?.Status)?.ToLowerInvariant().Capitalize() ?? string.Empty; }
        }

        private ShowInfo _showInfo;
        public ShowInfo ShowInfo
        {
            get { return _showInfo; }
            set
            {
                // ShowInfoStatus is re-announced only on a real change. The aired-episodes label
                // is rebuilt on every non-null assignment, even with the same instance.
                if (SetProperty(ref _showInfo, value))
                {
                    RaisePropertyChanged(nameof(ShowInfoStatus));
                }

                if (this.ShowInfo != null)
                {
                    this.AiredEpisodesLabel = string.Format(this.ShowInfo.AiredEpisodes > 1
                        ? Translations.ShowDetails_Code_Episode_AiredEpisodesPlural
                        : Translations.ShowDetails_Code_Episode_AiredEpisodesSingle).ToUpperInvariant();
                }
            }
        }

        private string _airedEpisodesLabel;
        public string AiredEpisodesLabel
        {
            get { return _airedEpisodesLabel; }
            set { SetProperty(ref _airedEpisodesLabel, value); }
        }

        /// <summary>
        /// Each image manager is created once and reused for every show the page displays.
        /// ResetViewModel cancels and blanks the background and clear-art managers; LoadImagesAsync
        /// starts new loads.
        /// </summary>
        public ImageUrlManager TvBannerImageUrlManager { get; } = new ImageUrlManager(false);
        public ImageUrlManager ClearArtImageUrlManager { get; } = new ImageUrlManager(false);
        public ImageUrlManager BackgroundImageUrlManager { get; } = new ImageUrlManager(false);


        #endregion

        #region Seasons

        /// <summary>
        /// Serializes ComputeIsShowManagedAsync runs, so that an older result cannot be written
        /// after a newer one.
        /// </summary>
        private readonly AsyncLock _computeIsShowManagedAsyncLock = new AsyncLock();

        /// <summary>
        /// Serializes incoming-episode loads. LoadIncomingEpisodesAsync checks again inside the
        /// lock, so callers queued behind a successful load return at once.
        /// </summary>
        private readonly AsyncLock _loadIncomingEpisodesAsyncLock = new AsyncLock();

        private List<KeyedList<SeasonGroupViewModel, EpisodeViewModel>> _seasons;

        /// <summary>
        /// Warning : can be null if Seasons not yet updated
        /// </summary>
        public List<KeyedList<SeasonGroupViewModel, EpisodeViewModel>> Seasons
        {
            get { return _seasons; }
            // Derived collections are rebuilt only when the reference changes to a non-null list.
            // Assigning null leaves SeasonsForRatingDisplay and FlattenedSeasons holding their
            // previous content.
            set
            {
                if (SetProperty(ref _seasons, value) && value != null)
                {
                    // The rating list drops ad groups, specials (season number 0 or below) and
                    // seasons whose rating is not available, then orders by ascending season
                    // number. The input order does not matter here.
                    var seasonsToDisplayForRating = value
                        .Where(s => !s.Key.IsAd && s.Key.Season.Number > 0 && s.Key.Season.IsRatingAvailable)
                        .OrderBy(s => s.Key.Season.Number)
                        .ToList();

                    this.SeasonsForRatingDisplay = seasonsToDisplayForRating;

                    FlattenSeasons(value);
                }
            }
        }

        /// <summary>
        /// Re-runs flattening on the current Seasons, for example after a season's collapsed state
        /// changes. Seasons must already be set.
        /// </summary>
        public void RefreshFlattenedSeasons()
        {
            FlattenSeasons(this.Seasons);
        }

        /// <summary>
        /// Produces the row list for a single flat list control. The first row is a tile cell
        /// (null, null, this). Each season adds a header row (season, null, this), and each episode
        /// of a non-collapsed season adds a row (null, episode, null). Example: two seasons of 3
        /// and 5 episodes, the second collapsed, give 1 + 1 + 3 + 1 = 6 rows.
        /// </summary>
        private void FlattenSeasons(List<KeyedList<SeasonGroupViewModel, EpisodeViewModel>> seasons)
        {
            // The capacity counts every episode of every season. It is an upper bound, because
            // collapsed seasons contribute only their header row.
            var flattenedSeasons = new List<Tuple<SeasonGroupViewModel, EpisodeViewModel, ShowDetailsViewModel>>(1 /*top*/ + seasons.Sum(s => 1 /*season header*/+ s.Count()))
            {
                new Tuple<SeasonGroupViewModel, EpisodeViewModel, ShowDetailsViewModel>(null, null, this) //add tile cell
            };

            for (int i = 0; i < seasons.Count; i++)
            {
                var season = seasons[i];

                flattenedSeasons.Add(new Tuple<SeasonGroupViewModel, EpisodeViewModel, ShowDetailsViewModel>(season.Key, null, this));

                // Collapsed seasons still add their header, so the user can expand them again.
                if (season.Key.IsCollapsed == false)
                {
                    foreach (EpisodeViewModel episode in season)
                    {
                        flattenedSeasons.Add(new Tuple<SeasonGroupViewModel, EpisodeViewModel, ShowDetailsViewModel>(null, episode, null));
                    }
                }
            }

            // A new array is assigned each time, so the reference changes and the binding always
            // refreshes.
            FlattenedSeasons = flattenedSeasons.ToArray();
        }

        private Tuple<SeasonGroupViewModel, EpisodeViewModel, ShowDetailsViewModel>[] _flattenedSeasons;
        public Tuple<SeasonGroupViewModel, EpisodeViewModel, ShowDetailsViewModel>[] FlattenedSeasons
        {
            get { return _flattenedSeasons; }
            set { SetProperty(ref _flattenedSeasons, value); }
        }

        /// <summary>
        /// only display seasons more than 0 and rankable/avilable
        /// </summary>
        private List<KeyedList<SeasonGroupViewModel, EpisodeViewModel>> _seasonsForRatingDisplay;
        public List<KeyedList<SeasonGroupViewModel, EpisodeViewModel>> SeasonsForRatingDisplay
        {
            get { return _seasonsForRatingDisplay; }
            set
            {
                if (SetProperty(ref _seasonsForRatingDisplay, value))
                {
                    RaisePropertyChanged(() => IsSeasonRatingsEmpty);
                }
            }
        }

        /// <summary>
        /// Null and an empty list both count as empty.
        /// </summary>
        public bool IsSeasonRatingsEmpty
        {
            get { return this.SeasonsForRatingDisplay == null || !this.SeasonsForRatingDisplay.Any(); }
        }

        private EpisodeViewModel _selectedEpisode;
        public EpisodeViewModel SelectedEpisode
        {
            get { return _selectedEpisode; }
            set { SetProperty(ref _selectedEpisode, value); }
        }


        /// <summary>
        /// Filled first by InitAsync from ShowInfo.CreatedBy. A later LoadCastAsync can replace it
        /// with the crew entries whose character name is "Creator".
        /// </summary>
        private CastToDisplay[] _creators;
        public CastToDisplay[] Creators
        {
            get { return _creators; }
            set { SetProperty(ref _creators, value); }
        }

        #endregion

        #region Show News

        private bool _isShowNewsLoading;
        public bool IsShowNewsLoading
        {
            get { return _isShowNewsLoading; }
            set { SetProperty(ref _isShowNewsLoading, value); }
        }

        private bool _isShowNewsEmpty;
        public bool IsShowNewsEmpty
        {
            get { return _isShowNewsEmpty; }
            set { SetProperty(ref _isShowNewsEmpty, value); }
        }

        private bool _isShowNewsInError;
        public bool IsShowNewsInError
        {
            get { return _isShowNewsInError; }
            set { SetProperty(ref _isShowNewsInError, value); }
        }

        private List<InfoItem> _showNews;
        public List<InfoItem> ShowNews
        {
            get { return _showNews; }
            set { SetProperty(ref _showNews, value); }
        }

        /// <summary>
        /// Resets the flags, then loads news once per show; a non-empty list makes later calls
        /// return at once. News is looked up by show title and data language, so the show info is
        /// fetched first to obtain the title.
        /// </summary>
        public async Task LoadShowNewsAsync()
        {
            this.IsShowNewsInError = false;
            this.IsShowNewsLoading = false;
            this.IsShowNewsEmpty = false;

            if (this.ShowNews != null && this.ShowNews.Any())
            {
                return;
            }

            try
            {
                this.IsShowNewsLoading = true;

                var userSelectedLanguage = LocalSettingsService.Instance.UI_SelectedDataLanguage;

                var showInfo = await new GetShowInfoQuery(this.ShowId, userSelectedLanguage).ExecuteAsync();

                var showNewsQuery = new GetShowNewsQuery(showInfo.Title, userSelectedLanguage);

                var showNews = await showNewsQuery.ExecuteAsync();

                // Null slots are added only when there is at least one item and ads are not
                // removed. The slots go at index 2 (only with more than two items) and at the end.
                // Example: 5 news items become item, item, null, item, item, item, null, which is
                // 7 entries.
                if (showNews.Any() && !ServiceLocatorMirovia.InAppPurchaseManager.ShouldRemoveAds)
                {
                    if (showNews.Count > 2)
                    {
                        showNews.Insert(2, null);
                    }

                    showNews.Add(null);
                }

                this.ShowNews = showNews;
                // An empty result gets no null slots, so this flag reflects whether any real news
                // came back.
                this.IsShowNewsEmpty = this.ShowNews == null || !this.ShowNews.Any();
            }
            catch (Exception e)
            {
                this.IsShowNewsInError = true;
                ErrorManagementService.RecordExceptionForAnalytic(e, "ShowDetailsViewModel", "LoadShowNewsAsync");
            }
            finally
            {
                this.IsShowNewsLoading = false;
            }
        }

        #endregion

        #region Similar shows

        private bool _isLoadingSimilarShows;
        public bool IsLoadingSimilarShows
        {
            get { return _isLoadingSimilarShows; }
            set { SetProperty(ref _isLoadingSimilarShows, value); }
        }

        private bool _isSimilarShowsInError;
        public bool IsSimilarShowsInError
        {
            get { return _isSimilarShowsInError; }
            set { SetProperty(ref _isSimilarShowsInError, value); }
        }

        private readonly AsyncLock _loadSimilarShowsAsyncLock = new AsyncLock();

        private System.Collections.ObjectModel.ObservableCollection<ShowSuggestion> _similarShows;
        public System.Collections.ObjectModel.ObservableCollection<ShowSuggestion> SimilarShows
        {
            get { return _similarShows; }
            set { SetProperty(ref _similarShows, value); }
        }

        public bool IsSimilarShowsLoaded => this.SimilarShows?.Any() == true;

        /// <summary>
        /// Runs under its own lock, so overlapping calls load one after another. A list of more
        /// than 12 suggestions is kept. Otherwise the list is fetched again with cache reads
        /// disabled and replaced entirely.
        /// </summary>
        public async Task LoadSimilarShowsAsync()
        {
            using (await this._loadSimilarShowsAsyncLock.LockAsync())
            {
                if (this.SimilarShows?.Count > 12)
                {
                    return;
                }

                try
                {
                    this.IsLoadingSimilarShows = true;
                    this.IsSimilarShowsInError = false;

                    // DisableReadFromCache forces a fresh fetch on each allowed call.
                    var similarShowsQuery = new GetRelatedShowsQuery(ShowId) { DisableReadFromCache = true };

                    var similarShows = (await similarShowsQuery.ExecuteAsync())
                        .Select(s => new ShowSuggestion(s, null, true, false));

                    this.SimilarShows = new System.Collections.ObjectModel.ObservableCollection<ShowSuggestion>(similarShows);
                }
                catch (Exception e)
                {
                    ErrorManagementService.RecordExceptionForAnalytic(e, "ShowDetailsViewModel", "LoadSimilarShowsAsync");
                    this.IsSimilarShowsInError = true;
                }
                finally
                {
                    this.IsLoadingSimilarShows = false;
                }
            }
        }
        #endregion
        #endregion

        #region Auto-creation

        private readonly INavigationService _navigationService;

        /// <summary>
        /// The page starts in the loading state, so the first render shows loaders before
        /// navigation parameters are processed.
        /// </summary>
        public ShowDetailsViewModel()
        {
            _navigationService = ServiceLocatorMirovia.NavigationService;
            IsLoading = true;
            IsLoadingShowInfo = true;
        }

        // TMDBID DETEEEECTION !!!
        private async Task InitFromtmdbIdAsync(PageNavigationMode navMode,
            IDictionary<string, string> context, string tmdbId)
        {
            try
            {
                this.ResetViewModel(context, string.Empty);

                var showSearchResults = await new SearchByIdQuery(tmdbId, SearchByIdQuery.IdType.TmDb, MediaItemType.Show).ExecuteAsync();

                if (showSearchResults == null || !showSearchResults.Any())
                {
                    TaskUtilities.FireAndForgetSafeAsync(ServiceLocatorMirovia.MessageService.DisplayErrorToastAsync());
                    this._navigationService.NavigateBack();
                    return;
                }

                var result = showSearchResults.FirstOrDefault();

                if (string.IsNullOrEmpty(result?.Id))
                {
                    TaskUtilities.FireAndForgetSafeAsync(ServiceLocatorMirovia.MessageService.DisplayErrorToastAsync());
                    this._navigationService.NavigateBack();
                    return;
                }

                // The new context holds only "id". The second pass through OnNavigatedToCoreAsync
                // therefore resets from this context, so the year, overview and title entries of
                // the original context are not seeded again.
                var contexte = new Dictionary<string, string>() {{"id", result.Id}};

                TaskUtilities.FireAndForgetSafeAsync(OnNavigatedToCoreAsync(navMode, contexte));
            }
            catch (Exception e)
            {
                ErrorManagementService.RecordExceptionForAnalytic(e, "ShowDetailsViewModel", "InitFromtmdbIdAsync / " + tmdbId);
                TaskUtilities.FireAndForgetSafeAsync(ServiceLocatorMirovia.MessageService.DisplayErrorToastAsync());
                this._navigationService.NavigateBack();
            }
        }
        #endregion

        #region Loading

        /// <summary>
        /// Non-back navigation requires either an "id" or a "TmdbId" context entry. An "id" resets
        /// the page and sets ShowId. A "TmdbId" hands off to InitFromtmdbIdAsync and returns early,
        /// and that method later calls back here with an "id". Back navigation keeps existing data
        /// and only refreshes episode state when a display setting changed.
        /// </summary>
        protected override Task OnNavigatedToCoreAsync(PageNavigationMode navMode, IDictionary<string, string> context)
        {
            if (navMode != PageNavigationMode.Back)
            {
                string id;

                if (context.TryGetValue("id", out id))
                {
                    IsLoading = true;
                    IsLoadingShowInfo = true;

                    this.ResetViewModel(context, id);

                    // ShowId is assigned after ResetViewModel, which seeds ShowInfo.Id with the
                    // same id.
                    ShowId = id;
                }
                else
                {
                    string tmdbId;
                    if (context.TryGetValue("TmdbId", out tmdbId))
                    {
                        TaskUtilities.FireAndForgetSafeAsync(InitFromtmdbIdAsync(navMode, context, tmdbId));
                        return base.OnNavigatedToCoreAsync(navMode, context);
                    }
                    else
                    {
                        ServiceLocatorMirovia.MessageService.DisplayErrorToastAsync();
                        _navigationService.NavigateBack();
                    }
                }

                // Managed status and full info load start without being awaited. The navigation
                // call returns while the data is still loading.
                TaskUtilities.FireAndForgetSafeAsync(ComputeIsShowManagedAsync());

                // IsInfoLoaded was just cleared by ResetViewModel on the "id" path, so InitAsync
                // runs on each fresh navigation to a show.
                if (!IsInfoLoaded)
                {
                    ServiceLocatorMirovia.AnalyticsService.SendAction("serie", "showdetails");
                    TaskUtilities.FireAndForgetSafeAsync(InitAsync());
                }

                // Each handler is removed before it is added. Navigating to the page several times
                // therefore never registers a handler twice, and the handler never runs more than
                // once per event.
                SynchronisationService.SynchronisationEnded -= OnSynchronisationEnded;
                SynchronisationService.SynchronisationEnded += OnSynchronisationEnded;
                ShowManagementService.ShowManaged -= ManagedShowUpdater_ShowManaged;
                ShowManagementService.ShowManaged += ManagedShowUpdater_ShowManaged;
                WatchedListUpdater.Instance.EpisodeWatchedInfoChanged -= WatchedListUpdater_EpisodeWatchedInfoChanged;
                WatchedListUpdater.Instance.EpisodeWatchedInfoChanged += WatchedListUpdater_EpisodeWatchedInfoChanged;
                Mediator.EpisodeListNeedRefresh -= Mediator_EpisodeListNeedRefresh;
                Mediator.EpisodeListNeedRefresh += Mediator_EpisodeListNeedRefresh;
                Mediator.MediaElementRated -= Mediator_MediaElementRated;
                Mediator.MediaElementRated += Mediator_MediaElementRated;
                PersonalRecommendationsManagementService.Instance.PersonalRecommendationAdded -= OnPersonalRecommendationAdded;
                PersonalRecommendationsManagementService.Instance.PersonalRecommendationRemoved -= OnPersonalRecommendationRemoved;
                PersonalRecommendationsManagementService.Instance.PersonalRecommendationAdded += OnPersonalRecommendationAdded;
                PersonalRecommendationsManagementService.Instance.PersonalRecommendationRemoved += OnPersonalRecommendationRemoved;
            }
            else
            {
                // The setting can change on another page. Each episode then re-raises
                // CanBeMarkedAsSeen instead of the whole list being reloaded.
                if (this.Seasons != null && _lastLetMeMarkNotAiredEpisodeAsSeen != LocalSettingsService.Instance.Display_LetMeMarkNotAiredEpisodeAsSeen)
                {
                    _lastLetMeMarkNotAiredEpisodeAsSeen = LocalSettingsService.Instance.Display_LetMeMarkNotAiredEpisodeAsSeen;
                    foreach (var e in this.Seasons?.SelectMany(s => s))
                    {
                        e.RaisePropertyChanged(nameof(EpisodeViewModel.CanBeMarkedAsSeen));
                    }
                }
            }

            return base.OnNavigatedToCoreAsync(navMode, context);
        }

        /// <summary>
        /// Any rated media element triggers a reload of this show's rating. The event argument is
        /// not compared with ShowId.
        /// </summary>
        private void Mediator_MediaElementRated(object sender, string e)
        {
            TaskUtilities.FireAndForgetSafeAsync(LoadRatingAsync(ShowId));
        }

        private void ManagedShowUpdater_ShowManaged(object sender, ShowManagementService.TryToManageShowResult e)
        {
            TaskUtilities.FireAndForgetSafeAsync(ComputeIsShowManagedAsync());
        }

        /// <summary>
        /// A failed synchronisation leaves the current data in place; only a successful one reloads
        /// the page.
        /// </summary>
        private void OnSynchronisationEnded(object sender, bool success)
        {
            if (success)
            {
                TaskUtilities.FireAndForgetSafeAsync(InitAsync());
            }
        }

        /// <summary>
        /// Toggles rather than sets the seen state of the matching episode view-models. The outcome
        /// is therefore correct only if each watched change arrives exactly once for each episode.
        /// </summary>
        private void WatchedListUpdater_EpisodeWatchedInfoChanged(object sender, EpisodeWatchedInfoChangedArgs e)
        {
            if (string.IsNullOrEmpty(e.EpisodeId))
            {
                return;
            }

            if (this.Seasons == null)
            {
                return;
            }

            foreach (var season in this.Seasons)
            {
                foreach (var episode in season)
                {
                    if (e.EpisodeId == episode.Episode.Id)
                    {
                        episode.ToggleIsSeenWithoutAfterAction();
                    }
                }
            }
        }

        /// <summary>
        /// Handlers are removed only when leaving by back navigation. While the page stays in the
        /// navigation stack beneath another page, it keeps reacting to sync, rating, watched and
        /// recommendation events.
        /// </summary>
        protected override Task OnNavigatedFromCoreAsync(PageNavigationMode navMode)
        {
            if (navMode == PageNavigationMode.Back)
            {
                WatchedListUpdater.Instance.EpisodeWatchedInfoChanged -= WatchedListUpdater_EpisodeWatchedInfoChanged;
                SynchronisationService.SynchronisationEnded -= OnSynchronisationEnded;
                ShowManagementService.ShowManaged -= ManagedShowUpdater_ShowManaged;
                Mediator.EpisodeListNeedRefresh -= Mediator_EpisodeListNeedRefresh;
                Mediator.MediaElementRated -= Mediator_MediaElementRated;
                PersonalRecommendationsManagementService.Instance.PersonalRecommendationAdded -= OnPersonalRecommendationAdded;
                PersonalRecommendationsManagementService.Instance.PersonalRecommendationRemoved -= OnPersonalRecommendationRemoved;
            }

            return base.OnNavigatedFromCoreAsync(navMode);
        }

        private void OnPersonalRecommendationAdded(object sender, string id)
        {
            if (this.ShowId == id)
            {
                this.IsRecommended = true;
            }
        }

        private void OnPersonalRecommendationRemoved(object sender, string id)
        {
            if (this.ShowId == id)
            {
                this.IsRecommended = false;
            }
        }

        private void Mediator_EpisodeListNeedRefresh(object sender, EventArgs e)
        {
            TaskUtilities.FireAndForgetSafeAsync(InitAsync());
        }

        /// <summary>
        /// Clears per-show data so that nothing from a previously shown show stays visible. It then
        /// seeds ShowInfo from the navigation context, so the header can show something before
        /// loading completes. ShowYear is kept only when it parses as an integer. The overview and
        /// the title (the dpt entry) are URL-unescaped; missing entries become empty strings.
        /// </summary>
        private void ResetViewModel(IDictionary<string, string> context, string showId)
        {
            this.ShowNews = null;
            this.IsShowNewsInError = false;
            this.IsShowNewsEmpty = false;

            this.IsLoading = true;
            this.IsLoadingShowInfo = true;
            this.IsInfoLoaded = false;
            IsShowManagedComputedOnce = false;
            IsShowHiddenComputedOnce = false;
            this.IsShowHidden = false;

            this.Cast = null;
            this.Crew = null;

            this.BackgroundImageUrlManager.CancelLoad();
            this.ClearArtImageUrlManager.CancelLoad();

            this.BackgroundImageUrlManager.FinalImageUrl = string.Empty;
            this.ClearArtImageUrlManager.FinalImageUrl = string.Empty;

            int? year = null;
            int yearConverted;
            if (int.TryParse(context.GetValueOrDefault("ShowYear", string.Empty), out yearConverted))
            {
                year = yearConverted;
            }

            // The seeded Overview is what InitAsync checks. If it is non-empty, IsLoadingShowInfo
            // is switched off right away and the header shows the seeded text instead of a loader.
            ShowInfo = new ShowInfo { Id = showId, Year = year, Overview = Uri.UnescapeDataString(context.GetValueOrDefault("ShowOverview", string.Empty)), Title = Uri.UnescapeDataString(context.GetValueOrDefault("dpt", string.Empty)) };

            this.InfoOnHome = null;

            IsLoading = true;
            IsLoadingShowInfo = true;
            LoadingText = string.Empty;

            // -1 marks these counts as not yet computed. InitAsync or
            // ComputeEpisodeSeenPercentInfoAsync overwrites both.
            TotalEpisodeLeft = -1;
            TotalSeasonNumber = -1;

            IncomingEpisodes = null;
            IsIncomingEpisodesEmpty = false;

            IsCastEmpty = false;
            IsCrewEmpty = false;

            this.EpisodeSeenPercent = 0;

            IsAShowRecommandation = context.GetBoolean("IsARecommandation", false);
        }

        /// <summary>
        /// Builds the page's full data. Steps: show info, optional TMDb refresh on reload, images,
        /// the home entry and seasons, recommendation and rating, episode counts, the ordered
        /// season groups with ads and hidden flags, progress, then translated info. Runs are
        /// serialized by _initAsyncLock. Every stage checks the page token and stops quietly when
        /// it is cancelled; the finally block still clears the loading flags.
        /// </summary>
        public async Task InitAsync(bool reload = false)
        {
            // The token is read before waiting for the lock. A run that queued behind another and
            // whose page was cancelled meanwhile exits without doing any work.
            var cancellationToken = this.OnPageCts.Token;

            using (await _initAsyncLock.LockAsync())
            {
                // Because of the locking, the OP could have been cancelled
                if (cancellationToken.IsCancellationRequested)
                {
                    return;
                }

                // This copy keeps the id as it was when the run started. It is used for the rating
                // load, for LoadTranslationsForSeasonsAsync and for error reports, even after
                // ShowId is replaced below.
                var showId = this.ShowId;

                try
                {
                    this.IsLoading = true;

                    // The info loader is shown only when no overview has been seeded from
                    // navigation.
                    this.IsLoadingShowInfo = String.IsNullOrEmpty(this.ShowInfo?.Overview);

                    var ignoreTranslations = LocalSettingsService.Instance.Data_UseEnglishDataTranslations;
                    var userSelectedLanguage = LocalSettingsService.Instance.UI_SelectedDataLanguage;

                    using (var perfMon = new PerfMonitor("SDVM init"))
                    {
                        // Gets infos
                        var showInfo = await new GetShowInfoQuery(this.ShowId, userSelectedLanguage)
                        { DisableReadFromCache = reload }.ExecuteAsync(cancellationToken);

                        // With reload, show details are first refreshed from TMDb, then show info
                        // is read again with cache reads disabled, so the refreshed values are
                        // used.
                        if (reload && !string.IsNullOrEmpty(showInfo?.TmdbId))
                        {
                            await new GetShowDetailsFromTmdbQuery(showInfo.TmdbId, showInfo.TvdbId, true).ExecuteAsync(cancellationToken);

                            showInfo = await new GetShowInfoQuery(this.ShowId, userSelectedLanguage)
                            { DisableReadFromCache = true }.ExecuteAsync(cancellationToken);
                        }

                        perfMon.TraceSinceLast("showInfo loaded");

                        if (cancellationToken.IsCancellationRequested)
                        {
                            return;
                        }

                        this.ShowInfo = showInfo;
                        // A page opened from a trakt link knows the show by its slug until its info is loaded.
                        this.ShowId = showInfo.Id;
                        TaskUtilities.FireAndForgetSafeAsync(ComputeIsShowManagedAsync());
                        // Runtime is the aired episode count times the per-episode runtime, in
                        // minutes. Example: 20 aired episodes of 45 minutes give 900 minutes,
                        // formatted by ToHumanReadableTimeSpanString.
                        // ComputeEpisodeSeenPercentInfoAsync later replaces it with a per-episode
                        // sum for shows on the home list.
                        this.TotalRuntime = TimeSpan.FromMinutes(showInfo.AiredEpisodes * showInfo.Runtime).ToHumanReadableTimeSpanString(false);
                        // CreatedBy is split on commas into one creator per entry. A null field,
                        // or a split that yields nothing, falls back to a single unknown creator
                        // below.
                        this.Creators = showInfo.CreatedBy?.Split(",").Select(s => new CastToDisplay(new ShowPeople { RealName = s })).ToArray();
                        if (this.Creators == null || !this.Creators.Any())
                        {
                            this.Creators = new[] { new CastToDisplay(new ShowPeople { RealName = Translations.Global_Unknow }) };
                        }

                        // This first image load passes the reload flag. The finally block starts a
                        // second load with the final ShowInfo and without reload.
                        TaskUtilities.FireAndForgetSafeAsync(this.LoadImagesAsync(this.ShowInfo, reload));


                        this.IsLoadingShowInfo = false;
                        InfoOnHome infoOnHome = null;
                        List<ShowSeason> showSeasons = null;

                        // Home-entry and season loading runs on the thread pool. Its results go to
                        // the two locals above, and the view-model properties are assigned only
                        // after the await.
                        await Task.Run(async () =>
                        {
                            perfMon.TraceSinceLast("Task created");

                            // HOME INFO
                            var homeInfos = await new GetLocalInfoOnHomeQuery().ExecuteLocalAsync();

                            // A show found among the local home infos is one in the user's
                            // collection; no match means the show is only browsed.
                            infoOnHome = homeInfos.FirstOrDefault(i => i.Id == this.ShowId);
                            perfMon.TraceSinceLast("GetLocalInfoOnHomeQuery");

                            if (cancellationToken.IsCancellationRequested)
                            {
                                return;
                            }

                            // A show not in the collection has no seen data, so its seasons come
                            // from the seasons query. Cache reads are disabled when reload is
                            // true.
                            if (infoOnHome == null)
                            {
                                // Media is not  collected, thus get data from Tmdb
                                showSeasons = await new GetShowSeasonsQuery(this.ShowId, LocalSettingsService.Instance.UI_SelectedDataLanguage, true) { DisableReadFromCache = reload }.ExecuteAsync(cancellationToken);
                            }
                            else
                            {
                                // For a show in the collection with reload, the seasons query runs
                                // first only to refresh the cache. Its result is discarded, and
                                // the seasons with seen flags are then read locally.
                                if (reload)
                                {
                                    //process reload
                                    await new GetShowSeasonsQuery(this.ShowId, LocalSettingsService.Instance.UI_SelectedDataLanguage, true)
                                    { DisableReadFromCache = true }.ExecuteAsync(cancellationToken);
                                }

                                showSeasons = await GetShowSeasonsQuery.GetSeasonsWithEpisodesSeenAsync(this.ShowId, ignoreTranslations, LocalSettingsService.Instance.UI_SelectedDataLanguage);

                                // Falls back to the seasons query when the local read returns null
                                // or nothing.
                                if (showSeasons == null || !showSeasons.Any())
                                {
                                    showSeasons = await new GetShowSeasonsQuery(this.ShowId, LocalSettingsService.Instance.UI_SelectedDataLanguage, true) { DisableReadFromCache = reload }.ExecuteAsync(cancellationToken);
                                }
                            }

                            perfMon.TraceSinceLast("GetShowSeasonsQuery");
                        });

                        if (cancellationToken.IsCancellationRequested)
                        {
                            return;
                        }

                        this.InfoOnHome = infoOnHome;
                        // A recommendation the user chose to hide always shows as not recommended,
                        // whatever the home entry says.
                        this.IsRecommended = this.IsRecommendShouldBeHided ? false : (infoOnHome?.IsRecommended ?? false);

                        TaskUtilities.FireAndForgetSafeAsync(this.LoadRatingAsync(showId));

                        var includeSpecialepisodes = !LocalSettingsService.Instance.Display_HideAndIgnoreSpecialEpisodes;

                        if (!includeSpecialepisodes)
                        {
                            // With special episodes hidden, seasons numbered 0 or below are
                            // dropped here. They are then absent from the counts, the season total
                            // and the list.
                            showSeasons = showSeasons.Where(s => s.Number > 0).ToList();
                        }

                        if (cancellationToken.IsCancellationRequested)
                        {
                            return;
                        }

                        // For a show outside the collection nothing is seen. The episodes left
                        // equal the sum of EpisodeCount over the remaining seasons. Example:
                        // seasons of 10 and 8 episodes give 18.
                        if (this.InfoOnHome == null)
                        {
                            this.IsShowHidden = false;
                            this.TotalEpisodeLeft = showSeasons.Sum(s => s.EpisodeCount);
                            this.TotalAiredEpisodes = showSeasons.Where(s => includeSpecialepisodes || s.Number > 0).SelectMany(s => s.Episodes).Count(e => e.IsAired);

                            // The translation fetch starts here without being awaited.
                            // LoadTranslationsForSeasonsAsync awaits it, then reads the seasons
                            // again.
                            var showEpisodeTranslationsAreLoaded =
                                new GetEpisodesTranslationForShowFromTmdbQuery(userSelectedLanguage, showInfo.Id, showInfo.TmdbId).ExecuteAsync(cancellationToken);

                            try
                            {
                                // LoadTranslationsForSeasonsAsync also assigns Seasons in its own
                                // descending order. The assignment of temp further down replaces
                                // that with the list built from the sort setting.
                                var showsWithTr = await this.LoadTranslationsForSeasonsAsync(showEpisodeTranslationsAreLoaded, showId, showInfo);

                                perfMon.TraceSinceLast("LoadTranslationsForSeasonsAsync");

                                if (cancellationToken.IsCancellationRequested)
                                {
                                    return;
                                }

                                if (showsWithTr != null)
                                {
                                    showSeasons = showsWithTr;
                                }

                            }
                            catch (Exception)
                            {
                                // Not a problem, the fetch did not work so we leave the default values
                            }
                        }
                        else
                        {
                            this.IsShowHidden = this.InfoOnHome.IsHidden;
                        }
                        // Hidden status is known on both branches, so the hidden and not-hidden
                        // derived flags can now become true.
                        this.IsShowHiddenComputedOnce = true;

                        // The total is the highest season number, not the number of seasons.
                        // Example: seasons 0, 1, 2 and 4 give 4. With no seasons it is 0.
                        this.TotalSeasonNumber = showSeasons.Any() ? showSeasons.Max(s => s.Number) : 0;
                        perfMon.TraceSinceLast("TotalSeasonNumber computed");


                        var orderedSeasons = OrderSeasons(showSeasons);
                        // One group per ordered season, holding its episodes in the order chosen
                        // by OrderEpisodes. Seasons left with no episodes after filtering are
                        // dropped.
                        var temp =
                            orderedSeasons.Select(
                                (s, index) =>
                                    new KeyedList<SeasonGroupViewModel, EpisodeViewModel>(
                                        new SeasonGroupViewModel(s, showInfo, index, this),
                                        OrderEpisodes(s)
                                            .Where(e => !(!includeSpecialepisodes && e.Season <= 0) || e.FirstAired.HasValue || e.Title != Episode.EmptyTitlePlaceHolder)
                                            .Select(e => new EpisodeViewModel(e, s.AiredEpisodes >= e.Number, ShowId, this)))
                            ).Where(s => s.Any()).ToList();

                        // Runs before ad groups are inserted, so only real season groups are
                        // ordered and flagged.
                        ShowDetailsViewModel.ComputeSeasonIsNextToBeSeen(temp);
                        if (this.IncludeAdsInSeasons && !ServiceLocatorMirovia.InAppPurchaseManager.ShouldRemoveAds)
                        {
                            if (temp.Any())
                            {
                                // After each insert, i advances by 4: the inserted group plus
                                // three seasons. The bound is re-read as the list grows. The first
                                // ad goes at index 0 when the first season has more than 10
                                // episodes, otherwise at index 1. Example: 5 seasons, the first
                                // with 4 episodes, get ads at indices 1 and 5.
                                for (int i = temp[0].Count() > 10 ? 0 : 1; i < temp.Count; i += 3, i++)
                                {
                                    temp.Insert(i, new KeyedList<SeasonGroupViewModel, EpisodeViewModel>(SeasonGroupViewModel.CreateForAd()));
                                }
                            }
                        }

                        var hidden = await new GetHiddenSeasonsLocalQuery().ExecuteAsync(cancellationToken);
                        if (hidden?.Any() == true)
                        {
                            foreach (KeyedList<SeasonGroupViewModel, EpisodeViewModel> season in temp)
                            {
                                // A season is hidden when any hidden-season entry's TraktId equals
                                // the season's Id. The null-conditional access covers groups
                                // without a season.
                                season.Key.IsHidden = hidden.Any(it => it.TraktId == season.Key?.Season?.Id);
                            }
                        }


                        // Assigning Seasons rebuilds FlattenedSeasons and the rating list through
                        // the setter, so the list appears before translations finish loading.
                        this.Seasons = temp;

                        // Needs Seasons to be set first, because it counts from it.
                        await this.ComputeEpisodeSeenPercentInfoAsync();
                        perfMon.TraceSinceLast("ComputeEpisodeSeenPercentInfoAsync");

                        try
                        {
                            // The translation step may fail without affecting the page; any
                            // exception is only written to debug output. The memory cache for show
                            // info is cleared so that the following read picks up the translated
                            // fields.
                            await new GetTranslationForShowQuery(this.ShowId, userSelectedLanguage).ExecuteAsync(cancellationToken);

                            perfMon.TraceSinceLast("GetTranslationForShowQuery");

                            new GetShowInfoQuery(this.ShowId, userSelectedLanguage).ClearMemoryCacheForQuery();
                            if (cancellationToken.IsCancellationRequested)
                            {
                                return;
                            }

                            showInfo = await new GetShowInfoQuery(this.ShowId, userSelectedLanguage).ExecuteAsync(cancellationToken);
                            perfMon.TraceSinceLast("GetShowInfoQuery");

                            if (cancellationToken.IsCancellationRequested)
                            {
                                return;
                            }

                            this.ShowInfo = showInfo;
                        }
                        catch (Exception e)
                        {
                            e.WriteLineIfDebuggerAttached();
                        }

                        // Reached only when the run completes. Cancellations and exceptions leave
                        // it false, so the next navigation runs InitAsync again.
                        this.IsInfoLoaded = true;
                    }
                }
                catch (Exception e)
                {
                    TaskUtilities.FireAndForgetSafeAsync(ServiceLocatorMirovia.MessageService.DisplayErrorToastAsync(e));
                    ErrorManagementService.RecordExceptionForAnalytic(e, "ShowDetailsViewModel", "InitAsync / " + showId);
                }
                finally
                {
                    this.IsLoading = false;
                    this.IsLoadingShowInfo = false;
                    TaskUtilities.FireAndForgetSafeAsync(this.LoadImagesAsync(this.ShowInfo));
                }
            }
        }

        /// <summary>
        /// Flags exactly one season group as next to be seen: the lowest-numbered one that has any
        /// unseen episode. Specials take part only when they count toward episodes left. When every
        /// episode is seen, the last season visited is marked with IsNextToBeSeenForced instead.
        /// Example: seasons 1, 2 and 3 all seen force season 3.
        /// </summary>
        private static void ComputeSeasonIsNextToBeSeen(List<KeyedList<SeasonGroupViewModel, EpisodeViewModel>> temp)
        {
            var includeAllSeasons = LocalSettingsService.Instance.Data_UsesSpecialsEpisodesInEpisodeLeftCount;

            // Computes the season in which the next unseen episode is
            foreach (var s in temp)
            {
                s.Key.IsNextToBeSeen = false;
            }

            var foundNextToBeWatched = false;
            KeyedList<SeasonGroupViewModel, EpisodeViewModel> firstSeasonNotNullInOrder = null;

            // Iterates by ascending season number whatever the display order, so "next" means the
            // earliest unfinished season.
            foreach (var season in temp.OrderBy(s => s.Key.Season.Number))
            {
                if (includeAllSeasons || season.Key.Season.Number > 0)
                {
                    firstSeasonNotNullInOrder = season;
                    if (season.Any(ep => !ep.IsSeen))
                    {
                        season.Key.IsNextToBeSeen = true;
                        foundNextToBeWatched = true;
                        break;
                    }
                }
            }
            if (!foundNextToBeWatched && firstSeasonNotNullInOrder != null)
            {
                firstSeasonNotNullInOrder.Key.IsNextToBeSeenForced = true;
            }
        }

        /// <summary>
        /// A missing local rating clears UserRating; otherwise the value is converted to int.
        /// </summary>
        private async Task LoadRatingAsync(string showId)
        {
            var rating = await new GetRatingLocalQuery(showId).ExecuteAsync();

            if (rating == null)
            {
                this.UserRating = null;
            }
            else
            {
                this.UserRating = (int)rating.Value;
            }
        }

        /// <summary>
        /// Airing-date order sorts seasons ascending with specials last, because 0 and below map to
        /// Int32.MaxValue. Any other option sorts descending, with specials mapped to
        /// Int32.MinValue, so they also end up last. Example: 0, 1, 2 become 1, 2, 0 or 2, 1, 0.
        /// </summary>
        private static IOrderedEnumerable<ShowSeason> OrderSeasons(List<ShowSeason> showSeasons)
        {
            IOrderedEnumerable<ShowSeason> orderedSeasons;

            EpisodesSortOption sortOption = LocalSettingsService.Instance.Display_EpisodesSorting;

            switch (sortOption)
            {
                case EpisodesSortOption.AiredDate:
                    orderedSeasons = showSeasons.OrderBy(s => s.Number <= 0 ? Int32.MaxValue : s.Number);
                    break;
                default:
                    orderedSeasons = showSeasons.OrderByDescending(s => s.Number <= 0 ? Int32.MinValue : s.Number);
                    break;
            }
            return orderedSeasons;
        }

        /// <summary>
        /// Uses the same sort option as OrderSeasons, so episode order follows season order.
        /// Episodes go ascending for airing-date order and descending otherwise.
        /// </summary>
        private IOrderedEnumerable<Episode> OrderEpisodes(ShowSeason s)
        {
            IOrderedEnumerable<Episode> result;

            EpisodesSortOption sortOption = LocalSettingsService.Instance.Display_EpisodesSorting;

            switch (sortOption)
            {
                case EpisodesSortOption.AiredDate:
                    result = s.Episodes.OrderBy(e => e.Number);
                    break;
                default:
                    result = s.Episodes.OrderByDescending(e => e.Number);
                    break;
            }
            return result;
        }

        #endregion

        /// <summary>
        /// Recomputes progress figures for a show in the collection: episodes left, total runtime,
        /// aired count, seen percent and the watched label. It reads the current Seasons, which
        /// must be set when InfoOnHome is not null. The seen states of the episode view-models are
        /// the source of truth. A show outside the collection simply gets 0 percent.
        /// </summary>
        internal async Task ComputeEpisodeSeenPercentInfoAsync()
        {
            if (InfoOnHome != null)
            {
                var includeSpecialepisodes = LocalSettingsService.Instance.Data_UsesSpecialsEpisodesInEpisodeLeftCount;

                var showSeasonsWithoutEpisodes = await GetShowSeasonsQuery.GetAllShowsSeasonsWithoutEpisodesFromCacheForShowAsync(this.ShowId).ConfigureAwait(false);

                var hiddenSeasons = await new GetHiddenSeasonsLocalQuery().ExecuteAsync();

                // Season numbers come from the cached season list, minus those whose Id matches a
                // hidden season's TraktId. Hidden seasons therefore do not count toward episodes
                // left or the percent.
                var seasonNumberToConsider = showSeasonsWithoutEpisodes
                    .Where(s => hiddenSeasons.All(i => i.TraktId != s.Id))
                    .Select(s => s.Number).ToList();

                var allShows = Seasons
                    .Where(s => !s.Key.IsAd && (includeSpecialepisodes || s.Key.Season.Number > 0))
                    .Where(s => seasonNumberToConsider.Contains(s.Key.Season.Number))
                    .SelectMany(s => s)
                    .ToList();

                // Episodes in seasons 0 or below count as aired whatever their aired flag says.
                var totalAiredEpisodes = allShows
                .Count(e => e.IsAired || e.Episode.Season <= 0);
                var totalAiredNotWatchedEpisodes = allShows
                    .Where(e => !e.IsSeen && (e.IsAired || e.Episode.Season <= 0))
                    .ToList().Count;
                var totalAiredWatchedEpisodes = totalAiredEpisodes - totalAiredNotWatchedEpisodes;

                // Episodes left is also written into the shared InfoOnHome object. Because that
                // object is changed in place, the InfoOnHome property is re-announced below.
                this.TotalEpisodeLeft = InfoOnHome.EpisodeLeft = totalAiredNotWatchedEpisodes;
                // Runtime and the aired total use all seasons that are not ads, with specials per
                // setting. Unlike the counts above, they do not exclude hidden seasons.
                this.TotalRuntime =
                    TimeSpan.FromMinutes(
                            Seasons
                                .Where(s => !s.Key.IsAd && (includeSpecialepisodes || s.Key.Season.Number > 0))
                                .SelectMany(s => s)
                                .Where(e => e.IsAired || e.Episode.Season <= 0)
                                .Sum(ep => ep.Episode.Runtime)
                        ).ToHumanReadableTimeSpanString(false);

                this.TotalAiredEpisodes =
                    Seasons
                        .Where(s => !s.Key.IsAd && (includeSpecialepisodes || s.Key.Season.Number > 0))
                        .SelectMany(s => s)
                        .Count(e => e.IsAired || e.Episode.Season <= 0);

                this.RaisePropertyChanged(() => this.InfoOnHome);

                // With no aired episodes the show counts as fully seen.
                if (totalAiredEpisodes <= 0)
                {
                    this.EpisodeSeenPercent = 100;
                }
                else
                {
                    // The percent is 100 minus the unseen share, truncated. Example: 3 unseen out
                    // of 10 gives 100 - 30 = 70. With 1 unseen out of 200 the share truncates to 0
                    // and gives 100, which the next check lowers to 99. A show is therefore shown
                    // as complete only when nothing is left.
                    this.EpisodeSeenPercent = 100 - (int)(((double)InfoOnHome.EpisodeLeft / totalAiredEpisodes) * 100.0);

                    if (totalAiredNotWatchedEpisodes > 0)
                    {
                        if (this.EpisodeSeenPercent >= 100)
                        {
                            this.EpisodeSeenPercent = 99;
                        }
                    }

                    if (this.EpisodeSeenPercent < 0)
                    {
                        this.EpisodeSeenPercent = 0;
                    }

                    this.EpisodeSeenPercentLabel = String.Format(totalAiredWatchedEpisodes > 1 ? Translations.Home_UserStats_Code_WatchedEpisodeLabelPlural : Translations.Home_UserStats_Code_WatchedEpisodeLabelSingle, totalAiredWatchedEpisodes);
                }
            }
            else
            {
                this.EpisodeSeenPercent = 0;
                // EpisodeSeenPercent was just set to 0, so the singular label with a count of 0 is
                // chosen.
                this.EpisodeSeenPercentLabel = String.Format(EpisodeSeenPercent > 1 ? Translations.Home_UserStats_Code_WatchedEpisodeLabelPlural : Translations.Home_UserStats_Code_WatchedEpisodeLabelSingle, 0);
            }
        }

        /// <summary>
        /// Waits 300 ms, then loads the banner, clear-art and background images only if ShowId
        /// still equals the given info's Id. A call made for a show the page has since left
        /// therefore does nothing. Each manager starts without being awaited and is given one image
        /// type plus the listed alternatives. Only the banner load receives the reload flag.
        /// </summary>
        private async Task LoadImagesAsync(ShowInfo showInfo, bool reload = false)
        {
            await Task.Delay(300);

            if (this.ShowId != showInfo?.Id)
            {
                return;
            }

            TaskUtilities.FireAndForgetSafeAsync(this.TvBannerImageUrlManager.InitImageUrlAsync(
                showInfo.TvdbId,
                ShowImageType.TvThumb,
                ShowImageType.TvBanner,
                reload: reload));

            TaskUtilities.FireAndForgetSafeAsync(this.ClearArtImageUrlManager.InitImageUrlAsync(
                showInfo.TvdbId,
                ShowImageType.ClearArt,
                new List<ShowImageType>
                {
                                    ShowImageType.TvBanner,
                                    ShowImageType.ShowBackground
                },
                showInfo.TmdbId));

            TaskUtilities.FireAndForgetSafeAsync(this.BackgroundImageUrlManager.InitImageUrlAsync(
                showInfo.TvdbId,
                ShowImageType.ShowBackground,
                new List<ShowImageType>
                {
                                    ShowImageType.TvBanner,
                                    ShowImageType.TvPoster,
                                    ShowImageType.ClearArt
                },
                showInfo.TmdbId));
        }

        /// <summary>
        /// Waits for the episode-translation fetch, then reads the seasons again and assigns
        /// Seasons, sorted by descending season and episode number. It returns the seasons so
        /// InitAsync can replace its own list. Null means the page moved to another show in
        /// between, or an error was recorded.
        /// </summary>
        private async Task<List<ShowSeason>> LoadTranslationsForSeasonsAsync(Task<OperationResult> translatEpTask, string showId, ShowInfo showInfo)
        {
            try
            {
                await translatEpTask;

                // Compared before and after the seasons fetch, so a slow response for a previous
                // show is never written into Seasons.
                if (this.ShowId != showId)
                {
                    return null;
                }

                var showSeasons =
                    await
                        new GetShowSeasonsQuery(showId, LocalSettingsService.Instance.UI_SelectedDataLanguage, true).ExecuteAsync();

                if (this.ShowId != showId)
                {
                    return null;
                }

                var includeSpecialepisodes = !LocalSettingsService.Instance.Display_HideAndIgnoreSpecialEpisodes;

                this.Seasons = showSeasons
                        .OrderByDescending(s => s.Number)
                        .Select((s, index) =>
                                    new KeyedList<SeasonGroupViewModel, EpisodeViewModel>(
                                        new SeasonGroupViewModel(s, showInfo, index, this),
                                        s.Episodes
                                            .Where(e => !(!includeSpecialepisodes && e.Season <= 0) || e.FirstAired.HasValue || e.Title != Episode.EmptyTitlePlaceHolder)
                                            .OrderByDescending(e => e.Number)
                                         .Select(e => new EpisodeViewModel(e, (s.AiredEpisodes >= e.Number), this.ShowId, this)))
                            )
                        .Where(s => s.Any()).ToList();

                return showSeasons;
            }
            catch (Exception e)
            {
                ErrorManagementService.RecordExceptionForAnalytic(e, "ShowDetailsViewModel", "LoadTranslationsForSeasonsAsync");
            }

            return null;
        }
        #endregion events

        #region Other things

        /// <summary>
        /// Shows the removal text for at least 1200 ms, removes the show, then navigates back. On
        /// failure it shows an error with the show title and starts a synchronisation.
        /// </summary>
        public async Task RemoveShowFromCollectionAsync()
        {
            try
            {
                this.IsShowManagedComputedOnce = false;
                IsLoading = true;
                IsInfoLoaded = false;
                LoadingText = Translations.ShowDetails_Code_Removing;
                Task minDelay = Task.Delay(1200);
                await ShowManagementService.RemoveShowAsync(this.ShowId);
                await minDelay;
                this._navigationService.NavigateBack();
                LoadingText = String.Empty;
            }
            catch (Exception e)
            {
                ErrorManagementService.RecordExceptionForAnalytic(e, "ShowDetailsViewModel", "RemoveShowFromCollectionAsync");
                TaskUtilities.FireAndForgetSafeAsync(ServiceLocatorMirovia.MessageService.DisplayErrorToastAsync(e, string.Format(Translations.ShowDetails_Code_CannotRemoveFormat, this.ShowInfo.Title)));
                TaskUtilities.FireAndForgetSafeAsync(SynchronisationService.StartAsync(true));
            }
        }

        /// <summary>
        /// Works on the group whose key is the same instance as SelectedSeason. Only aired episodes
        /// show a loader and are switched to unseen in the view. The store call receives every
        /// episode of the season's model. On failure, loaders on aired episodes are cleared and the
        /// seen states are left as they were.
        /// </summary>
        public async Task MarkSeasonAsNotSeenAsync()
        {
            KeyedList<SeasonGroupViewModel, EpisodeViewModel> group = null;
            try
            {
                SeasonGroupViewModel target = this.SelectedSeason;

                group = this.Seasons.FirstOrDefault(g => g.Key == target);

                if (group == null)
                {
                    return;
                }

                foreach (EpisodeViewModel e in group)
                {
                    if (e.IsAired)
                    {
                        e.IsLoading = true;
                    }
                }

                await WatchedListUpdater.Instance.MarkEpisodesAsNotSeenAsync(this.ShowId, target.Season.Episodes);

                foreach (EpisodeViewModel e in group)
                {
                    if (e.IsAired)
                    {
                        // The flag is cleared right before IsSeen is written, because the store
                        // was already updated by the call above.
                        e.UpdateSeenInfoOnNextChange = false;
                        e.IsSeen = false;
                    }

                    e.IsLoading = false;
                }

                // Updates episode left count
                TaskUtilities.FireAndForgetSafeAsync(this.ComputeEpisodeSeenPercentInfoAsync());
            }
            catch (Exception e)
            {
                if (group != null)
                {
                    foreach (EpisodeViewModel ep in group)
                    {
                        if (ep.IsAired)
                        {
                            ep.IsLoading = false;
                        }
                    }
                }

                ErrorManagementService.RecordExceptionForAnalytic(e, "ShowDetailsViewModel", "MarkSeasonAsNotSeenAsync");
                TaskUtilities.FireAndForgetSafeAsync(ServiceLocatorMirovia.MessageService.DisplayErrorToastAsync(e));
            }
        }

        /// <summary>
        /// Thin wrapper fixing the target state to not seen.
        /// </summary>
        private Task MarkSeasonAndPreviousAsNotSeenAsync(int seasonNumber, bool includeSeason, List<EpisodeViewModel> episodeToSetSeen = null)
        {
            return MarkSeasonAndPreviousAsSomethingAsync(seasonNumber, false, includeSeason, episodeToSetSeen);
        }

        public Task MarkSeasonAndPreviousAsSeenAsync(int seasonNumber, bool includeSeason, List<EpisodeViewModel> episodeToSetSeen = null)
        {
            return MarkSeasonAndPreviousAsSomethingAsync(seasonNumber, true, includeSeason, episodeToSetSeen);
        }

        /// <summary>
        /// Collects the episodes of every regular, non-ad season up to seasonNumber (inclusive or
        /// exclusive per includeSeason), together with the extra episodes. It keeps only episodes
        /// with an Id that are currently in the opposite state, writes the new state to the store,
        /// then updates the view-models. Example: seasonNumber 3, includeSeason false, extras S3E1
        /// to S3E5 cover seasons 1 and 2 entirely plus those five episodes.
        /// </summary>
        private async Task MarkSeasonAndPreviousAsSomethingAsync(int seasonNumber, bool valueToSet, bool includeSeason, List<EpisodeViewModel> extraEpisodesToSetSeen = null)
        {
            var episodeViewModelsToSetAsSeen = new List<EpisodeViewModel>();

            try
            {
                if (extraEpisodesToSetSeen == null)
                {
                    extraEpisodesToSetSeen = new List<EpisodeViewModel>();
                }

                var seasonsToSetAsSomething = this.Seasons
                    .Where(s => !s.Key.IsAd && s.Key.Season.Number > 0)
                    .Where(s => includeSeason ? s.Key.Season.Number <= seasonNumber : s.Key.Season.Number < seasonNumber).ToList();

                // Union removes extras that also belong to a selected season, so no episode is
                // sent twice.
                episodeViewModelsToSetAsSeen = seasonsToSetAsSomething
                    .SelectMany(g => g)
                    .Union(extraEpisodesToSetSeen)
                    .Where(e => !string.IsNullOrWhiteSpace(e.Episode.Id))
                    .Where(e => e.IsSeen == !valueToSet)
                    .ToList();

                if (!episodeViewModelsToSetAsSeen.Any())
                {
                    return;
                }

                foreach (EpisodeViewModel e in episodeViewModelsToSetAsSeen)
                {
                    e.IsLoading = true;
                    e.RaisePropertyChanged(nameof(EpisodeViewModel.CanBeMarkedAsSeen));
                }

                // The model-level state is filtered again, so only episodes whose stored state
                // differs are sent to the store.
                var episodes =
                    episodeViewModelsToSetAsSeen.Select(eVm => eVm.Episode)
                        .Where(e => e.IsSeen == !valueToSet)
                        .Where(e => !string.IsNullOrEmpty(e.Id)).ToList();

                if (valueToSet)
                {
                    await WatchedListUpdater.Instance.MarkSeasonsAsSeenAsync(this.ShowId, episodes);
                }
                else
                {
                    await WatchedListUpdater.Instance.MarkEpisodesAsNotSeenAsync(this.ShowId, episodes);
                }

                // Every collected episode has its loader cleared, but only aired ones have their
                // seen state changed.
                foreach (EpisodeViewModel eVM in episodeViewModelsToSetAsSeen)
                {
                    if (eVM.IsAired)
                    {
                        eVM.UpdateSeenInfoOnNextChange = false;
                        eVM.IsSeen = valueToSet;
                    }
                    eVM.IsLoading = false;
                    eVM.RaisePropertyChanged(nameof(EpisodeViewModel.CanBeMarkedAsSeen));
                }

                // Updates episode left count
                TaskUtilities.FireAndForgetSafeAsync(this.ComputeEpisodeSeenPercentInfoAsync());
            }

            catch (Exception e)
            {
                foreach (EpisodeViewModel evm in episodeViewModelsToSetAsSeen)
                {
                    evm.IsLoading = false;
                    // The rollback sets every collected episode back to the opposite of
                    // valueToSet. That was the state each one had when collected.
                    evm.IsSeen = !valueToSet;
                    evm.RaisePropertyChanged(nameof(EpisodeViewModel.CanBeMarkedAsSeen));
                }

                ErrorManagementService.RecordExceptionForAnalytic(e, "ShowDetailsViewModel", "MarkSeasonAndPreviousAsSeenAsync");
                TaskUtilities.FireAndForgetSafeAsync(ServiceLocatorMirovia.MessageService.DisplayErrorToastAsync(e));
            }
        }

        /// <summary>
        /// Sets as not seen every earlier regular season plus the selected episode and those
        /// numbered below it in its season. Failures are only recorded, with no toast here.
        /// </summary>
        public async Task MarkEpisodeAndPreviousAsNotSeenAsync()
        {
            try
            {
                var selectedEp = SelectedEpisode;

                int episodeSeasonNumber = selectedEp.Episode.Season;

                var season = this.Seasons.FirstOrDefault(s => !s.Key.IsAd && s.Key?.Season?.Number == episodeSeasonNumber);

                if (season == null)
                {
                    return;
                }

                var sEp = season.Where(ep => ep.Episode.Number <= selectedEp.Episode.Number).ToList();

                await this.MarkSeasonAndPreviousAsNotSeenAsync(episodeSeasonNumber, false, sEp);
            }
            catch (Exception e)
            {
                ErrorManagementService.RecordExceptionForAnalytic(e, "ShowDetailsViewModel", "MarkEpisodeAndPreviousAsNotSeenAsync");
            }
        }

        /// <summary>
        /// When the setting is on, asks whether earlier episodes should also be marked. It asks if
        /// at least two unseen episodes numbered up to the selected one exist in its season, or at
        /// least two unseen in earlier regular seasons. Take(2).Count() &gt; 1 means at least two.
        /// Declining, or no question asked, just toggles the selected episode.
        /// </summary>
        public async Task SetEpisodeAsSeenAsync(EpisodeViewModel selectedEpisode)
        {
            var askPrevious = false;
            {
                if (LocalSettingsService.Instance.AskToSetPreviousEpisodeAsWatchedWhenTheyExist)
                {
                    int episodeSeasonNumber = selectedEpisode.Episode.Season;

                    var season = this.Seasons.FirstOrDefault(s => !s.Key.IsAd && s.Key?.Season?.Number == episodeSeasonNumber);

                    if (season != null)
                    {
                        askPrevious = season.Where(ep => !ep.IsSeen).Where(ep => ep.Episode.Number <= selectedEpisode.Episode.Number).Take(2).Count() > 1;

                        if (!askPrevious)
                        {
                            // Get previous seasons
                            askPrevious = this.Seasons.Where(s => !s.Key.IsAd && s.Key?.Season?.Number < episodeSeasonNumber && s.Key.Season.Number > 0)
                                .SelectMany(s => s).Where(ep => !ep.IsSeen).Take(2).Count() > 1;
                        }
                    }
                }
            }

            if (!askPrevious)
            {
                await selectedEpisode.ToggleIsSeenAsync();
            }
            else
            {
                if (!await ServiceLocatorMirovia.MessageService.AskQuestionAsync(
                    string.Concat(selectedEpisode.Episode.StandardFormattedNumber, " - ", selectedEpisode.EpisodeTitle),
                    Translations.Episodes_SetPreviousEpisodeAsSeenTooQuestion))
                {
                    await selectedEpisode.ToggleIsSeenAsync();
                }
                else
                {
                    // MarkEpisodeAndPreviousAsSeenAsync reads SelectedEpisode, so it is assigned
                    // first.
                    this.SelectedEpisode = selectedEpisode;
                    await this.MarkEpisodeAndPreviousAsSeenAsync();
                }
            }
        }

        /// <summary>
        /// Marks as seen every earlier regular season plus the episodes up to the selected one in
        /// its season, skipping episodes without an Id. An episode outside any regular, non-ad
        /// season returns without change.
        /// </summary>
        public async Task MarkEpisodeAndPreviousAsSeenAsync()
        {
            try
            {
                var selectedEp = SelectedEpisode;

                int episodeSeasonNumber = selectedEp.Episode.Season;

                // Get current season
                KeyedList<SeasonGroupViewModel, EpisodeViewModel> season = this.Seasons.FirstOrDefault(s => !s.Key.IsAd && s.Key?.Season?.Number == episodeSeasonNumber);

                if (season == null)
                {
                    return;
                }


                var eps = season.Where(ep => ep.Episode.Number <= selectedEp.Episode.Number).Where(ep => ep.Episode.Id != null).ToList();

                await this.MarkSeasonAndPreviousAsSeenAsync(episodeSeasonNumber, false, eps);
            }
            catch (Exception e)
            {
                ErrorManagementService.RecordExceptionForAnalytic(e, "ShowDetailsViewModel", "MarkEpisodeAndPreviousAsSeenAsync");
            }
        }

        /// <summary>
        /// Same flow as MarkSeasonAsNotSeenAsync but sets episodes to seen. Every episode of the
        /// season's model goes to the store, while only aired view-models flip to seen.
        /// </summary>
        public async Task MarkSeasonAsSeenAsync()
        {
            KeyedList<SeasonGroupViewModel, EpisodeViewModel> group = null;
            try
            {
                SeasonGroupViewModel target = this.SelectedSeason;

                group = this.Seasons.FirstOrDefault(g => g.Key == target);

                if (group == null)
                {
                    return;
                }

                foreach (EpisodeViewModel e in group)
                {
                    if (e.IsAired)
                    {
                        e.IsLoading = true;
                    }
                }

                var episodes = target.Season.Episodes;

                await WatchedListUpdater.Instance.MarkSeasonsAsSeenAsync(this.ShowId, episodes);

                foreach (EpisodeViewModel e in group)
                {
                    if (e.IsAired)
                    {
                        e.UpdateSeenInfoOnNextChange = false;
                        e.IsSeen = true;
                    }

                    e.IsLoading = false;
                }

                // Updates episode left count
                TaskUtilities.FireAndForgetSafeAsync(this.ComputeEpisodeSeenPercentInfoAsync());
            }
            catch (Exception e)
            {
                if (group != null)
                {
                    foreach (EpisodeViewModel ep in group)
                    {
                        if (ep.IsAired)
                        {
                            ep.IsLoading = false;
                        }
                    }
                }

                ErrorManagementService.RecordExceptionForAnalytic(e, "ShowDetailsViewModel", "MarkSeasonAsSeenAsync");
                TaskUtilities.FireAndForgetSafeAsync(ServiceLocatorMirovia.MessageService.DisplayErrorToastAsync(e));
            }
        }

        /// <summary>
        /// Builds a search result from the loaded ShowInfo and adds the show. The managed state
        /// shows as unknown until the recount started afterwards completes.
        /// </summary>
        public async Task ManageShowAsync()
        {
            var mediaSearchResult = new MediaSearchResult()
            {
                Id = this.ShowInfo.Id,
                TvdbId = this.ShowInfo.TvdbId,
                Title = this.ShowInfo.Title,
                Overview = this.ShowInfo.Overview,
                Status = this.ShowInfo.Status,
            };

            IsShowManagedComputedOnce = false;

            await ShowManagementService.TryToManageShowAsync(mediaSearchResult, true);

            TaskUtilities.FireAndForgetSafeAsync(ComputeIsShowManagedAsync());
        }

        /// <summary>
        /// The id is captured before the lock and compared before and after the query. A result for
        /// a show the page has left is discarded, and IsShowManagedComputedOnce stays false.
        /// </summary>
        private async Task ComputeIsShowManagedAsync()
        {
            var showIdWhenLaunched = this.ShowId;

            using (await _computeIsShowManagedAsyncLock.LockAsync())
            {
                if (showIdWhenLaunched != this.ShowId)
                {
                    return;
                }

                var localResult = (await new IsShowManagedLocalQuery(showIdWhenLaunched).ExecuteAsync()).Result;

                if (showIdWhenLaunched != this.ShowId)
                {
                    return;
                }

                this.IsShowManaged = localResult;
                this.IsShowManagedComputedOnce = true;
            }
        }

        /// <summary>
        /// The loaded check runs both outside and inside the lock. Callers that queued behind a
        /// successful load return without fetching again; reload bypasses both checks.
        /// </summary>
        public async Task LoadIncomingEpisodesAsync(bool reload = false)
        {
            if (!reload && this.IsIncomingEpisodesLoaded)
            {
                return;
            }

            using (await this._loadIncomingEpisodesAsyncLock.LockAsync())
            {
                try
                {
                    if (!reload && this.IsIncomingEpisodesLoaded)
                    {
                        return;
                    }

                    this.IsLoadingIncomingEpisodes = true;

                    var dataLanguage = LocalSettingsService.Instance.UI_SelectedDataLanguage;

                    var showSeasons = await new GetShowSeasonsQuery(this.ShowId, dataLanguage, true).ExecuteAsync();

                    var showInfo = await new GetShowInfoQuery(this.ShowId, dataLanguage).ExecuteAsync();

                    // Keeps episodes of regular seasons that have no air date or that air today or
                    // later in UTC. They are grouped by air date in ascending order, with undated
                    // episodes grouped under DateTime.MaxValue and so listed last. Example:
                    // episodes airing tomorrow, next week and undated give three groups in that
                    // order.
                    List<KeyedList<IncomingEpisodeGroupInfo, IncomingEpisodeViewModel>> incomingEpisodeViewModels = showSeasons
                        .Where(s => s.Episodes != null && s.Number > 0)
                        .SelectMany(season => season.Episodes.Select(ep => { return new IncomingEpisodeViewModel(_ => showInfo, ep, false); }))
                        .ToArray()
                        .Where(ep => !ep.Episode.FirstAired.HasValue || ep.Episode.FirstAired >= DateTime.UtcNow.Date)
                        .GroupBy(e => e.Episode.FirstAired.GetValueOrDefault(DateTime.MaxValue).Date)
                        .OrderBy(g => g.Key)
                        .Select(g => new KeyedList<IncomingEpisodeGroupInfo, IncomingEpisodeViewModel>(new IncomingEpisodeGroupInfo(g.Key), g))
                        .ToList();

                    this.IncomingEpisodes = incomingEpisodeViewModels;

                }
                catch (Exception e)
                {
                    ErrorManagementService.RecordExceptionForAnalytic(e, "ShowDetailsViewModel", "LoadIncomingEpisodesAsync");
                    TaskUtilities.FireAndForgetSafeAsync(ServiceLocatorMirovia.MessageService.DisplayErrorToastAsync(e));
                }
                finally
                {
                    this.IsLoadingIncomingEpisodes = false;
                }
            }
        }

        /// <summary>
        /// Announces the hide and clears the recommendation flag before the server call, so the
        /// view updates at once. A failure shows a specific error toast.
        /// </summary>
        public async Task HideShowRecommendationAsync()
        {
            try
            {
                Mediator.RaiseShowHidedFromRecommendations(this.ShowId);
                ServiceLocatorMirovia.AnalyticsService.SendAction("action", "SuggestionsRemovedAsync");
                IsAShowRecommandation = false;

                await new HideRecommendationQuery(ShowId, MediaItemType.Show).ExecuteAsync();
            }
            catch (Exception e)
            {
                ErrorManagementService.RecordExceptionForAnalytic(e, "ShowDetailsViewModel", "HideShowRecommendationAsync");
                TaskUtilities.FireAndForgetSafeAsync(ServiceLocatorMirovia.MessageService.DisplayErrorToastAsync(e, Translations.ShowDetails_Code_ShowInfo_ErrorWhenHidingRecommendation));
            }
        }

        /// <summary>
        /// The computed flag is cleared while the request runs, so neither hidden nor visible state
        /// shows. It is set back to true afterwards, whether the request succeeded or failed. The
        /// hidden state changes only when the prepare step succeeds; processing of the hidden items
        /// is started without waiting.
        /// </summary>
        public async Task HideShowAsync(bool isRemovingFromHidden = false)
        {
            if (this.ShowInfo == null)
            {
                return;
            }

            this.IsShowHiddenComputedOnce = false;

            try
            {
                await new PrepareToggleShowOrSeasonIsHiddenQuery(ShowInfo.Id, null, isRemovingFromHidden).ExecuteAsync();

                TaskUtilities.FireAndForgetSafeAsync(new ProcessItemsToBeSetAsHiddenQuery().ExecuteAsync());

                this.IsShowHidden = !isRemovingFromHidden;

                Mediator.RaiseShowsNeedRefresh();
                TaskUtilities.FireAndForgetSafeAsync(ServiceLocatorMirovia.MessageService.DisplayToastAsync(Translations.Global_ItsDone));
            }
            catch (Exception e)
            {
                ErrorManagementService.RecordExceptionForAnalytic(e, "ShowDetailsViewModel", "HideShowAsync");
                TaskUtilities.FireAndForgetSafeAsync(ServiceLocatorMirovia.MessageService.DisplayErrorToastAsync(e));
            }

            this.IsShowHiddenComputedOnce = true;
        }


        /// <summary>
        /// Same operation in the other direction, clearing the hidden state.
        /// </summary>
        public Task UnHideShowAsync()
        {
            return this.HideShowAsync(true);
        }

        public async Task HideSeasonAsync()
        {
            SeasonGroupViewModel target = this.SelectedSeason;

            if (target == null)
            {
                return;
            }

            await this.ToggleHideSeasonAsync(target, false);
        }

        public async Task UnHideSeasonAsync()
        {
            SeasonGroupViewModel target = this.SelectedSeason;

            if (target == null)
            {
                return;
            }

            await this.ToggleHideSeasonAsync(target, true);
        }

        /// <summary>
        /// Records the season's hidden state, updates the group key, rebuilds the show's home entry
        /// and refreshes the other lists. It then recomputes progress, which reads hidden seasons
        /// again, so the episodes-left count reflects the change.
        /// </summary>
        private async Task ToggleHideSeasonAsync(SeasonGroupViewModel target, bool isRemoveOperation)
        {
            try
            {
                await new PrepareToggleShowOrSeasonIsHiddenQuery(this.ShowId, target.Season.Id, isRemoveOperation).ExecuteAsync();

                target.IsHidden = !isRemoveOperation;

                var userSelectedLanguage = LocalSettingsService.Instance.UI_SelectedDataLanguage;
                var includeSpecialepisodes = LocalSettingsService.Instance.Data_UsesSpecialsEpisodesInEpisodeLeftCount;

                TaskUtilities.FireAndForgetSafeAsync(new ProcessItemsToBeSetAsHiddenQuery().ExecuteAsync());
                await new CreateInfoOnHomeForShowQuery(userSelectedLanguage, DateFormatHelper.GetFormattedValueForDate, EpisodeNumberFormatter.FormatEpisodeNumber, includeSpecialepisodes).ExecuteAsync(this.ShowId);

                Mediator.RaiseShowsNeedRefresh();
                await this.ComputeEpisodeSeenPercentInfoAsync();

                TaskUtilities.FireAndForgetSafeAsync(ServiceLocatorMirovia.MessageService.DisplayToastAsync(Translations.Global_ItsDone));
            }
            catch (Exception e)
            {
                ErrorManagementService.RecordExceptionForAnalytic(e, "ShowDetailsViewModel", "HideSeasonAsync");
                TaskUtilities.FireAndForgetSafeAsync(ServiceLocatorMirovia.MessageService.DisplayErrorToastAsync(e));
            }
        }

        /// <summary>
        /// Always persists that the recommendation should stay hidden for this show. The personal
        /// recommendation is removed only when the show is currently recommended; otherwise the
        /// returned task is already complete.
        /// </summary>
        public Task UnrecommendAsync()
        {
            this.IsRecommendShouldBeHided = true;
            if (!this.IsRecommended)
            {
                return Task.CompletedTask;
            }

            this.IsRecommended = false;
            return PersonalRecommendationsManagementService.Instance.SetPersonalRecommendationAsync(this.ShowId, MediaItemType.Show, false);
        }

        /// <summary>
        /// Clears the persisted hide flag and asks the service to recommend. IsRecommended is not
        /// set here; OnPersonalRecommendationAdded sets it when that event arrives for this ShowId.
        /// </summary>
        public Task RecommendAsync()
        {
            this.IsRecommendShouldBeHided = false;
            return PersonalRecommendationsManagementService.Instance.SetPersonalRecommendationAsync(this.ShowId, MediaItemType.Show, true);
        }

        /// <summary>
        /// Serializes InitAsync runs triggered by navigation, sync end, list refresh and mediator
        /// events, so only one builds Seasons at a time.
        /// </summary>
        private readonly AsyncLock _initAsyncLock = new AsyncLock();

        #endregion

        #region Episode progression

        /// <summary>
        /// Kept between 0 and 100 by ComputeEpisodeSeenPercentInfoAsync. ResetViewModel sets it to
        /// 0 for a new show.
        /// </summary>
        private int _episodeSeenPercent;
        public int EpisodeSeenPercent
        {
            get { return _episodeSeenPercent; }
            set { SetProperty(ref _episodeSeenPercent, value); }
        }

        private bool _isLoadingShowInfo;
        public bool IsLoadingShowInfo
        {
            get { return _isLoadingShowInfo; }
            set
            {
                SetProperty(ref _isLoadingShowInfo, value);
            }
        }

        private string _episodeSeenPercentLabel;
        public string EpisodeSeenPercentLabel
        {
            get { return _episodeSeenPercentLabel; }
            set { SetProperty(ref _episodeSeenPercentLabel, value); }
        }

        #endregion
    }
}
