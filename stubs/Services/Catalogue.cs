// Stands in for the remote services' data: the made-up catalogue (shows, seasons, episodes, movies, people) read from catalogue.json.
using System.Reflection;
using System.Text.Json;

namespace MIROVIA.Services
{
    public class Translation
    {
        public string Title { get; set; }
        public string Overview { get; set; }
        public string Tagline { get; set; }
    }

    public class Role
    {
        public long Person { get; set; }
        public string Character { get; set; }
        public string Job { get; set; }
        public string Department { get; set; }
        public int Season { get; set; }
        public int Episode { get; set; }
    }

    public class Person
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public string Born { get; set; }
        public string Died { get; set; }
        public string Birthplace { get; set; }
        public int Gender { get; set; }
        public string Department { get; set; }
        public string Biography { get; set; }
        public string Slug => Catalogue.Slugify(Name);
        public long Tmdb => Id + 90000;
        public string Imdb => "nm09" + Id.ToString("D5");
        public string ProfilePath => $"/mirovia/person-{Id}.jpg";
    }

    public class Airs
    {
        public string Time { get; set; }
        public string Timezone { get; set; }
    }

    public class SeasonData
    {
        public int Number { get; set; }
        public int Day { get; set; }
        public List<string> Episodes { get; set; }
        public Show Show;
        public List<Episode> EpisodeList = new();
        public long Trakt => Show.Id * 100 + Number;
        public long Tmdb => Show.Tmdb * 100 + Number;
        public long Tvdb => Show.Tvdb * 100 + Number;
        public string PosterPath => $"/mirovia/show-{Show.Id}-s{Number}.jpg";
    }

    public class Episode
    {
        public Show Show;
        public int Season;
        public int Number;
        public int Abs;
        public string Title;
        public DateTime FirstAired;
        /// <summary>
        /// Episode ids pack show, season and number together, so show 3, season 2, episode 5 gives
        /// Trakt 30205, and the Tmdb and Tvdb ids follow the same pattern from the show's own ids.
        /// </summary>
        public long Trakt => Show.Id * 10000 + Season * 100 + Number;
        public long Tmdb => Show.Tmdb * 10000 + Season * 100 + Number;
        public long Tvdb => Show.Tvdb * 10000 + Season * 100 + Number;
        public string Overview => $"{Show.Title}, season {Season}, episode {Number}: \"{Title}\".";
        public string StillPath => $"/mirovia/ep-{Trakt}.jpg";
        /// <summary>
        /// The rating is built from the show's rating shifted by -0.5 to +0.4 and clamped to 1–10.
        /// For season 1, episode 1, (7 + 3) % 10 - 5 gives -5, so a show rated 8.0 yields 7.5.
        /// Episodes that have not aired yet, and shows with no votes, give 0.
        /// </summary>
        public double Rating => Show.Votes == 0 || FirstAired > DateTime.UtcNow ? 0 : Math.Round(Math.Clamp(Show.Rating + ((Number * 7 + Season * 3) % 10 - 5) / 10.0, 1, 10), 1);
        public int Votes => Show.Votes == 0 || FirstAired > DateTime.UtcNow ? 0 : Show.Votes / (10 + Number);
    }

    public class Show
    {
        public long Id { get; set; }
        public string Title { get; set; }
        public string Network { get; set; }
        public string Country { get; set; }
        public string Language { get; set; }
        public string Certification { get; set; }
        public bool Ended { get; set; }
        public string[] Genres { get; set; }
        public int Runtime { get; set; }
        public float Rating { get; set; }
        public int Votes { get; set; }
        public int Watchers { get; set; }
        public Airs Airs { get; set; }
        public string Overview { get; set; }
        public Dictionary<string, Translation> Translations { get; set; } = new();
        public List<Role> Cast { get; set; } = new();
        public List<Role> Crew { get; set; } = new();
        public List<Role> Guests { get; set; } = new();
        public List<SeasonData> Seasons { get; set; } = new();
        public string Slug => Catalogue.Slugify(Title);
        /// <summary>
        /// Outside ids are made up as Id plus a fixed offset. Show 12 gets TVDB 70012, TMDB 80012
        /// and IMDb tt0900012.
        /// </summary>
        public long Tvdb => Id + 70000;
        public long Tmdb => Id + 80000;
        public string Imdb => "tt09" + Id.ToString("D5");
        public string PosterPath => $"/mirovia/show-{Id}-poster.jpg";
        public string BackdropPath => $"/mirovia/show-{Id}-backdrop.jpg";
        public IEnumerable<Episode> AllEpisodes => Seasons.SelectMany(s => s.EpisodeList);
        public IEnumerable<Episode> Aired(DateTime now) => AllEpisodes.Where(e => e.FirstAired <= now);
        public DateTime FirstAired => AllEpisodes.Min(e => e.FirstAired);
        public string AirDay;

        public string Status(DateTime now)
        {
            if (!Aired(now).Any())
                return "upcoming";
            // A show with both aired and future episodes counts as returning even when Ended is
            // set. Ended only decides the status once every episode has aired.
            if (AllEpisodes.Any(e => e.FirstAired > now))
                return "returning series";
            return Ended ? "ended" : "returning series";
        }
    }

    public class Movie
    {
        public long Id { get; set; }
        public string Title { get; set; }
        public string Tagline { get; set; }
        public int Day { get; set; }
        public int Runtime { get; set; }
        public string Certification { get; set; }
        public string Country { get; set; }
        public string Language { get; set; }
        public string[] Genres { get; set; }
        public float Rating { get; set; }
        public int Votes { get; set; }
        public int Watchers { get; set; }
        public long Budget { get; set; }
        public long Revenue { get; set; }
        public string Overview { get; set; }
        public Dictionary<string, Translation> Translations { get; set; } = new();
        public List<Role> Cast { get; set; } = new();
        public List<Role> Crew { get; set; } = new();
        public DateTime Released;
        public string Slug => Catalogue.Slugify(Title) + "-" + Released.Year;
        public long Tmdb => Id + 90000;
        public string Imdb => "tt09" + Id.ToString("D5");
        public string PosterPath => $"/mirovia/movie-{Id}-poster.jpg";
        public string BackdropPath => $"/mirovia/movie-{Id}-backdrop.jpg";
        public string Status(DateTime now) => Released <= now ? "released" : "post production";
    }

    public class SeedItem
    {
        public long Show { get; set; }
        public long Movie { get; set; }
        public int Season { get; set; }
        public int Episode { get; set; }
        public int Day { get; set; }
    }

    public class SeedList
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public int Day { get; set; }
        public List<SeedItem> Items { get; set; } = new();
    }

    public class Friend
    {
        public string Username { get; set; }
        public string Name { get; set; }
        public int Day { get; set; }
        public List<SeedItem> History { get; set; } = new();
        public List<SeedList> Lists { get; set; } = new();
    }

    public class SeedComment : SeedItem
    {
        public string User { get; set; }
        public string Text { get; set; }
        public bool Spoiler { get; set; }
        public List<SeedComment> Replies { get; set; } = new();
    }

    public class Catalogue
    {
        public List<Person> People { get; set; } = new();
        public List<Show> Shows { get; set; } = new();
        public List<Movie> Movies { get; set; } = new();
        public List<Friend> Friends { get; set; } = new();
        public List<SeedComment> Comments { get; set; } = new();

        /// <summary>Start of the current UTC day at load time; the catalogue's day offsets count from it.</summary>
        public DateTime Today;
        public DateTime LoadedAt;
        readonly Dictionary<long, Episode> _episodes = new();

        public static Catalogue Load(string path = null)
        {
            string json;
            // The loader reads catalogue.json beside the app first. If that file is absent, it
            // falls back to the embedded resource of the same name.
            path ??= Path.Combine(AppContext.BaseDirectory, "catalogue.json");
            if (File.Exists(path))
            {
                json = File.ReadAllText(path);
            }
            else
            {
                using var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("catalogue.json");
                using var reader = new StreamReader(stream);
                json = reader.ReadToEnd();
            }
            var options = new JsonSerializerOptions { PropertyNameCaseInsensitive = true, ReadCommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true };
            var c = JsonSerializer.Deserialize<Catalogue>(json, options);
            c.Prepare(DateTime.UtcNow);
            return c;
        }

        void Prepare(DateTime now)
        {
            LoadedAt = now;
            Today = now.Date;
            foreach (var show in Shows)
            {
                var zone = FindZone(show.Airs?.Timezone);
                var time = TimeSpan.TryParse(show.Airs?.Time, out var t) ? t : TimeSpan.FromHours(20);
                int abs = 0;
                foreach (var season in show.Seasons.OrderBy(s => s.Number))
                {
                    season.Show = show;
                    for (int i = 0; i < season.Episodes.Count; i++)
                    {
                        // Episodes fall one week apart, starting at the season's Day offset from
                        // Today, at the show's local air time, which is 20:00 when Time is missing
                        // or unparsable. A Day of -14 with three episodes puts them 14 days ago, 7
                        // days ago and today. An empty or unknown zone treats that local time as
                        // UTC.
                        var local = DateTime.SpecifyKind(Today.AddDays(season.Day + 7 * i) + time, DateTimeKind.Unspecified);
                        var aired = zone == null ? DateTime.SpecifyKind(local, DateTimeKind.Utc) : TimeZoneInfo.ConvertTimeToUtc(local, zone);
                        var ep = new Episode { Show = show, Season = season.Number, Number = i + 1, Abs = ++abs, Title = season.Episodes[i], FirstAired = aired };
                        season.EpisodeList.Add(ep);
                        _episodes[ep.Trakt] = ep;
                    }
                }
                show.AirDay = Today.AddDays(show.Seasons.OrderBy(s => s.Number).Last().Day).DayOfWeek.ToString();
            }
            foreach (var movie in Movies)
            {
                movie.Released = Today.AddDays(movie.Day);
            }
        }

        static TimeZoneInfo FindZone(string id)
        {
            try
            {
                return string.IsNullOrEmpty(id) ? null : TimeZoneInfo.FindSystemTimeZoneById(id);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static string Slugify(string text)
        {
            var chars = text.ToLowerInvariant().Select(ch => char.IsLetterOrDigit(ch) ? ch : '-').ToArray();
            return string.Join("-", new string(chars).Split('-', StringSplitOptions.RemoveEmptyEntries));
        }

        #region Look-ups

        /// <summary>A show by trakt id, slug, IMDb id, TVDB id or TMDB id (the id ranges do not overlap).</summary>
        public Show FindShow(string id)
        {
            if (string.IsNullOrEmpty(id))
                return null;
            return Shows.FirstOrDefault(s => s.Id.ToString() == id || s.Slug == id || s.Imdb == id || s.Tvdb.ToString() == id || s.Tmdb.ToString() == id);
        }

        public Movie FindMovie(string id)
        {
            if (string.IsNullOrEmpty(id))
                return null;
            return Movies.FirstOrDefault(m => m.Id.ToString() == id || m.Slug == id || m.Imdb == id || m.Tmdb.ToString() == id);
        }

        public Person FindPerson(string id)
        {
            if (string.IsNullOrEmpty(id))
                return null;
            return People.FirstOrDefault(p => p.Id.ToString() == id || p.Slug == id || p.Imdb == id || p.Tmdb.ToString() == id);
        }

        public Person Person(long id) => People.FirstOrDefault(p => p.Id == id);

        public Episode FindEpisode(long traktId) => _episodes.TryGetValue(traktId, out var e) ? e : null;

        public Episode FindEpisode(Show show, int season, int number) =>
            show?.AllEpisodes.FirstOrDefault(e => e.Season == season && e.Number == number);

        public SeasonData FindSeason(long traktId) =>
            Shows.SelectMany(s => s.Seasons).FirstOrDefault(s => s.Trakt == traktId);

        /// <summary>Resolves a trakt "ids" object ({trakt, slug, imdb, tmdb, tvdb}) for the given kind.</summary>
        public object Resolve(string kind, Func<string, string> ids)
        {
            foreach (var key in new[] { "trakt", "slug", "imdb", "tmdb", "tvdb" })
            {
                var v = ids(key);
                if (string.IsNullOrEmpty(v))
                    continue;
                object found = kind switch
                {
                    "show" => key == "trakt" ? Shows.FirstOrDefault(s => s.Id.ToString() == v) : FindShow(v),
                    "movie" => key == "trakt" ? Movies.FirstOrDefault(m => m.Id.ToString() == v) : FindMovie(v),
                    "person" => FindPerson(v),
                    "season" => Shows.SelectMany(s => s.Seasons).FirstOrDefault(s => (key == "trakt" ? s.Trakt : key == "tmdb" ? s.Tmdb : s.Tvdb).ToString() == v),
                    "episode" => _episodes.Values.FirstOrDefault(e => (key == "trakt" ? e.Trakt : key == "tmdb" ? e.Tmdb : e.Tvdb).ToString() == v),
                    _ => null
                };
                if (found != null)
                    return found;
            }
            return null;
        }

        #endregion
    }
}
