/*
 * Defines the sort options and group types for shows on the home screen.
 */
using MIROVIA.Domain;

namespace MIROVIA.Core.ViewModels.Home
{
    public enum HomeSortOption
    {
        Alphabetic,
        AlphabeticReverse,
        LastActionTime,
        NbEpisodeToSee,
        NbEpisodeToSeeReverse,
        NextEpisodeAiredDate,
        NextEpisodeAiredDateReverse,
        /// <summary>
        /// This reverse option sits last, with value 7, rather than next to LastActionTime.
        /// Appending new options keeps the existing values unchanged.
        /// </summary>
        LastActionTimeReverse
    }

    public enum HomeShowGroupType
    {
        CurrentShowWithEpisodeToSee,
        CurrentShowWithNoEpisodeToSee,
        EndedShowWithEpisodeToSee,
        EndedShowWithNoEpisodeToSee,
        ShowToStartWatching,
        Hidden
    }
}
