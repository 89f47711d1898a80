/*
 * Adds one movie or show to a user's list with a POST to that list's items endpoint. Once the POST
 * returns, it reloads the list's items with caching turned off and returns the POST result
 * unchanged. The request body is chosen from the media type, and the list owner's username is used
 * only for the reload.
 */
using System.Threading;
using System.Threading.Tasks;
using MIROVIA.DataAccess.Infra;
using MIROVIA.Domain;
using MIROVIA.Domain.Enums;

namespace MIROVIA.DataAccess
{
	public class AddMediaItemToAListQuery : StandardWriteQueryBase<OperationResultBoolean>
	{
		private readonly string _listId;
		private readonly string _mediaItemId;
		private readonly string _listOwnerUsername;
		private readonly MediaItemType _mediaItemType;

		/// <inheritdoc />
		protected override string UriSuffix => $"/users/me/lists/{_listId}/items";

		public AddMediaItemToAListQuery(string listId, string mediaItemId, string listOwnerUsername, MediaItemType mediaItemType)
		{
			_listId = listId;
			_mediaItemId = mediaItemId;
			_listOwnerUsername = listOwnerUsername;
			_mediaItemType = mediaItemType;
		}

		protected override async Task<OperationResultBoolean> ExecuteRemoteAsync(CancellationToken cancellationToken)
		{
			// Only Movie goes into the movies array; every other MediaItemType is sent in the
			// shows array.
			var addParam = _mediaItemType == MediaItemType.Movie
				? new ManageCollectedInfoParameterDto
				{
					movies = new[] { new ItemWithIds { ids = new Ids { trakt = _mediaItemId } } }
				}
				: new ManageCollectedInfoParameterDto
				{
					shows = new[] { new ItemWithIds { ids = new Ids { trakt = _mediaItemId } } }
				};

			OperationResultBoolean result = await this.ExecutePostAsync<OperationResultBoolean, ManageCollectedInfoParameterDto>(addParam, false).ConfigureAwait(false);

			// refrsh list items
			GetListItemsQuery getListItemsQuery = new GetListItemsQuery(_listId, _listOwnerUsername) { DisableReadFromCache = true, DisableEtagManagement = true };
			// Clearing the memory cache entry first means no earlier in-memory result for this
			// list is returned.
			getListItemsQuery.ClearMemoryCacheForQuery();
			// The reload's return value is discarded, and only this call receives the cancellation
			// token; the POST above is not given it.
			await getListItemsQuery.ExecuteAsync(cancellationToken).ConfigureAwait(false);
			return result;
		}
	}
}
