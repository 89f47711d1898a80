/*
 * Fetches the user's own lists from users/me/lists and keeps them as UserList rows with
 * IsLikedList false. GetLikedListQuery owns the other rows of the same table, the ones flagged as
 * liked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using MIROVIA.DataAccess.Infra;
using MIROVIA.Domain;

namespace MIROVIA.DataAccess
{
    public class GetUserListsQuery : StandardQueryBase<List<UserList>>
    {
        protected override string UriSuffix => "users/me/lists";

        public GetUserListsQuery()
        {
            DisableWriteToPersistentCache = false;
            DisableEtagManagement = false;
        }

        protected override async Task<List<UserList>> ExecuteRemoteAsync(CancellationToken cancellationToken)
        {
            var serverResponse = await ExecuteGetAsync<List<UserListDto>>(cancellationToken).ConfigureAwait(false);
            if (IsNotModified && !DisableEtagManagement)
            {
                return null;
            }

            var lists = serverResponse.Where(l => !string.IsNullOrEmpty(l.Name))
                .Select((dto, index) => dto.ToDomain(false, index))
                .ToList();

            return lists;
        }

        protected override async Task<List<UserList>> ExecuteLocalAsync()
        {
            var cacheLists = await DbConnectionAsync.Table<UserList>()
                .Where(l => false == l.IsLikedList)
                .ToListAsync().ConfigureAwait(false);

            cacheLists = cacheLists.Where(l => !string.IsNullOrEmpty(l.Name)).ToList();

            // An empty cache gives null, not an empty list.
            return cacheLists.Any() ? cacheLists : null;
        }

        protected override async Task SaveLocalAsync(List<UserList> toSave)
        {
            await DbConnectionAsync.RunInTransactionAsync(conn =>
            {
                // Only rows that are not liked are cleared before the inserts, so saving here
                // leaves liked lists in place.
                conn.Table<UserList>().Delete(u => u.IsLikedList == false);
                foreach (var userList in toSave)
                {
                    conn.InsertOrReplace(userList);
                }
            }).ConfigureAwait(false);
        }
    }
}
