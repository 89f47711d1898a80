using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MIROVIA.DataAccess.Infra;
using MIROVIA.Domain;

namespace MIROVIA.DataAccess.Trending
{
#pragma warning disable CA1707 // (underscores are found in Dtos caming from TraktTV json)
#pragma warning disable IDE1006 // Naming Styles (underscores are found in Dtos caming from TraktTV json)

    class GetTrendingMovieResponseDto
    {
        // We could find more, but here's what we are looking for.
        public int watchers { get; set; }
        public GetMovieInfoResponseDto movie { get; set; }
    }

    /// <summary>
    /// Returns all movies currently being watched by Trakt community. 
    /// Defaults to returning 10 movies. You may find more information at:
    /// https://trakt.docs.apiary.io/#reference/movies/trending/get-shows-being-watched-right-now
    /// </summary>
    public class GetTrendingMoviesQuery : StandardQueryBase<List<MovieInfo>>
    {
        /// <summary>
        /// Relative path appended to the service base address for this request.
        /// </summary>
        protected override string UriSuffix => "movies/trending/";

        public GetTrendingMoviesQuery(bool shouldGetExtendedData, string genres = "")
        {
            // No data on paper are kept for popular movies / shows
            DisableWriteToPersistentCache = true;
            // Disables any cache read, unlike the shows query, which disables only the persistent
            // cache read.
            DisableReadFromCache = true;

            // No etag for now. We want to get data on the latest available trends.
            DisableEtagManagement = true;
            // Trending data is public, so the request is sent without requiring a signed-in user.
            NeedAConnectedUser = false;

            // Let's limit to fewer number of results, mostly for GUI reasons
            GetParameters.Add("limit", "70");

            // An empty or null genre filter sends no genres parameter, so all genres are returned.
            if (!string.IsNullOrEmpty(genres))
            {
                GetParameters.Add("genres", genres);
            }

            if (shouldGetExtendedData)
            {
                // Asks for full item details instead of the minimal default fields.
                GetParameters.Add("extended", "full");
            }
        }

        protected override async Task<List<MovieInfo>> ExecuteRemoteAsync(CancellationToken cancellationToken)
        {
            // Each trending entry wraps a movie; only the movie is kept and the watcher count is
            // dropped.
            var dtos = await this.ExecuteGetAsync<List<GetTrendingMovieResponseDto>>(cancellationToken).ConfigureAwait(false);
            // Each entry's movie is dereferenced without a null check.
            return dtos.Select(p => p.movie.ToMovieInfo()).ToList();
        }

        // Cache is deactivated for those queries.
        protected override Task<List<MovieInfo>> ExecuteLocalAsync() => Task.FromResult((List<MovieInfo>)null);

        /// <summary>
        /// Nothing is stored locally, so saving completes at once.
        /// </summary>
        protected override Task SaveLocalAsync(List<MovieInfo> result) => TaskFromResulTrueCache;
    }

#pragma warning restore IDE1006
#pragma warning restore CA1707
}
