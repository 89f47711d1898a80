/*
 * Posts a new comment on an episode, sending the stored episode id, text and spoiler flag as a
 * CommentAnEpisodeParameter body and returning the Comment the server answers with. Failed
 * responses first go through the show query's comment error mapping and then through the base
 * class handling.
 */
using System.Threading;
using System.Threading.Tasks;
using MIROVIA.DataAccess.Comments;
using MIROVIA.DataAccess.Infra;

namespace MIROVIA.DataAccess
{
    public class AddCommentToAnEpisodeQuery : StandardWriteQueryBase<Comment>
    {
        private readonly string _episodeId;
        private readonly string _comment;
        private readonly bool _isSpoiler;
        protected override string UriSuffix => "comments/";

        public AddCommentToAnEpisodeQuery(string episodeId, string comment, bool isSpoiler)
        {
            _episodeId = episodeId;
            _comment = comment;
            _isSpoiler = isSpoiler;
        }

        /// <summary>
        /// Known comment failures (401, 404, 422) throw from ManageCommentError before the base
        /// handler runs; any other status returns from it, so the base handler deals with it.
        /// </summary>
        protected override void ManageNonSuccessStatusCode(System.Net.Http.HttpResponseMessage httpResponse, string content, string url, string parameters = "")
        {
            AddCommentToShowQuery.ManageCommentError(httpResponse, content);
            base.ManageNonSuccessStatusCode(httpResponse, content, url, parameters);
        }

        protected override async Task<Comment> ExecuteRemoteAsync(CancellationToken cancellationToken)
        {
            var parameter = new CommentAnEpisodeParameter(_episodeId, _comment, _isSpoiler);
            // The post result is deserialized straight into a Comment, so a successful call yields
            // the server's copy of the new comment.
            return await ExecutePostAsync<Comment, CommentAnEpisodeParameter>(parameter, false).ConfigureAwait(false);
        }
    }
}
