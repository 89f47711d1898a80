/*
 * Fetches one page of comments for a single episode by reusing the show comments query: the same
 * paging, spoiler detection, emoji conversion and numbering, with only the URL changed.
 */
using MIROVIA.Domain.Enums;

namespace MIROVIA.DataAccess
{
    public class GetCommentsForEpisodeQuery : GetCommentsForShowQuery
    {
        private readonly int _season;
        private readonly int _episode;

        /// <summary>
        /// Uses the base's protected _showId and _sortingAsString, adding the season and episode
        /// numbers to the path.
        /// </summary>
        protected override string UriSuffix => $"/shows/{_showId}/seasons/{_season}/episodes/{_episode}/comments/{_sortingAsString}";

        public GetCommentsForEpisodeQuery(string showId, int season, int episode, CommentsSorting sorting, int page = 1) : base(showId, sorting, page)
        {
            _season = season;
            _episode = episode;
        }
    }
}
