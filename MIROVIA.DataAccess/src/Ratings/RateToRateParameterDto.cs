/*
 * Shapes the body posted by the rate queries: each query fills one top-level array, and a season
 * rating sits inside its show's seasons array, so unused arrays stay null.
 */
using MIROVIA.DataAccess.Infra;

namespace MIROVIA.DataAccess.Ratings
{
    class RateElementParameterDto
    {
        public MediaItemToRateDto[] shows { get; set; }
        public MediaItemToRateDto[] movies { get; set; }
        public EpisodeToRateDto[] episodes { get; set; }
    }

    class MediaItemToRateDto
    {
        public int rating { get; set; }
        public Ids ids { get; set; }
        public SeasonToRateDto[] seasons { get; set; }
    }

    class SeasonToRateDto
    {
        public int rating { get; set; }
        public int number { get; set; }
        public EpisodeToRateDto[] episodes { get; set; }
    }

    class EpisodeToRateDto
    {
        /// <summary>
        /// Unlike the other ratings in this body, this one is a float.
        /// </summary>
        public float rating { get; set; }
        public Ids ids { get; set; }
    }
}
