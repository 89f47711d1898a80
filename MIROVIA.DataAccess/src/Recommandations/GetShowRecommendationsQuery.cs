/*
 * Requests show recommendations from the remote endpoint on every call and converts each response
 * item with ToShowInfo. Cache reads, persistent cache writes and etags are disabled, the local
 * read returns null and the save stores nothing, so no result is kept locally.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MIROVIA.DataAccess.Infra;
using MIROVIA.Domain;

namespace MIROVIA.DataAccess.Recommandations
{

    public class GetShowRecommendationsQuery : StandardQueryBase<List<ShowInfo>>
    {
        protected override string UriSuffix => "recommendations/shows";


        public GetShowRecommendationsQuery(bool extended, int limit = 17)
        {
            DisableWriteToPersistentCache = true;
            DisableReadFromCache = true;
            DisableEtagManagement = true;
            // With default arguments the query string carries limit 17 and ignore_collected true;
            // extended=full is added only when requested.
            GetParameters.Add("limit", limit.ToString());
            GetParameters.Add("ignore_collected", "true");
            if (extended)
                GetParameters.Add("extended", "full");
        }

        protected override async Task<List<ShowInfo>> ExecuteRemoteAsync(CancellationToken cancellationToken)
        {
            return (await ExecuteGetAsync<List<GetShowInfoResponseDto>>(cancellationToken).ConfigureAwait(false))
                .Select(p => p.ToShowInfo()).ToList();
        }

        protected override Task<List<ShowInfo>> ExecuteLocalAsync()
        {
            return Task.FromResult<List<ShowInfo>>(null);
        }

        protected override Task SaveLocalAsync(List<ShowInfo> objectToSave)
        {
            return TaskFromResulTrueCache;
        }
    }
}
