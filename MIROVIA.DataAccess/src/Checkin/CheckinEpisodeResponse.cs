/*
 * Holds a check-in result: the watched and expiry times, plus the episode and its show, or a
 * movie.
 */
using System;

namespace MIROVIA.DataAccess.Checkin
{
    public class CheckinEpisodeResponse
    {
        public DateTime watched_at { get; set; }
        public DateTime expires_at { get; set; }
        public TraktEpisode episode { get; set; }
        public TraktShow show { get; set; }
        public TraktMovie movie { get; set; }
    }
}
