/*
 * Posts a like for one comment. It then records the comment id in the local LikedComment table and
 * clears cached GetLikedCommentsQuery results, so the next read of liked comments reflects the
 * change.
 */
using System.Threading;
using System.Threading.Tasks;
using MIROVIA.DataAccess.Infra;
using MIROVIA.Domain;

namespace MIROVIA.DataAccess
{
    public class LikeACommentQuery : StandardWriteQueryBase<OperationResult>
    {
        private readonly string _originalCommentId;

        protected override string UriSuffix => $"comments/{_originalCommentId}/like";

        public LikeACommentQuery(string originalCommentId)
        {
            _originalCommentId = originalCommentId;
        }

        protected override async Task<OperationResult> ExecuteRemoteAsync(CancellationToken cancellationToken)
        {
            OperationResult response = await ExecutePostAsync<OperationResult, OperationResult>(OperationResult.Empty).ConfigureAwait(false);

            // The local write happens only after the POST returns, so a throwing request leaves no
            // local row. InsertOrReplace keeps one row when the same comment is liked twice.
            using (await _DbQueryLock.LockAsync())
                await DbConnectionAsync.InsertOrReplaceAsync(new LikedComment() { Id = _originalCommentId }).ConfigureAwait(false);

            ClearMemoryCacheForQueryType<GetLikedCommentsQuery>();

            return response;
        }
    }
}
