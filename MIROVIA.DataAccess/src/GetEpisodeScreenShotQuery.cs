/*
 * Reads one stored episode screenshot from the local database whose Id equals the given episode
 * id; FirstOrDefaultAsync gives null when no row matches.
 */
using System.Linq;
using System.Threading.Tasks;
using MIROVIA.DataAccess.Infra;
using MIROVIA.Domain;

namespace MIROVIA.DataAccess
{
    public class GetEpisodeScreenShotQuery : LocalQuery<EpisodeScreenshot>
    {
        private readonly string _episodeId;

        public GetEpisodeScreenShotQuery(string episodeId)
        {
            _episodeId = episodeId;
        }

        protected override async Task<EpisodeScreenshot> ExecuteLocalAsync()
        {
           return await DbConnectionAsync.Table<EpisodeScreenshot>().Where(e => e.Id == _episodeId).FirstOrDefaultAsync().ConfigureAwait(false);
        }
    }
}
