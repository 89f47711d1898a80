/*
 * Gathers statistics for one show: episode counts, watched time, average runtime, external ids and
 * a hidden flag. A short genre list and the remaining watch time are derived again on every read.
 */
using System;
using System.Linq;

namespace MIROVIA.Domain
{
    public class ShowStatsInfo
    {
        #region Properties

        public string ShowId { get; set; }
        public string Title { get; set; }
        public string Genres { get; set; }
        public string Network { get; set; }
        public int HumanIndex { get; set; }
        public string[] GenresEnumerables
        {
            get
            {
                if (string.IsNullOrEmpty(this.Genres)==false)
                {
                    // Unlike ShowInfo, nothing is cached: each read splits Genres again,
                    // upper-cases it and keeps at most the first three, so "a;b;c;d" gives ["A",
                    // "B", "C"].
                    var origines = this.Genres.ToUpperInvariant().Split(';');
                    var max = Math.Min(3, origines.Length);
                    return origines.Take(max).Select(g => g).ToArray();
                }
                else
                {
                    // Shows without genres get the single label "TV SHOW".
                    return new string[] {"TV SHOW" };
                }
            }
        }
        public int AverageRunTime { get; set; }
        public string TvdbId { get; set; }
        public string TmdbId { get; set; }
        public int TotalEpisodeCount { get; set; }
        public int NotWatchedEpisodeCount { get; set; }
        public int WatchedEpisodeCount { get; set; }
        public int TotalWatchedTime { get; set; }

        public int LeftToWatchTime
        {
            get
            {
                // Average runtime times unwatched episodes, so 42 and 10 give 420, in the same
                // unit as AverageRunTime.
                return this.AverageRunTime * this.NotWatchedEpisodeCount;
            }
        }

        public bool IsHidden { get; set; }

        #endregion Properties
        #region Methods

        public override string ToString()
        {
            return this.Title + " - " + this.TotalEpisodeCount + "ep - " + this.WatchedEpisodeCount + " watched - " + this.NotWatchedEpisodeCount + " to see";
        }

        #endregion Methods
    }
}
