/*
 * Deletes one comment by id through the base write query's delete call, then clears the in-memory
 * caches for show comment lists and reply lists. A 401 from the server is reported as
 * NotFoundException instead of the base handling.
 */
using System.Threading;
using System.Threading.Tasks;
using MIROVIA.DataAccess.Infra;

namespace MIROVIA.DataAccess
{
    public class DeleteCommentToShowQuery : StandardWriteQueryBase<OperationResult>
    {
        private readonly string _commentId;

        public DeleteCommentToShowQuery(string commentId)
        {
            _commentId = commentId;
        }

        protected override string UriSuffix => $"comments/{_commentId}";

        protected override void ManageNonSuccessStatusCode(System.Net.Http.HttpResponseMessage httpResponse, string content, string url, string parameters = "")
        {
            // A 401 on delete is surfaced as not-found; other statuses go to the base handler.
            if (httpResponse.StatusCode == System.Net.HttpStatusCode.Unauthorized)
            {
                throw new NotFoundException();
            }

            base.ManageNonSuccessStatusCode(httpResponse, content, url, parameters);
        }

        protected override async Task<OperationResult> ExecuteRemoteAsync(CancellationToken cancellationToken)
        {
            await ExecuteDeleteAsync(cancellationToken).ConfigureAwait(false);

            // These caches are cleared only after the delete call returns without throwing, so
            // later list queries of these types read fresh data and not the removed comment.
            ClearMemoryCacheForQueryType<GetCommentsForShowQuery>();
            ClearMemoryCacheForQueryType<GetCommentsRepliesQuery>();

            return OperationResult.Empty;
        }
    }
}
