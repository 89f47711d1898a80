/*
 * Holds the per-category activity timestamps that GetLastActivitiesQuery returns from
 * sync/last_activities, grouped into movies, episodes, shows and seasons with lowercase snake_case
 * property names.
 */
namespace MIROVIA.Domain
{
    public class UserLastActivitiesDto
    {
        /// <summary>
        /// A new instance starts with all, every sub-object's rated_at, movies and episodes
        /// watched_at, and shows watchlisted_at set to DateTime.MaxValue. The remaining timestamps,
        /// such as movies.collected_at or paused_at, stay at default(DateTime), which is
        /// DateTime.MinValue.
        /// </summary>
        public UserLastActivitiesDto()
        {
            all = System.DateTime.MaxValue;
            episodes = new Episodes
            {
                watched_at = System.DateTime.MaxValue,
                rated_at = System.DateTime.MaxValue,
            };
            movies = new Movies
            {
                watched_at = System.DateTime.MaxValue,
                rated_at = System.DateTime.MaxValue,
            };
            shows = new Shows
            {
                rated_at = System.DateTime.MaxValue,
                watchlisted_at = System.DateTime.MaxValue,
            };
            seasons = new Seasons
            {
                rated_at = System.DateTime.MaxValue,
            };
        }

        public System.DateTime all { get; set; }
        public Movies movies { get; set; }
        public Episodes episodes { get; set; }

        public Shows shows { get; set; }

        public Seasons seasons { get; set; }
    }

    /// <summary>
    /// Movies carries the widest set of timestamps, six, including commented_at and paused_at,
    /// which the other categories lack.
    /// </summary>
    public class Movies
    {
        public System.DateTime watched_at { get; set; }
        public System.DateTime collected_at { get; set; }
        public System.DateTime rated_at { get; set; }
        public System.DateTime watchlisted_at { get; set; }
        public System.DateTime commented_at { get; set; }
        public System.DateTime paused_at { get; set; }
    }

    public class Episodes
    {
        public System.DateTime watched_at { get; set; }
        public System.DateTime collected_at { get; set; }
        public System.DateTime rated_at { get; set; }
        public System.DateTime watchlisted_at { get; set; }
    }

    public class Shows
    {
        public System.DateTime rated_at { get; set; }
        public System.DateTime watchlisted_at { get; set; }
    }

    public class Seasons
    {
        public System.DateTime rated_at { get; set; }
    }
}
