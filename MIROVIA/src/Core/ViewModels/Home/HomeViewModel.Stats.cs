/*
 * Computes the home screen's statistics for the user from cached show data and publishes them
 * through view-model flags and properties. LoadUsersStatsAsync is the entry point. It waits for
 * the first sync and serializes loads with an async lock, then computes totals, percentages, top
 * shows, genres and networks on a background task. FillLastMonthInfosAsync adds a 30-day history
 * to the same stats object. LoadFriendsStatsAsync runs alongside, unawaited, and fills that
 * object's friend comparison. The IsLoading, IsLoaded, IsEmpty and InError flags tell the view
 * which state to show.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using MIROVIA.AsyncHelpers;
using MIROVIA.Common;
using MIROVIA.Core.Common;
using MIROVIA.Core.Infra;
using MIROVIA.DataAccess;
using MIROVIA.DataAccess.Infra;
using MIROVIA.DataAccess.Show;
using MIROVIA.DataAccess.Stats;
using MIROVIA.Domain;
using MIROVIA.Helpers;
using MIROVIA.i18n;

namespace MIROVIA.Core.ViewModels.Home
{
    public partial class HomeViewModel : BaseViewModel
    {
        /// <summary>
        /// Without reload, returns at once when stats are already loaded; with reload it recomputes
        /// them and replaces UserStats.
        /// </summary>
        public async Task LoadUsersStatsAsync(bool reload = false)
        {
            // Set before any early return, so the view can tell that a load was asked for even
            // when it stops before the first sync.
            IsUserStatsAskedToLoadOnce = true;

            // Before the first sync the cache has nothing to count, so this waits 100 ms, checks
            // once more and returns if the sync is still not done. IsLoadingUserStats stays true
            // in that case.
            if (!LocalSettingsService.Instance.IsFirstSyncEverDone)
            {
                IsLoadingUserStats = true;
                await Task.Delay(100);

                if (!LocalSettingsService.Instance.IsFirstSyncEverDone) return;
            }

            // A cheap check outside the lock, repeated inside it, so concurrent callers that
            // queued behind a running load return without recomputing.
            if (IsUserStatsLoaded && !reload) return;

            using (var releaser = await _loadUserStatsAsyncLock.LockAsync())
            {
                if (IsUserStatsLoaded && !reload) return;

                try
                {
                    using (var p = new PerfMonitor("LoadUsersStatsAsync"))
                    {
                        IsLoadingUserStats = true;
                        IsUserStatsInError = false;
                        IsLastMonthStatsLoaded = false;
                        // Both settings are read here, before the work moves to the background
                        // task, and are used by the closure below.
                        var ignoreHidden = !LocalSettingsService.Instance.Data_IgnoreTraktHiddenShows;
                        var includeSpecial = LocalSettingsService.Instance.Data_UsesSpecialsEpisodesInEpisodeLeftCount;
                        var stats = new UserStatsViewModel();

                        // Not awaited: friend stats load alongside and write into the same stats
                        // object, which becomes UserStats once the local figures are computed.
                        TaskUtilities.FireAndForgetSafeAsync(LoadFriendsStatsAsync(stats), null);

                        // The computation runs on the thread pool, and an exception thrown inside
                        // it reaches the catch below through the await.
                        await Task.Run(async () =>
                         {
                             var localData = await new GetShowsStatsInfoFromCacheQuery(includeSpecial).ExecuteLocalAsync();
                             var showStats = localData;
                             p.TraceSinceLast("GetShowsStatsInfoFromCacheQuery");

                             // Total watch time is summed before hidden shows are filtered out, so
                             // it always counts every show.
                             stats.TotalWatchTime =
                                 TimeSpan.FromMinutes(showStats.Sum(sh => sh.TotalWatchedTime)).ToHumanReadableTimeSpanString();

                             if (ignoreHidden)
                             {
                                 showStats = showStats.Where(s => !s.IsHidden).ToList();
                             }

                             // With no shows left, UserStats keeps its previous value and
                             // IsUserStatsLoaded stays false, so a later call tries again.
                             if (showStats.Count <= 0)
                             {
                                 IsUserStatsEmpty = true;
                                 return;
                             }

                             // A show counts as fully seen when it has no unwatched episodes. For
                             // example, 3 of 8 shows gives 3 / 8.0 * 100 = 37.5, truncated to 37
                             // percent.
                             stats.AllSeenShowCount = showStats.Count(s => s.NotWatchedEpisodeCount <= 0);
                             stats.NotAllSeenShowCount = showStats.Count - stats.AllSeenShowCount;
                             stats.AllSeenShowPercent = (int)(stats.AllSeenShowCount / (double)showStats.Count * 100);
                             // Remaining time is split by whether a show has been started: shows
                             // with no watched episode go only into NotStartedLeftToWatchTime.
                             stats.LefToWatchTime = TimeSpan.FromMinutes(showStats.Sum(sh =>
                                     sh.WatchedEpisodeCount <= 0
                                         ? 0
                                         : sh.LeftToWatchTime))
                                 .ToHumanReadableTimeSpanString();

                             stats.NotStartedLeftToWatchTime = TimeSpan
                                 .FromMinutes(showStats.Sum(sh => sh.WatchedEpisodeCount <= 0 ? sh.LeftToWatchTime : 0))
                                 .ToHumanReadableTimeSpanString();


                             var totalEpCount = showStats.Sum(sh => sh.TotalEpisodeCount);
                             var totalWatchedCount = showStats.Sum(sh => sh.WatchedEpisodeCount);
                             // The same split applies to episode counts: unwatched episodes of
                             // started shows and of unstarted shows are kept apart.
                             var totalNotWatchedCount = showStats.Sum(sh => sh.WatchedEpisodeCount > 0 ? sh.NotWatchedEpisodeCount : 0);
                             var totalNotWatchedAndNotStartedCount = showStats.Sum(sh => sh.WatchedEpisodeCount <= 0 ? sh.NotWatchedEpisodeCount : 0);

                             if (totalEpCount > 0)
                             {
                                 // Integer division truncates. The watched and not-watched values
                                 // always add up to 100 because the second is the first subtracted from it.
                                 stats.PercentWatched = totalWatchedCount * 100 / totalEpCount;
                                 // For example, 45 watched of 120 episodes gives 4500 / 120 = 37
                                 // and 63.
                                 stats.PercentNotWatched = 100 - stats.PercentWatched;
                             }
                             else
                             {
                                 // With no episodes at all, everything is treated as watched
                                 // rather than dividing by zero.
                                 stats.PercentWatched = 100;
                                 stats.PercentNotWatched = 0;
                             }

                             p.TraceSinceLast("all seen computed");
                             // Pairs of label and value for the watched/unwatched chart. The "s"
                             // passed into the watched label depends on PercentWatched being above
                             // 1.
                             stats.Percents = new List<Tuple<string, int>>
                            {
                                new Tuple<string, int>(
                                    string.Format(Translations.Home_UserStats_Code_PercentEpToWatchFormat,
                                        stats.PercentNotWatched), stats.PercentNotWatched),
                                new Tuple<string, int>(
                                    string.Format(Translations.Home_UserStats_Code_PercentEpWatchedFormat,
                                        stats.PercentWatched > 1 ? "s" : string.Empty), stats.PercentWatched)
                            };

                             p.TraceSinceLast("genres");
                             stats.TotalEpisodeWatchedCount = totalWatchedCount;
                             stats.TotalNotWatchedEpisodeCount = totalNotWatchedCount;
                             stats.TotalNotWatchedAndNotStartedEpisodeCount = totalNotWatchedAndNotStartedCount;


                             // The first non-hidden show becomes FirstShow below, so this list
                             // skips it and holds up to the next 9.
                             stats.TopShows =
                             showStats.Where(s => !s.IsHidden)
                                 .Skip(1).Take(9).Select(
                                     s =>
                                         new ShowStatsViewModel(s.WatchedEpisodeCount,
                                             s.TotalWatchedTime,
                                             s.TvdbId,
                                             s.ShowId,
                                             s.HumanIndex,
                                             s.TmdbId)
                                 ).ToList();

                             p.TraceSinceLast("top shows");

                             // FirstShow is left unset when every remaining show is hidden.
                             if (showStats.Any(s => !s.IsHidden))
                             {
                                 var showStatsInfo = showStats.FirstOrDefault(s => !s.IsHidden);
                                 stats.FirstShow = new ShowStatsViewModel(showStatsInfo.WatchedEpisodeCount,
                                     showStatsInfo.TotalWatchedTime, showStatsInfo.TvdbId, showStatsInfo.ShowId,
                                     showStatsInfo.HumanIndex, showStatsInfo.TmdbId);
                             }

                             p.TraceSinceLast("FirstShow ");
                             // The percent for a genre is the share of shows that list it. For
                             // example, 3 of 8 shows gives 3 * 100 / 8 = 37. A show can have
                             // several genres, so the percents can add up to more than 100.
                             stats.Genres = showStats.SelectMany(s => s.GenresEnumerables).GroupBy(g => g, g => Guid.NewGuid())
                                 .Select(g =>
                                 {
                                     var percent = (g.Count() * 100 / showStats.Count);
                                     return
                                         new Tuple<string, int, string>(
                                             g.Key + " (" + percent + "%)",
                                             percent, g.Key);
                                 }).OrderByDescending(tup => tup.Item2)
                                 .ToList();

                             p.TraceSinceLast("Genres");
                             stats.Networks = showStats.GroupBy(s => s.Network)
                                 .Select(g =>
                                 {
                                     // Small networks are raised to at least 1 percent. For
                                     // example, 1 show out of 150 gives 100 / 150 = 0, which is
                                     // shown as 1.
                                     int percent = (g.Count() * 100 / showStats.Count);
                                     if (percent < 1)
                                     {
                                         percent = 1;
                                     }
                                     return new Tuple<string, int>(g.Key + " (" + percent + "%)", percent);
                                 })
                                 .OrderByDescending(s => s.Item2)
                                 .ToList();

                             p.TraceSinceLast("Genres");

                             p.TraceSinceLast("StatsLoaded");
                             // UserStats is published before the last-month figures exist, and
                             // IsLastMonthStatsLoaded (reset above) marks when those are filled
                             // in.
                             UserStats = stats;
                             IsUserStatsLoaded = true;
                             IsUserStatsEmpty = false;
                             p.TraceSinceLast("StatsSet");

                             // Awaited inside the background task, so its exceptions also go to
                             // the catch below and mark the whole load as failed.
                             await FillLastMonthInfosAsync(stats, p);
                         });
                    }
                }
                catch (Exception e)
                {
                    ErrorManagementService.RecordExceptionForAnalytic(e, nameof(HomeViewModel), nameof(LoadUsersStatsAsync));
                    // A failed load clears IsUserStatsLoaded, so the next call without reload
                    // tries again.
                    IsUserStatsInError = true;
                    IsUserStatsLoaded = false;
                }
                finally
                {
                    IsLoadingUserStats = false;
                }
            }
        }

        /// <summary>
        /// Fills stats with the episodes and time of the last 30 days, a bar per day, and last
        /// month's ranked top shows, then sets IsLastMonthStatsLoaded.
        /// </summary>
        private async Task FillLastMonthInfosAsync(UserStatsViewModel stats, PerfMonitor p)
        {
            var ignoreHidden = !LocalSettingsService.Instance.Data_IgnoreTraktHiddenShows;
            var lastMonthInfos = await GetWatchedShowEpisodesQuery.GetLastMonthWatchInfoFromCacheAsync(ignoreHidden).ConfigureAwait(false);
            p.TraceSinceLast("GetLastMonthWatchInfoFromCacheAsync");

            var lastMonthInfosTop = await GetWatchedShowEpisodesQuery.GetLastMonthTopShowsFromCacheAsync(ignoreHidden).ConfigureAwait(false);
            p.TraceSinceLast("GetLastMonthTopShowsFromCacheAsync");

            stats.LastMonthExtendedInfos = new List<LastMonthExtendedInfo>();
            stats.IsLastMonthExtendedInfosEmpty = true;

            // The window is 30 days, and no more than 30 cached day entries are used.
            var totalDaysExtended = 30;
            var max = 0;
            if (lastMonthInfos.Any())
            {
                // With this setting, days of 20 or more episodes are dropped before the totals and
                // the maximum are worked out, so one binge day does not flatten the other bars.
                if (LocalSettingsService.Instance.Stats_IgnoreDaysHigherThan20)
                {
                    lastMonthInfos = lastMonthInfos.Where(s => s.WatchedEpisodeCount < 20).Take(totalDaysExtended)
                        .ToList();
                    if (lastMonthInfos.Any())
                    {
                        max = lastMonthInfos.Max(s => s.WatchedEpisodeCount);
                    }
                }
                else
                {
                    lastMonthInfos = lastMonthInfos.Take(totalDaysExtended).ToList();
                    max = lastMonthInfos.Take(totalDaysExtended).Max(s => s.WatchedEpisodeCount);
                }
            }

            // Totals are taken over the filtered entries, so dropped days do not count.
            stats.TotalEpisodeWatchedLastMonthCount = lastMonthInfos.Sum(i => i.WatchedEpisodeCount);
            stats.TotalEpisodeWatchedLastMonthWatchTime =
                TimeSpan.FromMinutes(lastMonthInfos.Sum(i => i.WatchedTime)).ToHumanReadableTimeSpanString();

            for (var i = 0; i < totalDaysExtended; i++)
            {
                // i = 0 gives the day 29 days before today, and i = 29 gives today, so the list
                // runs from oldest to newest.
                var refDate = DateTime.UtcNow.Date.AddDays(-1 * (totalDaysExtended - i - 1));
                // Entries are matched on their local calendar day. When several entries share a
                // day, the first one is used.
                var monthInfo = lastMonthInfos.FirstOrDefault(inf => inf.LastWatchedAt.ToLocalTime().Date == refDate);
                // An entry is added for every day, even days with no data, so the chart always has
                // 30 slots.
                var extendedInfo = new LastMonthExtendedInfo() { Index = i, RefTime = refDate, WatchDate = refDate.ToString("M"), WatchDateSmall = refDate.ToString("dd/MM") };
                stats.LastMonthExtendedInfos.Add(extendedInfo);
                if (monthInfo == null)
                {
                    continue;
                }

                // Days over the limit keep their empty slot, with no input, labels or percent.
                if (LocalSettingsService.Instance.Stats_IgnoreDaysHigherThan20 && monthInfo.WatchedEpisodeCount >= 20)
                {
                    continue;
                }

                extendedInfo.Input = monthInfo;
                extendedInfo.WatchTime = TimeSpan.FromMinutes(monthInfo.WatchedTime).ToSmallHumanReadableTimeSpanString();
                // IsLastMonthExtendedInfosEmpty turns false only when some day has at least one
                // watched episode.
                if (monthInfo.WatchedEpisodeCount > 0)
                {
                    extendedInfo.WatchedEpisodes = monthInfo.WatchedEpisodeCount.ToString();
                    extendedInfo.WatchedEpisodesLongLabel = monthInfo.WatchedEpisodeCount + "ep";
                    stats.IsLastMonthExtendedInfosEmpty = false;
                }

                // Bar height relative to the busiest day, capped at 1. For example, 4 episodes
                // with a maximum of 8 gives 0.5.
                extendedInfo.Percent = Math.Min(1f, monthInfo.WatchedEpisodeCount / (float)max);
            }

            // Ranks are the position in the cached list plus 1. The first entry is the top show
            // with rank 1.
            stats.LastMonthTopShow = lastMonthInfosTop.Select(
                    (s, ind) => new ShowStatsViewModel(s.WatchedEpisodeCount, s.WatchedTime, s.TvdbId, s.ShowId, ind + 1, s.TmdbId)
                ).FirstOrDefault();

            // The rank is assigned before Skip, so the other shows keep ranks 2 and up.
            stats.LastMonthTopShows = lastMonthInfosTop.Select(
                    (s, ind) =>
                        new ShowStatsViewModel(s.WatchedEpisodeCount, s.WatchedTime, s.TvdbId, s.ShowId, ind + 1, s.TmdbId)
                )
                .Skip(1)
                .ToList();

            IsLastMonthStatsLoaded = true;
            p.TraceSinceLast("IsLastMonthStatsLoaded");
        }

        /// <summary>
        /// Builds a dictionary of followed users plus the current user, each mapped to their stats,
        /// ordered by minutes of episodes watched, most first, and stores it in statsViewModel. A
        /// failure for one user only drops that user.
        /// </summary>
        public async Task LoadFriendsStatsAsync(UserStatsViewModel statsViewModel)
        {
            try
            {
                statsViewModel.IsFriendStatsInError = false;
                statsViewModel.IsLoadingFriendStats = true;

                // A copy takes "me" below: the query's list is its in-memory cache.
                var friends = (await new GetFollowedUsersQuery().ExecuteAsync()).ToList();
                var myInfo = await new GetUserInfoQuery().ExecuteAsync();
                var meUserName = (myInfo.Name ?? myInfo.UserName) + " (" + Translations.Global_You + ")";
                // The current user is added under the username "me", which GetUserStatsQuery is
                // then given in place of a real username.
                friends.Add(new Friend { Username = "me", AvatarImage = myInfo.ImageAvatarFull, Name = meUserName });
                // Duplicates are removed with FriendComparer before the queries start, so each
                // remaining user is queried once.
                friends = friends.Distinct(FriendComparer.Instance).ToList();

                // All queries start at once. They are awaited in order below, and index i of the
                // tasks matches friends[i].
                var usersStatsTasks = friends.Select(f => new GetUserStatsQuery(f.Username).ExecuteAsync()).ToArray();
                var friendsStats = new Dictionary<Friend, UserStatDTO>();
                for (var i = 0; i < usersStatsTasks.Length; i++)
                {
                    var t = usersStatsTasks[i];

                    try
                    {
                        // A failing query is recorded and that user is left out; the other users
                        // are still awaited.
                        var friendStats = await t;
                        friendsStats[friends[i]] = friendStats;
                    }
                    catch (Exception e)
                    {
                        ErrorManagementService.RecordExceptionForAnalytic(e, nameof(HomeViewModel), nameof(LoadUsersStatsAsync) + "::" + nameof(LoadFriendsStatsAsync) + "::Inner");
                    }
                }

                // Users whose stats came back null are removed before ordering, so the ordering
                // never reads a null result.
                friendsStats = friendsStats.Where(kv => kv.Value != null).OrderByDescending(arg => arg.Value.episodes.minutes).ToDictionary(kv => kv.Key, kv => kv.Value);
                statsViewModel.FriendsStats = friendsStats;
                statsViewModel.IsLoadingFriendStats = false;
            }
            catch (Exception e)
            {
                // When this outer catch runs, IsLoadingFriendStats is not reset, since it is only
                // set to false on success.
                statsViewModel.IsFriendStatsInError = true;
                ErrorManagementService.RecordExceptionForAnalytic(e, nameof(HomeViewModel), nameof(LoadUsersStatsAsync) + "::" + nameof(LoadFriendsStatsAsync));
            }
        }
    }
}
