/*
 * Adds slug, TVDB and TMDB identifiers alongside the inherited Id.
 */
using SQLite;


namespace MIROVIA.Domain
{
    public class ModelBaseWithAllId : ModelBaseWithId
    {
        public string SlugId { get; set; }

        public string TvdbId { get; set; }

        public string TmdbId { get; set; }

    }
}
