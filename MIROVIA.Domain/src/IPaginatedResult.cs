/*
 * Contract for results that carry paging data, implemented by PaginatedResult and its result-page
 * subclasses.
 */
namespace MIROVIA.Domain
{
    public interface IPaginatedResult
    {
        PaginationInfo PaginationInfo { get; set; }
    }
}
