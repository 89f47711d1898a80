// Stands in for the trakt.tv API's JSON shapes: shows, seasons, episodes, movies, people, users, lists and comments as its replies carry them.
namespace MIROVIA.Services
{
    public static partial class Trakt
    {
        const string ImageBase = "http://image.tmdb.org/t/p/";

        static object ShowIds(Show s) => new { trakt = s.Id, slug = s.Slug, tvdb = s.Tvdb, imdb = s.Imdb, tmdb = s.Tmdb };

        static string[] Langs(Dictionary<string, Translation> t, string original) => new[] { original }.Concat(t.Keys).Distinct().ToArray();

        static int CommentCount(Req r, string kind, long id) => r.S.Comments.Count(c => c.Kind == kind && c.ItemId == id && c.ParentId == 0);

        /// <summary>
        /// The homepage is built from the network and slug on an .example host, and updated_at is
        /// the catalogue's load time for every show, unlike trakt.tv, which gives each show's own
        /// homepage and its own last update time.
        /// </summary>
        public static object ShowObj(Req r, Show s) => new
        {
            title = s.Title,
            year = s.FirstAired.Year,
            ids = ShowIds(s),
            overview = s.Overview,
            first_aired = J.Iso(s.FirstAired),
            airs = new { day = s.AirDay, time = s.Airs?.Time, timezone = s.Airs?.Timezone },
            runtime = s.Runtime,
            certification = s.Certification,
            network = s.Network,
            country = s.Country,
            homepage = $"https://{Catalogue.Slugify(s.Network)}.example/{s.Slug}",
            status = s.Status(r.Now),
            rating = s.Rating,
            votes = s.Votes,
            comment_count = CommentCount(r, "show", s.Id),
            updated_at = J.Iso(r.C.LoadedAt),
            language = s.Language,
            available_translations = Langs(s.Translations, s.Language),
            genres = s.Genres,
            aired_episodes = s.Aired(r.Now).Count()
        };

        /// <summary>
        /// available_translations holds only the show's language here, where trakt.tv lists each
        /// language the episode has a translation in.
        /// </summary>
        public static object EpisodeObj(Req r, Episode e) => new
        {
            season = e.Season,
            number = e.Number,
            title = e.Title,
            ids = new { trakt = e.Trakt, tvdb = e.Tvdb, tmdb = e.Tmdb },
            number_abs = e.Abs,
            overview = e.Overview,
            rating = e.Rating,
            votes = e.Votes,
            comment_count = CommentCount(r, "episode", e.Trakt),
            first_aired = J.Iso(e.FirstAired),
            updated_at = J.Iso(r.C.LoadedAt),
            available_translations = new[] { e.Show.Language },
            runtime = e.Show.Runtime
        };

        public static object SeasonObj(Req r, SeasonData se, bool withEpisodes) => new
        {
            number = se.Number,
            ids = new { trakt = se.Trakt, tvdb = se.Tvdb, tmdb = se.Tmdb },
            rating = se.EpisodeList.Count == 0 ? 0 : se.EpisodeList.Average(e => e.Rating),
            votes = se.EpisodeList.Sum(e => e.Votes),
            episode_count = se.EpisodeList.Count,
            aired_episodes = se.EpisodeList.Count(e => e.FirstAired <= r.Now),
            title = "Season " + se.Number,
            first_aired = J.Iso(se.EpisodeList.Min(e => e.FirstAired)),
            updated_at = J.Iso(r.C.LoadedAt),
            network = se.Show.Network,
            episodes = withEpisodes ? se.EpisodeList.Select(e => EpisodeObj(r, e)).ToList() : null
        };

        public static object MovieObj(Req r, Movie m) => new
        {
            title = m.Title,
            year = m.Released.Year,
            ids = new { trakt = m.Id, slug = m.Slug, imdb = m.Imdb, tmdb = m.Tmdb },
            tagline = m.Tagline,
            overview = m.Overview,
            released = m.Released.ToString("yyyy-MM-dd"),
            runtime = m.Runtime,
            country = m.Country,
            homepage = $"https://movies.example/{m.Slug}",
            status = m.Status(r.Now),
            rating = m.Rating,
            votes = m.Votes,
            comment_count = CommentCount(r, "movie", m.Id),
            updated_at = J.Iso(r.C.LoadedAt),
            language = m.Language,
            available_translations = Langs(m.Translations, m.Language),
            genres = m.Genres,
            certification = m.Certification
        };

        public static object PersonObj(Person p) => new
        {
            name = p.Name,
            ids = new { trakt = p.Id, slug = p.Slug, imdb = p.Imdb, tmdb = p.Tmdb },
            biography = p.Biography,
            birthday = p.Born,
            death = p.Died,
            birthplace = p.Birthplace,
            gender = p.Gender == 1 ? "female" : "male",
            known_for_department = p.Department?.ToLowerInvariant()
        };

