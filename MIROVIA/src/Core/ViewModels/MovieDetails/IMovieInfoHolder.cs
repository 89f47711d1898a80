/*
 * Exposes read-only watched, collected, watchlisted and recommendation state for a movie.
 */
namespace MIROVIA.Core.ViewModels.MovieDetails
{
    public interface IMovieInfoHolder
    {
        bool IsMovieManagedComputedOnce { get; }
        bool IsWatched { get; }
        bool IsCollected { get; }
        bool IsWatchlisted { get; }
        /// <summary>
        /// IsRecommended only means something once IsRecommendedComputed is true.
        /// </summary>
        bool IsRecommendedComputed { get; }
        bool IsRecommended { get; }
        bool IsRecommendShouldBeHided { get; }
    }
}
