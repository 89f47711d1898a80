/*
 * Records a request to mark an episode as seen or unseen in the local SQLite database. It first
 * queues a pending ItemToSetAsSeenOrUnseen row, then rewrites the cached WatchedShowEpisodeInfo
 * row for that show, season and episode inside a transaction, retrying on failure. UriSuffix picks
 * the history-add or history-remove path from the same seen flag. UpdateDbCacheForEpisode is
 * shared: ExecuteLocalAsync calls it in its own transaction, and UpdateDbCacheForEpisodeAsync
 * wraps it in _DbQueryLock plus a transaction.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using SQLite;
using MIROVIA.AsyncHelpers;
using MIROVIA.DataAccess.Infra;
using MIROVIA.Domain;

namespace MIROVIA.DataAccess {
    public class PrepareToggleEpisodeWatchedInfoQuery : LocalQuery<OperationResultBoolean> {
        #region private and protected decl.s

        private readonly string _showId;
        private readonly int _episodeNumber;
        private readonly int _seasonNumber;
        private readonly string _episodeId;
        private readonly bool _setAsSeen;
        private readonly bool _longTimeAgo;
        private readonly DateTime? _when;

        protected override string UriSuffix {
            get {
                if (!_setAsSeen) {
                    return "sync/history/remove";
                }

                return "sync/history";
            }
        }

        #endregion private and protected decl.s

        public PrepareToggleEpisodeWatchedInfoQuery(
            string showId,
            int episodeNumber,
            int seasonNumber,
            string episodeId,
            bool setAsSeen,
            bool longTimeAgo,
            DateTime? when) {
            _showId = showId;
            _episodeNumber = episodeNumber;
            _seasonNumber = seasonNumber;
            _episodeId = episodeId;
            _setAsSeen = setAsSeen;
            _longTimeAgo = longTimeAgo;
            _when = when;

            // An episode or season number above zero requires an episode id; numbers of zero or
            // below accept a null id.
            if (episodeNumber > 0 && episodeId == null) {
                throw new ArgumentOutOfRangeException("episodeId", "Missing episode id while episode number is set.");
            }

            if (seasonNumber > 0 && episodeId == null) {
                throw new ArgumentOutOfRangeException("episodeId", "Missing episode id while season number is set.");
            }
        }

        protected override async Task<OperationResultBoolean> ExecuteLocalAsync() {
            var when = _when;
            // Local and Unspecified kinds both go through ToUniversalTime, so an Unspecified value
            // is treated as local time.
            if (_when.HasValue) {
                //make sure we store the value in UTC
                when = _when.Value.Kind == DateTimeKind.Utc ? _when : _when.Value.ToUniversalTime();
            }

            // This flag overrides any supplied time, including a null one, with thirty years
            // before the current UTC time.
            if (_longTimeAgo) {
                var utcNow = DateTime.UtcNow;
                var longTimeAgo = utcNow.AddYears(-30);
                when = longTimeAgo;
            }

            // The watch time is stored only when marking as seen; CreatedAt uses local time,
            // unlike When. TryToBeSetNumber starts at zero for a new entry.
            var itemToSaveInDb = new ItemToSetAsSeenOrUnseen {
                When = _setAsSeen ? when : null,
                CreatedAt = DateTime.Now,
                EpisodeId = _episodeId,
                EpisodeNumber = _episodeNumber,
                IsSeen = _setAsSeen,
                SeasonNumber = _seasonNumber,
                ShowId = _showId,
                TryToBeSetNumber = 0
            };

            await PrepareEpisodeStatusToBeSetAsync(_setAsSeen, DbConnectionAsync, itemToSaveInDb).ConfigureAwait(false);

            // The counter runs 4, 3, 2, 1, 0, so there are five attempts. Failures at 4 through 1
            // are logged and retried. A failure at 0 is rethrown. The GetWatchedShowEpisodesQuery
            // memory cache is cleared only after a failed attempt, because success returns at
            // once.
            var failCounter = 4;
            while (failCounter >= 0) {
                try {
                    await DbConnectionAsync.RunInTransactionAsync(con => {
                        UpdateDbCacheForEpisode(con, _showId, _episodeNumber, _seasonNumber, _setAsSeen, when);
                    }).ConfigureAwait(false);
                    return OperationResultBoolean.True;
                } catch(Exception e) {
                    if(failCounter <= 0) {
                        throw;
                    }
                    e.WriteLineIfDebuggerAttached();
                }
                failCounter--;
                ClearMemoryCacheForQueryType<GetWatchedShowEpisodesQuery>();
            }

            return OperationResultBoolean.True;
        }

        private static async Task PrepareEpisodeStatusToBeSetAsync(
            bool setAsSeen,
            SQLiteAsyncConnection dbConnection,
            ItemToSetAsSeenOrUnseen itemToSaveInDb) {
            // Marking as seen removes only pending unseen entries that match season, episode
            // number and episode id, without checking show id. Earlier pending seen entries stay,
            // and the new one is added beside them.
            if (setAsSeen) {
                await dbConnection.Table<ItemToSetAsSeenOrUnseen>().Where(it =>
                        it.EpisodeNumber == itemToSaveInDb.EpisodeNumber
                        && it.SeasonNumber == itemToSaveInDb.SeasonNumber
                        && it.EpisodeId == itemToSaveInDb.EpisodeId
                        && it.IsSeen == false)
                    .DeleteAsync()
                    .ConfigureAwait(false);
                await dbConnection.InsertAsync(itemToSaveInDb)
                    .ConfigureAwait(false);
                return;
            }
            // Marking unseen clears every pending entry, seen or unseen, that matches either by
            // show, season and episode number or by episode id.
            await dbConnection.Table<ItemToSetAsSeenOrUnseen>().Where(it =>
                    it.ShowId == itemToSaveInDb.ShowId && it.EpisodeNumber == itemToSaveInDb.EpisodeNumber && it.SeasonNumber == itemToSaveInDb.SeasonNumber ||
                    it.EpisodeId == itemToSaveInDb.EpisodeId)
                .DeleteAsync()
                .ConfigureAwait(false);
            await dbConnection.InsertAsync(itemToSaveInDb)
                .ConfigureAwait(false);
        }

        public static async Task UpdateDbCacheForEpisodeAsync(
            string showId,
            int episodeNumber,
            int seasonNumber,
            bool isNewValueSeen,
            DateTime? when) {
            // Holding _DbQueryLock keeps this transaction from overlapping other holders of the
            // lock.
            using (await _DbQueryLock.LockAsync().ConfigureAwait(false)) {
                await DbConnectionAsync.RunInTransactionAsync(con => {
                    UpdateDbCacheForEpisode(con, showId, episodeNumber, seasonNumber, isNewValueSeen, when);
                }).ConfigureAwait(false);
            }
        }

        internal static void UpdateDbCacheForEpisode(
            SQLiteConnection con,
            string showId,
            int episodeNumber,
            int seasonNumber,
            bool isNewValueSeen,
            DateTime? when) {
            // The existing row is read before the delete so its play count can carry over. The
            // caller's transaction keeps the read, delete and insert together.
            var existingDbRow = con.Table<WatchedShowEpisodeInfo>()
                .FirstOrDefault(ep => ep.ShowId == showId
                                      && ep.EpisodeNumber == episodeNumber
                                      && ep.SeasonNumber == seasonNumber);
            con.Table<WatchedShowEpisodeInfo>()
                .Delete(ep => ep.ShowId == showId
                              && ep.EpisodeNumber == episodeNumber
                              && ep.SeasonNumber == seasonNumber);

            // When marking as unseen, no row is inserted, so the delete above leaves the episode
            // with no cached watched row.
            if (isNewValueSeen) {
                var numberOfPlays = 1;
                // A previous row with NumberOfPlays 2 gives 3. A missing row or a null count gives
                // 1.
                if (existingDbRow?.NumberOfPlays != null) {
                    numberOfPlays += existingDbRow.NumberOfPlays ?? 0;
                }

                var dbRow = new WatchedShowEpisodeInfo {
                    EpisodeNumber = episodeNumber,
                    SeasonNumber = seasonNumber,
                    ShowId = showId,
                    LastWatchedAt = when ?? DateTime.UtcNow,
                    NumberOfPlays = numberOfPlays
                };
                con.Insert(dbRow);
            }
        }
    }
}
