/*
 * Summary records of recent viewing. One holds per-show totals of watched episodes and watched
 * time with the show's external ids, and the other holds the same totals with a last-watched
 * timestamp.
 */
using System;

namespace MIROVIA.DataAccess;

public class LastMonthTopShowInfos
{
    public string ShowId { get; set; }
    public string Title { get; set; }
    public string TvdbId { get; set; }
    public string TmdbId { get; set; }
    public int WatchedEpisodeCount { get; set; }
    public int WatchedTime { get; set; }
}

public class LastMonthWatchInfo
{
    public DateTime LastWatchedAt { get; set; }
    public int WatchedEpisodeCount { get; set; }
    public int WatchedTime { get; set; }
}
