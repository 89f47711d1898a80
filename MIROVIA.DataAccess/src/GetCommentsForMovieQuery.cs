/*
 * Fetches one page of a movie's comments, always from the network, with persistent caching and
 * ETags turned off. The constructor fills the query string (page, limit, a random ignore value,
 * extended images) and works out the sort path segment. After the download, ExecuteRemoteAsync
 * cleans each comment's text, numbers the comments in descending order and marks spoilers. The
 * local read and save hooks do nothing, so nothing is stored on disk.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using MIROVIA.DataAccess.Infra;
using MIROVIA.Domain.Enums;

namespace MIROVIA.DataAccess
{
    public class GetCommentsForMovieQuery : StandardQueryBase<CommentsResultPage>
    {
        /// <summary>
        /// Sent as the limit and also used in the Index formula, so both must stay in step.
        /// </summary>
        public static int PageSize { get; } = 50;

        protected readonly string _movieId;
        protected readonly string _sortingAsString;
        private readonly int _page;

        protected override string UriSuffix => $"/movies/{_movieId}/comments/{_sortingAsString}";

        public GetCommentsForMovieQuery(string movieId, CommentsSorting sorting, int page = 1)
        {
            _movieId = movieId;
            // Shares the enum-to-path mapping with the replies query; unknown values become
            // "replies".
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
                
                if(comment.Text != null)
                {
                    // Removes that exact phrase wherever it appears, then trims the whitespace
                    // left behind.
                    comment.Text = comment.Text.Replace("(via TV Blaze for WP)", string.Empty).Trim();
                }
                
                // Numbers comments downward across pages. With 120 total, page 2, i 0: 120 - (0 +
                // 50) = 70; page 3, i 19: 120 - (19 + 100) = 1.
                comment.Index = resultPage.PaginationInfo.TotalNumberOfItems - (i + (_page - 1) * PageSize);
                // A comment stays a spoiler if the server flagged it, or becomes one if its text
                // contains "[spoiler]" in any case; null text leaves the flag unchanged, since the
                // lifted comparison is false.
                comment.Spoiler = comment.Spoiler || comment.Text?.IndexOf("[spoiler]", StringComparison.OrdinalIgnoreCase) >= 0;
            }
            return resultPage;
        }

        /// <summary>
        /// Always null, so there is never a local result to read.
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
