/*
 * Base result holding only paging data; the history and top-genre page types add their item lists
 * to it.
 */
namespace MIROVIA.Domain
{
    public class PaginatedResult : IPaginatedResult
    {
        #region Properties

        public PaginationInfo PaginationInfo { get; set; }

        #endregion Properties
    }
}
