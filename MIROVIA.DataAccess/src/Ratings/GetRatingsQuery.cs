/*
 * Fetches every rating of the connected user from the remote sync endpoint, turns the DTOs into
 * Rating rows and mirrors them into the local Rating table, which the local read returns whole.
 * The rate queries clear its memory cache after each of their local writes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MIROVIA.DataAccess.Infra;
using MIROVIA.Domain;

namespace MIROVIA.DataAccess.Ratings
{
    public class GetRatingsQuery : StandardQueryBase<List<Rating>>
    {
        protected override string UriSuffix => "sync/ratings/all";

        public GetRatingsQuery()
        {
            NeedAConnectedUser = true;
            DisableEtagManagement = true;
        }

        protected override async Task<List<Rating>> ExecuteRemoteAsync(CancellationToken cancellationToken)
        {
            var remoteResults = await ExecuteGetAsync<RatingDto[]>(cancellationToken).ConfigureAwait(false);
            // Map yields null for an unknown type or a missing id, so those entries are dropped;
            // Distinct then keeps the first of any ratings the comparer treats as equal.
            var results = remoteResults.Select(RatingDto.Map).Where(r => r != null).Distinct(RatingEqualityComparer.Instance).ToList();
            return results;
        }

        protected override async Task<List<Rating>> ExecuteLocalAsync()
        {
            return await DbConnectionAsync.Table<Rating>().ToListAsync().ConfigureAwait(false);
        }

        protected override async Task SaveLocalAsync(List<Rating> toSave)
        {
            await DbConnectionAsync.RunInTransactionAsync(conn =>
            {
                // Deleting and inserting in one transaction replaces the table with exactly the
                // remote list: an empty list leaves the table empty, and a failure keeps the old
                // rows.
                conn.Table<Rating>().Delete(r => true);
                // Passing false keeps InsertAll from opening its own transaction inside the one
                // already running.
                conn.InsertAll(toSave, false);
            });
        }
    }
}
