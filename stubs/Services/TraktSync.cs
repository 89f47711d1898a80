// Stands in for the trakt.tv API's per-user part: history, watched, watchlist, collection, ratings, checkin, comments, lists, recommendations, hidden items, stats and last activities, computed from the in-memory state.
using System.Text.Json.Nodes;

namespace MIROVIA.Services
{
    public static partial class Trakt
    {
        static readonly (string Key, string Kind)[] Kinds = { ("movies", "movie"), ("shows", "show"), ("seasons", "season"), ("episodes", "episode") };

        static Dictionary<string, int> Counts() => Kinds.ToDictionary(k => k.Key, k => 0);

        static Dictionary<string, List<object>> Missing() => Kinds.ToDictionary(k => k.Key, k => new List<object>());

        /// <summary>Calls f for each body item of these kinds that the catalogue knows; returns the others as not_found.</summary>
        static Dictionary<string, List<object>> EachItem(Req r, IEnumerable<(string Key, string Kind)> kinds, Action<string, string, object, JsonNode> f)
        {
            var nf = Missing();
            foreach (var (key, kind) in kinds)
            {
                foreach (var item in J.Arr(r.Body, key))
                {
                    if (Resolve(r, kind, item) is object found)
                        f(key, kind, found, item);
                    else
                        nf[key].Add(IdsOf(item));
                }
            }
            return nf;
        }

        static object Resolve(Req r, string kind, JsonNode item) => r.C.Resolve(kind, key => J.Str(J.Get(item, "ids"), key));

        static object IdsOf(JsonNode item) => new { ids = J.Get(item, "ids")?.DeepClone() };

        static long IdOf(object o) => o switch
        {
            Show s => s.Id,
            Movie m => m.Id,
            SeasonData se => se.Trakt,
            Episode e => e.Trakt,
            Person p => p.Id,
            _ => 0
        };

        static long ShowIdOf(Req r, Listed l) => l.Kind switch
        {
            "show" => l.Id,
            "season" => r.C.FindSeason(l.Id)?.Show.Id ?? 0,
            "episode" => r.C.FindEpisode(l.Id)?.Show.Id ?? 0,
            _ => 0
        };

        /// <summary>True when the entry is the item, or a season or episode of it.</summary>
        static bool Covers(Req r, Listed l, string kind, long id)
        {
            if (l.Kind == kind && l.Id == id)
                return true;
            if (kind == "show")
                return l.Kind != "movie" && ShowIdOf(r, l) == id;
            return kind == "season" && l.Kind == "episode" && r.C.FindEpisode(l.Id) is Episode e && e.Show.Id * 100 + e.Season == id;
        }

        static int Int(JsonNode n, string key) => (int)(J.Num(n, key) ?? -1);

        /// <summary>The episodes a body item stands for: an episode, a season's or a show's (optionally only some seasons/episodes).</summary>
        static List<Episode> EpisodesOf(Req r, object found, JsonNode item, bool airedOnly)
        {
            bool Keep(Episode e) => !airedOnly || e.FirstAired <= r.Now;
            switch (found)
            {
                case Episode e:
                    return new List<Episode> { e };
                case SeasonData se:
                    return se.EpisodeList.Where(Keep).ToList();
                case Show s:
                    var seasons = J.Arr(item, "seasons").ToList();
                    if (seasons.Count == 0)
                        return s.AllEpisodes.Where(Keep).ToList();
                    var list = new List<Episode>();
                    foreach (var sn in seasons)
                    {
                        var numbers = J.Arr(sn, "episodes").Select(en => Int(en, "number")).ToList();
                        list.AddRange(s.AllEpisodes.Where(e => Keep(e) && e.Season == Int(sn, "number") && (numbers.Count == 0 || numbers.Contains(e.Number))));
                    }
                    return list;
            }
            return new List<Episode>();
        }

        static DateTime WatchedAt(Req r, JsonNode item, DateTime released) =>
            J.Str(item, "watched_at") == "released" ? released : J.Date(item, "watched_at") ?? r.Now;

        #region History and watched

