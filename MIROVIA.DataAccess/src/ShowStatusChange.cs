/*
 * Records show status changes in the local database and lists them newest first. After each
 * insert, the add query calls `ClearMemoryCacheForQueryType` for `GetShowStatusChangesQuery`, so
 * that query's in-memory results are cleared once a change is written.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MIROVIA.AsyncHelpers;
using MIROVIA.DataAccess.Infra;
using MIROVIA.Domain;

namespace MIROVIA.DataAccess
{
    public class AddShowStatusChangeQuery : StandardWriteQueryBase<OperationResult>
    {
        private readonly string _id;
        private readonly string _title;
        private readonly string _newStatus;
        private readonly string _previousStatus;
        private readonly string _tvDbId;
        private readonly string _tmdbId;
        private readonly DateTime _updatedAt;

        public AddShowStatusChangeQuery(string showId, string title, string newStatus, string previousStatus, string tvDbId, string tmdbId, DateTime updatedAt)
        {
            _id = showId;
            _title = title;
            _newStatus = newStatus;
            _previousStatus = previousStatus;
            _tvDbId = tvDbId;
            _tmdbId = tmdbId;
            _updatedAt = updatedAt;
        }

        protected override async Task<OperationResult> ExecuteRemoteAsync(CancellationToken cancellationToken)
        {
            using (await _DbQueryLock.LockAsync().ConfigureAwait(false))
            {
                // A change whose key matches an existing row replaces that row instead of adding a
                // second one.
                await DbConnectionAsync.InsertOrReplaceAsync(new ShowStatusChange(_id, _title, _newStatus, _previousStatus, _tvDbId, _tmdbId, _updatedAt)).ConfigureAwait(false);
            }

            // Runs after the lock is released and only once the insert has completed.
            ClearMemoryCacheForQueryType<GetShowStatusChangesQuery>();

            return OperationResult.Empty;
        }
    }

    public class GetShowStatusChangesQuery : LocalQuery<List<ShowStatusChange>>
    {
        protected override string UriSuffix => "sync/ShowStatusChanges";

        protected override async Task<List<ShowStatusChange>> ExecuteLocalAsync()
        {
            // Sorted by `UpdatedAt` descending, so the most recent change comes first.
            var result = await DbConnectionAsync.Table<ShowStatusChange>().OrderByDescending(s => s.UpdatedAt).ToListAsync().ConfigureAwait(false);
            // An empty table yields an empty list.
            return result.Any() ? result : new List<ShowStatusChange>();
        }
    }
}
