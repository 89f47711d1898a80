/*
 * Loads the items of one list, or of the watchlist or recommendations when the constructor gets
 * one of two sentinel IDs. The constructor rewrites the IDs and sets the flags that UriSuffix uses
 * to pick the endpoint. The remote call turns each show or movie container into a UserListItem.
 * The local read and the save both use rows whose ListId equals the stored list ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Newtonsoft.Json;

using MIROVIA.DataAccess.Checkin;
using MIROVIA.DataAccess.Infra;
using MIROVIA.Domain;
using MIROVIA.Helpers;

namespace MIROVIA.DataAccess
{
    public class GetListItemsQuery : StandardQueryBase<List<UserListItem>>
    {
        private readonly string _listId;
        private readonly string _userId;
        private readonly bool _isRecommendations;
        private readonly bool _isWatchlist;

        protected override string UriSuffix
        {
            get
            {
                // Recommendations is checked before watchlist; otherwise the path comes from the
                // stored IDs, e.g. user "a-b" and list "42" give users/a-b/lists/42/items.
                if (_isRecommendations)
                    return "users/me/recommendations";

                if (_isWatchlist)
                    return "users/me/watchlist";

                var uri = $"users/{_userId}/lists/{_listId}/items";

                return uri;
            }
        }

        public static int PageSize { get; } = 542;

        public GetListItemsQuery(string listId, string userId)
        {
            // Sentinel IDs are replaced here, so _listId becomes "watchlist" or "recommendations"
            // and cached rows are keyed by that value, not by the sentinel.
            if ("FAKE_WATCHLIST_ID" == listId)
            {
                userId = "me";
                listId = "watchlist";
                _isWatchlist = true;
            }

            if ("FAKE_RECOMMENDATIONS_ID" == listId)
            {
                userId = "me";
                listId = "recommendations";
                _isRecommendations = true;
            }


            _listId = listId;
            // Spaces become hyphens, e.g. "a b" becomes "a-b"; a null user ID stays null.
            _userId = userId?.Replace(" ", "-");

            GetParameters.Add("extended", "full");
            GetParameters.Add("limit", PageSize.ToString());

            DisableEtagManagement = true;
            DumpAnswer = true;
        }


        protected override async Task<List<UserListItem>> ExecuteRemoteAsync(CancellationToken cancellationToken)
        {
            var serverResponse = await ExecuteGetAsync<UserListItemDtoContainer[]>(cancellationToken).ConfigureAwait(false);
            if (IsNotModified && !DisableEtagManagement)
            {
                return null;
            }

            // A container with a show is mapped as a show even if a movie is also set. A missing
            // rank becomes 0, and containers with neither are dropped. Distinct with the item
            // comparer keeps the first of any duplicates.
            List<UserListItem> items = serverResponse.Select(dto =>
                {
                    if (null != dto.show)
                    {
                        return dto.show.ToUserListItemDto(_listId, dto.rank ?? 0);
                    }
                    else if (null != dto.movie)
                    {
                        return dto.movie.ToUserListItem(_listId, dto.rank ?? 0);
                    }
                    return null;
                })
                .Where(t => null != t)
                .Distinct(UserListItemEqualityComparer.Instance)
                .ToList();

            return items;
        }

        protected override async Task<List<UserListItem>> ExecuteLocalAsync()
        {
            // Rows are read in Rank order; an empty result gives null.
            var cacheLists = await DbConnectionAsync.Table<UserListItem>()
                .Where(ula => ula.ListId == _listId)
                .OrderBy(uli => uli.Rank)
                .ToListAsync().ConfigureAwait(false);

            return cacheLists.Any() ? cacheLists : null;
        }

        protected override async Task SaveLocalAsync(List<UserListItem> toSave)
        {
            await DbConnectionAsync.RunInTransactionAsync(conn =>
            {
                // All earlier rows for this list are removed before the insert, so the cache holds
                // exactly the new items.
                conn.Table<UserListItem>().Delete(hI => hI.ListId == _listId);
                // The false argument stops InsertAll from opening its own transaction, since this
                // already runs inside the one above.
                conn.InsertAll(toSave, false);
            }).ConfigureAwait(false);
        }
    }

    public class UserListItemDtoContainer
    {
        public int? rank { get; set; }

        [JsonProperty("show")]
        public GetShowInfoResponseDto show { get; set; }

        [JsonProperty("movie")]
        public TraktMovie movie { get; set; }

        public DateTime? listed_at { get; set; }
    }
}
