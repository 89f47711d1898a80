using MIROVIA.DataAccess;

namespace MIROVIA.Core.ViewModels.ShowDetails
{
    /// <summary>
    /// Comments of one episode, paged, sorted and shown like a show's comments.
    /// </summary>
    public class EpisodeCommentsDatasource : ShowCommentsDatasource
    {
        public EpisodeCommentsDatasource(string showId, int season, int episode, bool disableAds)
            : base(showId, disableAds, (sorting, page) => new GetCommentsForEpisodeQuery(showId, season, episode, sorting, page))
        {
        }
    }
}
