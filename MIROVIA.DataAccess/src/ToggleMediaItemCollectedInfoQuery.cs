/*
 * Adds or removes one movie or show in the user's collection on the server, then mirrors that
 * change in the local collection tables. It also clears the memory cache of the matching list
 * query. The add or remove endpoint comes from _setAsCollected, and the id is sent under movies or
 * shows. The result is true when the server's added or deleted counts are above zero.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using MIROVIA.Domain.Enums;
using MIROVIA.DataAccess.Infra;
using MIROVIA.DataAccess.Models;
using MIROVIA.DataAccess;
using MIROVIA.Domain;

namespace MIROVIA.DataAccess
{
    /// <summary>
    /// The sync body; this query fills exactly one of movies or shows and never sets episodes.
    /// </summary>
    internal class ManageCollectedInfoParameterDto
    {
        public ItemWithIds[] shows { get; set; }
        public ItemWithIds[] episodes { get; set; }
        public ItemWithIds[] movies { get; set; }
    }

    public class ToggleMediaItemCollectedInfoQuery : StandardWriteQueryBase<OperationResultBoolean>
    {
        private readonly string _mediaItemId;
        private readonly bool _setAsCollected;
        private readonly MediaItemType _mediaItemType;

        protected override string UriSuffix
        {
            // Both directions use POST and differ only by path.
            get { return _setAsCollected ? "sync/collection" : "sync/collection/remove"; }
        }

        public ToggleMediaItemCollectedInfoQuery(string mediaItemId, bool setAsCollected, MediaItemType mediaItemType)
        {
            _mediaItemId = mediaItemId;
            _setAsCollected = setAsCollected;
            _mediaItemType = mediaItemType;
        }

        protected override async Task<OperationResultBoolean> ExecuteRemoteAsync(CancellationToken cancellationToken)
        {
            // Any type other than Movie is sent as a show.
            var parameters = _mediaItemType == MediaItemType.Movie ?
                    new ManageCollectedInfoParameterDto { movies = new[] { new ItemWithIds(_mediaItemId) } } :
                    new ManageCollectedInfoParameterDto { shows = new[] { new ItemWithIds(_mediaItemId) } };

            // The response type is shared with the episode-watched toggle; its added and deleted
            // counts are read at the end.
            var response = await ExecutePostAsync<ToggleEpisodeWatchedInfoResponseDto, ManageCollectedInfoParameterDto>(parameters, false).ConfigureAwait(false);

            // Manage offline interactions
            using (await _DbQueryLock.LockAsync())
            {
                await DbConnectionAsync.RunInTransactionAsync(con =>
                {
                    if (_setAsCollected)
                    {
                        switch (_mediaItemType)
                        {
                            case MediaItemType.Movie:
                                // A movie row gets no last-updated time and the current UTC time
                                // as the collected time.
                                con.InsertOrReplace(new CollectedMovieAssociation(_mediaItemId, default(DateTime?), DateTime.UtcNow));
                                break;
                            default:
                                con.InsertOrReplace(new CollectedShowAssociation(_mediaItemId, DateTime.UtcNow));
                                break;
                        }
                    }
                    else
                    {
                        switch (_mediaItemType)
                        {
                            case MediaItemType.Movie:
                                // Movie rows are matched on Id, while show rows are matched on
                                // ShowId.
                                con.Table<CollectedMovieAssociation>().Delete(sA => sA.Id == _mediaItemId);
                                break;
                            default:
                                con.Table<CollectedShowAssociation>().Delete(sA => sA.ShowId == _mediaItemId);
                                break;
                        }
                    }
                }).ConfigureAwait(false);
            }
            // Only the list query for the same media type has its memory cache cleared.
            switch (_mediaItemType)
            {
                case MediaItemType.Movie:
                    ClearMemoryCacheForQueryType<GetCollectedMoviesQuery>();
                    
                    break;
                default:
                    ClearMemoryCacheForQueryType<GetCollectedShowsQuery>();
                    break;
            }

            // The count set follows the direction. For example, an add whose reply has
            // added.movies equal to 1 and shows null gives 0 + 1 > 0, which is true. Zero for both
            // gives false.
            var dto = _setAsCollected ? response.added : response.deleted;
            return new OperationResultBoolean { Result = (dto.shows ?? 0) + (dto.movies ?? 0) > 0 };
        }
    }
}
