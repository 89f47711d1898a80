/*
 * Fetches the liked lists and stores them as UserList rows with IsLikedList set. Those rows share
 * the UserList table with GetUserListsQuery, which owns the rows where that flag is false. Remote
 * results are filtered and numbered, the local read returns only liked rows, and saving replaces
 * the whole liked set in one transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using MIROVIA.DataAccess.Infra;
using MIROVIA.Domain;
using MIROVIA.Helpers;

namespace MIROVIA.DataAccess
{
    public class GetLikedListQuery : StandardQueryBase<List<UserList>>
    {
        protected override string UriSuffix => "users/likes/lists";

        /// <summary>
        /// Sent as the limit parameter, so one request asks for at most this many lists.
        /// </summary>
        public static int PageSize { get; } = 542;

        public GetLikedListQuery()
        {
            DisableWriteToPersistentCache = false;
            DisableEtagManagement = false;
            GetParameters.Add("limit", PageSize.ToString());
        }


        protected override async Task<List<UserList>> ExecuteRemoteAsync(CancellationToken cancellationToken)
        {
            var serverResponse = await ExecuteGetAsync<List<GetLikedList>>(cancellationToken)
                .ConfigureAwait(false);

            // Null is returned only when the server reports no change and ETag handling is on.
            if (IsNotModified && !DisableEtagManagement)
            {
                return null;
            }

            // Entries with no wrapper, no inner list or no name are dropped before numbering, so
            // the index counts only kept entries: for [A, unnamed, B], A gets 0 and B gets 1.
            var lists = serverResponse.Where(l => !string.IsNullOrEmpty(l?.list?.Name))
                .Select((dto, index) => dto.list.ToDomain(true, index))
                .ToList();

            return lists;
        }

        protected override async Task<List<UserList>> ExecuteLocalAsync()
        {
            var cacheLists = await DbConnectionAsync.Table<UserList>()
                .Where(l => l.IsLikedList)
                .ToListAsync().ConfigureAwait(false);

            cacheLists = cacheLists.Where(l => !string.IsNullOrEmpty(l.Name)).ToList();

            // An empty cache gives null, not an empty list.
            return cacheLists.Any() ? cacheLists : null;
        }

        protected override async Task SaveLocalAsync(List<UserList> toSave)
        {
            await DbConnectionAsync.RunInTransactionAsync(conn =>
            {
                // All liked rows are deleted first so the stored set matches the new response;
                // rows with IsLikedList false are left alone.
                conn.Table<UserList>().Delete(u => u.IsLikedList);
                foreach (var userList in toSave)
                {
                    conn.InsertOrReplace(userList);
                }
            }).ConfigureAwait(false);
        }

        internal class GetLikedList
        {
            public UserListDto list { get; set; }
        }
    }
}