        static Reply AddHistory(Req r)
        {
            var u = r.User;
            var added = Counts();
            var nf = EachItem(r, Kinds, (key, kind, found, item) =>
            {
                var eps = found is Movie ? new List<Episode>() : EpisodesOf(r, found, item, kind != "episode");
                if (found is Movie m)
                {
                    u.History.Add(new HistoryEntry { Id = r.S.NextId(), Kind = "movie", ItemId = m.Id, WatchedAt = WatchedAt(r, item, m.Released), Action = "watch" });
                    u.Watchlist.RemoveAll(l => l.Kind == "movie" && l.Id == m.Id);
                }
                foreach (var e in eps)
                    u.History.Add(new HistoryEntry { Id = r.S.NextId(), Kind = "episode", ItemId = e.Trakt, WatchedAt = WatchedAt(r, item, e.FirstAired), Action = "watch" });
                added["episodes"] += eps.Count;
                if (kind != "episode")
                    added[key]++;
            });
            u.Touch("movies.watched_at", "episodes.watched_at");
            return Reply.Ok(new { added, not_found = nf }, 201);
        }

        /// <summary>Removes history entries by their ids, or all plays of the movies, shows, seasons and episodes named.</summary>
        static Reply RemoveHistory(Req r)
        {
            var u = r.User;
            var deleted = Counts();
            foreach (var h in u.History.Where(h => J.Arr(r.Body, "ids").Any(n => J.Str(n) == h.Id.ToString())).ToList())
            {
                u.History.Remove(h);
                deleted[h.Kind + "s"]++;
            }
            var nf = EachItem(r, Kinds, (key, kind, found, item) =>
            {
                var ids = found is Movie m ? new HashSet<long> { m.Id } : EpisodesOf(r, found, item, false).Select(e => e.Trakt).ToHashSet();
                var removed = u.History.RemoveAll(h => h.Kind == (found is Movie ? "movie" : "episode") && ids.Contains(h.ItemId));
                deleted[found is Movie ? "movies" : "episodes"] += removed;
                if (kind is "show" or "season")
                    deleted[key]++;
            });
            u.Touch("movies.watched_at", "episodes.watched_at");
            return Reply.Ok(new { deleted, not_found = nf });
        }

        static Reply History(Req r, UserState u)
        {
            var id = r["id"];
            // Only the episodes type, or no type, is served here; trakt.tv also filters history by
            // movies, shows and seasons, but this stub answers those with 404.
            if (r["type"] != null && r["type"] != "episodes")
                return Reply.Error(404, "unknown type");
            var items = u.History.Where(x => r["type"] == null || x.Kind == "episode" && (id == null || x.ItemId.ToString() == id))
                .OrderByDescending(x => x.WatchedAt).ThenByDescending(x => x.Id)
                .Select(x =>
                {
                    var d = Item(r, x.Kind, x.ItemId);
                    d["id"] = x.Id;
                    d["watched_at"] = J.Iso(x.WatchedAt);
                    d["action"] = x.Action;
                    return d;
                });
            return Reply.Page(r, items, 10);
        }

        static Reply Watched(Req r)
        {
            var u = r.User;
            if (r["type"] == "movies")
            {
                return Reply.Page(r, u.History.Where(h => h.Kind == "movie").GroupBy(h => h.ItemId)
                    .OrderByDescending(g => g.Max(h => h.WatchedAt))
                    .Select(g => new
                    {
                        plays = g.Count(),
                        last_watched_at = J.Iso(g.Max(h => h.WatchedAt)),
                        last_updated_at = J.Iso(g.Max(h => h.WatchedAt)),
                        movie = MovieObj(r, r.C.FindMovie(g.Key.ToString()))
                    }), 0);
            }
            if (r["type"] != "shows")
                return Reply.Error(404, "unknown type");
            var eps = u.History.Where(h => h.Kind == "episode").Select(h => (h, e: r.C.FindEpisode(h.ItemId)));
            return Reply.Page(r, eps.GroupBy(x => x.e.Show).OrderByDescending(g => g.Max(x => x.h.WatchedAt))
                .Select(g => new
                {
                    plays = g.Count(),
                    last_watched_at = J.Iso(g.Max(x => x.h.WatchedAt)),
                    last_updated_at = J.Iso(g.Max(x => x.h.WatchedAt)),
                    show = ShowObj(r, g.Key),
                    seasons = g.GroupBy(x => x.e.Season).OrderBy(sg => sg.Key).Select(sg => new
                    {
                        number = sg.Key,
                        episodes = sg.GroupBy(x => x.e.Number).OrderBy(eg => eg.Key).Select(eg => new
                        {
                            number = eg.Key,
                            plays = eg.Count(),
                            last_watched_at = J.Iso(eg.Max(x => x.h.WatchedAt))
                        }).ToList()
                    }).ToList()
                }), 0);
        }

