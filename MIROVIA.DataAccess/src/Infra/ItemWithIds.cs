/*
 * Plain objects for JSON bodies that carry an item's identifiers in an "ids" object. Ids holds one
 * string per identifier kind, and the string constructor fills only trakt.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MIROVIA.DataAccess.Infra
{
    public class ItemWithIds
    {
        public ItemWithIds()
        {
            
        }
        public ItemWithIds(string id)
        {
            ids = new Ids { trakt = id };
        }

        public Ids ids { get; set; }
    }

    class ItemWithTraktOnlyIds
    {
        public TraktOnlyIdsObjectDto ids { get; set; }
    }

    public class Ids
    {
        public string trakt { get; set; }

        public string slug { get; set; }
        public string tvdb { get; set; }
        public string imdb { get; set; }
        public string tmdb { get; set; }
    }

}
