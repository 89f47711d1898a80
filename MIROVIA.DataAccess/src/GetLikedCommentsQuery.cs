/*
 * Fetches the current user's liked comments from the remote endpoint and keeps a copy in the local
 * database. Each remote item nests the id inside a comment object, which the two internal classes
 * model, and each kept item becomes a LikedComment with only that id. A null remote result means
 * the server reported no change, while an empty list means there were no likes. Saving replaces
 * the whole local table.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using SQLite;
using MIROVIA.DataAccess.Infra;
using MIROVIA.Domain;

namespace MIROVIA.DataAccess
{
    internal class GetLikedItem
    {
        public CommentLikedItemIdOny comment { get; set; }
    }

    internal class CommentLikedItemIdOny
    {
        public string Id { get; set; }
    }

    public class GetLikedCommentsQuery : StandardQueryBase<List<LikedComment>>
    {
        protected override string UriSuffix => "users/likes/comments";

        public GetLikedCommentsQuery()
        {
            // Asks for the first page only, with a limit of 1000 items.
            GetParameters.Add("page", "0");
            GetParameters.Add("limit", "1000");
        }

        protected override async Task<List<LikedComment>> ExecuteRemoteAsync(CancellationToken cancellationToken)
        {
            List<GetLikedItem> response = await ExecuteGetAsync<List<GetLikedItem>>(cancellationToken).ConfigureAwait(false);

            if (IsNotModified && !DisableEtagManagement)
            {
                // you have already latest data in local DB
                return null;
            }

            // A null body yields an empty list, not null, so it is not mistaken for the
            // not-modified case above.
            if (response == null)
                return new List<LikedComment>();

            // Entries that are null or have a null comment are dropped; the rest keep the server's
            // order.
            return response
                .Where(w => w?.comment != null)
                .Select(wA =>
                {
                    var commentData = new LikedComment
                    {
                        Id = wA.comment.Id
                    };

                    return commentData;
                })
                .ToList(); ;
        }

        protected override async Task<List<LikedComment>> ExecuteLocalAsync()
        {
            var serverRating = await DbConnectionAsync.Table<LikedComment>().ToListAsync().ConfigureAwait(false);

            // Returns null instead of an empty list when the table has no rows.
            return serverRating.Any()
                ? serverRating
                : null;
        }

        protected override async Task SaveLocalAsync(List<LikedComment> toSave)
        {
            // The delete and insert run in one transaction, so if the insert throws, the rollback
            // keeps the previous rows.
            await DbConnectionAsync.RunInTransactionAsync(
                (SQLiteConnection conn) =>
                {
                    conn.DeleteAll<LikedComment>();
                    conn.InsertAll(toSave);
                }).ConfigureAwait(false);
        }
    }
}