        #endregion

        #region Watchlist, collection, personal recommendations, list items

        /// <summary>Adds body items to (or removes them from) a set: watchlist, collection, personal recommendations or a list.</summary>
        static Reply Toggle(Req r, List<Listed> set, bool remove, string activity, string extraActivity, int limit = 0, bool showsAndMoviesOnly = false)
        {
            var u = r.User;
            var done = Counts();
            var existing = Counts();
            var wanted = new List<(string Key, string Kind, long Id, JsonNode Item)>();
            var nf = EachItem(r, Kinds.Where(k => !showsAndMoviesOnly || k.Kind is "show" or "movie"), (key, kind, found, item) => wanted.Add((key, kind, IdOf(found), item)));
            if (!remove && limit > 0 && set.Count + wanted.Count(w => !set.Any(l => l.Kind == w.Kind && l.Id == w.Id)) > limit)
                return Reply.Error(420, "limit exceeded");
            foreach (var w in wanted)
            {
                if (remove)
                {
                    if (set.RemoveAll(l => Covers(r, l, w.Kind, w.Id)) > 0)
                        done[w.Key]++;
                }
                else if (set.Any(l => l.Kind == w.Kind && l.Id == w.Id))
                {
                    existing[w.Key]++;
                }
                else
                {
                    set.Add(new Listed { ItemId = r.S.NextId(), Kind = w.Kind, Id = w.Id, At = r.Now, Notes = J.Str(w.Item, "notes") });
                    done[w.Key]++;
                }
                if (activity != null)
                    u.Touch((activity == "collected_at" && w.Kind != "movie" ? "episodes" : w.Key) + "." + activity);
            }
            if (extraActivity != null && wanted.Count > 0)
                u.Touch(extraActivity);
            var body = new Dictionary<string, object>
            {
                [remove ? "deleted" : "added"] = done,
                ["not_found"] = nf,
                ["list"] = new { updated_at = J.Iso(r.Now), item_count = set.Count }
            };
            if (!remove)
                body["existing"] = existing;
            return Reply.Ok(body, remove ? 200 : 201);
        }

        /// <summary>A watchlist or personal recommendations, optionally filtered by type (movies, shows, seasons, episodes).</summary>
        static Reply Listing(Req r, List<Listed> set)
        {
            var types = r["type"] is string t && t != "all" ? t.Split(',').Select(x => x.TrimEnd('s')).ToArray() : null;
            var items = set.Select((x, i) => (x, rank: i + 1)).Where(p => types == null || types.Contains(p.x.Kind));
            return Reply.Page(r, items.Select(p => ListedObj(r, p.x, p.rank)), 0);
        }

        static List<(Episode e, DateTime at)> CollectedEpisodes(Req r, UserState u)
        {
            var result = new Dictionary<long, (Episode, DateTime)>();
            foreach (var l in u.Collection)
            {
                IEnumerable<Episode> eps = l.Kind switch
                {
                    "show" => r.C.FindShow(l.Id.ToString()).Aired(r.Now),
                    "season" => r.C.FindSeason(l.Id).EpisodeList.Where(e => e.FirstAired <= r.Now),
                    "episode" => new[] { r.C.FindEpisode(l.Id) },
                    _ => Enumerable.Empty<Episode>()
                };
                foreach (var e in eps)
                    result.TryAdd(e.Trakt, (e, l.At));
            }
            return result.Values.ToList();
        }

