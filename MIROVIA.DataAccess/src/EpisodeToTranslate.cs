/*
 * Maps a few columns of the SQLite Episode table, with the overview and screenshot-URL lengths
 * nullable so rows lacking them still load.
 */
using SQLite;

namespace MIROVIA.DataAccess
{
    [Table("Episode")]
    internal class EpisodeToTranslate
    {
        public string Id { get; set; }
        public string ShowId { get; set; }
        public int Season { get; set; }
        public int Number { get; set; }
        public int? OverviewLength { get; set; }
        public int? ScreenshotUrlLength { get; set; }
    }
}