        /// <summary>
        /// private and vip are fixed false and the avatar is a placeholder URL built from the
        /// username, unlike trakt.tv, which reports the account's own privacy, VIP status and
        /// avatar.
        /// </summary>
        static object UserObj(Req r, string username)
        {
            var u = r.S.Users.TryGetValue(username, out var found) ? found : null;
            return new
            {
                username,
                @private = false,
                name = u?.Name ?? username,
                vip = false,
                vip_ep = false,
                ids = new { slug = username },
                images = new { avatar = new { full = $"https://avatars.example/{username}.png" } }
            };
        }

        /// <summary>{type, show|season|episode|movie|person (+show for seasons and episodes)}, as list-like replies carry items.</summary>
        static Dictionary<string, object> Item(Req r, string kind, long id)
        {
            var d = new Dictionary<string, object> { ["type"] = kind };
            switch (kind)
            {
                case "show":
                    d["show"] = ShowObj(r, r.C.FindShow(id.ToString()));
                    break;
                case "movie":
                    d["movie"] = MovieObj(r, r.C.FindMovie(id.ToString()));
                    break;
                case "season":
                    var se = r.C.FindSeason(id);
                    d["season"] = SeasonObj(r, se, false);
                    d["show"] = ShowObj(r, se.Show);
                    break;
                case "episode":
                    var e = r.C.FindEpisode(id);
                    d["episode"] = EpisodeObj(r, e);
                    d["show"] = ShowObj(r, e.Show);
                    break;
                case "person":
                    d["person"] = PersonObj(r.C.Person(id));
                    break;
            }
            return d;
        }

        static object CommentObj(Req r, CommentEntry c)
        {
            var author = r.S.Users.TryGetValue(c.User, out var u) ? u : null;
            var plays = author?.History.Count(h => h.Kind == c.Kind && h.ItemId == c.ItemId) ?? 0;
            return new
            {
                id = c.Id,
                parent_id = c.ParentId,
                created_at = J.Iso(c.CreatedAt),
                updated_at = J.Iso(c.UpdatedAt),
                comment = c.Text,
                spoiler = c.Spoiler,
                review = c.Review,
                replies = r.S.Comments.Count(x => x.ParentId == c.Id),
                likes = c.Likes.Count,
                user_rating = author?.Ratings.FirstOrDefault(x => x.Kind == c.Kind && x.Id == c.ItemId)?.Rating,
                user_stats = new { play_count = plays, completed_count = plays > 0 ? 1 : 0 },
                user = UserObj(r, c.User)
            };
        }

        /// <summary>
        /// Type, display_numbers, allow_comments and the rank/asc sort are fixed for every list in
        /// this stub, unlike trakt.tv, which returns each list's own settings.
        /// </summary>
        static object ListObj(Req r, UserList l) => new
        {
            name = l.Name,
            description = l.Description,
            privacy = l.Privacy,
            type = "personal",
            display_numbers = false,
            allow_comments = true,
            sort_by = "rank",
            sort_how = "asc",
            created_at = J.Iso(l.CreatedAt),
            updated_at = J.Iso(l.UpdatedAt),
            item_count = l.Items.Count,
            comment_count = CommentCount(r, "list", l.Id),
            likes = l.LikedBy.Count,
            ids = new { trakt = l.Id, slug = l.Slug },
            user = UserObj(r, l.Owner)
        };

        static Dictionary<string, object> ListedObj(Req r, Listed x, int rank)
        {
            var d = Item(r, x.Kind, x.Id);
            d["rank"] = rank;
            d["id"] = x.ItemId;
            d["listed_at"] = J.Iso(x.At);
            d["notes"] = x.Notes;
            return d;
        }

        static object CastObj(Role role, Person p, int episodes, bool regular) => new
        {
            characters = new[] { role.Character },
            character = role.Character,
            episode_count = episodes,
            series_regular = regular,
            person = PersonObj(p)
        };

        /// <summary>Crew grouped by department ("created by", "directing", "writing", ...).</summary>
        static Dictionary<string, object> CrewObj(Req r, IEnumerable<Role> crew) =>
            crew.GroupBy(c => c.Department ?? "production")
                .ToDictionary(g => g.Key, g => (object)g.Select(c => new { jobs = new[] { c.Job }, job = c.Job, person = PersonObj(r.C.Person(c.Person)) }).ToList());

        static object TranslationObj(string lang, string title, string overview, string tagline) => new
        {
            title,
            overview,
            tagline,
            language = lang,
            country = lang switch { "en" => "us", "pt" => "br", _ => lang }
        };

        static string SeasonWord(string lang) => lang switch
        {
            "fr" => "Saison",
            "es" or "pt" => "Temporada",
            "de" => "Staffel",
            "it" => "Stagione",
            _ => "Season"
        };
    }
}
