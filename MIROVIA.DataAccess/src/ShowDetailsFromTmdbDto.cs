/*
 * Models a TMDb show-details payload. Its lowercase snake_case names match the JSON keys, and the
 * numeric fields are nullable, so a missing value stays null instead of zero.
 */
using Newtonsoft.Json;

namespace MIROVIA.DataAccess
{
    public class ShowDetailsFromTmdbDto
    {
        public string backdrop_path { get; set; }
        public Created_By[] created_by { get; set; }
        public string original_name { get; set; }
        public string poster_path { get; set; }
        public SeasonFromTmdbDto[] seasons { get; set; }

        public float? vote_average { get; set; }
        public int? vote_count { get; set; }
        public int? budget { get; set; }
    }
}
