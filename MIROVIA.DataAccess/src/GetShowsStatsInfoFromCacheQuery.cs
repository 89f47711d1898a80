/*
 * Builds per-show statistics from the local cache: watched-episode info, aired counts and
 * home-screen info are read first, then three SQL reads run under the query lock. InfoOnHome rows
 * drive the loop, ShowInfo rows supply the objects that are filled and returned, and play totals
 * plus aired counts are matched by ShowId. The result is sorted by watched time and given a
 * 1-based rank.
 */
using MIROVIA.AsyncHelpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MIROVIA.DataAccess.Infra;
using MIROVIA.DataAccess.InfoOnHomeLocal;
using MIROVIA.Domain;

namespace MIROVIA.DataAccess
{
    public class GetShowsStatsInfoFromCacheQuery : StandardQueryBase
    {
        /// <summary>
        /// Passed to both cache helpers, so whether specials count changes both the watched set and
        /// the aired totals.
        /// </summary>
        private readonly bool _usesSpecialsEpisodesInEpisodeLeftCount;

        public GetShowsStatsInfoFromCacheQuery(bool usesSpecialsEpisodesInEpisodeLeftCount)
        {
            _usesSpecialsEpisodesInEpisodeLeftCount = usesSpecialsEpisodesInEpisodeLeftCount;
        }
        public async Task<List<ShowStatsInfo>> ExecuteLocalAsync()
        {
            var watchedInfos = await GetWatchedShowEpisodesQuery.GetWatchedShowInfoFromCacheAsync(_usesSpecialsEpisodesInEpisodeLeftCount).ConfigureAwait(false);
            var airedEpisodeByShows = await GetWatchedShowEpisodesQuery.GetAiredEpisodeCountFromCacheAsync(_usesSpecialsEpisodesInEpisodeLeftCount);
            var infoOnHomes = await new GetLocalInfoOnHomeQuery().ExecuteLocalAsync().ConfigureAwait(false);
            // The earlier awaits run before this lock is taken; only the three SQL reads below are
            // serialised by it.
            using (await _DbQueryLock.LockAsync().ConfigureAwait(false))
            {
                var eLeftCountSql = "SELECT ih.EpisodeLeft AS NotWatchedEpisodeCount,ih.Id as ShowId, ih.IsHidden FROM InfoOnHome ih;";
                var notWatchedEpCountByShow = await DbConnectionAsync.QueryAsync<ShowStatsInfo>(eLeftCountSql).ConfigureAwait(false);
                var showSql = "SELECT si.Id AS ShowId, si.Title, si.Genres, si.runtime as AverageRunTime, si.Network, si.TvdbId, si.TmdbId FROM ShowInfo si;";
                var showStatsInfos = await DbConnectionAsync.QueryAsync<ShowStatsInfo>(showSql).ConfigureAwait(false);
                // LEFT JOIN keeps plays whose episode row is missing; their null runtime adds
                // nothing to WatchedTime. Example: 2 plays of a 30-minute episode plus 1 play of a
                // 45-minute one gives NumberOfPlays 3, NumberOfWatchedEpisode 2 and WatchedTime
                // 105.
                var runTimeSql = "SELECT Count(i.NumberOfPlays) as NumberOfWatchedEpisode,SUM(i.NumberOfPlays) as NumberOfPlays, SUM(i.NumberOfPlays*e.Runtime) as WatchedTime,i.ShowId FROM watchedShowEpisodeInfo i LEFT JOIN Episode e ON e.ShowId=i.ShowId and e.Season=i.seasonNumber and e.number=i.EpisodeNumber  GROUP BY i.ShowId";
                var numberOfPlayInfos = await DbConnectionAsync.QueryAsync<NumberOfPlayInfos>(runTimeSql).ConfigureAwait(false);
                var showInfos = new List<ShowStatsInfo>();
                foreach (var notWatchedEpCount in notWatchedEpCountByShow)
                {
                    // A show present in InfoOnHome but absent from ShowInfo is skipped and never
                    // appears in the result.
                    var showStatInfo = showStatsInfos.FirstOrDefault(wI => wI.ShowId == notWatchedEpCount.ShowId);
                    if (showStatInfo != null)
                    {
                        showStatInfo.IsHidden = notWatchedEpCount.IsHidden;
                        var infoOnHome = infoOnHomes.FirstOrDefault(iOH => iOH.Id == notWatchedEpCount.ShowId);
                        var runTimeInfo = numberOfPlayInfos.FirstOrDefault(wI => wI.ShowId == notWatchedEpCount.ShowId);
                        // Shows with no plays keep the default TotalWatchedTime and
                        // WatchedEpisodeCount, which places them at the bottom of the ranking.
                        if(runTimeInfo!=null)
                        {
                            showStatInfo.TotalWatchedTime=runTimeInfo.WatchedTime;
                            showStatInfo.WatchedEpisodeCount = runTimeInfo.NumberOfWatchedEpisode;
                        }
                        // For a show with watched episodes, the total is its aired count (0 if
                        // none found), and the not-watched count comes from the home info, or
                        // equals the total if there is no home entry.
                        if (watchedInfos.FirstOrDefault(wI => wI.ShowId == notWatchedEpCount.ShowId) != null)
                        {
                            var totalEpCount = airedEpisodeByShows.FirstOrDefault(s=>s.ShowId==showStatInfo.ShowId)?.NumberOfAiredEpisodes ?? 0;
                            showStatInfo.TotalEpisodeCount = totalEpCount;
                            showStatInfo.NotWatchedEpisodeCount = infoOnHome?.EpisodeLeft ?? totalEpCount;
                        }
                        else
                        {
                            // Otherwise the total is the InfoOnHome EpisodeLeft value, and the
                            // not-watched count is the cached home entry's EpisodeLeft, or 0 when
                            // the show has no entry.
                            showStatInfo.TotalEpisodeCount = showStatInfo.NotWatchedEpisodeCount = notWatchedEpCount.NotWatchedEpisodeCount;
                            showStatInfo.NotWatchedEpisodeCount = infoOnHome?.EpisodeLeft ?? 0;
                        }

                        showInfos.Add(showStatInfo);
                    }
                }

                // OrderByDescending is stable, so ties keep InfoOnHome order; Select sets
                // HumanIndex on the same objects, giving 1 to the largest watched time.
                return showInfos.OrderByDescending(s => s.TotalWatchedTime).Select((stat, index) =>
                {
                    stat.HumanIndex = index + 1; return stat;
                }).ToList();
            }
        }

        /// <summary>
        /// Row shape for the grouped play query, one per ShowId.
        /// </summary>
        public class NumberOfPlayInfos
        {
            public string ShowId { get; set; }
            public int NumberOfPlays { get; set; }
            public int NumberOfWatchedEpisode { get; set; }
            public int WatchedTime { get; set; }
        }
    }
}
