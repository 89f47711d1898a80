/*
 * Fetches recommended movies from the "recommendations/movies" endpoint and turns each response
 * DTO into a MovieInfo. The constructor builds the query string once: limit from itemsCount,
 * ignore_collected=true, and extended=full only when extended is true. The local read yields null
 * and the save step writes nothing, so this query keeps no local copy.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MIROVIA.DataAccess.Infra;
using MIROVIA.Domain;


namespace MIROVIA.DataAccess.Recommandations
{
    public class GetMovieRecommendationsQuery : StandardQueryBase<List<MovieInfo>>
    {
        protected override string UriSuffix
        {
            get
            {
                return "recommendations/movies";
            }
        }

        public GetMovieRecommendationsQuery(bool extended, int itemsCount = 17)
        {
            DisableWriteToPersistentCache = true;
            DisableReadFromCache = true;
            DisableEtagManagement = true;

            // With the default itemsCount of 17 this sends limit=17; the value is passed through
            // as given, with no range check.
            GetParameters.Add("limit", itemsCount.ToString());
            GetParameters.Add("ignore_collected", "true");

            if (extended)
            {
                GetParameters.Add("extended", "full");
            }
        }

        protected override async Task<List<MovieInfo>> ExecuteRemoteAsync(CancellationToken cancellationToken)
        {
            var response = await ExecuteGetAsync<List<GetMovieInfoResponseDto>>(cancellationToken).ConfigureAwait(false);
            return response.Select(p => p.ToMovieInfo()).ToList();
        }

        protected override Task<List<MovieInfo>> ExecuteLocalAsync()
        {
            return Task.FromResult<List<MovieInfo>>(null);
        }

        protected override Task SaveLocalAsync(List<MovieInfo> serverResult)
        {
            return RemoteQueryBase.TaskFromResulTrueCache;
        }
    }
}