        static Reply Collection(Req r, UserState u)
        {
            if (r["type"] == "movies")
            {
                return Reply.Page(r, u.Collection.Where(l => l.Kind == "movie").OrderByDescending(l => l.At).Select(l => new
                {
                    collected_at = J.Iso(l.At),
                    updated_at = J.Iso(l.At),
                    last_updated_at = J.Iso(l.At),
                    movie = MovieObj(r, r.C.FindMovie(l.Id.ToString()))
                }), 0);
            }
            if (r["type"] != "shows")
                return Reply.Error(404, "unknown type");
            var eps = CollectedEpisodes(r, u);
            return Reply.Page(r, u.Collection.Where(l => l.Kind != "movie").GroupBy(l => ShowIdOf(r, l)).OrderByDescending(g => g.Max(l => l.At)).Select(g => new
            {
                collected_at = J.Iso(g.Max(l => l.At)),
                last_collected_at = J.Iso(g.Max(l => l.At)),
                last_updated_at = J.Iso(g.Max(l => l.At)),
                show = ShowObj(r, r.C.FindShow(g.Key.ToString())),
                seasons = eps.Where(x => x.e.Show.Id == g.Key).GroupBy(x => x.e.Season).OrderBy(sg => sg.Key).Select(sg => new
                {
                    number = sg.Key,
                    episodes = sg.OrderBy(x => x.e.Number).Select(x => new { number = x.e.Number, collected_at = J.Iso(x.at) }).ToList()
                }).ToList()
            }), 0);
        }

        static UserList FindList(Req r, UserState u) =>
            r.S.Lists.FirstOrDefault(l => l.Owner == u.Username && (l.Id.ToString() == r["id"] || l.Slug == r["id"]));

        static Reply SaveList(Req r, UserState u)
        {
            UserList l;
            var name = J.Str(r.Body, "name");
            if (r["id"] == null)
            {
                if (string.IsNullOrWhiteSpace(name))
                    return Reply.Ok(new { errors = new { name = new[] { "can't be blank" } } }, 422);
                l = new UserList { Id = r.S.NextId(), Owner = u.Username, CreatedAt = r.Now };
                r.S.Lists.Add(l);
            }
            else if ((l = FindList(r, u)) == null)
            {
                return Reply.Error(404, "list not found");
            }
            if (!string.IsNullOrWhiteSpace(name))
                l.Name = name.Trim();
            if (J.Get(r.Body, "description") != null)
                l.Description = J.Str(r.Body, "description");
            if (J.Str(r.Body, "privacy") is string privacy)
                l.Privacy = privacy;
            l.UpdatedAt = r.Now;
            u.Touch("lists.updated_at");
            return Reply.Ok(ListObj(r, l), r["id"] == null ? 201 : 200);
        }

        static Reply DeleteList(Req r, UserState u)
        {
            var l = FindList(r, u);
            if (l == null)
                return Reply.Error(404, "list not found");
            r.S.Lists.Remove(l);
            u.Touch("lists.updated_at");
            return Reply.Empty();
        }

        static Reply ListItems(Req r, UserState u)
        {
            var l = FindList(r, u);
            return l == null ? Reply.Error(404, "list not found") : Listing(r, l.Items);
        }

        static Reply ChangeListItems(Req r, UserState u, bool remove)
        {
            var l = FindList(r, u);
            if (l == null)
                return Reply.Error(404, "list not found");
            var reply = Toggle(r, l.Items, remove, null, "lists.updated_at");
            l.UpdatedAt = r.Now;
            return reply;
        }

        #endregion

        #region Ratings, hidden items, suggestions

        static Reply Ratings(Req r)
        {
            var type = r["type"];
            var items = r.User.Ratings.Where(x => type == null || type == "all" || type.TrimEnd('s') == x.Kind).OrderByDescending(x => x.At)
                .Select(x =>
                {
                    var d = Item(r, x.Kind, x.Id);
                    d["rated_at"] = J.Iso(x.At);
                    d["rating"] = x.Rating;
                    return d;
                });
            return Reply.Page(r, items, 0);
        }

