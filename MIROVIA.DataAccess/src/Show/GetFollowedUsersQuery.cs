/*
 * Fetches the users the current user follows from the "users/me/following" endpoint and turns each
 * response entry into a Friend. Cached friends are read from the local Friend table and saved back
 * into it. The base query class supplies the URI, GET parameters and ETag state that these
 * overrides read.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MIROVIA.DataAccess.Infra;
using MIROVIA.Domain;

namespace MIROVIA.DataAccess.Show
{
    public class GetFollowedUsersQuery : StandardQueryBase<System.Collections.Generic.List<Friend>>
    {
        protected override string UriSuffix => "users/me/following";

        protected override async Task<System.Collections.Generic.List<Friend>> ExecuteRemoteAsync(CancellationToken cancellationToken)
        {
            var response = await ExecuteGetAsync<FollowedUsersResponse[]>(cancellationToken).ConfigureAwait(false);
            // With ETag handling on and a not-modified response, null is returned instead of
            // mapping the response.
            if (IsNotModified && !DisableEtagManagement)
                return null;
            return response.Select(f => f.ToFriend()).ToList();
        }

        public GetFollowedUsersQuery(): base()
        {
            // Requests extended user data; ToFriend reads the name and avatar image from it.
            GetParameters.Add("extended", "full");
        }

        protected override async Task<System.Collections.Generic.List<Friend>> ExecuteLocalAsync()
        {
            var toReturn = await DbConnectionAsync.Table<Friend>().ToListAsync();
            // An empty table yields null rather than an empty list.
            return toReturn.Any() ? toReturn : null;
        }

        /// <summary>
        /// Each friend is inserted or replaced by key inside one transaction. Rows for users absent
        /// from toSave are not deleted.
        /// </summary>
        protected override async Task SaveLocalAsync(System.Collections.Generic.List<Friend> toSave) => await DbConnectionAsync.RunInTransactionAsync(c =>
                                                                                                            {
                                                                                                                foreach (var friend in toSave)
                                                                                                                {
                                                                                                                    c.InsertOrReplace(friend);
                                                                                                                }
                                                                                                            }).ConfigureAwait(false);
    }

    /// <summary>
    /// One followed-user entry as deserialized from the response; followed_at is not carried into
    /// Friend.
    /// </summary>
    public class FollowedUsersResponse
    {
        public System.DateTime followed_at { get; set; }
        public FollowedUser user { get; set; }

        internal Friend ToFriend()
        {
            // The null-conditional chain gives null fields instead of throwing: a user with no
            // images yields a Friend with a username and name but a null AvatarImage.
            return new Friend() {Username = user?.username, AvatarImage = user?.images?.avatar?.full, Name = user?.name};
        }

        /// <summary>
        /// Nested types mirror the response shape user.images.avatar.full.
        /// </summary>
        public class FollowedUser
        {
            public string username { get; set; }
            public string name { get; set; }
            public Images images { get; set; }
        }

        public class Images
        {
            public Avatar avatar { get; set; }
        }

        public class Avatar
        {
            public string full { get; set; }
        }
    }
}
