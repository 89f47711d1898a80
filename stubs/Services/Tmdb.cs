// Stands in for the TMDB API v3 (api.themoviedb.org/3): show, season, movie and person details, credits, find by external id and changes, read from the catalogue.
namespace MIROVIA.Services
{
    public static class Tmdb
    {
        public static Router Routes()
        {
            // Only the presence of api_key is checked, so any value passes, while TMDB also
            // answers this status 7 body for an unknown key and accepts a Bearer read access token
            // in place of api_key, which this stub refuses.
            var r = new Router
            {
                Before = q => q.Q("api_key") == null
                    ? Reply.Ok(new { status_code = 7, status_message = "Invalid API key: You must be granted a valid key.", success = false }, 401)
                    : null
            };
            r.Get("3/find/{id}", Find)
             .Get("3/tv/changes", Changes)
             .Get("3/tv/{id}", q => WithShow(q, s => Show(q, s)))
             .Get("3/tv/{id}/credits", q => WithShow(q, s => Reply.Ok(new { id = s.Tmdb, cast = Cast(q, s.Cast), crew = Crew(q, s.Crew) })))
             .Get("3/tv/{id}/season/{season}/credits", q => WithShow(q, s =>
                 s.Seasons.FirstOrDefault(x => x.Number.ToString() == q["season"]) is SeasonData se
                     ? Reply.Ok(new { id = se.Tmdb, cast = Cast(q, s.Cast), crew = Crew(q, s.Crew) })
                     : NotFound()))
             .Get("3/tv/{id}/season/{season}/episode/{episode}/credits", q => WithShow(q, s =>
                 s.AllEpisodes.FirstOrDefault(e => e.Season.ToString() == q["season"] && e.Number.ToString() == q["episode"]) is Episode ep
                     ? Reply.Ok(new { id = ep.Tmdb, cast = Cast(q, s.Cast), crew = Crew(q, s.Crew), guest_stars = Cast(q, s.Guests.Where(g => g.Season == ep.Season && g.Episode == ep.Number)) })
                     : NotFound()))
             .Get("3/movie/{id}", q => WithMovie(q, m => Movie(q, m)))
             .Get("3/movie/{id}/credits", q => WithMovie(q, m => Reply.Ok(new { id = m.Tmdb, cast = Cast(q, m.Cast), crew = Crew(q, m.Crew) })))
             .Get("3/person/{id}", Person);
            return r;
        }

        static Reply NotFound() => Reply.Ok(new { status_code = 34, status_message = "The resource you requested could not be found.", success = false }, 404);

        static Reply WithShow(Req r, Func<Show, Reply> f) => r.C.Shows.FirstOrDefault(s => s.Tmdb.ToString() == r["id"]) is Show s ? f(s) : NotFound();

        static Reply WithMovie(Req r, Func<Movie, Reply> f) => r.C.Movies.FirstOrDefault(m => m.Tmdb.ToString() == r["id"] || m.Imdb == r["id"]) is Movie m ? f(m) : NotFound();

        static string Day(DateTime d) => d.ToString("yyyy-MM-dd");

        static string Lang(Req r) => (r.Q("language") ?? "en").Split('-')[0];

        /// <summary>The translation for ?language=, or null when the original language is asked for.</summary>
        static Translation Tr(Req r, string original, Dictionary<string, Translation> translations) =>
            Lang(r) != original ? (translations.TryGetValue(Lang(r), out var t) ? t : new Translation { Overview = "" }) : null;

        static int StableId(string text) => text.Aggregate(17, (h, ch) => (h * 31 + ch) & 0xFFFF);

        /// <summary>
        /// Genre ids come from a 16-bit hash of the genre name, where TMDB uses its own fixed list
        /// of genre ids.
        /// </summary>
        static object Genres(string[] genres) =>
            genres.Select(g => new { id = StableId(g), name = char.ToUpperInvariant(g[0]) + g.Substring(1).Replace('-', ' ') }).ToList();

