/*
 * Marks a single show or movie as watched or unwatched on the server through sync/history or
 * sync/history/remove. It then mirrors that change into the local SQLite tables and clears the
 * in-memory cache of the read query for that media type. The POST must complete before the local
 * tables are touched, so a failed request leaves them as they were. Success is reported when the
 * server's added or deleted counts for shows and movies sum to more than zero.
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

internal class ToggleMediaItemWatchedInfoQuery : StandardWriteQueryBase<OperationResultBoolean>
{
    private readonly string _mediaItemId;
    private readonly bool _setAsWatched;
    private readonly MediaItemType _mediaItemType;
    /// <summary>
    /// Stored in UTC, or null when no time was given, and used both in the request and in the local
    /// rows.
    /// </summary>
    private readonly DateTime? _when;

    protected override string UriSuffix => _setAsWatched ? "sync/history" : "sync/history/remove";

    public ToggleMediaItemWatchedInfoQuery(string mediaItemId, bool setAsWatched, MediaItemType mediaItemType, DateTime? when = null)
    {
        _mediaItemId = mediaItemId;
        _setAsWatched = setAsWatched;
        _mediaItemType = mediaItemType;
        _when = when?.ToUniversalTime();
    }

    protected override async Task<OperationResultBoolean> ExecuteRemoteAsync(CancellationToken cancellationToken)
    {
        ManagedWatchedInfoParameterDto dto;

        switch (_mediaItemType)
        {
            // Every type other than Movie is sent as a show. watched_at is set only when a time
            // was supplied; otherwise the item is posted without it.
            case MediaItemType.Show:
            default:
                dto = new ManagedWatchedInfoParameterDto { shows = new[] { new ItemWithIdsAndWatchedAt(_mediaItemId) } };
                if (_when.HasValue)
                    dto.shows[0].watched_at = _when;
                break;
            case MediaItemType.Movie:
                dto = new ManagedWatchedInfoParameterDto { movies = new[] { new ItemWithIdsAndWatchedAt(_mediaItemId) } };
                if (_when.HasValue)
                    dto.movies[0].watched_at = _when;
                break;
        }

        var response = await ExecutePostAsync<ToggleEpisodeWatchedInfoResponseDto, ManagedWatchedInfoParameterDto>(dto)
            .ConfigureAwait(false);

        await UpdateDbCacheAsync(_setAsWatched, _mediaItemType, _mediaItemId, _when);

        // Adding reads the added counts and removing reads the deleted counts. A missing count
        // becomes 0, so added.shows null with added.movies 1 gives 1 and a true result.
        var results = _setAsWatched ? response.added : response.deleted;

        return new OperationResultBoolean()
        {
            Result = (results.shows.GetValueOrDefault(0) +
                      results.movies.GetValueOrDefault(0)) > 0
        };
    }

    /// <summary>
    /// The lock is held over the whole transaction, so these table writes don't interleave with
    /// other code that takes the same lock. Clearing the memory cache happens after the lock is
    /// released.
    /// </summary>
    private static async Task UpdateDbCacheAsync(bool setAsWatched, MediaItemType mediaItemType, string mediaItemId, DateTime? when)
    {
        using (await _DbQueryLock.LockAsync())
        {
            await DbConnectionAsync.RunInTransactionAsync(con =>
            {
                if (!setAsWatched)
                {
                    switch (mediaItemType)
                    {
                        case MediaItemType.Show:
                        default:
                            // Unwatching a show removes its episode rows, its watched association
                            // and any ItemToSetAsSeenOrUnseen rows for that show id.
                            con.Table<WatchedShowEpisodeInfo>().Delete(epInfo => epInfo.ShowId == mediaItemId);
                            con.Table<WatchedShowAssociation>().Delete(assoc => assoc.ShowId == mediaItemId);
                            con.Table<ItemToSetAsSeenOrUnseen>().Delete(assoc => assoc.ShowId == mediaItemId);
                            break;
                        case MediaItemType.Movie:
                            con.Table<WatchedMovieAssociation>().Delete(assoc => assoc.Id == mediaItemId);
                            break;
                    }
                }
                else
                {
                    switch (mediaItemType)
                    {
                        case MediaItemType.Show:
                        default:
                            // The association is written with the given time, which may be null
                            // when none was supplied.
                            con.InsertOrReplace(new WatchedShowAssociation(mediaItemId, when));
                            break;
                        case MediaItemType.Movie:
                            // A movie marked as watched is also removed from the local movie
                            // watchlist table.
                            con.InsertOrReplace(new WatchedMovieAssociation(mediaItemId, null, when));
                            con.Table<WatchListMovieAssociation>().Delete(assoc => assoc.Id == mediaItemId);
                            break;
                    }
                }
            }).ConfigureAwait(false);
        }

        switch (mediaItemType)
        {
            case MediaItemType.Show:
            default:
                // Only the read query for the affected media type has its memory cache cleared.
                StandardQueryBase.ClearMemoryCacheForQueryType<GetWatchedShowEpisodesQuery>();
                break;
            case MediaItemType.Movie:
                StandardQueryBase.ClearMemoryCacheForQueryType<GetWatchedMoviesQuery>();
                break;
        }
    }
}