        /// <summary>Rates shows, seasons (also nested in shows), episodes and movies; ratings outside 1..10 are ignored.</summary>
        static Reply Rate(Req r)
        {
            var u = r.User;
            var added = Counts();
            void Set(string kind, long id, JsonNode item, string key)
            {
                var v = (int)Math.Round(J.Num(item, "rating") ?? 0);
                if (v < 1 || v > 10)
                    return;
                u.Ratings.RemoveAll(x => x.Kind == kind && x.Id == id);
                u.Ratings.Add(new RatingEntry { Kind = kind, Id = id, Rating = v, At = J.Date(item, "rated_at") ?? r.Now });
                added[key]++;
                u.Touch(key + ".rated_at");
            }
            var nf = EachItem(r, Kinds, (key, kind, found, item) =>
            {
                Set(kind, IdOf(found), item, key);
                var seasons = found is Show s ? s.Seasons : new List<SeasonData>();
                foreach (var sn in J.Arr(item, "seasons"))
                {
                    if (seasons.FirstOrDefault(x => x.Number == Int(sn, "number")) is not SeasonData se)
                        continue;
                    Set("season", se.Trakt, sn, "seasons");
                    foreach (var en in J.Arr(sn, "episodes"))
                    {
                        if (se.EpisodeList.FirstOrDefault(x => x.Number == Int(en, "number")) is Episode e)
                            Set("episode", e.Trakt, en, "episodes");
                    }
                }
            });
            return Reply.Ok(new { added, not_found = nf }, 201);
        }

        static readonly string[] HiddenSections = { "calendar", "progress_watched", "progress_watched_reset", "progress_collected", "recommendations", "comments", "dropped" };

        static Reply GetHidden(Req r)
        {
            if (!HiddenSections.Contains(r["section"]))
                return Reply.Error(404, "unknown section");
            var type = r.Q("type");
            var items = r.User.Hidden.Where(h => h.Section == r["section"] && (type == null || type.Split(',').Contains(h.Kind)))
                .OrderByDescending(h => h.At)
                .Select(h =>
                {
                    var d = Item(r, h.Kind, h.Id);
                    d["hidden_at"] = J.Iso(h.At);
                    return d;
                });
            return Reply.Page(r, items, 10);
        }

        /// <summary>
        /// Hides (or unhides) shows, seasons and movies in a section. Also serves the app's POST sync/watched[/remove],
        /// which stands for hiding in progress_watched; the app reads "added" even after a removal, so both are sent there.
        /// </summary>
        static Reply Hide(Req r, string section, bool remove, bool bothCounts)
        {
            if (!HiddenSections.Contains(section))
                return Reply.Error(404, "unknown section");
            var u = r.User;
            var done = Counts();
            var nf = EachItem(r, Kinds.Take(3), (key, kind, found, item) =>
            {
                var targets = new List<(string Kind, long Id, string Key)>();
                if (found is Show s && J.Arr(item, "seasons").Any())
                    targets.AddRange(s.Seasons.Where(se => J.Arr(item, "seasons").Any(sn => Int(sn, "number") == se.Number)).Select(se => ("season", se.Trakt, "seasons")));
                else
                    targets.Add((kind, IdOf(found), key));
                foreach (var t in targets)
                {
                    int removed = u.Hidden.RemoveAll(h => h.Section == section && h.Kind == t.Kind && h.Id == t.Id);
                    if (!remove)
                        u.Hidden.Add(new HiddenEntry { Section = section, Kind = t.Kind, Id = t.Id, At = r.Now });
                    if (!remove || removed > 0)
                        done[t.Key]++;
                    u.Touch(t.Key + ".hidden_at");
                }
            });
            var body = new Dictionary<string, object> { [remove ? "deleted" : "added"] = done, ["not_found"] = nf };
            if (bothCounts)
                body["added"] = done;
            return Reply.Ok(body, remove ? 200 : 201);
        }