        /// <summary>
        /// Credit ids here are 16 hex digits, six for the person and ten for the item or position
        /// (person 255 and item 3 give 0000ff0000000003), while TMDB credit ids are 24 hex digits.
        /// </summary>
        static string CreditId(long person, long item) => $"{person:x6}{item:x10}";

        static string Department(string d) => d switch
        {
            "directing" => "Directing",
            "writing" or "created by" => "Writing",
            _ => "Production"
        };

        static List<object> Cast(Req r, IEnumerable<Role> roles) => roles.Select((c, i) =>
        {
            var p = r.C.Person(c.Person);
            return (object)new
            {
                adult = false, gender = p.Gender, id = p.Tmdb, known_for_department = p.Department, name = p.Name, original_name = p.Name,
                popularity = 10.0 + p.Id % 7, profile_path = p.ProfilePath, character = c.Character, credit_id = CreditId(p.Tmdb, i), order = i
            };
        }).ToList();

        static List<object> Crew(Req r, IEnumerable<Role> roles) => roles.Where(c => c.Department != "created by").Select((c, i) =>
        {
            var p = r.C.Person(c.Person);
            return (object)new
            {
                adult = false, gender = p.Gender, id = p.Tmdb, known_for_department = p.Department, name = p.Name, original_name = p.Name,
                popularity = 10.0 + p.Id % 7, profile_path = p.ProfilePath, credit_id = CreditId(p.Tmdb, 100 + i), department = Department(c.Department), job = c.Job
            };
        }).ToList();

