/*
 * Choices of page for the movie area to open on, with explicit values from 0 to 6.
 */
namespace MIROVIA.Domain.Enums
{
    public enum MovieStartupPage
    {
        Discover = 0,
        Watchlist = 1,
        Collected = 2,
        Watched = 3,
        ToRate = 4,
        None = 5,
        collectionAndWatchList = 6
    }
}
