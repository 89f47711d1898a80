/*
 * Removes one show or movie from a user list. It posts the item's trakt id to the list's remove
 * endpoint, deletes the matching local UserListItem rows under the shared DB lock, and clears the
 * in-memory cache of GetListItemsQuery. The server response is returned unchanged.
 */
using System.Threading;
using System.Threading.Tasks;
using MIROVIA.DataAccess.Infra;
using MIROVIA.Domain;
using MIROVIA.Domain.Enums;

namespace MIROVIA.DataAccess
{
    public class RemoveMediaItemFromAListQuery : StandardWriteQueryBase<OperationResultBoolean>
    {
        private readonly string _listId;
        private readonly string _showId;
        private readonly MediaItemType _mediaItemType;

        /// <summary>
        /// The list id passed to the constructor goes straight into the URL path.
        /// </summary>
        protected override string UriSuffix => $"/users/me/lists/{_listId}/items/remove";

        public RemoveMediaItemFromAListQuery(string listId, string showId, MediaItemType mediaItemType)
        {
            _listId = listId;
            _showId = showId;
            _mediaItemType = mediaItemType;
        }

        protected override async Task<OperationResultBoolean> ExecuteRemoteAsync(CancellationToken cancellationToken)
        {
            var parameters = new ManageCollectedInfoParameterDto();

            // Only Show and Movie fill the payload; any other MediaItemType posts parameters with
            // neither array set.
            switch (_mediaItemType)
            {
                case MediaItemType.Show:
                    parameters.shows = new []{new ItemWithIds {ids = new Ids {trakt = _showId}}};
                    break;
                case MediaItemType.Movie:
                    parameters.movies = new [] { new ItemWithIds { ids = new Ids { trakt = _showId } } };
                    break;
            }

            var response = await ExecutePostAsync<OperationResultBoolean, ManageCollectedInfoParameterDto>(parameters, false).ConfigureAwait(false);
            // Builds the local row key from the list id and item id with the same ComputeId used
            // for UserListItem ids.
            var targetId = UserListItem.ComputeId(_listId, _showId);

            // Holding _DbQueryLock keeps the query-and-delete sequence from interleaving with
            // other code that takes the same lock.
            using (await _DbQueryLock.LockAsync().ConfigureAwait(false))
            {
                var userListItems = await DbConnectionAsync
                    .Table<UserListItem>()
                    .Where(ula => ula.Id == targetId)
                    .ToListAsync().ConfigureAwait(false);

                foreach (var userListItem in userListItems)
                {
                    await DbConnectionAsync.DeleteAsync(userListItem).ConfigureAwait(false);
                }
            }

            // Without this, a later list-items read could still serve the removed item from
            // memory.
            ClearMemoryCacheForQueryType<GetListItemsQuery>();

            return response;
        }
    }
}
