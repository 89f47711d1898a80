/*
 * Posts a reply to an existing comment and returns the resulting Comment. The target comment id
 * goes into the request path, while the reply text and spoiler flag form the POST body. Failed
 * responses pass through AddCommentToShowQuery's comment error handling before the base handling
 * runs.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using MIROVIA.DataAccess.Infra;
using MIROVIA.DataAccess;
using MIROVIA.DataAccess.Comments;
using MIROVIA.Domain;

namespace MIROVIA.DataAccess
{
    public class AddCommentReplyQuery : StandardWriteQueryBase<Comment>
    {
        private readonly string _originalCommentId;
        private readonly string _reply;
        private readonly bool _isSpoiler;

        protected override string UriSuffix
        {
            get { return "comments/" + _originalCommentId + "/replies"; }
        }

        public AddCommentReplyQuery(string originalCommentId, string reply, bool isSpoiler)
        {
            _originalCommentId = originalCommentId;
            _reply = reply;
            _isSpoiler = isSpoiler;
        }

        protected override void ManageNonSuccessStatusCode(HttpResponseMessage resp, string type, string content, string contentInOnOneLine = "")
        {
            // The comment-specific handler sees the failed response first, and the base handler
            // runs after it.
            AddCommentToShowQuery.ManageCommentError(resp, type);
            base.ManageNonSuccessStatusCode(resp, type, content, contentInOnOneLine);
        }

        protected override async Task<Comment> ExecuteRemoteAsync(CancellationToken cancellationToken)
        {
            // Only the reply text and spoiler flag are in the body, because the comment id already
            // travels in the URI.
            var parameter = new CommentShowParameterDto(_reply, _isSpoiler);

            return await ExecutePostAsync<Comment, CommentShowParameterDto>(parameter, false).ConfigureAwait(false);
        }
    }
}
