/*
 * Pairs one page of search results with the PaginationInfo held by the PaginatedResult base.
 */
using System.Collections.Generic;

namespace MIROVIA.Domain
{
    public class MediaSearchResultPage : PaginatedResult
    {
        public MediaSearchResultPage()
        {
        }

        /// <summary>
        /// The list reference is kept as given, so later changes to that list show up in Results.
        /// </summary>
        public MediaSearchResultPage(IList<MediaSearchResult> results, PaginationInfo paginationInfo)
        {
            this.PaginationInfo = paginationInfo;
            Results = results;
        }

        public IList<MediaSearchResult> Results { get; set; }
    }
}
