/*
 * Sort orders for the items inside a user list. Each sort key is an even value, and its reverse is
 * the next odd value.
 */
namespace MIROVIA.Domain.Enums
{
    public enum ListContentSortOption
    {
        Alphabetic = 0,
        AlphabeticReverse = 1,
        Rank = 2,
        RankReversed = 3,
        Year = 4,
        YearReverse = 5,
        ListedAt = 6,
        ListedAtReverse = 7
    }
}
