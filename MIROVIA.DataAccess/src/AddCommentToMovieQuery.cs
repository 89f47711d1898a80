/*
 * Posts a new comment on a movie and turns the server's known failure codes into specific
 * exceptions. ExecuteRemoteAsync builds a CommentMovieParameterDto from the constructor's values
 * and posts it to the "comments" suffix. ManageNonSuccessStatusCode is called on failure: it first
 * tries the comment-specific mapping in ManageCommentError, and only if that does not throw does
 * it fall through to the base class handling.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using MIROVIA.DataAccess.Comments;
using MIROVIA.DataAccess.Infra;
using MIROVIA.Domain.Enums;

namespace MIROVIA.DataAccess
{
    public class AddCommentToMovieQuery : StandardWriteQueryBase<Comment>
    {
        private readonly string _movieId;
        private readonly string _commentText;
        private readonly bool _isSpoiler;

        protected override string UriSuffix => "comments";

        public AddCommentToMovieQuery(string movieId, string commentText, bool isSpoiler)
        {
            _movieId = movieId;
            _commentText = commentText;
            _isSpoiler = isSpoiler;
        }
        /// <summary>
        /// Order matters: the specific mapping must run first, or the base handler would deal with
        /// 401, 404 and 422 generically.
        /// </summary>
        protected override void ManageNonSuccessStatusCode(HttpResponseMessage httpResponse, string content, string url, string parameters = "")
        {
            ManageCommentError(httpResponse, content);
            base.ManageNonSuccessStatusCode(httpResponse, content, url, parameters);
        }

        /// <summary>
        /// Maps 401 to BannedUserFromCommentingException, 404 to NotFoundException and 422 to
        /// ValidationErrorsException; any other status returns without throwing.
        /// </summary>
        internal static void ManageCommentError(HttpResponseMessage httpResponse, string content)
        {
            switch (httpResponse.StatusCode)
            {
                case HttpStatusCode.Unauthorized:
                    throw new BannedUserFromCommentingException();
                case HttpStatusCode.NotFound:
                    throw new NotFoundException();
                case HttpStatusCode.UnprocessableEntity:
                    // A 422 is told apart only by its body text: a case-insensitive match on the
                    // English-language phrase gives MustBeInEnglish, and every other 422 is
                    // reported as NotUnique. Content must be non-null here, since IndexOf is
                    // called on it.
                    var isEnglishError = content.IndexOf("must be written in English", StringComparison.OrdinalIgnoreCase) >= 0;
                    var error = isEnglishError ? ValidationErrorType.MustBeInEnglish : ValidationErrorType.NotUnique;
                    throw new ValidationErrorsException(error);
            }
        }

        protected override async Task<Comment> ExecuteRemoteAsync(CancellationToken cancellationToken)
        {
            // The movie id, text and spoiler flag travel in the post body, not in the URL.
            var parameter = new CommentMovieParameterDto(_movieId, _commentText, _isSpoiler);
            return await ExecutePostAsync<Comment, CommentMovieParameterDto>(parameter, false).ConfigureAwait(false);
        }

    }
}
