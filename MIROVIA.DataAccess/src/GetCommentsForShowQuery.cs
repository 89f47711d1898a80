/*
 * Fetches one page of a show's comments from the network, with persistent caching and ETags
 * disabled; the episode query inherits all of this. The constructor builds the query string and
 * sort segment. ExecuteRemoteAsync turns emoji shortnames into Unicode, numbers the comments in
 * descending order, marks spoilers and then may correct the total count for a short first page.
 * The local hooks store and return nothing.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using MIROVIA.DataAccess.Infra;
using MIROVIA.Domain.Enums;

namespace MIROVIA.DataAccess
{
    public class GetCommentsForShowQuery : StandardQueryBase<CommentsResultPage>
    {
        /// <summary>
        /// Used both as the limit parameter and in the Index arithmetic.
        /// </summary>
        public static int PageSize { get; } = 50;

        /// <summary>
        /// Protected so the episode query can build its own URL from them.
        /// </summary>
        protected readonly string _showId;
        protected readonly string _sortingAsString;
        private readonly int _page;

        protected override string UriSuffix => $"/shows/{_showId}/comments/{_sortingAsString}";

        public GetCommentsForShowQuery(string showId, CommentsSorting sorting, int page = 1)
        {
            _showId = showId;
            _sortingAsString = GetCommentsRepliesQuery.ComputeSortingSegmentFromEnum(sorting);
            DisableWriteToPersistentCache = true;
            DisableReadFromPersistentCache = true;
            DisableEtagManagement = true;
            NeedAConnectedUser = false;
            GetParameters.Add("page", page.ToString());
            _page = page;
            GetParameters.Add("limit", PageSize.ToString());
            // A new random value per instance makes each request's query string unique.
            GetParameters.Add("ignore", Guid.NewGuid().ToString("N"));
            GetParameters.Add("extended", "images");
        }

        protected override async Task<CommentsResultPage> ExecuteRemoteAsync(CancellationToken cancellationToken)
        {
            var resultPage = await ExecuteGetAsync<CommentsResultPage>(cancellationToken).ConfigureAwait(false);
            for (var i = 0; i < resultPage.Count; i++)
            {
                var comment = resultPage[i];
                if (comment.Text != null)
                {
                    // Converts emoji shortnames in the text to Unicode characters.
                    comment.Text = EmojiOne.EmojiOne.ShortnameToUnicode(comment.Text, false);
                }
                // With 75 total, page 2, i 3: 75 - (3 + 50) = 22.
                comment.Index = resultPage.PaginationInfo.TotalNumberOfItems - (i + (_page - 1) * PageSize);
                comment.Spoiler = comment.Spoiler || comment.Text?.IndexOf("[spoiler]", StringComparison.OrdinalIgnoreCase) >= 0;
            }

            // If the first page alone could hold more items than the reported total, the page's
            // actual count is used instead. For example, a reported total of 8 with 50 per page
            // and 6 items returned gives 6. Indexes above were already computed from the server's
            // total.
            if (resultPage.PaginationInfo.Page == 1 && resultPage.PaginationInfo.ItemByPage > resultPage.PaginationInfo.TotalNumberOfItems)
            {
                resultPage.PaginationInfo.TotalNumberOfItems = resultPage.Count;
            }

            return resultPage;
        }

        /// <summary>
        /// Always null, so the query never serves a local result.
        /// </summary>
        protected override Task<CommentsResultPage> ExecuteLocalAsync()
        {
            return Task.FromResult<CommentsResultPage>(null);
        }

        /// <summary>
        /// Stores nothing; it only returns the base's TaskFromResulTrueCache.
        /// </summary>
        protected override Task SaveLocalAsync(CommentsResultPage localResult)
        {
            return TaskFromResulTrueCache;
        }
    }
}
