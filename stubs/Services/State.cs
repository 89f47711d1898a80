// Stands in for the remote services' stored data: the trakt.tv account state (tokens, history, watchlist, lists, comments, ...), kept in memory.
using System.Security.Cryptography;

namespace MIROVIA.Services
{
    /// <summary>An item on a watchlist, in a collection, a list or the personal recommendations. Kind: show, season, episode, movie, person.</summary>
    public class Listed
    {
        public long ItemId;
        public string Kind;
        public long Id;
        public DateTime At;
        public string Notes;
    }

    public class HistoryEntry
    {
        public long Id;
        public string Kind;
        public long ItemId;
        public DateTime WatchedAt;
        public string Action;
    }

    public class RatingEntry
    {
        public string Kind;
        public long Id;
        public int Rating;
        public DateTime At;
    }

    public class HiddenEntry
    {
        public string Section;
        public string Kind;
        public long Id;
        public DateTime At;
    }

    public class Checkin
    {
        public string Kind;
        public long Id;
        public long HistoryId;
        public DateTime StartedAt;
        public DateTime ExpiresAt;
        /// <summary>The networks the check-in was shared to, as the app sent them.</summary>
        public string Sharing;
    }

    public class UserList
    {
        public long Id;
        public string Owner;
        public string Name;
        public string Description;
        public string Privacy = "private";
        public DateTime CreatedAt;
        public DateTime UpdatedAt;
        public List<Listed> Items = new();
        public Dictionary<string, DateTime> LikedBy = new();
        public string Slug => Catalogue.Slugify(Name ?? "list");
    }

    public class CommentEntry
    {
        public long Id;
        public long ParentId;
        public string User;
        public string Text;
        public bool Spoiler;
        public DateTime CreatedAt;
        public DateTime UpdatedAt;
        public string Kind;
        public long ItemId;
        public Dictionary<string, DateTime> Likes = new();
        public bool Review => Text.Split(' ', StringSplitOptions.RemoveEmptyEntries).Length > 200;
    }

    public class UserState
    {
        public string Username;
        public string Name;
        public DateTime JoinedAt;
        public List<HistoryEntry> History = new();
        public List<Listed> Watchlist = new();
        public List<Listed> Collection = new();
        public List<Listed> Recommendations = new();
        public List<RatingEntry> Ratings = new();
        public List<HiddenEntry> Hidden = new();
        public Checkin Watching;
        public Dictionary<string, DateTime> Activity = new();
        public List<(string User, DateTime At)> Following = new();

        /// <summary>Moves the last-activity times named like "episodes.watched_at".</summary>
        public void Touch(params string[] keys)
        {
            foreach (var k in keys)
                Activity[k] = DateTime.UtcNow;
        }

        public DateTime ActivityAt(string key) => Activity.TryGetValue(key, out var d) ? d : JoinedAt;
    }

    public class Token
    {
        public string Access;
        public string Refresh;
        public UserState User;
        public DateTime CreatedAt;
        public int ExpiresIn;
    }

    /// <summary>
    /// All account data lives in memory and is rebuilt from the catalogue seed on each start, so
    /// whatever the app changes through these calls is gone when the process stops, unlike the
    /// stored accounts of the real service.
    /// </summary>
    public class ServiceState
    {
        public readonly object Sync = new();
        public Catalogue Catalogue;
        /// <summary>The one local account that sign-in grants.</summary>
        public UserState Me;
        public Dictionary<string, UserState> Users = new(StringComparer.OrdinalIgnoreCase);
        public List<UserList> Lists = new();
        public List<CommentEntry> Comments = new();
        /// <summary>When set, every call made with the user's token answers 423 (account locked).</summary>
        public bool AccountLocked { get; set; }
        /// <summary>Lifetime of new access tokens, in seconds (90 days).</summary>
        public int TokenLifetime { get; set; } = 7776000;
        /// <summary>Most personal recommendations a user may keep; one more answers 420.</summary>
        public int RecommendationLimit { get; set; } = 50;
        public Dictionary<string, string> Codes = new();
        public Dictionary<string, Token> AccessTokens = new();
        public Dictionary<string, Token> RefreshTokens = new();
        public HashSet<string> TvdbTokens = new();
        long _nextId = 1;

