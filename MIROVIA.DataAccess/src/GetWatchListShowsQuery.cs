/*
 * Fetches the user's show watchlist from users/{user}/watchlist/shows and mirrors it into the
 * WatchListShowAssociation table. Remote results become associations carrying only the show's
 * trakt id and its last-updated time. Local reads return the stored rows, and a save swaps out the
 * table contents wholesale.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SQLite;
using MIROVIA.DataAccess.Infra;
using MIROVIA.Domain;

namespace MIROVIA.DataAccess;

public class GetWatchListShowsQuery : StandardQueryBase<List<WatchListShowAssociation>>
{
    private readonly string _userName;

    protected override string UriSuffix => $"users/{_userName}/watchlist/shows";

    /// <summary>
    /// The user name is placed verbatim into the URI path, and "me" is used when no name is given.
    /// </summary>
    public GetWatchListShowsQuery(string userName = "me")
    {
        _userName = userName;
    }

    protected override async Task<List<WatchListShowAssociation>> ExecuteRemoteAsync(CancellationToken cancellationToken)
    {
        var response = await ExecuteGetAsync<List<GetWatchListResponseDto>>(cancellationToken).ConfigureAwait(false);

        if (IsNotModified && DisableEtagManagement == false)
            return null;

        var result = response
            .Select(dto => new WatchListShowAssociation()
            {
                ShowId = dto.show.ids.trakt,
                LastUpdatedAt = dto.last_updated_at,
            })
            .ToList();

        return result;
    }

    protected override async Task<List<WatchListShowAssociation>> ExecuteLocalAsync()
    {
        var episodes = await DbConnectionAsync
            .Table<WatchListShowAssociation>()
            .ToListAsync()
            .ConfigureAwait(false);

        // An empty table returns null, the same value the remote path returns for an unmodified
        // response.
        return episodes.Any() 
            ? episodes 
            : null;
    }

    protected override Task SaveLocalAsync(List<WatchListShowAssociation> toSave)
    {
        return DbConnectionAsync.RunInTransactionAsync(conn =>
        {
            // The table is replaced in one transaction, and false keeps InsertAll from starting a
            // transaction of its own.
            conn.DeleteAll<WatchListShowAssociation>();
            conn.InsertAll(toSave, false);
        });
    }
}
