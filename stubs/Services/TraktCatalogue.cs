// Stands in for the trakt.tv API's catalogue reads: shows, seasons, movies, people, translations, related, comments, trending/popular lists, calendars and search.
namespace MIROVIA.Services
{
    public static partial class Trakt
    {
        /// <summary>
        /// Registers the catalogue reads on the router: search, trending and popular lists, show,
        /// movie and person lookups, and calendars. All of them are computed from the in-memory
        /// catalogue r.C together with session state r.S. Show and movie lists pass each item
        /// through Filter, which applies the genres, years, ratings and networks query parameters.
        /// WithShow, WithMovie and WithEpisode resolve the path ids and answer 404 when nothing
        /// matches. Trending counts add users currently checked in, and anticipated counts add list
        /// and watchlist entries.
        /// </summary>
        static void AddCatalogueRoutes(Router r)
        {
            r.Get("search", q => SearchIds(q, q.Q("id_type"), q.Q("id")))
             .Get("search/{type}", SearchText)
             .Get("search/{idType}/{id}", q => SearchIds(q, q["idType"], q["id"]));

            r.Get("shows/trending", q => Reply.Page(q, Shows(q).Select(s => new { watchers = Watchers(q, s), show = ShowObj(q, s) }).OrderByDescending(x => x.watchers)))
             .Get("shows/popular", q => Reply.Page(q, Shows(q).OrderByDescending(s => s.Rating * s.Votes).Select(s => ShowObj(q, s))))
             .Get("movies/trending", q => Reply.Page(q, Movies(q).Select(m => new { watchers = Watchers(q, m), movie = MovieObj(q, m) }).OrderByDescending(x => x.watchers)))
             .Get("movies/popular", q => Reply.Page(q, Movies(q).OrderByDescending(m => m.Rating * m.Votes).Select(m => MovieObj(q, m))))
             .Get("movies/anticipated", q => Reply.Page(q, Movies(q).Where(m => m.Released > q.Now).Select(m => new { list_count = ListCount(q, m), movie = MovieObj(q, m) }).OrderByDescending(x => x.list_count)))
             .Get("movies/boxoffice", q => Reply.Page(q, Movies(q).Where(m => m.Released <= q.Now && m.Released > q.Now.AddDays(-120) && m.Revenue > 0).OrderByDescending(m => m.Revenue).Select(m => new { revenue = m.Revenue, movie = MovieObj(q, m) })));

            r.Get("shows/{id}", q => WithShow(q, s => Reply.Ok(ShowObj(q, s))))
             .Get("shows/{id}/seasons", q => WithShow(q, s => Reply.Page(q, s.Seasons.OrderBy(se => se.Number).Select(se => SeasonObj(q, se, (q.Q("extended") ?? "").Contains("episodes"))), 0)))
             .Get("shows/{id}/related", q => WithShow(q, s => Reply.Page(q, q.C.Shows.Where(x => x != s).OrderByDescending(x => x.Genres.Intersect(s.Genres).Count()).ThenByDescending(x => x.Rating).Select(x => ShowObj(q, x)))))
             .Get("shows/{id}/people", q => WithShow(q, s => ShowPeople(q, s)))
             .Get("shows/{id}/translations", q => WithShow(q, s => Translations(q, s.Language, s.Title, s.Overview, null, s.Translations)))
             .Get("shows/{id}/translations/{lang}", q => WithShow(q, s => Translations(q, s.Language, s.Title, s.Overview, null, s.Translations)))
             .Get("shows/{id}/comments", q => WithShow(q, s => ItemComments(q, "show", s.Id)))
             .Get("shows/{id}/comments/{sort}", q => WithShow(q, s => ItemComments(q, "show", s.Id)))
             .Get("shows/{id}/seasons/{season}/translations/{lang}", q => WithShow(q, s => SeasonTranslations(q, s)))
             .Get("shows/{id}/seasons/{season}/episodes/{episode}/people", q => WithEpisode(q, e => EpisodePeople(q, e)))
             .Get("shows/{id}/seasons/{season}/episodes/{episode}/comments", q => WithEpisode(q, e => ItemComments(q, "episode", e.Trakt)))
             .Get("shows/{id}/seasons/{season}/episodes/{episode}/comments/{sort}", q => WithEpisode(q, e => ItemComments(q, "episode", e.Trakt)));

            r.Get("movies/{id}", q => WithMovie(q, m => Reply.Ok(MovieObj(q, m))))
             .Get("movies/{id}/related", q => WithMovie(q, m => Reply.Page(q, q.C.Movies.Where(x => x != m).OrderByDescending(x => x.Genres.Intersect(m.Genres).Count()).ThenByDescending(x => x.Rating).Select(x => MovieObj(q, x)))))
             .Get("movies/{id}/people", q => WithMovie(q, m => Reply.Ok(new
             {
                 cast = m.Cast.Select(c => CastObj(c, q.C.Person(c.Person), 0, true)).ToList(),
                 crew = CrewObj(q, m.Crew)
             })))
             .Get("movies/{id}/translations", q => WithMovie(q, m => Translations(q, m.Language, m.Title, m.Overview, m.Tagline, m.Translations)))
             .Get("movies/{id}/translations/{lang}", q => WithMovie(q, m => Translations(q, m.Language, m.Title, m.Overview, m.Tagline, m.Translations)))
             .Get("movies/{id}/comments", q => WithMovie(q, m => ItemComments(q, "movie", m.Id)))
             .Get("movies/{id}/comments/{sort}", q => WithMovie(q, m => ItemComments(q, "movie", m.Id)));

            r.Get("people/{id}", q => q.C.FindPerson(q["id"]) is Person p ? Reply.Ok(PersonObj(p)) : Reply.Error(404, "person not found"))
             .Get("people/{id}/shows", q => q.C.FindPerson(q["id"]) is Person p ? PersonShows(q, p) : Reply.Error(404, "person not found"));

            r.Get("calendars/all/shows/{start}/{days}", q => ShowCalendar(q, null))
             .Get("calendars/all/shows/{kind}/{start}/{days}", q => ShowCalendar(q, q["kind"]))
             .Get("calendars/all/movies/{start}/{days}", MovieCalendar);
        }

