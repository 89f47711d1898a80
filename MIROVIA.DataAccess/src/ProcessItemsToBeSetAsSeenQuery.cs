/*
 * Sends the queued watched and unwatched changes in batches and returns the total count the
 * batches report. It reads every queued row under _DbQueryLock, then drops nulls and duplicates
 * outside the lock. All watched rows are handled before any unwatched rows. If any unwatched rows
 * existed, the stored ETags for the watched-episodes and show watch-list queries are cleared so
 * those queries refetch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SQLite;
using MIROVIA.DataAccess.Infra;
using MIROVIA.DataAccess.Models;
using MIROVIA.Domain;

namespace MIROVIA.DataAccess
{
    public partial class ProcessItemsToBeSetAsSeenQuery : StandardWriteQueryBase<OperationResult<int>>
    {
        private string _uriSuffix;
        /// <summary>
        /// Largest number of rows passed to one ProcessItemsToSetAsSeenAsync call.
        /// </summary>
        private const int ToTakeForSmallBatchTreatments = 80;

        protected override string UriSuffix => _uriSuffix;
        
        protected override async Task<OperationResult<int>> ExecuteRemoteAsync(CancellationToken cancellationToken)
        {
            List<ItemToSetAsSeenOrUnseen> itemsToProcess;
            // Only the read is locked; the batches below run without holding the lock.
            using (await _DbQueryLock.LockAsync().ConfigureAwait(false))
            {
                itemsToProcess = await DbConnectionAsync
                    .Table<ItemToSetAsSeenOrUnseen>()
                    .ToListAsync()
                    .ConfigureAwait(false);
            }

            if (itemsToProcess == null)
            {
                return OperationResult<int>.From(0);
            }

            // Remove all null values, and remove all duplicates.
            itemsToProcess = itemsToProcess.Where(i => i != null).Distinct(ItemToSetAsSeenOrUnseenComparer.Instance).ToList();

            var toSetAsSeen = itemsToProcess.Where(i => i.IsSeen).ToList();
            var howMuchProcessed = 0;
            int start = 0;

            while (start < toSetAsSeen.Count)
            {
                // With 170 rows, start takes the values 0, 80 and 160, which gives batches of 80,
                // 80 and 10. The loop ends once start reaches 240.
                var range = toSetAsSeen.Skip(start).Take(ToTakeForSmallBatchTreatments).ToList();
                start += ToTakeForSmallBatchTreatments;

                howMuchProcessed += await ProcessItemsToSetAsSeenAsync(range, true)
                    .ConfigureAwait(false);
            }

            var toSetAsNotSeen = itemsToProcess.Where(i => !i.IsSeen).ToList();
            start = 0;

            while (start < toSetAsNotSeen.Count)
            {
                var range = toSetAsNotSeen.Skip(start).Take(ToTakeForSmallBatchTreatments).ToList();
                start += ToTakeForSmallBatchTreatments;

                // The false flag sends these rows as unwatched changes, and their counts add to
                // the same total.
                howMuchProcessed += await ProcessItemsToSetAsSeenAsync(range, false)
                    .ConfigureAwait(false);
            }

            // Only unmarking clears ETags; a run with only watched rows leaves them as they are.
            if (toSetAsNotSeen.Any())
            {
                await ClearEtagsForQueryAsync<GetWatchedShowEpisodesQuery>();
                await ClearEtagsForQueryAsync<GetWatchListShowsQuery>();
            }

            return OperationResult<int>.From(howMuchProcessed);
        }
    }
}