        public ServiceState(Catalogue catalogue)
        {
            Catalogue = catalogue;
            var today = catalogue.Today;
            Me = new UserState { Username = "local-user", Name = "Local User", JoinedAt = today.AddDays(-365) };
            Users[Me.Username] = Me;
            foreach (var f in catalogue.Friends)
            {
                var u = new UserState { Username = f.Username, Name = f.Name, JoinedAt = today.AddDays(f.Day - 30) };
                Users[u.Username] = u;
                Me.Following.Add((u.Username, today.AddDays(f.Day)));
                foreach (var h in f.History)
                {
                    var ep = h.Show != 0 ? catalogue.FindEpisode(catalogue.FindShow(h.Show.ToString()), h.Season, h.Episode) : null;
                    // Seeded watches are set at 20:00 on day offsets from catalogue.Today, so a
                    // friend's history moves along with the catalogue date instead of keeping
                    // fixed times as stored history would.
                    u.History.Add(new HistoryEntry { Id = NextId(), Kind = ep != null ? "episode" : "movie", ItemId = ep?.Trakt ?? h.Movie, WatchedAt = today.AddDays(h.Day).AddHours(20), Action = "watch" });
                }
                foreach (var l in f.Lists)
                {
                    var list = new UserList { Id = NextId(), Owner = u.Username, Name = l.Name, Description = l.Description, Privacy = "public", CreatedAt = today.AddDays(l.Day), UpdatedAt = today.AddDays(l.Day) };
                    foreach (var i in l.Items)
                        list.Items.Add(new Listed { ItemId = NextId(), Kind = i.Show != 0 ? "show" : "movie", Id = i.Show != 0 ? i.Show : i.Movie, At = list.CreatedAt });
                    list.LikedBy[Me.Username] = today.AddDays(l.Day + 1);
                    Lists.Add(list);
                }
            }
            foreach (var c in catalogue.Comments)
            {
                var parent = AddSeedComment(c, 0);
                foreach (var reply in c.Replies)
                    AddSeedComment(reply, parent.Id);
            }
        }

        CommentEntry AddSeedComment(SeedComment c, long parentId)
        {
            var show = c.Show != 0 ? Catalogue.FindShow(c.Show.ToString()) : null;
            var ep = c.Episode != 0 ? Catalogue.FindEpisode(show, c.Season, c.Episode) : null;
            var at = Catalogue.Today.AddDays(c.Day).AddHours(12);
            var entry = new CommentEntry
            {
                Id = NextId(), ParentId = parentId, User = c.User, Text = c.Text, Spoiler = c.Spoiler, CreatedAt = at, UpdatedAt = at,
                Kind = ep != null ? "episode" : show != null ? "show" : "movie",
                ItemId = ep?.Trakt ?? (show != null ? show.Id : c.Movie)
            };
            if (parentId != 0)
            {
                var parent = Comments.First(p => p.Id == parentId);
                entry.Kind = parent.Kind;
                entry.ItemId = parent.ItemId;
            }
            Comments.Add(entry);
            return entry;
        }

        public long NextId() => _nextId++;

        #region Tokens

        static string NewSecret() => Convert.ToHexString(RandomNumberGenerator.GetBytes(24)).ToLowerInvariant();

        public string IssueCode(string redirectUri)
        {
            var code = NewSecret().Substring(0, 16);
            Codes[code] = redirectUri ?? "";
            return code;
        }

        public Token IssueToken(UserState user)
        {
            var t = new Token { Access = NewSecret(), Refresh = NewSecret(), User = user, CreatedAt = DateTime.UtcNow, ExpiresIn = TokenLifetime };
            AccessTokens[t.Access] = t;
            RefreshTokens[t.Refresh] = t;
            return t;
        }

        /// <summary>The user behind a bearer token, or null when the token is unknown or expired.</summary>
        public UserState Authenticate(string bearer)
        {
            if (bearer == null || !AccessTokens.TryGetValue(bearer, out var t))
                return null;
            return t.CreatedAt.AddSeconds(t.ExpiresIn) > DateTime.UtcNow ? t.User : null;
        }

        /// <summary>Makes every token given so far unusable (both access and refresh tokens).</summary>
        public void RevokeAllTokens()
        {
            AccessTokens.Clear();
            RefreshTokens.Clear();
        }

        #endregion
    }
}
