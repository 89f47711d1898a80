/*
 * Adds or removes one show or movie on the user's watchlist through sync/watchlist or
 * sync/watchlist/remove. It then applies the same change to the local watchlist tables in one
 * transaction while holding the query lock. Afterwards it clears the in-memory caches of the
 * matching watchlist read query and of the list-items query for the FAKE_WATCHLIST_ID list, whose
 * local rows are also deleted. The result is true when the server's added or deleted counts sum
 * above zero.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using SQLite;
using MIROVIA.DataAccess.Infra;
using MIROVIA.DataAccess.Models;
using MIROVIA.Domain;
using MIROVIA.Domain.Enums;

namespace MIROVIA.DataAccess;

public class ToggleMediaItemWatchlistInfoQuery : StandardWriteQueryBase<OperationResultBoolean>
{
    private readonly string _mediaItemId;
    private readonly bool _setAsWatchlisted;
    private readonly MediaItemType _mediaItemType;

    protected override string UriSuffix => _setAsWatchlisted ? "sync/watchlist" : "sync/watchlist/remove";

    public ToggleMediaItemWatchlistInfoQuery(string mediaItemId, bool setAsWatchlisted, MediaItemType mediaItemType)
    {
        _mediaItemId = mediaItemId;
        _setAsWatchlisted = setAsWatchlisted;
        _mediaItemType = mediaItemType;
    }

    protected override async Task<OperationResultBoolean> ExecuteRemoteAsync(CancellationToken cancellationToken)
    {
        ManageWatchlistInfoParameterDto dto;

        // Only one of the two arrays is filled, and every type other than Movie is treated as a
        // show.
        switch (_mediaItemType)
        {
            case MediaItemType.Show:
            default:
                dto = new ManageWatchlistInfoParameterDto { shows = new[] { new ItemWithIds(_mediaItemId) } };
                break;
            case MediaItemType.Movie:
                dto = new ManageWatchlistInfoParameterDto { movies = new[] { new ItemWithIds(_mediaItemId) } };
                break;
        }

        var response = await ExecutePostAsync<ToggleEpisodeWatchedInfoResponseDto, ManageWatchlistInfoParameterDto>(dto)
            .ConfigureAwait(false);

        using (await _DbQueryLock.LockAsync())
        {
            // This runs only after the POST has returned, so a failed request leaves the local
            // tables unchanged.
            await DbConnectionAsync.RunInTransactionAsync(con =>
            {
                if (_setAsWatchlisted)
                {
                    switch (_mediaItemType)
                    {
                        case MediaItemType.Show:
                        default:
                            // The local row is stamped with DateTime.UtcNow rather than with any
                            // time from the server response.
                            con.InsertOrReplace(new WatchListShowAssociation(_mediaItemId, DateTime.UtcNow));
                            break;
                        case MediaItemType.Movie:
                            con.InsertOrReplace(new WatchListMovieAssociation(_mediaItemId, null, DateTime.UtcNow));
                            break;
                    }
                    
                }
                else
                {
                    switch (_mediaItemType)
                    {
                        case MediaItemType.Show:
                        default:
                            con.Table<WatchListShowAssociation>().Delete(sA => sA.ShowId == _mediaItemId);
                            break;
                        case MediaItemType.Movie:
                            con.Table<WatchListMovieAssociation>().Delete(sA => sA.Id == _mediaItemId);
                            break;
                    }
                }

                // This runs for both directions and both media types, so every toggle discards all
                // stored items of that list.
                con.Table<UserListItem>().Delete(hI => hI.ListId == "FAKE_WATCHLIST_ID");
            }).ConfigureAwait(false);
        }

        switch (_mediaItemType)
        {
            case MediaItemType.Show:
            default:
                StandardQueryBase.ClearMemoryCacheForQueryType<GetWatchListShowsQuery>();
                break;
            case MediaItemType.Movie:
                StandardQueryBase.ClearMemoryCacheForQueryType<GetWatchListMoviesQuery>();
                break;
        }

        // Clears the cached items of that same list for user "me", pairing with the row deletion
        // above.
        new GetListItemsQuery("FAKE_WATCHLIST_ID", "me").ClearMemoryCacheForQuery();

        // The count rule is the same as for marking watched: a null count counts as 0, and the sum
        // must exceed 0.
        var results = _setAsWatchlisted ? response.added : response.deleted;

        return new OperationResultBoolean()
        {
            Result = (results.shows.GetValueOrDefault(0) +
                      results.movies.GetValueOrDefault(0)) > 0
        };
    }
}
