/*
 * Sends a DELETE to the same comment-like URL that liking posts to. It then removes the matching
 * row from the local LikedComment table and clears cached GetLikedCommentsQuery results.
 */
using System.Threading;
using System.Threading.Tasks;
using MIROVIA.DataAccess.Infra;
using MIROVIA.Domain;

namespace MIROVIA.DataAccess
{
    public class UnLikeACommentQuery : StandardWriteQueryBase<OperationResult>
    {
        private readonly string _originalCommentId;

        protected override string UriSuffix => $"comments/{_originalCommentId}/like";

        public UnLikeACommentQuery(string originalCommentId)
        {
            _originalCommentId = originalCommentId;
        }

        protected override async Task<OperationResult> ExecuteRemoteAsync(CancellationToken cancellationToken)
        {
            await ExecuteDeleteAsync(cancellationToken).ConfigureAwait(false);

            // This runs only after the DELETE succeeds. If no row has this id, nothing is removed.
            using (await _DbQueryLock.LockAsync())
                await DbConnectionAsync.Table<LikedComment>().DeleteAsync(lk => lk.Id == _originalCommentId).ConfigureAwait(false);

            ClearMemoryCacheForQueryType<GetLikedCommentsQuery>();

            // Returns the shared empty result; no response body is read.
            return OperationResult.Empty;
        }
    }
}
