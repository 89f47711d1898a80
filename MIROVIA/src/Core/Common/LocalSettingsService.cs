/*
 * Each setting is a property whose getter and setter call Get and Set. These take the property's
 * own name as the key through CallerMemberName, and the value passed to Get is the default
 * returned while nothing is stored. Nothing is cached: every read goes to Preferences, or to the
 * dictionary of a deserialized instance. Renaming a property therefore changes its key, and the
 * value stored under the old name is no longer read.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using Microsoft.Maui.Storage;
using MIROVIA.Core.DataManagement;
using MIROVIA.Core.ViewModels.Home;
using MIROVIA.Core.ViewModels.Settings;
using MIROVIA.Core.ViewModels.ShowDetails;
using MIROVIA.Domain;
using MIROVIA.Domain.Enums;
using MIROVIA.Infra;
using MIROVIA.Views.Settings;

namespace MIROVIA.Core.Common
{
    /// <summary>
    /// The user's settings. Each property is kept in Preferences.Default under its own name, so a
    /// value set here is read back by any later instance. An instance made by deserialising a
    /// backup keeps the file's values to itself (see OnDeserializing); a setting the file lacks
    /// reads as the stored one.
    /// </summary>
    public class LocalSettingsService
    {
        /// <summary>
        /// _deserializedValues is set only in OnDeserializing, so this shared instance always reads
        /// and writes Preferences directly.
        /// </summary>
        public static LocalSettingsService Instance { get; } = new LocalSettingsService();

        /// <summary>
        /// Null on instances made with new. On a deserialized instance it holds the values set
        /// since deserialization began, keyed by property name.
        /// </summary>
        private Dictionary<string, object> _deserializedValues;

        #region Storage

        /// <summary>
        /// Runs before the serializer sets any member, so each property setter it calls stores into
        /// the dictionary instead of overwriting the phone's settings.
        /// </summary>
        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            _deserializedValues = new Dictionary<string, object>();
        }

        private T Get<T>(T defaultValue, [CallerMemberName] string key = null)
        {
            // The cast holds when the same property stored the value through Set<T>. A key the
            // backup lacks, such as GridModeItemsByRow, falls through to Preferences, and then to
            // -1 if nothing is stored there.
            if (_deserializedValues != null && _deserializedValues.TryGetValue(key, out var value))
                return (T)value;
            // Preferences returns defaultValue when the key was never stored.
            return Preferences.Default.Get(key, defaultValue);
        }

        /// <summary>
        /// Called from a property setter, CallerMemberName gives the property's name, the same key
        /// the getter passes to Get.
        /// </summary>
        private void Set<T>(T value, [CallerMemberName] string key = null)
        {
            // On a deserialized instance, Preferences is never written.
            if (_deserializedValues != null)
                _deserializedValues[key] = value;
            else
                Preferences.Default.Set(key, value);
        }

        #endregion

        #region Display

        /// <summary>
        /// Stored under "Display_HideAndIgnoreSpecialEpisodes"; false is returned until a value is
        /// set, and the same pattern holds for each setting below.
        /// </summary>
        public bool Display_HideAndIgnoreSpecialEpisodes { get => Get(false); set => Set(value); }
        public bool Display_HideEndedAndSeenShowsFromHome { get => Get(false); set => Set(value); }
        public bool Display_HideHiddenItems { get => Get(false); set => Set(value); }
        public bool Display_HideSeenEpFromPastEpisodesTab { get => Get(false); set => Set(value); }
        public bool Display_LetMeMarkNotAiredEpisodeAsSeen { get => Get(false); set => Set(value); }
        public bool Display_PutAllShowWithEpToSeeInSameGroup { get => Get(false); set => Set(value); }
        public bool Display_PutShowToStartInASeparateGroup { get => Get(true); set => Set(value); }
        public bool Display_User24HourFormat { get => Get(true); set => Set(value); }
        /// <summary>
        /// Enum settings go through the same Get and Set; the value in Get, here
        /// DateFormatting.France, is the default.
        /// </summary>
        public DateFormatting Display_DateFormatting { get => Get(DateFormatting.France); set => Set(value); }
        public EpisodeNumberFormat Display_EpisodeNumberFormat { get => Get(EpisodeNumberFormat.SeasonAndEpisode); set => Set(value); }
        public EpisodesSortOption Display_EpisodesSorting { get => Get(EpisodesSortOption.AiredDateReverse); set => Set(value); }
        public CommentsSorting Display_CommentsSorting { get => Get(CommentsSorting.Likes); set => Set(value); }
        public SeasonCollapsingMode Display_SeasonCollapsingMode { get => Get(SeasonCollapsingMode.IfFullySeenOrNotNextToSee); set => Set(value); }
        public StartupPage Display_StartupPage { get => Get(StartupPage.Shows); set => Set(value); }
        public MovieStartupPage Display_MovieStartupPage { get => Get(MovieStartupPage.Discover); set => Set(value); }
        public ShowDetailsStartupPage Display_ShowDetailsStartupPage { get => Get(ShowDetailsStartupPage.Default); set => Set(value); }
        /// <summary>
        /// The Settings_ prefix is part of the key, so this is stored as
        /// "Settings_Display_AllowHomeGroupCollapsing".
        /// </summary>
        public bool Settings_Display_AllowHomeGroupCollapsing { get => Get(true); set => Set(value); }
        public bool Settings_Display_AllowSeasonsGroupCollapsing { get => Get(true); set => Set(value); }
        /// <summary>
        /// Each of these four defaults to true.
        /// </summary>
        public bool IsCalendarDisplayed { get => Get(true); set => Set(value); }
        public bool IsPopularShowsDisplayed { get => Get(true); set => Set(value); }
        public bool IsUserHistoryDisplayed { get => Get(true); set => Set(value); }
        public bool IsMoviesDisplayedOnHomeScreen { get => Get(true); set => Set(value); }
        public bool Display_OpenMovieWorldOnStartup { get => Get(false); set => Set(value); }
        public bool Display_DisplayIsRecommendedStatusOnHomeItems { get => Get(true); set => Set(value); }
        public bool Display_DisplayProgressOnHomeItems { get => Get(true); set => Set(value); }
        public bool Display_DisplayRatingsOnHomeItems { get => Get(true); set => Set(value); }
        public bool DisplayChannelOnHomeItems { get => Get(false); set => Set(value); }
        public bool HideRatingsOfNotYetRatedItems { get => Get(false); set => Set(value); }
        public bool Settings_Display_LockRotation { get => Get(false); set => Set(value); }
        public bool Various_DisplayAppInFullscreen { get => Get(false); set => Set(value); }
        public bool IsOkToDisplayCommentsInEnglish { get => Get(false); set => Set(value); }
        /// <summary>
        /// -1 is the "default" entry of the settings list.
        /// </summary>
        public int GridModeItemsByRow { get => Get(-1); set => Set(value); }
        public bool Stats_IgnoreDaysHigherThan20 { get => Get(false); set => Set(value); }
        public bool IncludeFriendsHistoryInDisplayedHistory { get => Get(true); set => Set(value); }

        /// <summary>
        /// Stored per page under "MovieSortFor_{page}", so it is not part of a settings backup.
        /// </summary>
        public MovieSortOption MovieSortFor(MovieStartupPage page) => Get(MovieSortOption.Alphabetic, "MovieSortFor_" + page.ToString("G"));

        /// <summary>
        /// Both per-page methods build the key from the page's name: Discover gives
        /// "MovieSortFor_Discover", and Alphabetic is read until a sort is set. An enum value
        /// without a name formats as its number, for example "MovieSortFor_42". The explicit key
        /// replaces the one CallerMemberName would give.
        /// </summary>
        public void SetMovieSortFor(MovieStartupPage page, MovieSortOption option) => Set(option, "MovieSortFor_" + page.ToString("G"));

        #endregion

        #region Data

        /// <summary>
        /// Separate keys, so each sort is set on its own; both start as Alphabetic.
        /// </summary>
        public HomeSortOption Data_HomeSortChoice { get => Get(HomeSortOption.Alphabetic); set => Set(value); }
        public HomeSortOption Data_HomeSortChoiceForShowsWithNoEpisodeToWatch { get => Get(HomeSortOption.Alphabetic); set => Set(value); }
        /// <summary>
        /// False by default; DroidCalendarService passes it to its incoming-episodes query.
        /// </summary>
        public bool Data_IgnoreTraktHiddenShows { get => Get(false); set => Set(value); }
        public bool Data_SetAsMarkedALongTimeAgoWhenDoingBatch { get => Get(false); set => Set(value); }
        public SetAsSeenAction Data_SetAsSeenAction { get => Get(SetAsSeenAction.SetAsSeenAtCurrentDate); set => Set(value); }
        public TrackingTarget Data_TrackingTarget { get => Get(TrackingTarget.Both); set => Set(value); }
        public bool Data_UseEnglishDataTranslations { get => Get(false); set => Set(value); }
        public bool Data_UsesSpecialsEpisodesInEpisodeLeftCount { get => Get(false); set => Set(value); }
        public bool AskToRateAfterEpisodeWatched { get => Get(false); set => Set(value); }
        public bool AskToSetPreviousEpisodeAsWatchedWhenTheyExist { get => Get(true); set => Set(value); }
        public bool Movies_SetAsWatchedAtCurrentDate { get => Get(true); set => Set(value); }
        public bool RemoveAnimeFromRecommendations { get => Get(false); set => Set(value); }
        public string JustwatchSelectedCountry { get => Get("us"); set => Set(value); }

        #endregion

        #region UI

        /// <summary>
        /// Interface language and data language are separate keys, both English by default.
        /// DroidCalendarService reads UI_SelectedDataLanguage for the episodes it writes.
        /// </summary>
        public AvailableLanguages UI_SelectedLanguage { get => Get(AvailableLanguages.English); set => Set(value); }
        public AvailableLanguages UI_SelectedDataLanguage { get => Get(AvailableLanguages.English); set => Set(value); }
        public MiroviaFontSize UI_FontSize { get => Get(MiroviaFontSize.Normal); set => Set(value); }
        public HomeNavigationSystem UI_HomeNavigationSystem { get => Get(HomeNavigationSystem.Responsive); set => Set(value); }
        public bool UI_IsLightThemeSelected { get => Get(false); set => Set(value); }
        /// <summary>
        /// A colour as a "#RRGGBB" string, stored as given with no check here.
        /// </summary>
        public string UI_SelectedFontColor { get => Get("#32DF8A"); set => Set(value); }
        /// <summary>
        /// An asset path under fonts/, empty for the system sans-serif, or "OSFONT" for the views' own typeface.
        /// </summary>
        public string UI_SelectedFontPath { get => Get(string.Empty); set => Set(value); }
        /// <summary>
        /// Each list-mode flag has its own key, so the three switch separately; unlike the two
        /// above, UI_ListContentDisplayedInList defaults to true.
        /// </summary>
        public bool UI_HomeshowDisplayedInList { get => Get(false); set => Set(value); }
        public bool UI_MoviesListsDisplayedInList { get => Get(false); set => Set(value); }
        public bool UI_ListContentDisplayedInList { get => Get(true); set => Set(value); }
        public bool UI_ListContentDisplayedInListSettingSetOnce { get => Get(false); set => Set(value); }
        public bool UI_Search_OpenKeyboardOnSearch { get => Get(true); set => Set(value); }
        /// <summary>
        /// The home-screen widgets' background opacity, in percent.
        /// </summary>
        public int SelectedWidgetOpacity { get => Get(100); set => Set(value); }
        public bool IsWidgetCounterIncludingShowsToStart { get => Get(false); set => Set(value); }

        #endregion

        #region Sync and notifications

        /// <summary>
        /// False until something sets it; a new install or cleared preferences reads false again.
        /// </summary>
        public bool IsFirstSyncEverDone { get => Get(false); set => Set(value); }
        public SyncTrigger Sync_SyncTrigger { get => Get(SyncTrigger._12Hours); set => Set(value); }
        /// <summary>
        /// UTC dates; Sync_LastActivitiesDate is trakt's own date of the user's last activity, read at
        /// the last successful sync.
        /// </summary>
        public System.DateTime Sync_LastSyncDate { get => Get(System.DateTime.MinValue); set => Set(value); }
        /// <summary>
        /// While nothing is stored, these read DateTime.MinValue, which callers can test for as
        /// "not yet".
        /// </summary>
        public System.DateTime Sync_LastFullSyncDate { get => Get(System.DateTime.MinValue); set => Set(value); }
        public System.DateTime Sync_LastActivitiesDate { get => Get(System.DateTime.MinValue); set => Set(value); }
        /// <summary>
        /// Defaults are BackgroundSyncFrequency._6Hours, enabled, and WifiOnly false.
        /// </summary>
        public BackgroundSyncFrequency BackgroundSync_Frequency { get => Get(BackgroundSyncFrequency._6Hours); set => Set(value); }
        public bool BackgroundSync_IsBackgroundSyncEnabled { get => Get(true); set => Set(value); }
        public bool BackgroundSync_WifiOnly { get => Get(false); set => Set(value); }
        /// <summary>
        /// False by default; DroidCalendarService.FillAsync returns without writing while it is
        /// false.
        /// </summary>
        public bool Calendar_SyncEnabled { get => Get(false); set => Set(value); }
        public bool Notitifications_IsUsingCustomOnes { get => Get(true); set => Set(value); }
        public NotificationDelay LiveTile_NotificationDelay { get => Get(NotificationDelay.None); set => Set(value); }
        public bool Notifications_CreateForIncomingEpisodes { get => Get(true); set => Set(value); }
        public bool Notifications_CreateForSeasonReleaseDateAnnounced { get => Get(true); set => Set(value); }
        public bool Notifications_CreateForShowStatusChange { get => Get(true); set => Set(value); }
        public bool Analytics_DisableTelemetry { get => Get(false); set => Set(value); }

        #endregion

        #region Purchases and technical (left out of a settings restore)

        /// <summary>
        /// Each price is a string, empty until stored.
        /// </summary>
        public string IAP_LastSeenComboPrice { get => Get(string.Empty); set => Set(value); }
        public string IAP_LastSeenCalendarSyncPrice { get => Get(string.Empty); set => Set(value); }
        public string IAP_LastSeenComboSubscriptionPrice { get => Get(string.Empty); set => Set(value); }
        public string IAP_LastSeenRemoveAdsPrice { get => Get(string.Empty); set => Set(value); }
        public string IAP_LastSeenThankYouPrice { get => Get(string.Empty); set => Set(value); }
        public string IAP_LastSeenUICustomizePrice { get => Get(string.Empty); set => Set(value); }
        /// <summary>
        /// Stored on its own key, apart from the price strings above.
        /// </summary>
        public bool PricesRetrievedOnce { get => Get(false); set => Set(value); }
        public bool IsDebugEnabled { get => Get(false); set => Set(value); }
        /// <summary>
        /// Shows the ads even when a purchase removed them.
        /// </summary>
        public bool Ads_IsDisplayForced { get => Get(false); set => Set(value); }
        public bool IsRateMeToastDisplayedOnce { get => Get(false); set => Set(value); }
        /// <summary>
        /// Counters start at 0 while nothing is stored.
        /// </summary>
        public int RateMeDisplayedCount { get => Get(0); set => Set(value); }
        public string ChangeLog_LastSeenVersion { get => Get(string.Empty); set => Set(value); }
        public bool ChangeLog_IsNewVersionToDisplay { get => Get(false); set => Set(value); }
        public int ChangeLog_VersionDelta { get => Get(0); set => Set(value); }
        /// <summary>
        /// The _iOS_ keys are distinct from the ones above, so the two sets never overwrite each
        /// other.
        /// </summary>
        public string ChangeLog_iOS_LastSeenVersion { get => Get(string.Empty); set => Set(value); }
        public bool ChangeLog_iOS_IsNewVersionToDisplay { get => Get(false); set => Set(value); }
        public int ChangeLog_iOS_VersionDelta { get => Get(0); set => Set(value); }
        public string ForceAppGroupId { get => Get(string.Empty); set => Set(value); }
        public string Technical_LastSeenTechnicalVersion { get => Get(string.Empty); set => Set(value); }

        #endregion
    }
}
