/*
 * Declares app-wide page navigation, where each target page gets its identifiers and optional
 * preload data as method arguments. NavigationParameter supplies the string keys under which such
 * values can be passed and read back.
 */
using MIROVIA.Core.ViewModels.ShowDetails;
using MIROVIA.Core.ViewModels.UserLists;
using MIROVIA.Domain.Enums;

namespace MIROVIA.Common
{
    public interface INavigationService
    {
        void NavigateBack();
        void NavigateToDonationPage();
        void NavigateToHomePage();
        void NavigateToPeoplePage(CastToDisplay castToDisplay);
        void NavigateToSettingsPage();
        /// <summary>
        /// Only the TMDB id is required here; title, info display and year are optional, and year
        /// uses null rather than zero for "unknown".
        /// </summary>
        void NavigateToShowPageUsingTmdbId(string tmdbId, string title = "", bool displayShowInfo = false, int? year = null);
        void NavigateToStartupPage(bool autoConnect = false);

        /// <summary>
        /// The optional title, poster URL, overview and year appear to let the show page display
        /// something before its data loads; empty strings and null are the defaults.
        /// </summary>
        void NavigateToShowPage(string showId, string title, string episodeIdToOpen = "", bool displayShowInfo = false, bool isRecommendations = false, string posterUrl = "", string overview = "", int? year = null);
        void NavigateToMoviePage(string id, string title, string overview = "", int? year = null, string tagline = "", string posterUrl = "", bool isRecommendation = false);
        void NavigateToMoviePageUsingTmdbId(string id, string title, string overview = "", int? year = null, string tagline = "", string posterUrl = "");
        void NavigateToMoviesListsPage();
        void NavigateToListContentPage(string listId);
        void NavigateToAddMediaItemToAListPage(string itemId, MediaItemType mediaItemType, string itemTitle);
        void NavigateToUserListsPage();
        void NavigateToCreateAListPage(UserListViewModel item);
        void DisplayImageFullScreen(string imageUrl);
        void NavigateToTopGenrePage(string genre, MediaItemType mediaItemType);
        void NavigateToPersonalRecommendationsPage(MediaItemType mediaItemType);
    }

    /// <summary>
    /// Both the sending and the reading side must use these constants as the keys for navigation
    /// values. Renaming a member is safe, but changing a string value breaks any value stored or
    /// looked up under the old key.
    /// </summary>
    public static class NavigationParameter
    {
        public const string ItemId = "id";
        public const string ShowId = "sId";
        public const string TmdbId = "TmdbId";
        public const string MediaItemType = "MediaItemType";
        public const string EpisodeToOpenId = "EpisodeToOpenId";
        public const string DisplayShowInfo = "DisplayShowInfo";
        public const string AutoConnect = "AutoConnect";
        public const string IsARecommandation = "IsARecommandation";
        /// <summary>
        /// Some keys are short codes and others are whole words, so match keys only by constant and
        /// never by guessing their spelling.
        /// </summary>
        public const string DataPreloadTitle = "dpt";
        public const string DataPreloadImage = "dpi";
        public const string MediaItemOverview = "ShowOverview";
        public const string ShowYear = "ShowYear";
        public const string NewValueToSet = "NewValueToSet";
        public const string SetAsSeenDate = "SetAsSeenDate";
        public const string Tagline = "Tagline";
        public const string Genre = "Genre";
    }
}
