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

    class GetTrendingShowResponseDto
    {
        // Taken from https://trakt.docs.apiary.io/#reference/shows/trending/get-shows-being-watched-right-now
        // We could find more, but here's what we are looking for.

        public int watchers { get; set; }
        public GetShowInfoResponseDto show { get; set; }
    }

    /// <summary>
    /// Deriving from List lets the JSON array deserialize directly while the paging data travels
    /// alongside it.
    /// </summary>
    class TopTrendingResponseDto : List<GetTrendingShowResponseDto>, IPaginatedResult
    {
        public PaginationInfo PaginationInfo { get; set; }
    }

    class TopPopularsShowResponseDto : List<GetShowInfoResponseDto>, IPaginatedResult
    {
        public PaginationInfo PaginationInfo { get; set; }
    }

    class TopPopularMoviesResponseDto : List<GetMovieInfoResponseDto>, IPaginatedResult
    {
        public PaginationInfo PaginationInfo { get; set; }
    }


    /// <summary>
    /// Returns all shows currently being watched by Trakt community. 
    /// Defaults to returning 10 shows. You may find more information at:
    /// https://trakt.docs.apiary.io/#reference/shows/trending/get-shows-being-watched-right-now
    /// </summary>
    public class GetTrendingShowsQuery : StandardQueryBase<TopGenreResultPage>
    {
        /// <summary>
        /// Shared by every instance; changing it affects later queries too. Example: PageSize 70
        /// and page 3 request items 141 to 210.
        /// </summary>
        public static int PageSize { get; set; } = 70;

        protected override string UriSuffix => "shows/trending/";

        // 2022/38/28 : limiting to 70 results.
        public GetTrendingShowsQuery(bool shouldGetExtendedData, string genres = "", int page = 1)
        {
            // No data on paper are kept for popular movies / shows
            DisableWriteToPersistentCache = true;
            // Only the persistent cache read is disabled here, unlike the movies query.
            DisableReadFromPersistentCache = true;

            // No etag for now. We want to get data on the latest available trends.
            DisableEtagManagement = true;
            NeedAConnectedUser = false;

            // Let's limit to fewer number of results, mostly for GUI reasons
            GetParameters.Add("limit", PageSize.ToString());
            // Page numbers start at 1, the constructor default.
            GetParameters.Add("page", page.ToString());

            if (!string.IsNullOrEmpty(genres))
            {
                // The genre filter is lowercased with the invariant culture so the result does not
                // depend on the device locale.
                GetParameters.Add("genres", genres.ToLowerInvariant());
            }

            if (shouldGetExtendedData)
            {
                GetParameters.Add("extended", "full");
            }
        }

        /// <summary>
        /// Pairs the mapped shows with the paging data so callers can request further pages.
        /// </summary>
        protected override async Task<TopGenreResultPage> ExecuteRemoteAsync(CancellationToken cancellationToken)
        {
            var dtos = await this.ExecuteGetAsync<TopTrendingResponseDto>(cancellationToken).ConfigureAwait(false);
            // Each entry's show is dereferenced without a null check.
            return new TopGenreResultPage(dtos.Select(p => p.show.ToShowInfo()).ToList(), dtos.PaginationInfo);
        }

        // Cache is deactivated for those queries.
        protected override Task<TopGenreResultPage> ExecuteLocalAsync() => Task.FromResult((TopGenreResultPage)null);

        /// <summary>
        /// Nothing is stored locally, so saving completes at once.
        /// </summary>
        protected override Task SaveLocalAsync(TopGenreResultPage result) => TaskFromResulTrueCache;
    }
#pragma warning restore IDE1006
#pragma warning restore CA1707
}
