/*
 * Loads a show's stored images from the local database, ordered from most to fewest likes. The
 * constructor sets the base query's flags before it runs, and the show id also serves as the
 * UriSuffix.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MIROVIA.DataAccess.Infra;
using MIROVIA.Domain;

namespace MIROVIA.DataAccess
{
    public class GetLocalShowImagesLocalQuery : LocalQuery<List<ShowImage>>
    {
        private readonly string _tvDbId;

        protected override string BaseUrl { get { return "GetLocalShowImagesLocalQuery"; } }
        protected override string UriSuffix { get { return _tvDbId; } }

        public GetLocalShowImagesLocalQuery(string tvDbId)
        {
            NeedAConnectedUser = false;
            DisableMemoryCache = true;
            DisableRemoteReading = true;
            _tvDbId = tvDbId;
            // This takes whatever value DisableWriteToPersistentCache holds at this point, so it
            // follows that flag rather than a fixed value.
            DisableEtagManagement = DisableWriteToPersistentCache;
            DoNotSendTraktAuthentInfo = true;
        }

        protected override async Task<List<ShowImage>> ExecuteLocalAsync()
        {
            return await DbConnectionAsync.Table<ShowImage>().Where(si => si.ShowId == _tvDbId).OrderByDescending(i => i.Likes).ToListAsync().ConfigureAwait(false);
        }
    }
}
