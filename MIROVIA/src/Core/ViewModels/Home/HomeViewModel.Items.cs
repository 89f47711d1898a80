/*
 * Builds the item models behind the home screen: per-day headers for upcoming episodes, episode or
 * movie rows, show suggestions, genre suggestion groups and watch-history entries. A day header
 * works out all of its labels once, in its constructor, by comparing its key date with the current
 * local date. An episode row fetches its ShowInfo, local airtime and images only when
 * ImageUrlManager, ShowInfo or RealAirtime is first read. A show suggestion can fetch a translated
 * title and overview in the background. A genre group fills its RelatedList only when LoadAsync is
 * called, leaving out shows already listed in InfoOnHomes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MIROVIA.Common;
using MIROVIA.Core.Common;
using MIROVIA.Core.Infra;
using MIROVIA.DataAccess;
using MIROVIA.DataAccess.Infra;
using MIROVIA.DataAccess.Trending;
using MIROVIA.Domain;
using MIROVIA.Domain.Enums;
using MIROVIA.Enumerables;
using MIROVIA.Helpers;
using MIROVIA.Helpers.IOC;
using MIROVIA.Helpers.TimeZones;
using MIROVIA.i18n;
using MIROVIA.MVVM;

namespace MIROVIA.Core.ViewModels.Home
{
    /// <summary>
    /// A header for one day of upcoming episodes, or a padding entry made by ForPadding that has no
    /// date.
    /// </summary>
    public class IncomingEpisodeGroupInfo
    {
        /// <summary>
        /// Holds the padding id once it is issued, so IdAsLong gives the same value every time it
        /// is read.
        /// </summary>
        private long? _idAsLong;

        public bool IsAd => IsAdPair || IsAdOdd;

        public bool IsAdPair { get; set; }

        public bool IsAdOdd { get; set; }

        public string DayInMonth { get; }

        public string Year { get; }

        public string DayName { get; }

        public bool DisplayLabelInstead { get; }

        public bool IsToday { get; }

        public string Label { get; }

        public string DayBeforeDateLabel { get; }

        /// <summary>
        /// The day count is always shown as a positive number. For example, HowMuchDay -3 uses the
        /// plural "ago" format with 3 and "s", 0 uses the singular "ago" format with 0, and 2 uses
        /// the plural "in" format with 2 and "s".
        /// </summary>
        public string DayBeforeDateLongLabel
        {
            get
            {
                if (HowMuchDay <= 0)
                {
                    return string.Format((HowMuchDay < -1) ? Translations.Home_Code_Incoming_XDaysAgoPlural : Translations.Home_Code_Incoming_XDaysAgoSingle, -1 * HowMuchDay, (HowMuchDay < -1) ? "s" : string.Empty);
                }

                return string.Format((HowMuchDay > 1) ? Translations.Home_Code_Incoming_InXDaysPlural : Translations.Home_Code_Incoming_InXDaysSingle, HowMuchDay, (HowMuchDay > 1) ? "s" : string.Empty);
            }
        }

        /// <summary>
        /// The signed number of days from today to the key's date: positive for the future, zero
        /// for today, negative for the past.
        /// </summary>
        public int HowMuchDay { get; set; }

        public DateTime Key { get; }

        private IncomingEpisodeGroupInfo()
        {
        }

        public IncomingEpisodeGroupInfo(DateTime key)
        {
            Key = key;
            DayInMonth = key.ToString("M").ToUpperInvariant();
            DayName = key.ToString("dddd").ToUpperInvariant();
            Year = key.ToString("yyyy");
            DateTime now = DateTime.Now;
            // Both values are midnight dates, so the subtraction gives a whole number of days and
            // the cast loses nothing.
            HowMuchDay = (int)(key.Date - now.Date).TotalDays;
            int dayCount = HowMuchDay;
            // A future date gets a minus sign and today or a past date gets a plus sign. For
            // example, three days ahead gives symbol + "-3" and two days ago gives symbol + "+2".
            if (dayCount > 0)
            {
                DayBeforeDateLabel = Translations.Home_Code_Incoming_DaySymbol + "-" + dayCount.ToString();
            }
            else
            {
                dayCount *= -1;
                DayBeforeDateLabel = Translations.Home_Code_Incoming_DaySymbol + "+" + dayCount.ToString();
            }

            // Checks the key's date against today minus 2 through today plus 4, then against dates
            // more than 20 years ahead. The first match sets Label and DisplayLabelInstead.
            // Matches at -2, -1, 0, +1 and beyond 20 years also clear DayBeforeDateLabel, while
            // +2, +3 and +4 keep it.
            DateTime date = key.Date;
            now = DateTime.Now;
            now = now.Date;
            if (date == now.AddDays(-2.0))
            {
                // French uses a translated "day before yesterday" label, and every other language
                // shows the weekday name.
                if (LanguageHelper.GetAppCurrentRuntimeLanguage() != AvailableLanguages.French)
                {
                    Label = DayName.ToUpperInvariant();
                }
                else
                {
                    Label = Translations.Home_Code_Incoming_BeforeYesterday;
                }

                DisplayLabelInstead = true;
                DayBeforeDateLabel = string.Empty;
            }
            else
            {
                date = key.Date;
                now = DateTime.Now;
                now = now.Date;
                if (date == now.AddDays(-1.0))
                {
                    Label = Translations.Home_Code_Incoming_Yesterday;
                    DisplayLabelInstead = true;
                    DayBeforeDateLabel = string.Empty;
                }
                else
                {
                    date = key.Date;
                    now = DateTime.Now;
                    if (date == now.Date)
                    {
                        IsToday = true;
                        Label = Translations.Home_Code_Incoming_Today;
                        DisplayLabelInstead = true;
                        DayBeforeDateLabel = string.Empty;
                    }
                    else
                    {
                        date = key.Date;
                        now = DateTime.Now;
                        now = now.Date;
                        if (date == now.AddDays(1.0))
                        {
                            Label = Translations.Home_Code_Incoming_Tomorrow;
                            DisplayLabelInstead = true;
                            DayBeforeDateLabel = string.Empty;
                        }
                        else
                        {
                            date = key.Date;
                            now = DateTime.Now;
                            now = now.Date;
                            if (date == now.AddDays(2.0))
                            {
                                Label = DayName.ToUpperInvariant();
                                DisplayLabelInstead = true;
                            }
                            else
                            {
                                date = key.Date;
                                now = DateTime.Now;
                                now = now.Date;
                                if (date == now.AddDays(3.0))
                                {
                                    Label = DayName.ToUpperInvariant() + " - " + DateFormatHelper.GetFormattedValueForDate(key.Date);
                                    DisplayLabelInstead = true;
                                }
                                else
                                {
                                    date = key.Date;
                                    now = DateTime.Now;
                                    now = now.Date;
                                    if (date == now.AddDays(4.0))
                                    {
                                        Label = DayName.ToUpperInvariant() + " - " + DateFormatHelper.GetFormattedValueForDate(key.Date);
                                        DisplayLabelInstead = true;
                                    }
                                    else
                                    {
                                        date = key.Date;
                                        now = DateTime.Now;
                                        now = now.Date;
                                        // Any date more than 20 years ahead gets the generic
                                        // "later" label and no day offset.
                                        if (date > now.AddYears(20))
                                        {
                                            Label = Translations.Home_Code_Incoming_Later;
                                            DisplayLabelInstead = true;
                                            DayBeforeDateLabel = string.Empty;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Only dates with no label get the suffix added to DayName, for example five or more
            // days ahead, or three or more days ago.
            if (!DisplayLabelInstead)
            {
                DayName += Translations.Home_Code_Incoming_DayNameSuffix;
            }
        }

        /// <summary>
        /// A real header uses Key.Ticks, so two headers with the same key get the same id. A
        /// padding entry takes a number from a shared counter the first time it is read.
        /// </summary>
        public long IdAsLong
        {
            get
            {
                if (!IsPadding)
                {
                    return Key.Ticks;
                }

                if (!_idAsLong.HasValue)
                {
                    // The atomic decrement means padding entries built on different threads still
                    // get different ids. The first one gets long.MaxValue - 1.
                    _idAsLong = Interlocked.Decrement(ref _UniqueIdPaddingGenerator);
                }

                return _idAsLong.Value;
            }
        }

        public bool IsPadding { get; private set; }

        /// <summary>
        /// Uses the private constructor, so Key keeps its default value and every label stays null.
        /// </summary>
        internal static IncomingEpisodeGroupInfo ForPadding()
        {
            IncomingEpisodeGroupInfo incomingEpisodeGroupInfo = new IncomingEpisodeGroupInfo();
            incomingEpisodeGroupInfo.IsPadding = true;
            return incomingEpisodeGroupInfo;
        }

        /// <summary>
        /// A single counter shared by every padding entry; each id it hands out is one lower than
        /// the last.
        /// </summary>
        private static long _UniqueIdPaddingGenerator = long.MaxValue;
    }
    /// <summary>
    /// One upcoming row: an episode linked to a show through a lookup function, or a movie.
    /// </summary>
    public class IncomingEpisodeViewModel : BaseViewModel
    {
        private readonly Func<string, ShowInfo> _showInfoProvider;

        private ShowInfo _showInfo;

        private bool _isInit;

        private string _realAirtime;

        private ImageUrlManager _imageUrlManager = new ImageUrlManager(false);

        /// <summary>
        /// Resolved once, when the type is first used, and shared by every instance.
        /// </summary>
        private static readonly IDateConverterService DateConverterService = ServiceLocatorMirovia.DateConverterService;

        public ImageUrlManager ImageUrlManager
        {
            get
            {
                // InitShowInfo reads this property again from the inside. It sets _isInit first,
                // so the inner read returns straight away instead of recursing.
                InitShowInfo();
                return _imageUrlManager;
            }
            set
            {
                SetProperty(ref _imageUrlManager, value, "ImageUrlManager");
            }
        }

        public bool IsSeen { get; set; }

        public bool IsMovie => MovieInfo != null;

        public MovieInfoOnHome MovieInfo { get; set; }

        public string EpisodeTitle
        {
            get
            {
                // The stored title is shown unless there is no episode or the episode is flagged
                // as having an unknown title.
                if (Episode != null && !(Episode?.IsTitleUnknow ?? false))
                {
                    return Episode.Title;
                }

                return Translations.Episode_UnknowTitle;
            }
        }

        public Episode Episode { get; set; }

        public ShowInfo ShowInfo
        {
            get
            {
                InitShowInfo();
                return _showInfo;
            }
            set
            {
                _showInfo = value;
            }
        }

        public string RealAirtime
        {
            get
            {
                // An empty value starts the lookup. If the lookup still leaves it empty, later
                // reads skip it because InitShowInfo has already run.
                if (string.IsNullOrEmpty(_realAirtime))
                {
                    InitShowInfo();
                }

                return _realAirtime;
            }
            set
            {
                _realAirtime = value;
            }
        }

        /// <summary>
        /// Movie rows have no Episode and get 0.
        /// </summary>
        public long IdAsLong => Episode?.IdAsLong ?? 0;

        public IncomingEpisodeViewModel(Func<string, ShowInfo> showInfoProvider, Episode episode, bool isSeen = false)
        {
            IsSeen = isSeen;
            Episode = episode;
            _showInfoProvider = showInfoProvider;
        }

        /// <summary>
        /// Movie rows get no show lookup function, and InitShowInfo never calls it for them.
        /// </summary>
        public IncomingEpisodeViewModel(MovieInfoOnHome movieInfo, bool isSeen = false)
        {
            IsSeen = isSeen;
            MovieInfo = movieInfo;
        }

        /// <summary>
        /// Runs at most once for each instance. For an episode it needs a non-null Episode and a
        /// lookup that returns a non-null ShowInfo, because both are used without null checks.
        /// </summary>
        private void InitShowInfo()
        {
            if (_isInit)
            {
                return;
            }

            _isInit = true;
            if (!IsMovie)
            {
                ShowInfo showInfo = _showInfoProvider(Episode.ShowId);
                Episode episode = Episode;
                ShowInfo = showInfo;
                // When a first-aired time exists, it is converted from the show's airtime zone to
                // local time and formatted as an hour. Otherwise the show's own localised airtime
                // text is used.
                if (episode.FirstAired.HasValue)
                {
                    DateTime datetime = DateConverterService.ComputeLocalDateTime(episode.FirstAired.Value, showInfo.Airtimezone);
                    RealAirtime = Common.DateFormatHelper.GetFormattedValueForHour(datetime);
                }
                else
                {
                    RealAirtime = showInfo.AirtimeLocalCulture;
                }

                // Starts loading the images without awaiting the task.
                ImageUrlManager.InitImageUrlAsync(showInfo.TvdbId, ShowImageType.TvPoster, ShowImageType.TvBanner, string.Empty);
            }
        }
    }
    /// <summary>
    /// A suggested show card, which can instead act as a "show more" button.
    /// </summary>
    public class ShowSuggestion : SuggestionItemBase
    {
        private string _titleToDisplay;

        private string _overviewToDisplay;

        public ShowInfo ShowInfo { get; }

        /// <summary>
        /// Shows the title from ShowInfo until a translation sets its own value. Setting null
        /// brings the original back.
        /// </summary>
        public string TitleToDisplay
        {
            get
            {
                return _titleToDisplay ?? ShowInfo.Title;
            }
            set
            {
                SetProperty(ref _titleToDisplay, value, "TitleToDisplay");
            }
        }

        public string OverviewToDisplay
        {
            get
            {
                return _overviewToDisplay ?? ShowInfo.Overview;
            }
            set
            {
                SetProperty(ref _overviewToDisplay, value, "OverviewToDisplay");
            }
        }

        public HomeViewModel ParentViewModel { get; }

        /// <summary>
        /// Builds the "show more" button entry, which has no ShowInfo, no Id and no images.
        /// </summary>
        public ShowSuggestion(bool isShowMoreButton)
            : base(MediaItemType.Show)
        {
            IsShowMoreButton = isShowMoreButton;
        }

        public ShowSuggestion(ShowInfo showInfo, HomeViewModel parentViewModel, bool preloadPosterImages = true, bool autoLoadWideImage = false)
            : base(MediaItemType.Show)
        {
            Id = showInfo.Id;
            ShowInfo = showInfo;
            ParentViewModel = parentViewModel;
            if (preloadPosterImages)
            {
                ImageUrlManager.InitImageUrlAsync(showInfo.TvdbId, ShowImageType.TvPoster, ShowImageType.TvBanner, showInfo.TmdbId);
            }

            if (autoLoadWideImage)
            {
                // The wide image is requested with no other image types and without awaiting.
                WideImageUrlManager.InitImageUrlAsync(showInfo.TvdbId, ShowImageType.Wide, new List<ShowImageType>(), showInfo.TmdbId).FireAndForgetSafeAsync();
            }

            // Only runs when the chosen data language is not English. It works in the background,
            // and its SetProperty calls notify the bindings when it finishes.
            if (LocalSettingsService.Instance.UI_SelectedDataLanguage != AvailableLanguages.English)
            {
                FetchTranslationAsync().FireAndForgetSafeAsync();
            }
        }

        private async Task FetchTranslationAsync()
        {
            try
            {
                TranslationForShow translationForShow = await new GetTranslationForShowQuery(Id, LocalSettingsService.Instance.UI_SelectedDataLanguage).ExecuteAsync();
                // With no translation, the original title and overview stay. A translation whose
                // Title or Overview is null also falls back to the original through the getters.
                if (translationForShow == null)
                {
                    return;
                }
                OverviewToDisplay = translationForShow.Overview;
                TitleToDisplay = translationForShow.Title;
            }
            catch (Exception ex)
            {
                // Errors are caught and only written out when a debugger is attached, so a failed
                // fetch leaves the original text in place.
                ex.WriteLineIfDebuggerAttached();
            }
        }
    }
    /// <summary>
    /// A titled row of show suggestions. When built with a genre, it loads its shows on demand.
    /// </summary>
    public class ShowSuggestionGroup : BindableBase
    {
        private readonly CancellationToken _cancellationToken;

        private readonly HomeViewModel parentViewModel;

        public string Key { get; set; }

        public bool IsAd { get; set; }

        public bool IsTopByGenrePlaceholder { get; set; }

        public bool ShouldBeDisplayedAsCarousel { get; set; }

        /// <summary>
        /// True only for groups that have a LoadFunction, which the genre constructor always sets.
        /// </summary>
        public bool IsOnDemandLoad => LoadFunction != null;

        public Func<Task<List<ShowInfo>>> LoadFunction { get; set; }

        public ObservableKeyedList<ShowSuggestionGroup, ShowSuggestion> RelatedList { get; set; }

        public List<InfoOnHome> InfoOnHomes { get; set; }

        public bool IsInError { get; set; }

        public ShowSuggestionGroup(string key, HomeViewModel parentViewModel, bool isAd = false, bool shouldBeDisplayedAsCarousel = false, bool isLoading = false)
        {
            Key = key;
            this.parentViewModel = parentViewModel;
            IsAd = isAd;
            ShouldBeDisplayedAsCarousel = shouldBeDisplayedAsCarousel;
            base.IsLoading = isLoading;
        }

        /// <summary>
        /// Makes a carousel group that loads page 1 of trending shows for the genre, skipping the
        /// query cache and using the given cancellation token.
        /// </summary>
        public ShowSuggestionGroup(string key, CancellationToken cancellationToken, string genre, List<InfoOnHome> infoOnHomes, HomeViewModel parentViewModel)
            : this(key, parentViewModel, isAd: false, shouldBeDisplayedAsCarousel: true)
        {
            _cancellationToken = cancellationToken;
            InfoOnHomes = infoOnHomes;
            LoadFunction = async delegate
            {
                GetTrendingShowsQuery obj = new GetTrendingShowsQuery(true, genre, 1)
                {
                    DisableReadFromCache = true
                };
                return (await obj.ExecuteAsync(_cancellationToken)).Results;
            };
        }

        /// <summary>
        /// Needs LoadFunction, InfoOnHomes and RelatedList to be set first. Any exception,
        /// including one caused by a missing value, is caught and sets IsInError.
        /// </summary>
        public async Task LoadAsync()
        {
            try
            {
                base.IsLoading = true;
                IsInError = false;
                List<ShowInfo> relatedShows = await LoadFunction();
                foreach (InfoOnHome infoOnHome in InfoOnHomes)
                {
                    // Each InfoOnHome entry removes at most one result with the same Id. For
                    // example, results [A, B, A] with InfoOnHomes [A] become [B, A].
                    ShowInfo showInfo = relatedShows.FirstOrDefault((ShowInfo ps) => ps.Id == infoOnHome.Id);
                    if (showInfo != null)
                    {
                        relatedShows.Remove(showInfo);
                    }
                }

                // When cancellation is requested, it returns from inside the try block, before the
                // final reset, so IsLoading stays true.
                if (_cancellationToken.IsCancellationRequested)
                {
                    return;
                }

                // An empty result leaves RelatedList as it is. Otherwise the remaining shows are
                // made unique with ShowInfoEqualityComparer and added as suggestions.
                if (relatedShows.Any())
                {
                    RelatedList.AddRange(from s in relatedShows.Distinct(ShowInfoEqualityComparer.Instance)
                                         select new ShowSuggestion(s, parentViewModel));
                    base.IsLoading = false;
                }
            }
            catch (Exception)
            {
                // IsLoading is still reset after the catch, so a failed group shows as an error
                // rather than loading.
                IsInError = true;
            }

            base.IsLoading = false;
        }
    }
    /// <summary>
    /// One watch-history entry, for the current user or for a friend, with its own image managers.
    /// </summary>
    public class HistoryItem
    {
        /// <summary>
        /// True when there is no friend, the friend has no username, or the username is "me".
        /// </summary>
        public bool IsCurrentUser => Friend?.Username == null || Friend?.Username == "me";

        public ImageUrlManager ImageUrlManager { get; set; } = new ImageUrlManager(false)
        {
            UseQueryCache = true
        };


        public ImageUrlManager ClearArtUrlManager { get; set; } = new ImageUrlManager(false)
        {
            UseQueryCache = true
        };


        public HistoryItem(UserHistoryItem h)
        {
            Episode = h;
            // Only for episode entries: asks for an episode image along with a list of other image
            // types, without awaiting.
            if (h.Type == MediaItemType.Episode)
            {
                ImageUrlManager.TargetMediaItemType = MediaItemType.Episode;
                ImageUrlManager.InitImageUrlAsync(h.ShowTvDbId, ShowImageType.Episode, new List<ShowImageType>
                {
                    ShowImageType.Wide,
                    ShowImageType.ShowBackground,
                    ShowImageType.ShowBackground
                }, h.ShowTmDbId).FireAndForgetSafeAsync();
            }

            // Runs for every entry type. For episodes it starts a second request on the same
            // manager, which does not wait for the first one.
            ImageUrlManager.InitImageUrlAsync(h.ShowTvDbId, ShowImageType.Wide, ShowImageType.ShowBackground, h.ShowTmDbId);
            // Clear art uses its own manager, so it does not compete with the main image.
            ClearArtUrlManager.InitImageUrlAsync(h.ShowTvDbId, ShowImageType.ClearArt, ShowImageType.ShowBackground, string.Empty);
        }

        /// <summary>
        /// Runs the base constructor first, so every image load has already started before Friend
        /// is set.
        /// </summary>
        public HistoryItem(UserHistoryItem h, Friend friend)
            : this(h)
        {
            Friend = friend;
        }

        public Friend Friend { get; set; }

        /// <summary>
        /// Holds the history entry whatever its type; the constructor checks Type only to pick the
        /// images.
        /// </summary>
        public UserHistoryItem Episode { get; set; }
    }

}
