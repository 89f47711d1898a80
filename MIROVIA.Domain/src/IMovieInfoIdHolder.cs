/*
 * Exposes a movie id string, which the watchlist and watched movie associations supply through
 * their primary key.
 */
namespace MIROVIA.Domain
{
    public interface IMovieInfoIdHolder
    {
        string Id { get; }
    }
}
