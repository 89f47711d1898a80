/*
 * Fetches the user's movie watchlist from users/{user}/watchlist/movies and keeps a local copy in
 * the WatchListMovieAssociation table. The remote path turns each response item into an
 * association with the movie's trakt id and both timestamps, and collapses entries the comparer
 * deems equal. The local path reads the table back, and a save replaces the whole table.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SQLite;
using MIROVIA.DataAccess.Infra;
using MIROVIA.Domain;

namespace MIROVIA.DataAccess;

public class GetWatchListMoviesQuery : StandardQueryBase<List<WatchListMovieAssociation>>
{
    private readonly string _userName;

    protected override string UriSuffix => $"users/{_userName}/watchlist/movies";

    public GetWatchListMoviesQuery(string userName = "me")
    {
        _userName = userName;
    }

    protected override async Task<List<WatchListMovieAssociation>> ExecuteRemoteAsync(CancellationToken cancellationToken)
    {
        var response = await ExecuteGetAsync<List<GetWatchListResponseDto>>(cancellationToken).ConfigureAwait(false);

        // Under ETag handling, an unmodified response returns null without attempting any mapping.
        if (IsNotModified && DisableEtagManagement == false)
            return null;

        var result = response
            .Select(dto => new WatchListMovieAssociation(dto.movie.ids.trakt, dto.last_updated_at, dto.listed_at))
            .Distinct(new IMovieInfoIdHolderEqualityComparer<WatchListMovieAssociation>())
            .ToList();

        return result;
    }

    protected override async Task<List<WatchListMovieAssociation>> ExecuteLocalAsync()
    {
        var episodes = await DbConnectionAsync
            .Table<WatchListMovieAssociation>()
            .ToListAsync()
            .ConfigureAwait(false);

        return episodes.Any()
            ? episodes
            : null;
    }

    protected override async Task SaveLocalAsync(List<WatchListMovieAssociation> toSave)
    {
        await DbConnectionAsync.RunInTransactionAsync(conn =>
        {
            // Delete and insert share one transaction, so a failed insert rolls back and the old
            // rows survive. The false flag stops InsertAll from opening its own nested
            // transaction.
            conn.DeleteAll<WatchListMovieAssociation>();
            conn.InsertAll(toSave, false);
        }).ConfigureAwait(false);
    }
}
