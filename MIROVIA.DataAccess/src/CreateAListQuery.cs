/*
 * Creates a user list with a POST, or updates an existing one with a PUT when built through the
 * protected constructor with an id. It then mirrors the returned list into the local UserList
 * table and clears cached GetUserListsQuery results. Create and update send the same name and
 * description body; whether an id was given picks both the verb and the URI.
 */
using System.Threading;
using System.Threading.Tasks;
using SQLite;
using MIROVIA.AsyncHelpers;
using MIROVIA.DataAccess.Infra;
using MIROVIA.Domain;

namespace MIROVIA.DataAccess
{
	public class CreateAListQuery : StandardWriteQueryBase<UserList>
	{
		private readonly string _name;
		private readonly string _description;
		private string Id { get; }
		private bool IsForUpdate { get; }

		/// <summary>
		/// For an update with id "42" the suffix is "/users/me/lists/42"; for a create it stays
		/// "/users/me/lists".
		/// </summary>
		protected override string UriSuffix => $"/users/me/lists{(IsForUpdate ? "/" + Id : "")}";

		public CreateAListQuery(string name, string description) : this(null, name, description)
		{
		}

		protected CreateAListQuery(string id, string name, string description)
		{
			Id = id;
			// A null id means create; any non-null id means update.
			IsForUpdate = id != null;
			_name = name;
			_description = description;
		}

		/// <inheritdoc />
		protected override async Task<UserList> ExecuteRemoteAsync(CancellationToken cancellationToken)
		{
			CreateAListParameter body = new CreateAListParameter
			{
				name = _name,
				description = _description,
			};

			UserList domain;
			if (IsForUpdate)
			{
				UserListDto listDto = await this.ExecutePutAsync<UserListDto, CreateAListParameter>(body, false).ConfigureAwait(false);
				domain = listDto.ToDomain(false, 0);

				// The delete and the insert share one lock scope, so other code taking this lock
				// cannot run between removing the old row and inserting the new one.
				using (await _DbQueryLock.LockAsync().ConfigureAwait(false))
				{
					// The old row is removed by the original Id, so the replacement is stored even
					// if the returned list carries a different Id.
					await DbConnectionAsync.Table<UserList>().DeleteAsync(ul => ul.Id == Id).ConfigureAwait(false);
					await DbConnectionAsync.InsertAsync(domain).ConfigureAwait(false);
				}
			}
			else
			{
				UserListDto listDto = await this.ExecutePostAsync<UserListDto, CreateAListParameter>(body, false).ConfigureAwait(false);
				domain = listDto.ToDomain(false, 0);
				using (await _DbQueryLock.LockAsync().ConfigureAwait(false))
				{
					await DbConnectionAsync.InsertAsync(domain).ConfigureAwait(false);
				}
			}

			// This runs after the database write, so the next lists query cannot reuse a cached
			// result from before the change.
			ClearMemoryCacheForQueryType<GetUserListsQuery>();

			return domain;
		}
	}

	/// <summary>
	/// Body sent for both create and update.
	/// </summary>
	public class CreateAListParameter
	{
		public string name { get; set; }
		public string description { get; set; }
	}
}
