/*
 * A page of top results for a genre, holding either shows or movies along with the paging data.
 * Each typed constructor fills one list and leaves the other null.
 */
using System.Collections.Generic;

namespace MIROVIA.Domain
{
    public class TopGenreResultPage : PaginatedResult
    {
        #region Constructors

        /// <summary>
        /// Leaves both lists and PaginationInfo null.
        /// </summary>
        public TopGenreResultPage()
        {
        }

        public TopGenreResultPage(List<ShowInfo> tempResult, PaginationInfo pagination)
        {
            this.PaginationInfo = pagination;
            this.Results = tempResult;
        }

        public TopGenreResultPage(List<MovieInfo> tempResult, PaginationInfo pagination)
        {
            this.PaginationInfo = pagination;
            this.MovieResults = tempResult;
        }

        #endregion Constructors

        #region Properties

        public List<ShowInfo> Results { get; set; }
        public List<MovieInfo> MovieResults { get; set; }

        #endregion Properties
    }
}