        /// <summary>Suggestions: catalogue items the user has not watched, hidden (or, when asked, collected or watchlisted), best rated first.</summary>
        static Reply Suggestions(Req r)
        {
            var u = r.User;
            bool ignoreCollected = r.Q("ignore_collected") == "true";
            bool ignoreWatchlisted = r.Q("ignore_watchlisted") == "true";
            bool Hidden(string kind, long id) => u.Hidden.Any(h => h.Section == "recommendations" && h.Kind == kind && h.Id == id);
            if (r["type"] == "shows")
            {
                var watched = u.History.Where(h => h.Kind == "episode").Select(h => r.C.FindEpisode(h.ItemId).Show.Id).ToHashSet();
                return Reply.Page(r, r.C.Shows.Where(s => !watched.Contains(s.Id) && !Hidden("show", s.Id)
                        && !(ignoreCollected && u.Collection.Any(l => ShowIdOf(r, l) == s.Id))
                        && !(ignoreWatchlisted && u.Watchlist.Any(l => l.Kind == "show" && l.Id == s.Id)))
                    .OrderByDescending(s => s.Rating).Select(s => ShowObj(r, s)), 10);
            }
            if (r["type"] == "movies")
            {
                return Reply.Page(r, r.C.Movies.Where(m => !u.History.Any(h => h.Kind == "movie" && h.ItemId == m.Id) && !Hidden("movie", m.Id)
                        && !(ignoreCollected && u.Collection.Any(l => l.Kind == "movie" && l.Id == m.Id))
                        && !(ignoreWatchlisted && u.Watchlist.Any(l => l.Kind == "movie" && l.Id == m.Id)))
                    .OrderByDescending(m => m.Rating).Select(m => MovieObj(r, m)), 10);
            }
            return Reply.Error(404, "unknown type");
        }

        static Reply HideSuggestion(Req r)
        {
            object found = r["type"] == "shows" ? r.C.FindShow(r["id"]) : r["type"] == "movies" ? r.C.FindMovie(r["id"]) : null;
            if (found == null)
                return Reply.Error(404, "not found");
            var kind = found is Show ? "show" : "movie";
            r.User.Hidden.RemoveAll(h => h.Section == "recommendations" && h.Kind == kind && h.Id == IdOf(found));
            r.User.Hidden.Add(new HiddenEntry { Section = "recommendations", Kind = kind, Id = IdOf(found), At = r.Now });
            r.User.Touch(kind + "s.hidden_at");
            return Reply.Empty();
        }

        #endregion

        #region Checkin

        static Checkin Active(Req r, UserState u)
        {
            if (u.Watching != null && u.Watching.ExpiresAt <= r.Now)
                u.Watching = null;
            return u.Watching;
        }

        static Reply StartCheckin(Req r)
        {
            var u = r.User;
            if (Active(r, u) is Checkin active)
                return Reply.Ok(new { watched_at = J.Iso(active.StartedAt), expires_at = J.Iso(active.ExpiresAt) }, 409);
            object found = J.Get(r.Body, "episode") is JsonNode en ? Resolve(r, "episode", en)
                : J.Get(r.Body, "movie") is JsonNode mn ? Resolve(r, "movie", mn) : null;
            if (found == null)
                return Reply.Error(404, "item not found");
            var kind = found is Movie ? "movie" : "episode";
            var runtime = found is Movie m ? m.Runtime : ((Episode)found).Show.Runtime;
            var h = new HistoryEntry { Id = r.S.NextId(), Kind = kind, ItemId = IdOf(found), WatchedAt = r.Now, Action = "checkin" };
            u.History.Add(h);
            u.Watching = new Checkin { Kind = kind, Id = h.ItemId, HistoryId = h.Id, StartedAt = r.Now, ExpiresAt = r.Now.AddMinutes(runtime), Sharing = J.Get(r.Body, "sharing")?.ToJsonString() };
            u.Touch(kind + "s.watched_at");
            var d = Item(r, kind, h.ItemId);
            d.Remove("type");
            d["id"] = h.Id;
            d["watched_at"] = J.Iso(h.WatchedAt);
            d["sharing"] = J.Get(r.Body, "sharing")?.DeepClone() ?? new JsonObject();
            return Reply.Ok(d, 201);
        }

        static Reply StopCheckin(Req r)
        {
            if (Active(r, r.User) is Checkin c)
            {
                r.User.History.RemoveAll(h => h.Id == c.HistoryId);
                r.User.Watching = null;
            }
            return Reply.Empty();
        }

