/*
 * Holds the statistics that the stats query returns for one user, as integer counts grouped into
 * shows, seasons, episodes and overall ratings.
 */
namespace MIROVIA.DataAccess.Stats
{
    public class Shows
    {
        public int watched { get; set; }
        public int collected { get; set; }
        public int ratings { get; set; }
        public int comments { get; set; }
    }

    public class Seasons
    {
        public int ratings { get; set; }
        public int comments { get; set; }
    }

    public class Episodes
    {
        public int plays { get; set; }
        public int watched { get; set; }
        public int minutes { get; set; }
        public int collected { get; set; }
        public int ratings { get; set; }
        public int comments { get; set; }
    }

    public class Ratings
    {
        public int total { get; set; }
    }

    public class UserStatDTO
    {
        /// <summary>
        /// Each group is a reference type, so it stays null unless it is set, and readers should
        /// check it before reading its counts.
        /// </summary>
        public Shows shows { get; set; }
        public Seasons seasons { get; set; }
        public Episodes episodes { get; set; }
        public Ratings ratings { get; set; }
    }
}
