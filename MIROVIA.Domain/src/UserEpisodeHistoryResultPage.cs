/*
 * A page of the user's history entries together with the paging data that produced it.
 */
using System.Collections.Generic;

namespace MIROVIA.Domain
{
    public class UserEpisodeHistoryResultPage : PaginatedResult
    {
        #region Constructors

        /// <summary>
        /// Leaves Results and PaginationInfo null until they are assigned.
        /// </summary>
        public UserEpisodeHistoryResultPage()
        {
        }

        public UserEpisodeHistoryResultPage(List<UserHistoryItem> result, PaginationInfo pagination)
        {
            this.PaginationInfo = pagination;
            this.Results = result;
        }

        #endregion Constructors

        #region Properties

        public List<UserHistoryItem> Results { get; set; }

        #endregion Properties
    }
}
