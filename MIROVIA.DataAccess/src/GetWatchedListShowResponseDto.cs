/*
 * Plain data classes whose snake_case property names match the JSON fields of a watched-list
 * response. Each entry holds either a show, broken into seasons and episodes with play counts, or
 * a movie with its own play count and last-watched time.
 */
using MIROVIA.DataAccess.Infra;
using System;

namespace MIROVIA.DataAccess
{
    class GetWatchedListShowResponseDto
    {
        public ItemWithTraktOnlyIds show { get; set; }
        public SeasonWatchedDto[] seasons { get; set; }
        public DateTime? last_updated_at { get; set; }
        public ItemWithTraktOnlyIds movie { get; set; }

        /// <summary>
        /// Nullable, so a missing count stays null rather than reading as zero.
        /// </summary>
        public int? plays { get; set; }
        public DateTime? last_watched_at { get; set; }
    }

    class SeasonWatchedDto
    {
        public int number { get; set; }
        public EpisodeDto[] episodes { get; set; }
    }
    class EpisodeDto
    {
        public int number { get; set; }
        public int plays { get; set; }
        public DateTime? last_watched_at { get; set; }
    }
}
