/*
 * Sort orders for user lists themselves. Each even value is followed by its reverse at the next
 * odd value.
 */
namespace MIROVIA.Domain.Enums
{
    public enum ListSortOption
    {
        Alphabetic = 0,
        AlphabeticReverse = 1,
        Rank = 2,
        RankReversed = 3,
        Items = 4,
        ItemsReverse = 5,
        UpdatedAt = 6,
        UpdatedAtReverse = 7
    }
}
