/*
 * Pairs a show with a watched-episode count and a season and episode number.
 */
namespace MIROVIA.DataAccess
{
    class WatchedShowInfo
    {
        public string ShowId { get; set; }
        public int NumberOfWatchedEpisodes { get; set; }
        public int EpisodeNumber { get; set; }
        public int SeasonNumber { get; set; }
    }
}
