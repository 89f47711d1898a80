/*
 * Describes the next episode to watch: its season, number, optional absolute number, air status
 * and related dates.
 */
using System;
using MIROVIA.Domain;

namespace MIROVIA.DataAccess.Models
{
    public class NextEpisodeToSee
    {
        public NextEpisodeToSee(int seasonNumber, int episodeNumber, int? absoluteNumber)
        {
            Season = seasonNumber;
            Number = episodeNumber;
            AbsoluteNumber = absoluteNumber;
        }

        /// <summary>
        /// Sets both Number and Season to -1, which makes IsNextEpisodeUnknown true until real
        /// values are assigned.
        /// </summary>
        public NextEpisodeToSee() => Number = Season = -1;

        public string? Id { get; set; }

        public bool IsAired { get; set; }

        public bool IsNextEpisodeUnknown => Number < 0;

        public int Number { get; set; }

        public int Season { get; set; }

        public int? AbsoluteNumber { get; set; }

        public DateTime LastWatchedEpisodeDateTime { get; set; }

        public DateTime? NextEpisodeAirDate { get; set; }
    }
}