        static Reply WithShow(Req r, Func<Show, Reply> f) => r.C.FindShow(r["id"]) is Show s ? f(s) : Reply.Error(404, "show not found");

        static Reply WithMovie(Req r, Func<Movie, Reply> f) => r.C.FindMovie(r["id"]) is Movie m ? f(m) : Reply.Error(404, "movie not found");

        static Reply WithEpisode(Req r, Func<Episode, Reply> f) =>
            r.C.FindEpisode(r.C.FindShow(r["id"]), int.TryParse(r["season"], out var s) ? s : -1, int.TryParse(r["episode"], out var e) ? e : -1) is Episode ep
                ? f(ep) : Reply.Error(404, "episode not found");

        #region Filters and lists

        /// <summary>The ?genres=a,b &amp;years=2010-2020 &amp;ratings=60-100 &amp;networks=a,b filters of list and search calls.</summary>
        static bool Filter(Req r, string[] genres, int year, float rating, string network)
        {
            if (r.Q("genres") is string g && !g.Split(',').Any(genres.Contains))
                return false;
            if (r.Q("years") is string y)
            {
                var span = y.Split('-');
                if (int.TryParse(span[0], out var from) && (year < from || year > (span.Length > 1 && int.TryParse(span[1], out var to) ? to : from)))
                    return false;
            }
            if (r.Q("ratings") is string rt)
            {
                var span = rt.Split('-');
                if (int.TryParse(span[0], out var min) && (rating * 10 < min || (span.Length > 1 && int.TryParse(span[1], out var max) && rating * 10 > max)))
                    return false;
            }
            if (network != null && r.Q("networks") is string n && !n.Split(',').Any(x => string.Equals(x.Trim(), network, StringComparison.OrdinalIgnoreCase)))
                return false;
            return true;
        }

        static IEnumerable<Show> Shows(Req r) => r.C.Shows.Where(s => Filter(r, s.Genres, s.FirstAired.Year, s.Rating, s.Network));

        static IEnumerable<Movie> Movies(Req r) => r.C.Movies.Where(m => Filter(r, m.Genres, m.Released.Year, m.Rating, null));

        /// <summary>Watchers: the catalogue's count plus the users checked in to it right now.</summary>
        static int Watchers(Req r, object item) =>
            (item is Show s ? s.Watchers : ((Movie)item).Watchers)
            + r.S.Users.Values.Count(u => Active(r, u) is Checkin c && (item is Show sh ? c.Kind == "episode" && r.C.FindEpisode(c.Id).Show == sh : c.Kind == "movie" && c.Id == ((Movie)item).Id));

