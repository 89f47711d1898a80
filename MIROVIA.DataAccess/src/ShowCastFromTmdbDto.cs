/*
 * Receives TMDB credit responses. Cast, crew and guest stars share one entry shape that carries
 * the name, character, id and profile image path.
 */
using MIROVIA.DataAccess.Infra;
using Newtonsoft.Json;

namespace MIROVIA.DataAccess
{
    class ShowCastFromTmdbDto
    {
        public CastPeopleImageFromTmdbDto[] cast { get; set; }

        public CastPeopleImageFromTmdbDto[] crew { get; set; }

        public CastPeopleImageFromTmdbDto[] guest_stars { get; set; }
    }

    public class CastPeopleImageFromTmdbDto
    {
        public string character { get; set; }

        [JsonProperty("id")]
        public int? Id { get; set; }

        public string name { get; set; }
        
        [JsonProperty("profile_path")]
        public string ProfilePath { get; set; }
    }
}
