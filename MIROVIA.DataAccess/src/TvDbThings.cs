/*
 * Plain data shapes for a season that holds an array of episodes, each with its episode number,
 * name, overview, season number and image path.
 */
using MIROVIA.DataAccess.Infra;

namespace MIROVIA.DataAccess
{
    internal class TvDBSeasonInfoDTO
    {
        public TvDbEpisode[] episodes { get; set; }
    }

    internal class TvDbEpisode
    {
        public int episode_number { get; set; }
        public string name { get; set; }
        public string overview { get; set; }
        public int season_number { get; set; }
        public string still_path { get; set; }
    }
}
