/*
 * Reads the user's watched movies from "sync/watched/movies". Each entry becomes a
 * WatchedMovieAssociation keyed by its trakt id with its dates and play count, and duplicates are
 * removed. The local table is replaced as a whole on save and read back in full.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MIROVIA.DataAccess.Infra;
using MIROVIA.Domain;

namespace MIROVIA.DataAccess
{
    public class GetWatchedMoviesQuery : StandardQueryBase<List<WatchedMovieAssociation>>
    {
        protected override string UriSuffix => "sync/watched/movies";

        protected override async Task<List<WatchedMovieAssociation>> ExecuteRemoteAsync(CancellationToken cancellationToken)
        {
            var apiResponse = await ExecuteGetAsync<List<GetWatchedListShowResponseDto>>(cancellationToken).ConfigureAwait(false);
            // Returns null on a not-modified reply with ETag management on. Otherwise Distinct
            // keeps the first entry for each item the comparer treats as equal.
            return IsNotModified && !DisableEtagManagement ? null : apiResponse
                .Select(dto => new WatchedMovieAssociation(dto.movie.ids.trakt, dto.last_updated_at, dto.last_watched_at)
                {
                    Plays = dto.plays
                })
                .Distinct(new IMovieInfoIdHolderEqualityComparer<WatchedMovieAssociation>())
                .ToList();
        }

        protected override async Task<List<WatchedMovieAssociation>> ExecuteLocalAsync()
        {
            var res = await DbConnectionAsync.Table<WatchedMovieAssociation>().ToListAsync();
            // An empty table yields null rather than an empty list.
            return res.Any() ? res : null;
        }

        protected override async Task SaveLocalAsync(List<WatchedMovieAssociation> toSave)
        {
            await DbConnectionAsync.RunInTransactionAsync(conn =>
            {
                conn.DeleteAll<WatchedMovieAssociation>();
                // runInTransaction is false because the surrounding RunInTransactionAsync already
                // provides the transaction that keeps the delete and the inserts together.
                conn.InsertAll(toSave, false);
            }).ConfigureAwait(false);
        }
    }
}
