/*
 * Requests the movies related to one movie from "movies/{id}/related", always asking for 20 items
 * with extended=full, and maps each DTO to a MovieInfo in the order received. NeedAConnectedUser
 * is turned off along with the cache and etag flags. The local read returns null and the save step
 * stores nothing.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MIROVIA.DataAccess.Infra;
using MIROVIA.Domain;


namespace MIROVIA.DataAccess.Related
{
    public class GetRelatedMoviesQuery : StandardQueryBase<List<MovieInfo>>
    {
        private readonly string _movieId;

        protected override string UriSuffix
        {
            get
            {
                // The id is inserted as given: "123" gives "movies/123/related", and a null id
                // gives "movies//related".
                return $"movies/{_movieId}/related";
            }
        }

        public GetRelatedMoviesQuery(string movieId)
        {
            _movieId = movieId;
            DisableWriteToPersistentCache = true;
            DisableReadFromCache = true;
            DisableEtagManagement = true;
            this.NeedAConnectedUser = false;
            GetParameters.Add("limit", "20");
            GetParameters.Add("extended", "full");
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
