/*
 * Orders home-page show infos using the sort option the user chose in local settings. The three
 * groups with episodes to watch use one setting, and every other group uses a second setting.
 * Every option except plain alphabetic breaks ties by TitleForSort.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MIROVIA.Core.Common;
using MIROVIA.Domain;

namespace MIROVIA.Core.ViewModels.Home
{
    public static class HomeSortHelper
    {
        public static IOrderedEnumerable<InfoOnHome> OrderInfoOnHome(this IEnumerable<InfoOnHome> source, HomeShowGroupType showGroupType)
        {
            // CurrentShowWithEpisodeToSee, ShowToStartWatching and EndedShowWithEpisodeToSee read
            // Data_HomeSortChoice; any other group type reads the setting for shows with no
            // episode to watch.
            HomeSortOption selectedChoice = HomeShowGroupType.CurrentShowWithEpisodeToSee == showGroupType
                                            || HomeShowGroupType.ShowToStartWatching == showGroupType
                                            || HomeShowGroupType.EndedShowWithEpisodeToSee == showGroupType
                ? LocalSettingsService.Instance.Data_HomeSortChoice
                : LocalSettingsService.Instance.Data_HomeSortChoiceForShowsWithNoEpisodeToWatch;

            switch (selectedChoice)
            {
                case HomeSortOption.AlphabeticReverse:
                    return source.OrderByDescending(s => s.TitleForSort);
                case HomeSortOption.NextEpisodeAiredDate:
                    // An unknown next episode is keyed as DateTime.MaxValue, so it sorts after
                    // every known date. For example, known days 5 and 2 plus one unknown give day
                    // 2, day 5, then the unknown. Ties fall back to the raw air date and then the
                    // title.
                    return source.OrderBy(s => s.IsNextEpisodeUnknown ? DateTime.MaxValue : s.NextEpisodeAirDate).ThenBy(s => s.NextEpisodeAirDate).ThenBy(s => s.TitleForSort);
                case HomeSortOption.NextEpisodeAiredDateReverse:
                    // In descending order, mapping an unknown next episode to DateTime.MinValue
                    // also places it last, after the latest known date.
                    return source.OrderByDescending(s => s.IsNextEpisodeUnknown ? DateTime.MinValue : s.NextEpisodeAirDate).ThenBy(s => s.NextEpisodeAirDate).ThenBy(s => s.TitleForSort);
                case HomeSortOption.LastActionTime:
                    return source.OrderByDescending(s => s.LastActionTime).ThenBy(s => s.TitleForSort);
                case HomeSortOption.LastActionTimeReverse:
                    return source.OrderBy(s => s.LastActionTime).ThenBy(s => s.TitleForSort);
                case HomeSortOption.NbEpisodeToSee:
                    return source.OrderBy(s => s.EpisodeLeft).ThenBy(s => s.TitleForSort);
                case HomeSortOption.NbEpisodeToSeeReverse:
                    return source.OrderByDescending(s => s.EpisodeLeft).ThenBy(s => s.TitleForSort);
                case HomeSortOption.Alphabetic:
                default:
                    return source.OrderBy(s => s.TitleForSort);
            }
        }
    }
}
