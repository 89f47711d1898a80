/*
 * Fetches the watched record for one episode, found by show id, season number and episode number.
 * It returns null when that episode has no watched row.
 */
using System.Linq;
using System.Threading.Tasks;
using MIROVIA.DataAccess.Infra;
using MIROVIA.Domain;

namespace MIROVIA.DataAccess.InfoOnHomeLocal
{
    public class GetIsEpisodeWatchedLocalQuery : LocalQuery<WatchedShowEpisodeInfo>
    {
        private readonly string _showId;
        private readonly int _season;
        private readonly int _episode;

        public GetIsEpisodeWatchedLocalQuery(string showId,int season, int episode)
        {
            _showId = showId;
            _season = season;
            _episode = episode;
        }

        /// <summary>
        /// The chained Where calls combine as AND; if several rows match, FirstOrDefaultAsync
        /// returns just one of them.
        /// </summary>
        protected override Task<WatchedShowEpisodeInfo> ExecuteLocalAsync() =>
            DbConnectionAsync.Table<WatchedShowEpisodeInfo>()
                             .Where(wi => wi.ShowId == _showId)
                             .Where(wi => wi.EpisodeNumber == _episode).Where(wi => wi.SeasonNumber == _season)
                             .FirstOrDefaultAsync();
    }
}