        static Reply Watching(Req r, UserState u)
        {
            var c = Active(r, u);
            if (c == null)
                return Reply.Empty();
            var d = Item(r, c.Kind, c.Id);
            d["action"] = "checkin";
            d["started_at"] = J.Iso(c.StartedAt);
            d["watched_at"] = J.Iso(c.StartedAt);
            d["expires_at"] = J.Iso(c.ExpiresAt);
            return Reply.Ok(d);
        }

        #endregion

        #region Comments

        static Reply ItemComments(Req r, string kind, long id)
        {
            var list = r.S.Comments.Where(c => c.ParentId == 0 && c.Kind == kind && c.ItemId == id);
            list = (r["sort"] ?? "newest") switch
            {
                "oldest" => list.OrderBy(c => c.CreatedAt),
                "likes" => list.OrderByDescending(c => c.Likes.Count).ThenByDescending(c => c.CreatedAt),
                "replies" => list.OrderByDescending(c => r.S.Comments.Count(x => x.ParentId == c.Id)).ThenByDescending(c => c.CreatedAt),
                _ => list.OrderByDescending(c => c.CreatedAt)
            };
            return Reply.Page(r, list.Select(c => CommentObj(r, c)), 10);
        }

        static CommentEntry FindComment(Req r, string id) => r.S.Comments.FirstOrDefault(c => c.Id.ToString() == id);

        static Reply Replies(Req r)
        {
            var c = FindComment(r, r["id"]);
            if (c == null)
                return Reply.Error(404, "comment not found");
            return Reply.Page(r, r.S.Comments.Where(x => x.ParentId == c.Id).OrderBy(x => x.CreatedAt).Select(x => CommentObj(r, x)), 10);
        }

        /// <summary>A new comment on a movie, show, season or episode, or a reply; fewer than five words answers 422.</summary>
        static Reply PostComment(Req r, string parentId)
        {
            string kind = null;
            long id = 0;
            CommentEntry parent = null;
            if (parentId != null)
            {
                parent = FindComment(r, parentId);
                if (parent == null)
                    return Reply.Error(404, "comment not found");
                kind = parent.Kind;
                id = parent.ItemId;
            }
            else
            {
                foreach (var k in new[] { "movie", "show", "season", "episode" })
                {
                    if (J.Get(r.Body, k) is not JsonNode n)
                        continue;
                    if (Resolve(r, k, n) is object found)
                        (kind, id) = (k, IdOf(found));
                    break;
                }
            }
            if (kind == null)
                return Reply.Error(404, "item not found");
            var text = (J.Str(r.Body, "comment") ?? "").Trim();
            if (text.Split(' ', StringSplitOptions.RemoveEmptyEntries).Length < 5)
                return Reply.Ok(new { errors = new { comment = new[] { "must be at least 5 words" } } }, 422);
            var c = new CommentEntry
            {
                Id = r.S.NextId(), ParentId = parent?.Id ?? 0, User = r.User.Username, Text = text, Spoiler = J.Bool(r.Body, "spoiler"),
                CreatedAt = r.Now, UpdatedAt = r.Now, Kind = kind, ItemId = id
            };
            r.S.Comments.Add(c);
            r.User.Touch(kind + "s.commented_at");
            return Reply.Ok(CommentObj(r, c), 201);
        }

        static Reply DeleteComment(Req r)
        {
            var c = FindComment(r, r["id"]);
            if (c == null)
                return Reply.Error(404, "comment not found");
            if (c.User != r.User.Username)
                return Reply.Error(401, "not your comment");
            r.S.Comments.RemoveAll(x => x.Id == c.Id || x.ParentId == c.Id);
            return Reply.Empty();
        }

        static Reply LikeComment(Req r, bool like)
        {
            var c = FindComment(r, r["id"]);
            if (c == null)
                return Reply.Error(404, "comment not found");
            if (like)
                c.Likes[r.User.Username] = r.Now;
            else
                c.Likes.Remove(r.User.Username);
            r.User.Touch("comments.liked_at");
            return Reply.Empty();
        }

