/*
 * Carries the paging state of a result: the current page, page and item totals, and a success
 * flag.
 */
namespace MIROVIA.Domain
{
    public class PaginationInfo
    {
        #region Properties

        public int Page { get; set; }
        public int TotalNumberOfPage { get; set; }

        public int ItemByPage { get; set; }
        public int TotalNumberOfItems { get; set; }

        public bool IsSuccessfull { get; set; }


        public bool HasMoreItems
        {
            get
            {
                // True while the current page is below the total. For example, page 2 of 5 gives
                // true and page 5 of 5 gives false; with both left at 0 it gives false.
                return this.Page < this.TotalNumberOfPage;
            }
        }

        #endregion Properties
    }
}
