/*
 * Holds one season's poster path and its season number, which may be null.
 */
namespace MIROVIA.DataAccess
{
    public class SeasonFromTmdbDto
    {
        public string poster_path { get; set; }
        public int? season_number { get; set; }
    }
}