        static int ListCount(Req r, Movie m) =>
            r.S.Lists.Count(l => l.Items.Any(i => i.Kind == "movie" && i.Id == m.Id)) + r.S.Users.Values.Count(u => u.Watchlist.Any(i => i.Kind == "movie" && i.Id == m.Id));

        static Reply ShowCalendar(Req r, string kind)
        {
            if (!DateTime.TryParse(r["start"], out var start) || !int.TryParse(r["days"], out var days) || kind is not (null or "new" or "premieres"))
                return Reply.Error(404, "not found");
            start = DateTime.SpecifyKind(start.Date, DateTimeKind.Utc);
            var eps = Shows(r).SelectMany(s => s.AllEpisodes)
                .Where(e => e.FirstAired >= start && e.FirstAired < start.AddDays(days))
                .Where(e => kind == null || e.Number == 1 && (kind == "premieres" || e.Season == 1))
                .OrderBy(e => e.FirstAired);
            return Reply.Page(r, eps.Select(e => new { first_aired = J.Iso(e.FirstAired), episode = EpisodeObj(r, e), show = ShowObj(r, e.Show) }), 0);
        }

        static Reply MovieCalendar(Req r)
        {
            if (!DateTime.TryParse(r["start"], out var start) || !int.TryParse(r["days"], out var days))
                return Reply.Error(404, "not found");
            var movies = Movies(r).Where(m => m.Released >= start.Date && m.Released < start.Date.AddDays(days)).OrderBy(m => m.Released);
            return Reply.Page(r, movies.Select(m => new { released = m.Released.ToString("yyyy-MM-dd"), movie = MovieObj(r, m) }), 0);
        }

        #endregion

        #region People and translations

        static Reply ShowPeople(Req r, Show s)
        {
            var aired = s.Aired(r.Now).Count();
            var body = new Dictionary<string, object>
            {
                ["cast"] = s.Cast.Select(c => CastObj(c, r.C.Person(c.Person), aired, true)).ToList(),
                ["crew"] = CrewObj(r, s.Crew)
            };
            if ((r.Q("extended") ?? "").Contains("guest_stars"))
                body["guest_stars"] = s.Guests.Select(g => CastObj(g, r.C.Person(g.Person), 1, false)).ToList();
            return Reply.Ok(body);
        }

        static Reply EpisodePeople(Req r, Episode e) => Reply.Ok(new
        {
            cast = e.Show.Cast.Select(c => CastObj(c, r.C.Person(c.Person), 1, true)).ToList(),
            guest_stars = e.Show.Guests.Where(g => g.Season == e.Season && g.Episode == e.Number).Select(g => CastObj(g, r.C.Person(g.Person), 1, false)).ToList(),
            crew = CrewObj(r, e.Show.Crew.Where(c => c.Department != "created by"))
        });

        /// <summary>The person's shows; each entry carries the person as well as the show (the app reads "person" there).</summary>
        static Reply PersonShows(Req r, Person p)
        {
            var cast = new List<object>();
            foreach (var s in r.C.Shows)
            {
                foreach (var c in s.Cast.Where(c => c.Person == p.Id))
                    cast.Add(new { characters = new[] { c.Character }, character = c.Character, episode_count = s.Aired(r.Now).Count(), series_regular = true, show = ShowObj(r, s), person = PersonObj(p) });
                foreach (var g in s.Guests.Where(g => g.Person == p.Id))
                    cast.Add(new { characters = new[] { g.Character }, character = g.Character, episode_count = 1, series_regular = false, show = ShowObj(r, s), person = PersonObj(p) });
            }
            var crew = r.C.Shows.SelectMany(s => s.Crew.Where(c => c.Person == p.Id).Select(c => (s, c)))
                .GroupBy(x => x.c.Department)
                .ToDictionary(g => g.Key, g => g.Select(x => new { jobs = new[] { x.c.Job }, job = x.c.Job, episode_count = x.s.Aired(r.Now).Count(), show = ShowObj(r, x.s), person = PersonObj(p) }).ToList());
            return Reply.Ok(new { cast, crew });
        }

