/*
 * Stores a screenshot path for each id in SQLite. On read it builds the full w780-size TMDB image
 * URL from that path, or returns null when no path is stored.
 */
using SQLite;

namespace MIROVIA.Domain
{
    public class EpisodeScreenshot
    {
        [PrimaryKey]
        public string Id { get; set; }

        public string ScreenshotUrl { get; set; }

        [Ignore]
        public string ScreenshotFullUrl
        {
            get
            {
                if (string.IsNullOrEmpty(ScreenshotUrl))
                {
                    return null;
                }
                return "http://image.tmdb.org/t/p/w780" + ScreenshotUrl;
            }
        }
    }
}