        static Reply Likes(Req r)
        {
            var me = r.User.Username;
            if (r["type"] == "comments")
            {
                return Reply.Page(r, r.S.Comments.Where(c => c.Likes.ContainsKey(me)).OrderByDescending(c => c.Likes[me])
                    .Select(c => new { liked_at = J.Iso(c.Likes[me]), type = "comment", comment = CommentObj(r, c) }), 10);
            }
            if (r["type"] == "lists")
            {
                return Reply.Page(r, r.S.Lists.Where(l => l.LikedBy.ContainsKey(me)).OrderByDescending(l => l.LikedBy[me])
                    .Select(l => new { liked_at = J.Iso(l.LikedBy[me]), type = "list", list = ListObj(r, l) }), 10);
            }
            return Reply.Error(404, "unknown type");
        }

        #endregion

        #region Following, stats, last activities

        static Reply Following(Req r, UserState u) =>
            Reply.Page(r, u.Following.Select(f => new { followed_at = J.Iso(f.At), user = UserObj(r, f.User) }), 0);

        static Reply Stats(Req r, UserState u)
        {
            var eps = u.History.Where(h => h.Kind == "episode").Select(h => r.C.FindEpisode(h.ItemId)).ToList();
            var movies = u.History.Where(h => h.Kind == "movie").Select(h => r.C.FindMovie(h.ItemId.ToString())).ToList();
            int Rated(string kind) => u.Ratings.Count(x => x.Kind == kind);
            int Commented(string kind) => r.S.Comments.Count(c => c.User == u.Username && c.Kind == kind);
            // friends and followers are always 0 in this stub, unlike trakt.tv, which counts the
            // user's actual network.
            return Reply.Ok(new
            {
                movies = new { plays = movies.Count, watched = movies.Distinct().Count(), minutes = movies.Sum(m => m.Runtime), collected = u.Collection.Count(l => l.Kind == "movie"), ratings = Rated("movie"), comments = Commented("movie") },
                shows = new { watched = eps.Select(e => e.Show).Distinct().Count(), collected = u.Collection.Where(l => l.Kind != "movie").Select(l => ShowIdOf(r, l)).Distinct().Count(), ratings = Rated("show"), comments = Commented("show") },
                seasons = new { ratings = Rated("season"), comments = Commented("season") },
                episodes = new { plays = eps.Count, watched = eps.Distinct().Count(), minutes = eps.Sum(e => e.Show.Runtime), collected = CollectedEpisodes(r, u).Count, ratings = Rated("episode"), comments = Commented("episode") },
                network = new { friends = 0, followers = 0, following = u.Following.Count },
                ratings = new { total = u.Ratings.Count, distribution = Enumerable.Range(1, 10).ToDictionary(i => i.ToString(), i => u.Ratings.Count(x => x.Rating == i)) }
            });
        }

        static readonly (string Group, string[] Fields)[] ActivityFields =
        {
            ("movies", new[] { "watched_at", "collected_at", "rated_at", "watchlisted_at", "recommendations_at", "commented_at", "paused_at", "hidden_at" }),
            ("episodes", new[] { "watched_at", "collected_at", "rated_at", "watchlisted_at", "commented_at", "paused_at" }),
            ("shows", new[] { "rated_at", "watchlisted_at", "recommendations_at", "commented_at", "hidden_at" }),
            ("seasons", new[] { "rated_at", "watchlisted_at", "commented_at", "hidden_at" }),
            ("comments", new[] { "liked_at", "blocked_at" }),
            ("lists", new[] { "liked_at", "updated_at", "commented_at" }),
            ("watchlist", new[] { "updated_at" }),
            ("recommendations", new[] { "updated_at" }),
            ("account", new[] { "settings_at", "followed_at", "following_at", "pending_at", "requested_at" })
        };

        static Reply LastActivities(Req r)
        {
            var u = r.User;
            var all = u.JoinedAt;
            var groups = new Dictionary<string, object>();
            foreach (var (group, fields) in ActivityFields)
            {
                var g = new Dictionary<string, string>();
                foreach (var f in fields)
                {
                    var at = u.ActivityAt(group + "." + f);
                    g[f] = J.Iso(at);
                    all = at > all ? at : all;
                }
                groups[group] = g;
            }
            var body = new Dictionary<string, object> { ["all"] = J.Iso(all) };
            foreach (var g in groups)
                body[g.Key] = g.Value;
            return Reply.Ok(body);
        }

        #endregion
    }
}