        static Reply Translations(Req r, string original, string title, string overview, string tagline, Dictionary<string, Translation> translations)
        {
            var all = new List<(string Lang, object Obj)> { (original, TranslationObj(original, title, overview, tagline)) };
            all.AddRange(translations.Where(t => t.Key != original).Select(t => (t.Key, TranslationObj(t.Key, t.Value.Title, t.Value.Overview, t.Value.Tagline))));
            return Reply.Ok(all.Where(t => r["lang"] == null || t.Lang == r["lang"]).Select(t => t.Obj).ToList());
        }

        static Reply SeasonTranslations(Req r, Show s)
        {
            var se = s.Seasons.FirstOrDefault(x => x.Number.ToString() == r["season"]);
            if (se == null)
                return Reply.Error(404, "season not found");
            var lang = r["lang"];
            var known = lang == s.Language || s.Translations.ContainsKey(lang);
            // The season title is built from a season word and the season number, and no overview
            // is given, whereas trakt.tv returns stored season translations.
            return Reply.Ok(known ? new List<object> { TranslationObj(lang, SeasonWord(lang) + " " + se.Number, null, null) } : new List<object>());
        }

        #endregion

        #region Search

        /// <summary>
        /// Scores fall into fixed buckets: 1000 for an exact title match, 500 for a title
        /// containing the query, 100 when every query word appears in the title or overview, and 1
        /// for an empty query. Trakt.tv instead returns fractional relevance scores from its search
        /// engine.
        /// </summary>
        static int Score(string query, string title, string overview, IEnumerable<string> otherTitles)
        {
            if (query.Length == 0)
                return 1;
            var titles = new[] { title }.Concat(otherTitles).Select(t => t.ToLowerInvariant()).ToList();
            if (titles.Any(t => t == query))
                return 1000;
            if (titles.Any(t => t.Contains(query)))
                return 500;
            var words = query.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            var text = (title + " " + overview).ToLowerInvariant();
            return words.All(text.Contains) ? 100 : 0;
        }

        /// <summary>Text search over titles (also translated ones) and overviews, best score first.</summary>
        static Reply SearchText(Req r)
        {
            var types = r["type"].Split(',');
            var query = (r.Q("query") ?? "").Trim().ToLowerInvariant();
            var found = new List<(int Score, string Title, object Item)>();
            if (types.Contains("show"))
            {
                foreach (var s in Shows(r))
                {
                    var score = Score(query, s.Title, s.Overview, s.Translations.Values.Select(t => t.Title));
                    if (score > 0)
                        found.Add((score, s.Title, new { type = "show", score, show = ShowObj(r, s) }));
                }
            }
            if (types.Contains("movie"))
            {
                foreach (var m in Movies(r))
                {
                    var score = Score(query, m.Title, m.Overview, m.Translations.Values.Select(t => t.Title));
                    if (score > 0)
                        found.Add((score, m.Title, new { type = "movie", score, movie = MovieObj(r, m) }));
                }
            }
            return Reply.Page(r, found.OrderByDescending(f => f.Score).ThenBy(f => f.Title).Select(f => f.Item), 10);
        }

        /// <summary>Shows and movies by trakt, IMDb, TMDB or TVDB id (search/{id_type}/{id} or search?id_type=..&amp;id=..).</summary>
        static Reply SearchIds(Req r, string idType, string id)
        {
            if (idType == null || id == null)
                return Reply.Error(400, "id_type and id are required");
            var types = r.Q("type")?.Split(',');
            bool Want(string t) => types == null || types.Contains(t);
            bool Match(long trakt, string imdb, long tmdb, long tvdb) => idType switch
            {
                "trakt" => trakt.ToString() == id,
                "imdb" => imdb == id,
                "tmdb" => tmdb.ToString() == id,
                "tvdb" => tvdb.ToString() == id,
                _ => false
            };
            var found = new List<object>();
            if (Want("show"))
                found.AddRange(r.C.Shows.Where(s => Match(s.Id, s.Imdb, s.Tmdb, s.Tvdb)).Select(s => new { type = "show", score = 1000, show = ShowObj(r, s) }));
            if (Want("movie"))
                found.AddRange(r.C.Movies.Where(m => Match(m.Id, m.Imdb, m.Tmdb, -1)).Select(m => new { type = "movie", score = 1000, movie = MovieObj(r, m) }));
            return Reply.Page(r, found, 10);
        }

        #endregion
    }
}
