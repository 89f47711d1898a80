/*
 * Records a pending change that marks a movie or show as watched or unwatched, and brings the
 * local watched tables in line with it. ExecuteLocalAsync first deletes the queued rows that the
 * new change replaces. It then runs UpdateDbCacheWithoutLockAsync and inserts the new queued row
 * last. The cache update runs in one SQLite transaction and then clears the in-memory cache of the
 * matching read query. UpdateDbCacheAsync lets other callers run the same update while holding
 * _DbQueryLock.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using SQLite;
using MIROVIA.DataAccess.Infra;
using MIROVIA.Domain;
using MIROVIA.Domain.Enums;

namespace MIROVIA.DataAccess
{
    public class PrepareToggleMediaItemWatchedInfoQuery : LocalQuery<OperationResultBoolean>
    {
        private readonly string _mediaItemId;
        private readonly bool _setAsWatched;
        private readonly MediaItemType _mediaItemType;
        private readonly DateTime? _when;

        /// <summary>
        /// The class name is followed directly by the add path when marking watched and by the
        /// remove path otherwise, with no separator between them.
        /// </summary>
        protected override string UriSuffix => $"PrepareToggleMediaItemWatchedInfoQuery{(_setAsWatched ? "sync/history" : "sync/history/remove")}";

        public PrepareToggleMediaItemWatchedInfoQuery(string mediaItemId, bool setAsWatched, MediaItemType mediaItemType, DateTime? when = null)
        {
            _mediaItemId = mediaItemId;
            _setAsWatched = setAsWatched;
            _mediaItemType = mediaItemType;
            // Stored in UTC so queued rows and associations share one time base; a null time stays
            // null.
            _when = when?.ToUniversalTime();
        }

        protected override async Task<OperationResultBoolean> ExecuteLocalAsync()
        {
            // Only one of ShowId and MovieId is filled, chosen by the type, and a type other than
            // Movie or Show leaves both null. When is kept only for a watched change, and the
            // retry counter starts at zero.
            var itemToSaveInDb = new ItemToSetAsSeenOrUnseen
            {
                When = _setAsWatched ? _when : null,
                CreatedAt = DateTime.Now,
                EpisodeId = null,
                EpisodeNumber = null,
                IsSeen = _setAsWatched,
                SeasonNumber = null,
                ShowId = _mediaItemType == MediaItemType.Show ? _mediaItemId : null,
                TryToBeSetNumber = 0,
                MovieId = _mediaItemType == MediaItemType.Movie ? _mediaItemId : null
            };

            // Marking a movie watched drops its queued unwatched rows. Unmarking drops every
            // queued row for that movie or show. Marking a show watched deletes nothing here,
            // because the cache update removes its queued unwatched rows.
            if (_setAsWatched)
            {
                if (_mediaItemType == MediaItemType.Movie)
                {
                    await DbConnectionAsync.Table<ItemToSetAsSeenOrUnseen>()
                        .Where(it => it.MovieId == itemToSaveInDb.MovieId && it.IsSeen == false)
                        .DeleteAsync()
                        .ConfigureAwait(false);
                }
            }
            else
            {
                if (_mediaItemType == MediaItemType.Movie)
                {
                    await DbConnectionAsync.Table<ItemToSetAsSeenOrUnseen>()
                        .Where(it => it.MovieId == itemToSaveInDb.MovieId)
                        .DeleteAsync()
                        .ConfigureAwait(false);
                }
                else
                {
                    await DbConnectionAsync.Table<ItemToSetAsSeenOrUnseen>()
                        .Where(it => it.ShowId == itemToSaveInDb.ShowId)
                        .DeleteAsync()
                        .ConfigureAwait(false);
                }
            }

            // Must run before the insert: when a show is unmarked it deletes every queued row with
            // that ShowId, and it would also delete the new row if that row were already stored.
            await UpdateDbCacheWithoutLockAsync(_setAsWatched, _mediaItemType, _mediaItemId, _when)
                .ConfigureAwait(false);

            // Inserted last so the row stays queued for the batch processor to send later.
            await DbConnectionAsync.InsertAsync(itemToSaveInDb)
                .ConfigureAwait(false);

            return OperationResultBoolean.True;
        }

        public static async Task UpdateDbCacheAsync(bool setAsWatched, MediaItemType mediaItemType, string mediaItemId, DateTime? when)
        {
            // The lock is held for the whole update and released when the method returns or
            // throws.
            using var _ = await _DbQueryLock.LockAsync()
                .ConfigureAwait(false);

            await UpdateDbCacheWithoutLockAsync(setAsWatched, mediaItemType, mediaItemId, when)
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Every type other than Movie takes the show branch in both the transaction and the cache
        /// clearing.
        /// </summary>
        private static async Task UpdateDbCacheWithoutLockAsync(bool setAsSeen, MediaItemType mediaItemType, string mediaItemId, DateTime? when)
        {
            await DbConnectionAsync.RunInTransactionAsync(con =>
            {
                if (setAsSeen == false)
                {
                    switch (mediaItemType)
                    {
                        case MediaItemType.Movie:
                            con.Table<WatchedMovieAssociation>().Delete(assoc => assoc.Id == mediaItemId);
                            break;

                        default:
                            // Unwatching a show removes its per-episode watched info, its show
                            // association and any rows still queued for it, all in the same
                            // transaction.
                            con.Table<WatchedShowEpisodeInfo>().Delete(epInfo => epInfo.ShowId == mediaItemId);
                            con.Table<WatchedShowAssociation>().Delete(assoc => assoc.ShowId == mediaItemId);
                            con.Table<ItemToSetAsSeenOrUnseen>().Delete(assoc => assoc.ShowId == mediaItemId);
                            break;
                    }

                    return;
                }

                switch (mediaItemType)
                {
                    case MediaItemType.Movie:
                        // InsertOrReplace keeps a single association per movie and overwrites the
                        // stored watch time if one exists. A movie marked watched is also taken
                        // off the watch list.
                        con.InsertOrReplace(new WatchedMovieAssociation(mediaItemId, null, when));
                        con.Table<WatchListMovieAssociation>().Delete(assoc => assoc.Id == mediaItemId);
                        break;

                    default:
                        con.InsertOrReplace(new WatchedShowAssociation(mediaItemId, when));
                        // Queued unwatched rows for the show are now outdated, while queued
                        // watched rows stay.
                        con.Table<ItemToSetAsSeenOrUnseen>().Delete(assoc =>
                            assoc.ShowId == mediaItemId && assoc.IsSeen == false);
                        break;
                }
            }).ConfigureAwait(false);

            // Runs after the transaction has committed, so the next read of watched movies or
            // episodes is rebuilt from the updated tables.
            switch(mediaItemType)
            {
                case MediaItemType.Movie:
                    StandardQueryBase.ClearMemoryCacheForQueryType<GetWatchedMoviesQuery>();
                    break;

                default:
                    StandardQueryBase.ClearMemoryCacheForQueryType<GetWatchedShowEpisodesQuery>();
                    break;
            }
        }
    }
}