        static Reply Show(Req r, Show s)
        {
            var t = Tr(r, s.Language, s.Translations);
            var aired = s.Aired(r.Now).ToList();
            // Only Ended, Planned and Returning Series can come out of this status, while TMDB
            // also reports statuses such as Canceled or In Production.
            var status = s.Status(r.Now);
            var d = new Dictionary<string, object>
            {
                ["id"] = s.Tmdb,
                ["name"] = t?.Title ?? s.Title,
                ["original_name"] = s.Title,
                ["original_language"] = s.Language,
                ["overview"] = t?.Overview ?? s.Overview,
                ["first_air_date"] = Day(s.FirstAired),
                ["last_air_date"] = aired.Count > 0 ? Day(aired.Max(e => e.FirstAired)) : null,
                ["backdrop_path"] = s.BackdropPath,
                ["poster_path"] = s.PosterPath,
                ["created_by"] = s.Crew.Where(c => c.Department == "created by").Select(c => r.C.Person(c.Person))
                    .Select(p => new { id = p.Tmdb, credit_id = CreditId(p.Tmdb, s.Tmdb), name = p.Name, gender = p.Gender, profile_path = p.ProfilePath }).ToList(),
                ["episode_run_time"] = new[] { s.Runtime },
                ["genres"] = Genres(s.Genres),
                ["in_production"] = status != "ended",
                ["languages"] = new[] { s.Language },
                ["networks"] = new[] { new { id = StableId(s.Network), name = s.Network, origin_country = s.Country.ToUpperInvariant() } },
                ["number_of_episodes"] = s.AllEpisodes.Count(),
                ["number_of_seasons"] = s.Seasons.Count,
                ["origin_country"] = new[] { s.Country.ToUpperInvariant() },
                ["popularity"] = s.Watchers * 1.5,
                ["status"] = status switch { "ended" => "Ended", "upcoming" => "Planned", _ => "Returning Series" },
                ["type"] = "Scripted",
                ["vote_average"] = s.Rating,
                ["vote_count"] = s.Votes,
                ["seasons"] = s.Seasons.OrderBy(se => se.Number).Select(se => new
                {
                    id = se.Tmdb, season_number = se.Number, name = "Season " + se.Number, episode_count = se.EpisodeList.Count,
                    air_date = Day(se.EpisodeList.Min(e => e.FirstAired)), poster_path = se.PosterPath, overview = ""
                }).ToList()
            };
            // ?append_to_response=season/1,season/2, (a trailing comma is sent): each season becomes a top-level "season/N" key.
            foreach (var part in (r.Q("append_to_response") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            {
                // Only season/N appends are answered and any other append_to_response value is
                // skipped, while TMDB also appends sections such as credits or images.
                if (part.StartsWith("season/") && s.Seasons.FirstOrDefault(x => "season/" + x.Number == part) is SeasonData se)
                {
                    d[part] = new
                    {
                        id = se.Tmdb,
                        season_number = se.Number,
                        name = "Season " + se.Number,
                        air_date = Day(se.EpisodeList.Min(e => e.FirstAired)),
                        poster_path = se.PosterPath,
                        overview = "",
                        episodes = se.EpisodeList.Select(e => new
                        {
                            id = e.Tmdb, episode_number = e.Number, season_number = e.Season, name = e.Title, overview = t == null ? e.Overview : "",
                            air_date = Day(e.FirstAired), still_path = e.StillPath, vote_average = e.Rating, vote_count = e.Votes, runtime = s.Runtime, show_id = s.Tmdb
                        }).ToList()
                    };
                }
            }
            return Reply.Ok(d);
        }

        static Reply Movie(Req r, Movie m)
        {
            var t = Tr(r, m.Language, m.Translations);
            // The status is only Released or Post Production and revenue is 0 before release,
            // while TMDB's status list also has Rumored, Planned, In Production and Canceled;
            // append_to_response is ignored here.
            return Reply.Ok(new
            {
                adult = false,
                backdrop_path = m.BackdropPath,
                budget = m.Budget,
                genres = Genres(m.Genres),
                id = m.Tmdb,
                imdb_id = m.Imdb,
                original_language = m.Language,
                original_title = m.Title,
                overview = t?.Overview ?? m.Overview,
                popularity = m.Watchers * 1.5,
                poster_path = m.PosterPath,
                release_date = Day(m.Released),
                revenue = m.Released <= r.Now ? m.Revenue : 0,
                runtime = m.Runtime,
                status = m.Released <= r.Now ? "Released" : "Post Production",
                tagline = t != null ? t.Tagline ?? "" : m.Tagline,
                title = t?.Title ?? m.Title,
                video = false,
                vote_average = m.Rating,
                vote_count = m.Votes
            });
        }

        static Reply Person(Req r)
        {
            var p = r.C.People.FirstOrDefault(x => x.Tmdb.ToString() == r["id"]);
            if (p == null)
                return NotFound();
            var d = new Dictionary<string, object>
            {
                ["adult"] = false,
                ["also_known_as"] = Array.Empty<string>(),
                ["biography"] = p.Biography,
                ["birthday"] = p.Born,
                ["deathday"] = p.Died,
                ["gender"] = p.Gender,
                ["id"] = p.Tmdb,
                ["imdb_id"] = p.Imdb,
                ["known_for_department"] = p.Department,
                ["name"] = p.Name,
                ["place_of_birth"] = p.Birthplace,
                ["popularity"] = 10.0 + p.Id % 7,
                ["profile_path"] = p.ProfilePath
            };
            if ((r.Q("append_to_response") ?? "").Contains("combined_credits"))
            {
                var items = r.C.Shows.Cast<object>().Concat(r.C.Movies).ToList();
                IEnumerable<(object Item, Role Role)> Roles(Func<object, IEnumerable<Role>> pick) =>
                    items.SelectMany(i => pick(i).Where(c => c.Person == p.Id).Select(c => (i, c)));
                var cast = Roles(i => i is Show s ? s.Cast.Concat(s.Guests) : ((Movie)i).Cast).Select((x, n) => Credit(r, p, x.Item, x.Role, false, n)).ToList();
                var crew = Roles(i => i is Show s ? s.Crew.Where(c => c.Department != "created by") : ((Movie)i).Crew).Select((x, n) => Credit(r, p, x.Item, x.Role, true, 100 + n)).ToList();
                d["combined_credits"] = new { cast, crew };
            }
            return Reply.Ok(d);
        }

        /// <summary>One entry of a person's combined_credits: a show ("tv") or a movie, as cast or crew.</summary>
        static Dictionary<string, object> Credit(Req r, Person p, object item, Role c, bool crew, int n)
        {
            var d = new Dictionary<string, object> { ["adult"] = false, ["credit_id"] = CreditId(p.Tmdb, n) };
            if (item is Show s)
            {
                d["id"] = s.Tmdb;
                d["name"] = d["original_name"] = s.Title;
                d["first_air_date"] = Day(s.FirstAired);
                d["poster_path"] = s.PosterPath;
                d["media_type"] = "tv";
                d["episode_count"] = s.Guests.Contains(c) ? 1 : s.Aired(r.Now).Count();
            }
            else if (item is Movie m)
            {
                d["id"] = m.Tmdb;
                d["title"] = d["original_title"] = m.Title;
                d["release_date"] = Day(m.Released);
                d["poster_path"] = m.PosterPath;
                d["media_type"] = "movie";
            }
            if (crew)
            {
                d["department"] = Department(c.Department);
                d["job"] = c.Job;
            }
            else
            {
                d["character"] = c.Character;
            }
            return d;
        }

        /// <summary>find/{id}?external_source=imdb_id|tvdb_id: shows, movies, people and episodes with that id.</summary>
        static Reply Find(Req r)
        {
            var id = r["id"];
            var source = r.Q("external_source");
            bool imdb = source == "imdb_id", tvdb = source == "tvdb_id";
            // tv_season_results is always empty, and episodes are found only by TVDB id, while
            // TMDB's find also resolves season ids and IMDb episode ids.
            return Reply.Ok(new
            {
                movie_results = r.C.Movies.Where(m => imdb && m.Imdb == id)
                    .Select(m => new { id = m.Tmdb, title = m.Title, original_title = m.Title, release_date = Day(m.Released), poster_path = m.PosterPath, backdrop_path = m.BackdropPath, media_type = "movie", vote_average = m.Rating }).ToList(),
                person_results = r.C.People.Where(p => imdb && p.Imdb == id)
                    .Select(p => new { id = p.Tmdb, name = p.Name, profile_path = p.ProfilePath, media_type = "person" }).ToList(),
                tv_results = r.C.Shows.Where(s => (imdb && s.Imdb == id) || (tvdb && s.Tvdb.ToString() == id))
                    .Select(s => new { id = s.Tmdb, name = s.Title, original_name = s.Title, overview = s.Overview, first_air_date = Day(s.FirstAired), poster_path = s.PosterPath, backdrop_path = s.BackdropPath, media_type = "tv", vote_average = s.Rating }).ToList(),
                tv_episode_results = r.C.Shows.SelectMany(s => s.AllEpisodes).Where(e => tvdb && e.Tvdb.ToString() == id)
                    .Select(e => new { id = e.Tmdb, name = e.Title, episode_number = e.Number, season_number = e.Season, show_id = e.Show.Tmdb, still_path = e.StillPath, air_date = Day(e.FirstAired) }).ToList(),
                tv_season_results = new List<object>()
            });
        }

        /// <summary>tv/changes: the shows with an episode airing between start_date (default: yesterday) and end_date (default: now).</summary>
        static Reply Changes(Req r)
        {
            // A show counts as changed when one of its episodes airs in the range, not when its
            // data is edited as on TMDB, and the answer is always a single page; end_date is moved
            // one day on so that the whole day is included.
            var start = DateTime.TryParse(r.Q("start_date"), out var s) ? s : r.Now.AddDays(-1);
            var end = DateTime.TryParse(r.Q("end_date"), out var e) ? e.AddDays(1) : r.Now;
            var results = r.C.Shows.Where(x => x.AllEpisodes.Any(ep => ep.FirstAired >= start && ep.FirstAired <= end)).Select(x => new { id = x.Tmdb, adult = false }).ToList();
            return Reply.Ok(new { results, page = 1, total_pages = 1, total_results = results.Count });
        }
    }
}
