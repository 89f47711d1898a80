/*
 * Runs a movie search against the remote search/movie endpoint and returns one page of
 * MediaSearchResult items. The constructor builds the query string. Every cache and ETag path is
 * switched off, and ExecuteLocalAsync yields null, so only the remote call supplies data.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using MIROVIA.DataAccess.Infra;
using MIROVIA.Domain;

namespace MIROVIA.DataAccess.Search
{
    public class PerformMovieSearchQuery : StandardQueryBase<MediaSearchResultPage>
    {
        /// <summary>
        /// Static, so a change applies to every query built afterwards; it is sent as the limit
        /// parameter.
        /// </summary>
        public static int PageSize { get; set; } = 60;

        protected override string UriSuffix => "search/movie";

        public PerformMovieSearchQuery(string term, string theGenres, string theYears, string theRatings, int page = 1)
        {
            DisableWriteToPersistentCache = true;
            DisableMemoryCache = true;
            DisableReadFromCache = true;
            DisableEtagManagement = true;
            NeedAConnectedUser = false;

            GetParameters.Add("query", term);
            GetParameters.Add("extended", "full");
            GetParameters.Add("page", page.ToString());
            GetParameters.Add("limit", PageSize.ToString());

            // Each optional filter is added only when non-empty, so a null or empty value leaves
            // that filter off instead of sending a blank one.
            if (!string.IsNullOrEmpty(theGenres))
                GetParameters.Add("genres", theGenres);

            if (!string.IsNullOrEmpty(theYears))
                GetParameters.Add("years", theYears);

            if (!string.IsNullOrEmpty(theRatings))
                GetParameters.Add("ratings", theRatings);
        }


        protected override async Task<MediaSearchResultPage> ExecuteRemoteAsync(CancellationToken cancellationToken)
        {
            var searchResponse = await ExecuteGetAsync<PerformMediaItemSearchResponseDto>(cancellationToken).ConfigureAwait(false);

            // A null response yields an empty page rather than null. Otherwise each hit is mapped
            // through its movie payload, and the service's pagination info is kept.
            return searchResponse == null ? new MediaSearchResultPage() : new MediaSearchResultPage(searchResponse.Select(sR => sR.ToMovieSearchResult()).ToList(), searchResponse.PaginationInfo);
        }

        protected override Task<MediaSearchResultPage> ExecuteLocalAsync()
        {
            return Task.FromResult<MediaSearchResultPage>(null);
        }

        protected override Task SaveLocalAsync(MediaSearchResultPage result)
        {
            // Nothing is stored, since results are never read from a local cache.
            return RemoteQueryBase.TaskFromResulTrueCache;
        }
    }
}
