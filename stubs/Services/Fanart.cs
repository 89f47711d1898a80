// Stands in for the fanart.tv API v3 (webservice.fanart.tv/v3): show and movie artwork lists built from the catalogue.
namespace MIROVIA.Services
{
    public static class Fanart
    {
        const string Assets = "https://assets.fanart.tv/fanart/";

        public static Router Routes()
        {
            var r = new Router();
            // No api_key is read here, while the real fanart.tv v3 API refuses requests that lack
            // one.
            r.Get("v3/tv/{id}", Show)
             .Get("v3/movies/{id}", Movie);
            return r;
        }

        static Reply NotFound() => Reply.Ok(new Dictionary<string, string> { ["status"] = "error", ["error message"] = "Not found" }, 404);

        /// <summary>
        /// Images are made up rather than stored uploads: the id hashes slug and type and then
        /// appends n, and likes fall by n from the item's watchers / 3 + 1, where fanart.tv gives
        /// each upload its own id and like count.
        /// </summary>
        static object Image(string folder, string slug, string type, int n, int likes, int? season = null) => new
        {
            id = ((slug + type).Aggregate(7, (h, ch) => (h * 31 + ch) & 0x3FFFF) * 10 + n).ToString(),
            url = $"{Assets}{folder}/{type}/{slug}-{n}.{(type.Contains("logo") || type.Contains("clearart") ? "png" : "jpg")}",
            lang = "en",
            likes = Math.Max(0, likes - n).ToString(),
            season = season?.ToString()
        };

        /// <summary>tv/{id}: id is the TVDB id (the app retries with the TMDB id).</summary>
        static Reply Show(Req r)
        {
            var s = r.C.Shows.FirstOrDefault(x => x.Tvdb.ToString() == r["id"] || x.Tmdb.ToString() == r["id"]);
            if (s == null)
                return NotFound();
            var folder = "tv/" + s.Tvdb;
            int likes = s.Watchers / 3 + 1;
            var d = new Dictionary<string, object> { ["name"] = s.Title, ["thetvdb_id"] = s.Tvdb.ToString() };
            foreach (var type in new[] { "hdtvlogo", "clearlogo", "hdclearart", "showbackground", "tvthumb", "tvbanner", "characterart", "tvposter" })
                d[type] = Enumerable.Range(1, type == "showbackground" ? 2 : 1).Select(n => Image(folder, s.Slug, type, n, likes)).ToList();
            d["seasonposter"] = s.Seasons.Select(se => Image(folder, s.Slug, "seasonposter", se.Number, likes, se.Number)).ToList();
            d["seasonthumb"] = s.Seasons.Select(se => Image(folder, s.Slug, "seasonthumb", se.Number, likes, se.Number)).ToList();
            return Reply.Ok(d);
        }

        /// <summary>movies/{id}: id is the TMDB or IMDb id.</summary>
        static Reply Movie(Req r)
        {
            var m = r.C.Movies.FirstOrDefault(x => x.Tmdb.ToString() == r["id"] || x.Imdb == r["id"]);
            if (m == null)
                return NotFound();
            var folder = "movies/" + m.Tmdb;
            int likes = m.Watchers / 3 + 1;
            var d = new Dictionary<string, object> { ["name"] = m.Title, ["tmdb_id"] = m.Tmdb.ToString(), ["imdb_id"] = m.Imdb };
            foreach (var type in new[] { "hdmovielogo", "movielogo", "movieposter", "hdmovieclearart", "moviebackground", "moviebanner", "moviethumb" })
                d[type] = Enumerable.Range(1, type == "moviebackground" ? 2 : 1).Select(n => Image(folder, m.Slug, type, n, likes)).ToList();
            return Reply.Ok(d);
        }
    }
}
