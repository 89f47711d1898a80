/*
 * Sort orders for movie lists. Each even value is followed by its reverse at the next odd value.
 */
namespace MIROVIA.Domain.Enums
{
    public enum MovieSortOption
    {
        Alphabetic = 0,
        AlphabeticReverse = 1,
        LastActionTime = 2,
        LastActionTimeReverse = 3,
        ReleaseDate = 4,
        ReleaseDateReverse = 5
    }
}
