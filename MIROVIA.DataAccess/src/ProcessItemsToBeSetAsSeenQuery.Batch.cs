/*
 * Sends one queued batch of watched or unwatched items to the remote history and then deletes
 * those same items from the local queue table. The post comes first, so if it throws, the items
 * stay queued for a later pass. The delete runs under _DbQueryLock and inside one transaction.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MIROVIA.DataAccess.Infra;
using MIROVIA.DataAccess.Models;
using MIROVIA.Domain;

namespace MIROVIA.DataAccess
{
    public partial class ProcessItemsToBeSetAsSeenQuery
    {
        /// <summary>
        /// Sends one batch to the user's history (added, or removed when setAsSeen is false) and takes the
        /// sent items off the queue; returns how many were sent.
        /// </summary>
        private async Task<int> ProcessItemsToSetAsSeenAsync(List<ItemToSetAsSeenOrUnseen> items, bool setAsSeen)
        {
            // _uriSuffix is instance state and is set here, just before the post, so the one
            // instance serves both the add and the remove address.
            _uriSuffix = setAsSeen ? "sync/history" : "sync/history/remove";
            // Each item lands in one bucket at most. An item with an EpisodeId goes to episodes
            // even if it also has a ShowId. Only items with neither an episode nor a movie id go
            // to shows. For example, ShowId "s1" with EpisodeId "e9" is sent as episode "e9"
            // alone.
            var parameter = new ManagedWatchedInfoParameterDto
            {
                episodes = items.Where(i => i.EpisodeId != null).Select(i => new ItemWithIdsAndWatchedAt(i.EpisodeId, i.When)).ToArray(),
                movies = items.Where(i => i.MovieId != null).Select(i => new ItemWithIdsAndWatchedAt(i.MovieId, i.When)).ToArray(),
                shows = items.Where(i => i.EpisodeId == null && i.MovieId == null && i.ShowId != null).Select(i => new ItemWithIdsAndWatchedAt(i.ShowId, i.When)).ToArray(),
            };
            await ExecutePostAsync<ToggleEpisodeWatchedInfoResponseDto, ManagedWatchedInfoParameterDto>(parameter).ConfigureAwait(false);

            using (await _DbQueryLock.LockAsync().ConfigureAwait(false))
            {
                await DbConnectionAsync.RunInTransactionAsync(con =>
                {
                    // An item is matched on all five stored fields, so queued rows with identical
                    // values are all removed by the first matching item.
                    foreach (var item in items)
                        con.Table<ItemToSetAsSeenOrUnseen>().Delete(i => i.IsSeen == item.IsSeen && i.ShowId == item.ShowId && i.EpisodeId == item.EpisodeId
                            && i.MovieId == item.MovieId && i.When == item.When);
                }).ConfigureAwait(false);
            }
            // Counts the list as passed in, duplicates included.
            return items.Count;
        }
    }
}
