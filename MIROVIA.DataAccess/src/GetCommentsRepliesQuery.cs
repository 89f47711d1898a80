/*
 * Fetches one page of replies to a comment, always from the network, with persistent caching and
 * ETags off. It also holds the sort enum to path mapping used by the show and movie comment
 * queries. Replies get the text cleanup and descending Index but no spoiler detection.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using MIROVIA.DataAccess.Infra;
using MIROVIA.Domain.Enums;

namespace MIROVIA.DataAccess
{
    public class GetCommentsRepliesQuery : StandardQueryBase<CommentsResultPage>
    {
        /// <summary>
        /// Used both as the limit parameter and in the Index formula.
        /// </summary>
        public static int PageSize { get; } = 100;

        private readonly string _commentId;
        private readonly int _page;

        protected override string UriSuffix => $"/comments/{_commentId}/replies";

        public GetCommentsRepliesQuery(string commentId, int page = 1)
        {
            _commentId = commentId;
            DisableWriteToPersistentCache = true;
            DisableReadFromPersistentCache = true;
            DisableEtagManagement = true;
            NeedAConnectedUser = false;
            // A new random value per instance makes each request's query string unique.
            GetParameters.Add("ignore", Guid.NewGuid().ToString("N"));
            GetParameters.Add("page", page.ToString());
            _page = page;
            GetParameters.Add("limit", PageSize.ToString());
            GetParameters.Add("extended", "images");
        }

        /// <summary>
        /// Newest, Oldest and Likes map to their own segment; Replies and any other value fall to
        /// "replies".
        /// </summary>
        internal static string ComputeSortingSegmentFromEnum(CommentsSorting sorting)
        {
            switch (sorting)
            {
                case CommentsSorting.Newest:
                    return "newest";
                case CommentsSorting.Oldest:
                    return "oldest";
                case CommentsSorting.Likes:
                    return "likes";
                case CommentsSorting.Replies:
                default:
                    return "replies";
            }
        }

        protected override async Task<CommentsResultPage> ExecuteRemoteAsync(CancellationToken cancellationToken)
        {
            var resultPage = await ExecuteGetAsync<CommentsResultPage>(cancellationToken).ConfigureAwait(false);
            for (var i = 0; i < resultPage.Count; i++)
            {
                var comment = resultPage[i];
                if (comment.Text != null)
                {
                    // Removes that exact phrase wherever it appears, then trims.
                    comment.Text = comment.Text.Replace("(via TV Blaze for WP)", string.Empty).Trim();
                }
                // With 230 total, page 2, i 5: 230 - (5 + 100) = 125.
                comment.Index = resultPage.PaginationInfo.TotalNumberOfItems - (i + (_page - 1) * PageSize);
            }
            return resultPage;
        }

        /// <summary>
        /// Always null, so no local result is ever read.
        /// </summary>
        protected override Task<CommentsResultPage> ExecuteLocalAsync()
        {
            return Task.FromResult<CommentsResultPage>(null);
        }

        protected override Task SaveLocalAsync(CommentsResultPage localResult)
        {
            return TaskFromResulTrueCache;
        }
    }
}
