/*
 * Deletes a user list on the server, then removes its row from the local UserList table inside a
 * transaction and clears cached GetUserListsQuery results. The server call comes first, so if it
 * throws, local data is left untouched.
 */
using System.Threading;
using System.Threading.Tasks;
using SQLite;
using System.Threading.Tasks;
using MIROVIA.DataAccess.Infra;

using SQLite;
using MIROVIA.Domain;

namespace MIROVIA.DataAccess
{
	public class DeleteUserListQuery : StandardWriteQueryBase<OperationResultBoolean>
	{
		private readonly string _listId;

		/// <inheritdoc />
		protected override string UriSuffix => $"users/me/lists/{_listId}";

		public DeleteUserListQuery(string listId)
		{
			_listId = listId;
		}

		/// <inheritdoc />
		protected override async Task<OperationResultBoolean> ExecuteRemoteAsync(CancellationToken cancellationToken)
		{
			await ExecuteDeleteAsync(cancellationToken).ConfigureAwait(false);

			using (await _DbQueryLock.LockAsync().ConfigureAwait(false))
			{
				await DbConnectionAsync.RunInTransactionAsync(DeleteListInDbIfExist).ConfigureAwait(false);
			}

			ClearMemoryCacheForQueryType<GetUserListsQuery>();
			// True is returned only after the remote delete, the local delete and the cache clear
			// have all finished.
			return OperationResultBoolean.True;
		}

		/// <summary>
		/// Deleting by Id removes nothing when no such row exists, so lists that were never stored
		/// locally are handled too.
		/// </summary>
		private void DeleteListInDbIfExist(SQLiteConnection sqLiteConnection)
		{
			sqLiteConnection.Table<UserList>().Delete(l => l.Id == _listId);
		}
	}
}
