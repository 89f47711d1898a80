/*
 * Removes one entry from the user's remote watch history, then brings local state in line. After
 * the server call it decrements or deletes the matching cached WatchedShowEpisodeInfo row under
 * the shared database lock and clears the in-memory cache of GetWatchedShowEpisodesQuery. It
 * reports success when the server says at least one episode was deleted.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MIROVIA.DataAccess.Infra;
using MIROVIA.DataAccess.Models;
using MIROVIA.Domain;

namespace MIROVIA.DataAccess
{
    public class RemoveHistoryItemQuery : StandardWriteQueryBase<OperationResultBoolean>
    {
        private readonly string _showId;
        private readonly string _historyItemId;
        private readonly int _episodeNumber;
        private readonly int _seasonNumber;

        protected override string UriSuffix
        {
            get { return "sync/history/remove"; }
        }

        public RemoveHistoryItemQuery(string historyItemId, string showId, int episodeNumber,
            int seasonNumber)
        {
            _historyItemId = historyItemId;
            _showId = showId;
            _episodeNumber = episodeNumber;
            _seasonNumber = seasonNumber;
        }

        protected override async Task<OperationResultBoolean> ExecuteRemoteAsync(CancellationToken cancellationToken)
        {
            // The history id must parse as a long; otherwise the query throws before any request
            // is sent.
            if (!long.TryParse(_historyItemId, out var id))
            {
                throw new InvalidOperationException();
            }
            var parms = new ManagedWatchedInfoParameterDto
            {
                ids = new long[]
                {
                    id
                }
            };

            var response =
                await ExecutePostAsync<ToggleEpisodeWatchedInfoResponseDto, ManagedWatchedInfoParameterDto>(parms, false).ConfigureAwait(false);

            // The lock serializes this transaction with other users of _DbQueryLock; it runs
            // whatever the deletion count in the response says.
            using (await _DbQueryLock.LockAsync().ConfigureAwait(false))
            {
                await DbConnectionAsync.RunInTransactionAsync(
                    con =>
                    {
                        UpdateDbCacheForEpisode(con, _showId, _episodeNumber, _seasonNumber);
                    }).ConfigureAwait(false);
            }
            // Cleared so the next watched-episodes read rebuilds from the updated database.
            ClearMemoryCacheForQueryType<GetWatchedShowEpisodesQuery>();

            return new OperationResultBoolean()
            {
                Result = response.deleted.episodes.GetValueOrDefault(0) > 0,
            };
        }

        /// <summary>
        /// Finds the cached row by show, episode and season numbers. With 3 plays it is updated to
        /// 2; with 1 or 0 plays the row is deleted; with a null play count, or when no row matches,
        /// nothing changes.
        /// </summary>
        private static void UpdateDbCacheForEpisode(SQLite.SQLiteConnection con, string showId,
            int episodeNumber, int seasonNumber)
        {
            var dbEp = con.Table<WatchedShowEpisodeInfo>()
                .FirstOrDefault(ep => ep.ShowId == showId &&
                                      ep.EpisodeNumber == episodeNumber &&
                                      ep.SeasonNumber == seasonNumber);
            if (dbEp == null)
            {
                return;
            }

            if (dbEp.NumberOfPlays > 1)
            {
                dbEp.NumberOfPlays = (dbEp.NumberOfPlays ?? 1) - 1;
                con.Update(dbEp);
            }
            else if (dbEp.NumberOfPlays != null)
            {
                con.Delete(dbEp);
            }
        }
    }
}
