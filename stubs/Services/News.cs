// Stands in for the news RSS search feeds the app reads (its two news hosts, routed in Program.cs): items about the catalogue's shows and movies named in the query.
using System.Xml.Linq;

namespace MIROVIA.Services
{
    public static class News
    {
        public static Router Routes()
        {
            var r = new Router();
            r.Get("news/search", Feed)
             .Get("news/feeds", Feed);
            return r;
        }

        /// <summary>
        /// RSS 2.0 items for every show or movie whose title (or translated title) is in ?q=: the show's episodes of the
        /// last 60 days and the next one to air, or the movie's release.
        /// </summary>
        static Reply Feed(Req r)
        {
            var q = (r.Q("q") ?? "").ToLowerInvariant();
            var lang = (r.Q("mkt") ?? r.Q("hl") ?? "en").Split('-')[0];
            var items = new List<(string Title, string Link, DateTime Date)>();
            foreach (var s in r.C.Shows.Where(s => Named(q, s.Title, s.Translations)))
            {
                var title = s.Translations.TryGetValue(lang, out var t) ? t.Title : s.Title;
                foreach (var e in s.AllEpisodes.Where(e => e.FirstAired <= r.Now && e.FirstAired > r.Now.AddDays(-60)))
                    items.Add(($"{title}: \"{e.Title}\" (S{e.Season:00}E{e.Number:00}) aired on {s.Network}", Link(r, s.Slug, e), e.FirstAired));
                if (s.AllEpisodes.Where(e => e.FirstAired > r.Now).OrderBy(e => e.FirstAired).FirstOrDefault() is Episode next)
                    items.Add(($"{title}: \"{next.Title}\" (S{next.Season:00}E{next.Number:00}) airs {next.FirstAired:d MMMM} on {s.Network}", Link(r, s.Slug, next), r.C.LoadedAt.AddHours(-6)));
            }
            foreach (var m in r.C.Movies.Where(m => Named(q, m.Title, m.Translations)))
            {
                var title = m.Translations.TryGetValue(lang, out var t) ? t.Title : m.Title;
                var when = m.Released <= r.Now ? "in cinemas since" : "coming to cinemas on";
                items.Add(($"{title} {when} {m.Released:d MMMM yyyy}", $"https://{r.Host}/news/mirovia/{m.Slug}", m.Released <= r.Now ? m.Released : r.C.LoadedAt.AddHours(-6)));
            }
            var rss = new XDocument(new XElement("rss", new XAttribute("version", "2.0"),
                new XElement("channel",
                    new XElement("title", "News: " + r.Q("q")),
                    new XElement("link", $"https://{r.Host}/"),
                    new XElement("description", "News search results"),
                    items.OrderByDescending(i => i.Date).Select(i => new XElement("item",
                        new XElement("title", i.Title),
                        new XElement("link", i.Link),
                        new XElement("pubDate", i.Date.ToString("r")))))));
            return new Reply { Body = rss.Declaration + rss.ToString(), ContentType = "application/rss+xml; charset=utf-8" };
        }

        static bool Named(string q, string title, Dictionary<string, Translation> translations) =>
            q.Length > 0 && new[] { title }.Concat(translations.Values.Select(t => t.Title)).Any(t => q.Contains(t.ToLowerInvariant()));

        static string Link(Req r, string slug, Episode e) => $"https://{r.Host}/news/mirovia/{slug}/s{e.Season:00}e{e.Number:00}";
    }
}
