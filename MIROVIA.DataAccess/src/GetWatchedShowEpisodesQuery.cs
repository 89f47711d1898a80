/*
 * Fetches the signed-in user's watched-show history from the "sync/watched/shows" endpoint,
 * flattens it into one row per episode and caches those rows in SQLite. Static methods then answer
 * questions from that cache: watched counts, aired counts, last-month statistics and the next
 * unseen episode. SaveLocalAsync reads _lastAnswer, so it depends on ExecuteRemoteAsync having run
 * earlier on the same instance. Most static readers hold _DbQueryLock while they query;
 * GetNextUnseenEpisodeTitleFromCache uses its own monitor and a synchronous connection instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SQLite;
using MIROVIA.AsyncHelpers;
using MIROVIA.DataAccess.Infra;
using MIROVIA.DataAccess.Models;
using MIROVIA.Domain;

namespace MIROVIA.DataAccess
{
    public class GetWatchedShowEpisodesQuery : StandardQueryBase<List<WatchedShowEpisodeInfo>>
    {
        /// <summary>
        /// Raw response from the latest remote call. It is kept because SaveLocalAsync needs each
        /// show's last_updated_at, which the flattened episode rows do not carry.
        /// </summary>
        private List<GetWatchedListShowResponseDto> _lastAnswer;
        /// <summary>The user whose history is read: the signed-in user.</summary>
        public const string UserId = "me";

        protected override string UriSuffix => "sync/watched/shows";

        protected override async Task<List<WatchedShowEpisodeInfo>> ExecuteRemoteAsync(CancellationToken cancellationToken)
        {
            _lastAnswer =
                await this.ExecuteGetAsync<List<GetWatchedListShowResponseDto>>(cancellationToken).ConfigureAwait(false);
            // A not-modified answer yields null unless ETag handling is disabled. Otherwise every
            // episode becomes its own row. For example, one show with seasons of 3 and 2 episodes
            // gives 5 rows, each holding that show's trakt id.
            if (!IsNotModified || DisableEtagManagement)
                return _lastAnswer
                    .SelectMany(showDto => showDto.seasons
                        .SelectMany(sDto => sDto.episodes.Select(eDto => new WatchedShowEpisodeInfo()
                        {
                            EpisodeNumber = eDto.number,
                            ShowId = showDto.show.ids.trakt,
                            SeasonNumber = sDto.number,
                            LastWatchedAt = eDto.last_watched_at,
                            NumberOfPlays = eDto.plays
                        }))).ToList();
            return null;
        }

        protected override async Task<List<WatchedShowEpisodeInfo>> ExecuteLocalAsync()
        {
            var result = await DbConnectionAsync.Table<WatchedShowEpisodeInfo>().ToListAsync().ConfigureAwait(false);
            // An empty table is reported as null rather than as an empty list, so an empty cache
            // reads the same as no cache at all.
            return result.Any() ? result : null;
        }

        protected override async Task SaveLocalAsync(List<WatchedShowEpisodeInfo> toSave)
        {
            // Builds one association per show in the remote answer, pairing its trakt id with its
            // last_updated_at.
            var watchedShowAssociationFromRemote = _lastAnswer.Select(dto => new WatchedShowAssociation(dto.show.ids.trakt, dto.last_updated_at)).ToList();
            var beforeAssociations = await DbConnectionAsync.Table<WatchedShowAssociation>().ToListAsync();

            // A show counts as updated unless the cache already holds the same id with the same
            // non-null timestamp. Stored (42, T1) against remote (42, T1) is skipped, while remote
            // (42, T2), a new show or a null timestamp is always rewritten.
            var updatedAssociations = watchedShowAssociationFromRemote.Where(s => !beforeAssociations.Any(bef => bef.ShowId == s.ShowId && bef.LastUpdatedAt == s.LastUpdatedAt && bef.LastUpdatedAt != null)).ToList();
            var showAssociationsIdsToSave = updatedAssociations.Select(s => s.ShowId).ToArray();

            // Only episodes of updated shows are written; cached rows of unchanged shows stay as
            // they are.
            var episodeToSave =  toSave.Where(ep => showAssociationsIdsToSave.Contains(ep.ShowId)).ToList();
            // The deletes and inserts run in one transaction, so a failure cannot leave a show
            // with its old rows removed and no new ones in their place.
            await DbConnectionAsync.RunInTransactionAsync(conn =>
            {
                foreach (var showToSave in showAssociationsIdsToSave)
                {
                    // Clearing the show's rows first also removes episodes that no longer appear
                    // in its remote history.
                    conn.Table<WatchedShowEpisodeInfo>().Delete(ep => ep.ShowId == showToSave);
                }
                conn.InsertAll(episodeToSave, false);
                // The association table is replaced as a whole by the remote list, so the next
                // save compares against the timestamps of this answer.
                conn.DeleteAll<WatchedShowAssociation>();
                conn.InsertAll(watchedShowAssociationFromRemote, false);
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Groups on ShowId, so the result holds at most one row, carrying the count of watched
        /// episodes for the show. Seasons at or below 0 are excluded unless specials are counted.
        /// </summary>
        internal static async Task<List<WatchedShowInfo>> GetWatchedShowInfoForShowFromCacheAsync(string showId, bool usesSpecialsEpisodesInEpisodeLeftCount)
        {
            using (await _DbQueryLock.LockAsync().ConfigureAwait(false))
            {
                return (await DbConnectionAsync
                            .QueryAsync<WatchedShowInfo>(
                                $"SELECT ShowId, Count(i.EpisodeNumber) as NumberOfWatchedEpisodes , SeasonNumber, EpisodeNumber FROM watchedShowEpisodeInfo i WHERE ShowId=? {(usesSpecialsEpisodesInEpisodeLeftCount ? " " : " AND SeasonNumber > 0 ")} group by i.ShowId ORDER by SeasonNumber DESC, EpisodeNumber DESC", showId).ConfigureAwait(false));
            }
        }


        /// <summary>
        /// True when any cached row matches the show, season and episode.
        /// </summary>
        public static async Task<bool> IsEpisodeSeenAsync(string showId, int season, int epNumber)
        {
            using (await _DbQueryLock.LockAsync().ConfigureAwait(false))
            {
                var watchedEpisode =
                await DbConnectionAsync.Table<WatchedShowEpisodeInfo>().Where(ep => ep.ShowId == showId && ep.SeasonNumber == season && ep.EpisodeNumber == epNumber).FirstOrDefaultAsync();

                return watchedEpisode != null;
            }
        }

        public static async Task<List<LastMonthWatchInfo>> GetLastMonthWatchInfoFromCacheAsync(bool ignoreHidden)
        {
            using (await _DbQueryLock.LockAsync().ConfigureAwait(false))
            {
                // LastWatchedAt is stored as .NET ticks. Adding 62135596800 seconds (0001-01-01 to
                // the Unix epoch) and multiplying by 10,000,000 turns "now minus 30 local days"
                // into ticks. Rows are grouped by local calendar day, and runtime is summed from
                // matching Episode rows where they exist. With ignoreHidden, a show without an
                // InfoOnHome row has a NULL IsHidden, so the WHERE clause drops it.
                var sql = ignoreHidden ? @"   SELECT e.LastWatchedAt,COUNT(e.Id) AS WatchedEpisodeCount,  SUM(s.runtime) as WatchedTime  FROM Watchedshowepisodeinfo e LEFT JOIN Episode s ON e.ShowId=s.ShowId and s.Season=e.seasonNumber and s.number=e.EpisodeNumber  LEFT JOIN InfoOnHome ioh ON e.ShowId=ioh.Id  WHERE e.LAstWatchedAt > ((strftime('%s','now','localtime','-30 day')+ 62135596800 )*10000000) AND e.SeasonNumber > 0  AND ioh.IsHidden=false  group by strftime('%Y-%m-%d',(e.LastWatchedAt/10000000) -62135596800,'unixepoch','localtime')  order by e.LastWatchedAt desc"
                :
                " SELECT e.LastWatchedAt,COUNT(e.Id) AS WatchedEpisodeCount,  SUM(s.runtime) as WatchedTime  FROM Watchedshowepisodeinfo e LEFT JOIN Episode s ON e.ShowId=s.ShowId and s.Season=e.seasonNumber and s.number=e.EpisodeNumber  WHERE e.LAstWatchedAt > ((strftime('%s','now','localtime','-30 day')+ 62135596800 )*10000000) AND e.SeasonNumber > 0  group by strftime('%Y-%m-%d',(e.LastWatchedAt/10000000) -62135596800,'unixepoch','localtime')  order by e.LastWatchedAt desc";

                return (await DbConnectionAsync.QueryAsync<LastMonthWatchInfo>(sql).ConfigureAwait(false));
            }
        }



        public static async Task<List<LastMonthTopShowInfos>> GetLastMonthTopShowsFromCacheAsync(bool ignoreHidden)
        {
            using (await _DbQueryLock.LockAsync().ConfigureAwait(false))
            {
                var sql= ignoreHidden ? "SELECT e.ShowId,si.Title,si.TvdbId,si.TmdbId, COUNT(e.Id) AS WatchedEpisodeCount, SUM(s.runtime) as WatchedTime FROM Watchedshowepisodeinfo e LEFT JOIN ShowInfo si ON si.Id = e.ShowId  LEFT JOIN Episode s ON e.ShowId=s.ShowId and s.Season=e.seasonNumber and s.number=e.EpisodeNumber  LEFT JOIN InfoOnHome ioh ON e.ShowId=ioh.Id  WHERE e.LAstWatchedAt > ((strftime('%s','now','-30 day')+ 62135596800)*10000000) AND e.SeasonNumber > 0  AND ioh.IsHidden=false  group by e.ShowId" :
                    "SELECT e.ShowId,si.Title,si.TvdbId,si.TmdbId, COUNT(e.Id) AS WatchedEpisodeCount, SUM(s.runtime) as WatchedTime FROM Watchedshowepisodeinfo e LEFT JOIN ShowInfo si ON si.Id = e.ShowId  LEFT JOIN Episode s ON e.ShowId=s.ShowId and s.Season=e.seasonNumber and s.number=e.EpisodeNumber  WHERE e.LAstWatchedAt > ((strftime('%s','now','-30 day')+ 62135596800)*10000000) AND e.SeasonNumber > 0  group by e.ShowId";
                // Groups per show over the last 30 days, this time without the localtime shift.
                // The sort by WatchedTime is done in memory, highest first.
                var result = (await DbConnectionAsync
                    .QueryAsync<LastMonthTopShowInfos>(sql)).OrderByDescending(s=>s.WatchedTime).ToList();

                return result;
            }
        }
        /// <summary>
        /// The most recent watch date for the show is read first. It is copied onto the next-unseen
        /// result, or returned alone when no unseen episode is found. The result is null when the
        /// show has no watch history either.
        /// </summary>
        public static async Task<NextEpisodeToSee> GetNextUnseenEpisodeFromCacheAsync(string showId, bool usesSpecialsEpisodesInEpisodeLeftCount, List<int> seasonsToConsider)
        {
            using (await _DbQueryLock.LockAsync().ConfigureAwait(false))
            {
                var lastWatchedEpisodTask = await DbConnectionAsync
                                                .QueryAsync<NextEpisodeToSee>(
                                                    "SELECT w.LastWatchedAt as LastWatchedEpisodeDateTime FROM WatchedShowEpisodeInfo w WHERE w.ShowId = ? ORDER BY w.LastWatchedAt DESC LIMIT 1", showId);
                var lastWatchedEpisode = lastWatchedEpisodTask.FirstOrDefault();
                // An unseen episode is one with no matching watched row. Specials need no air date
                // when they are counted; otherwise only aired-dated episodes from season 1 up
                // qualify. For example, with seasons [1,2] and S1E1 to S1E3 watched out of 5, S1E4
                // is returned.
                var sql =
                $"SELECT e.Id, e.Season, e.Number, e.AbsoluteNumber, e.FirstAired as NextEpisodeAirDate, e.FirstAired <= ((strftime('%s','now')+ 62135596800)*10000000) as IsAired FROM Episode e LEFT OUTER JOIN WatchedShowEpisodeInfo w ON w.EpisodeNumber=e.Number AND w.SeasonNumber=e.Season AND w.ShowId=e.ShowId WHERE w.EpisodeNumber is NULL AND e.ShowId=? AND e.Season IN ({string.Join(",", seasonsToConsider)}) AND {(usesSpecialsEpisodesInEpisodeLeftCount ? " (e.FirstAired IS NOT NULL OR e.Season <= 0) " : "  e.FirstAired IS NOT NULL AND e.Season > 0  ")}ORDER BY e.Season ASC, e.Number LIMIT 1";
                NextEpisodeToSee result = null;
                // An empty season list would produce "IN ()", so the query is only run when at
                // least one season is given.
                if (seasonsToConsider.Any())
                {
                    result = (await DbConnectionAsync.QueryAsync<NextEpisodeToSee>(sql, showId)).FirstOrDefault();
                    if (lastWatchedEpisode != null && result != null)
                    {
                        result.LastWatchedEpisodeDateTime = lastWatchedEpisode.LastWatchedEpisodeDateTime;
                    }
                }

                if (result == null)
                {
                    result = lastWatchedEpisode;
                }
                return result;
            }
        }

        /// <summary>
        /// Counts watched episodes per show. Episodes in seasons listed in HiddenItem with IsSeason
        /// = 1 are left out. An episode that is known to the Episode table but not yet aired is
        /// also left out, while watched rows with no Episode match (e.ShowId IS NULL) are still
        /// counted. The current UTC ticks are written straight into the SQL text.
        /// </summary>
        internal static async Task<List<WatchedShowInfo>> GetWatchedShowInfoFromCacheAsync(bool usesSpecialsEpisodesInEpisodeLeftCount)
        {
            using (await _DbQueryLock.LockAsync().ConfigureAwait(false))
            {
                var nowTicks = DateTime.UtcNow.Ticks;
                var sql = "SELECT i.ShowId, Count(i.EpisodeNumber) as NumberOfWatchedEpisodes, SeasonNumber, EpisodeNumber FROM watchedShowEpisodeInfo i  LEFT JOIN Episode e ON e.ShowId=i.ShowId AND e.Season=i.seasonNumber AND e.number=i.EpisodeNumber  LEFT JOIN ShowSeason ss ON ss.ShowId=e.ShowId AND e.Season=ss.Number  LEFT JOIN HiddenItem hi ON hi.TraktId = ss.Id AND hi.IsSeason = 1 WHERE " + (usesSpecialsEpisodesInEpisodeLeftCount ? $" (e.ShowId IS NULL OR ( e.FirstAired IS NOT NULL AND e.FirstAired <{nowTicks} ) OR SeasonNumber <= 0 ) " : $" SeasonNumber > 0 AND (e.ShowId IS NULL OR ( e.FirstAired IS NOT NULL AND e.FirstAired <{nowTicks} ) ) ") + " AND hi.Id IS NULL  group by i.ShowId  ORDER by SeasonNumber DESC, EpisodeNumber DESC";
                var ret = await DbConnectionAsync.QueryAsync<WatchedShowInfo>(sql).ConfigureAwait(false);
                return ret;
            }
        }

        internal static async Task<List<AiredEpisodeCountForShow>> GetAiredEpisodeCountFromCacheAsync(bool usesSpecialsEpisodesInEpisodeLeftCount)
        {
            using (await _DbQueryLock.LockAsync().ConfigureAwait(false))
            {
                var nowTicks = DateTime.UtcNow.Ticks;
                // Counts episodes per show with an air date at or before now; season 0 and below
                // are excluded unless specials are counted.
                var sql = $"SELECT ShowId, count(*) AS NumberOfAiredEpisodes from Episode e WHERE {(!usesSpecialsEpisodesInEpisodeLeftCount ? " e.Season >0 AND " : string.Empty)} e.FirstAired IS NOT NULL AND e.FirstAired <={nowTicks} GROUP BY e.ShowId ";
                return await DbConnectionAsync
                            .QueryAsync<AiredEpisodeCountForShow>(sql).ConfigureAwait(false);
            }
        }
        /// <summary>
        /// The synchronous title lookup cannot await the async lock, so it serializes its own calls
        /// with this monitor.
        /// </summary>
        private static readonly object _GetNextUnseenEpisodeTitleFromCacheLock = new object();

        /// <summary>
        /// Single-column row shape, so the title query can be mapped by the SQLite Query call.
        /// </summary>
        public class TitleHolder
        {
            public string Title { get; set; }
        }

        public static string GetNextUnseenEpisodeTitleFromCache(string showId)
        {
            // Applies the same rule as the non-specials branch of
            // GetNextUnseenEpisodeFromCacheAsync, but across every season from 1 up. The method
            // returns null when no unseen episode exists.
            var sql = "SELECT e.Title FROM Episode e LEFT OUTER JOIN WatchedShowEpisodeInfo w ON w.EpisodeNumber=e.Number AND w.SeasonNumber=e.Season AND w.ShowId=e.ShowId  WHERE w.EpisodeNumber is NULL AND e.ShowId=? AND e.Season>0 AND e.FirstAired IS NOT NULL ORDER BY e.Season ASC, e.Number LIMIT 1";
            lock (_GetNextUnseenEpisodeTitleFromCacheLock)
            {
                var ret = DbConnectionAsync.GetConnection().Query<TitleHolder>(sql, showId).Select(i => i.Title).FirstOrDefault();
                return ret;
            }
        }

        public static async Task<List<WatchedShowAssociation>> GetWatchedShowAssociationsFromCacheAsync()
        {
            using (await _DbQueryLock.LockAsync().ConfigureAwait(false))
            {
                // Returns the stored show associations, whose ids and timestamps SaveLocalAsync
                // uses to decide which shows to rewrite.
                var beforeAssociations = await DbConnectionAsync.Table<WatchedShowAssociation>().ToListAsync().ConfigureAwait(false);
                return beforeAssociations;
            }
        }
    }
}
