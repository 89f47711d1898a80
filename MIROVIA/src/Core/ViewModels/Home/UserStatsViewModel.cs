/*
 * Data holders for the user statistics screen. UserStatsViewModel carries totals, percentages, top
 * shows, genres, networks and last-month figures, plus friends' stats with their own loading and
 * error flags. LastMonthExtendedInfo keeps display strings and a percent next to the raw
 * last-month input they relate to.
 */
using System;
using System.Collections.Generic;
using MIROVIA.Core.Infra;
using MIROVIA.DataAccess.Stats;
using MIROVIA.Domain;

namespace MIROVIA.Core.ViewModels.Home
{
    /// <summary>
    /// One last-month entry: the formatted texts for display, plus RefTime and the original Input
    /// for anything that needs the raw values.
    /// </summary>
    public class LastMonthExtendedInfo
    {
        public int Index { get; set; }
        public DateTime RefTime { get; set; }

        public float Percent { get; set; }
        public string WatchTime { get; set; }
        public string WatchDate { get; set; }
        public string WatchDateSmall { get; set; }
        public string WatchedEpisodes { get; set; }
        public string WatchedEpisodesLongLabel { get; set; }
        public DataAccess.LastMonthWatchInfo Input { get; set; }
    }

    /// <summary>
    /// Only the three friend-stats properties raise change notifications; every other property is a
    /// plain auto-property, so its value must be assigned before the view binds to it, or the view
    /// will not refresh.
    /// </summary>
    public class UserStatsViewModel : BaseViewModel
    {
        private bool _isLoadingFriendsStats;
        private bool _isFriendStatsInError;
        private Dictionary<Friend, UserStatDTO> _friendsStats;

        #region Profile Friend Stats

        /// <summary>
        /// These two flags and FriendsStats change independently, so a view can show the loading,
        /// error and result states separately.
        /// </summary>
        public bool IsLoadingFriendStats
        {
            get { return _isLoadingFriendsStats; }
            set { SetProperty(ref _isLoadingFriendsStats, value); }
        }

        public bool IsFriendStatsInError
        {
            get { return _isFriendStatsInError; }
            set { SetProperty(ref _isFriendStatsInError, value); }
        }

        public Dictionary<Friend, UserStatDTO> FriendsStats
        {
            get { return _friendsStats; }
            set { SetProperty(ref _friendsStats, value); }
        }

        #endregion

        /// <summary>
        /// Set together with IsLastMonthExtendedInfosEmpty, which is stored on its own and not
        /// derived from this list.
        /// </summary>
        public List<LastMonthExtendedInfo> LastMonthExtendedInfos { get; set; }
        public bool IsLastMonthExtendedInfosEmpty { get; set; }

        public string TotalWatchTime { get; set; }
        public string LefToWatchTime { get; set; }

        public string NotStartedLeftToWatchTime { get; set; }

        public int PercentWatched { get; set; }
        public int PercentNotWatched { get; set; }

        public int TotalEpisodeWatchedCount { get; set; }
        public int TotalNotWatchedEpisodeCount { get; set; }
        public int TotalNotWatchedAndNotStartedEpisodeCount { get; set; }

        public int AllSeenShowPercent { get; set; }
        public int AllSeenShowCount { get; set; }
        
        /// <summary>
        /// Derived on every read; for example, 3 fully seen shows plus 4 others gives 7.
        /// </summary>
        public int TotalShowCount { get { return AllSeenShowCount + NotAllSeenShowCount; } }

        /// <summary>
        /// Counts of 0 and 1 both use the singular text, and 2 or more use the plural; the two
        /// suffix labels below follow the same rule.
        /// </summary>
        public string TotalShowCountSuffixLabel =>
            TotalShowCount <= 1 ? i18n.Translations.Home_UserStats_Code_TotalShowCountSuffixLabelSingular : i18n.Translations.Home_UserStats_Code_TotalShowCountSuffixLabelPlural;

        public string AllSeenShowCountSuffixLabel =>
            AllSeenShowCount <= 1 ? i18n.Translations.Home_UserStats_Code_AllSeenShowCountSuffixLabelSingular : i18n.Translations.Home_UserStats_Code_AllSeenShowCountSuffixLabelPlural;
        
        public int NotAllSeenShowCount { get; set; }
        public string NotAllSeenShowCountSuffixLabel =>
            NotAllSeenShowCount <= 1 ? i18n.Translations.Home_UserStats_Code_NotAllSeenShowCountSuffixLabelSingular : i18n.Translations.Home_UserStats_Code_NotAllSeenShowCountSuffixLabelPlural;
        
        public ShowStatsViewModel FirstShow { get; set; }
        
        public List<Tuple<string, int>> Percents { get; set; }

        public List<ShowStatsViewModel> TopShows { get; set; }
        public List<Tuple<string, int, string>> Genres { get; set; }

        public int TotalEpisodeWatchedLastMonthCount { get; set; }
        public string TotalEpisodeWatchedLastMonthWatchTime { get; set; }

        public ShowStatsViewModel LastMonthTopShow { get; set; }
        public List<ShowStatsViewModel> LastMonthTopShows { get; set; }
        /// <summary>
        /// The internal setter limits assignment to code in the same assembly.
        /// </summary>
        public List<Tuple<string, int>> Networks { get; internal set; }
    }
}
