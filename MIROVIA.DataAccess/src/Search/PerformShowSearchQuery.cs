/*
 * Runs a show search against the remote search/show endpoint and returns one page of
 * MediaSearchResult items. It builds the same query string as the movie search, plus a networks
 * filter. Cache and ETag handling are disabled, and the local read and save steps do nothing, so
 * each call goes to the remote service.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using MIROVIA.DataAccess.Infra;
using MIROVIA.Domain;

namespace MIROVIA.DataAccess.Search
{
    public class PerformShowSearchQuery : StandardQueryBase<MediaSearchResultPage>
    {
        /// <summary>
        /// Independent of the movie query's PageSize; being static, a change applies to every later
        /// show query.
        /// </summary>
        public static int PageSize { get; set; } = 60;

        protected override string UriSuffix => "search/show";

        public PerformShowSearchQuery(string term, string theGenres, string theYears, string theRatings, string[] theNetworks, int page = 1)
        {
            DisableWriteToPersistentCache = true;
            DisableMemoryCache = true;
            DisableReadFromCache = true;
            DisableEtagManagement = true;
            NeedAConnectedUser = false;
            // Blank entries are dropped before use. If all entries are blank the array ends up
            // empty, and no networks parameter is sent.
            theNetworks = theNetworks?.Where(n => !string.IsNullOrWhiteSpace(n)).ToArray();
            GetParameters.Add("query", term);
            GetParameters.Add("extended", "full");
            GetParameters.Add("page", page.ToString());
            GetParameters.Add("limit", PageSize.ToString());

            if (!string.IsNullOrEmpty(theGenres))
                GetParameters.Add("genres", theGenres);

            if (!string.IsNullOrEmpty(theRatings))
                GetParameters.Add("ratings", theRatings);

            if (!string.IsNullOrEmpty(theYears))
                GetParameters.Add("years", theYears);

            // Remaining names are joined into one comma-separated value, e.g. {"x", "  ", "y"}
            // becomes "x,y".
            if (theNetworks != null && theNetworks.Length > 0)
                GetParameters.Add("networks", string.Join(',', theNetworks));
        }

        protected override async Task<MediaSearchResultPage> ExecuteRemoteAsync(CancellationToken cancellationToken)
        {
            var searchResponse = await ExecuteGetAsync<PerformMediaItemSearchResponseDto>(cancellationToken).ConfigureAwait(false);

            // A null response yields an empty page. Otherwise each hit is mapped through its show
            // payload, with the pagination info kept.
            return searchResponse == null ? new MediaSearchResultPage() : new MediaSearchResultPage(searchResponse.Select(sR => sR.ToShowSearchResult()).ToList(), searchResponse.PaginationInfo);
        }

        protected override Task<MediaSearchResultPage> ExecuteLocalAsync()
        {
            return Task.FromResult<MediaSearchResultPage>(null);
        }

        protected override Task SaveLocalAsync(MediaSearchResultPage result)
        {
            return RemoteQueryBase.TaskFromResulTrueCache;
        }

    }
}
