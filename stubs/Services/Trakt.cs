// Stands in for the trakt.tv API (api.trakt.tv): OAuth sign-in, the signed-in user's data (history, watchlist, collection, ratings, checkins, comments, lists, recommendations, hidden items) and the catalogue reads.
using System.Text.Json.Nodes;

namespace MIROVIA.Services
{
    public static partial class Trakt
    {
        public static Router Routes()
        {
            var r = new Router { Before = FindUser, Guard = RequireUser };

            r.Get("oauth/authorize", Authorize)
             .Post("oauth/token", GrantToken);

            r.Get("users/settings", Settings, true)
             .Get("users/likes/{type}", Likes, true)
             .Get("users/hidden/{section}", GetHidden, true)
             .Post("users/hidden/{section}", q => Hide(q, q["section"], false, false), true)
             .Post("users/hidden/{section}/remove", q => Hide(q, q["section"], true, false), true)
             .Get("users/{user}/stats", q => ForUser(q, u => Stats(q, u)))
             .Get("users/{user}/following", q => ForUser(q, u => Following(q, u)))
             .Get("users/{user}/watching", q => ForUser(q, u => Watching(q, u)))
             .Get("users/{user}/history", q => ForUser(q, u => History(q, u)))
             .Get("users/{user}/watchlist", q => ForUser(q, u => Listing(q, u.Watchlist)))
             .Get("users/{user}/watchlist/{type}", q => ForUser(q, u => Listing(q, u.Watchlist)))
             .Get("users/{user}/collection/{type}", q => ForUser(q, u => Collection(q, u)))
             .Get("users/{user}/recommendations", q => ForUser(q, u => Listing(q, u.Recommendations)))
             .Get("users/{user}/lists", q => ForUser(q, u => Reply.Page(q, q.S.Lists.Where(l => l.Owner == u.Username).Select(l => ListObj(q, l)), 0)))
             .Post("users/{user}/lists", q => OwnUser(q, u => SaveList(q, u)), true)
             .Put("users/{user}/lists/{id}", q => OwnUser(q, u => SaveList(q, u)), true)
             .Delete("users/{user}/lists/{id}", q => OwnUser(q, u => DeleteList(q, u)), true)
             .Get("users/{user}/lists/{id}/items", q => ForUser(q, u => ListItems(q, u)))
             .Get("users/{user}/lists/{id}/items/{type}", q => ForUser(q, u => ListItems(q, u)))
             .Post("users/{user}/lists/{id}/items", q => OwnUser(q, u => ChangeListItems(q, u, false)), true)
             .Post("users/{user}/lists/{id}/items/remove", q => OwnUser(q, u => ChangeListItems(q, u, true)), true);

            r.Get("sync/last_activities", LastActivities, true)
             .Get("sync/history", q => History(q, q.User), true)
             .Get("sync/history/{type}/{id}", q => History(q, q.User), true)
             .Post("sync/history", AddHistory, true)
             .Post("sync/history/remove", RemoveHistory, true)
             .Get("sync/watched/{type}", Watched, true)
             .Post("sync/watched", q => Hide(q, "progress_watched", false, true), true)
             .Post("sync/watched/remove", q => Hide(q, "progress_watched", true, true), true)
             .Post("sync/watchlist", q => Toggle(q, q.User.Watchlist, false, "watchlisted_at", "watchlist.updated_at"), true)
             .Post("sync/watchlist/remove", q => Toggle(q, q.User.Watchlist, true, "watchlisted_at", "watchlist.updated_at"), true)
             .Post("sync/collection", q => Toggle(q, q.User.Collection, false, "collected_at", null), true)
             .Post("sync/collection/remove", q => Toggle(q, q.User.Collection, true, "collected_at", null), true)
             .Get("sync/ratings/{type}", Ratings, true)
             .Post("sync/ratings", Rate, true)
             .Get("sync/recommendations", q => Listing(q, q.User.Recommendations), true)
             .Post("sync/recommendations", q => Toggle(q, q.User.Recommendations, false, "recommendations_at", "recommendations.updated_at", q.S.RecommendationLimit), true)
             .Post("sync/recommendations/remove", q => Toggle(q, q.User.Recommendations, true, "recommendations_at", "recommendations.updated_at"), true);

            r.Post("checkin", StartCheckin, true)
             .Delete("checkin", StopCheckin, true);

            r.Post("comments", q => PostComment(q, null), true)
             .Get("comments/{id}/replies", Replies)
             .Post("comments/{id}/replies", q => PostComment(q, q["id"]), true)
             .Delete("comments/{id}", DeleteComment, true)
             .Post("comments/{id}/like", q => LikeComment(q, true), true)
             .Delete("comments/{id}/like", q => LikeComment(q, false), true);

            r.Get("recommendations/{type}", Suggestions, true)
             .Delete("recommendations/{type}/{id}", HideSuggestion, true);

            AddCatalogueRoutes(r);
            return r;
        }

        #region Sign-in and users

        static Reply FindUser(Req r)
        {
            r.User = r.S.Authenticate(r.Bearer);
            return r.User != null && r.S.AccountLocked ? Reply.Error(423, "locked user account") : null;
        }

        static Reply RequireUser(Req r) => r.User == null ? Reply.Error(401, "invalid_token") : null;

        /// <summary>Plain sign-in stand-in: grants a code for the one local user and sends the browser back to redirect_uri.</summary>
        static Reply Authorize(Req r)
        {
            var redirect = r.Q("redirect_uri");
            if (redirect == null || r.Q("client_id") == null)
                return Reply.Error(400, "client_id and redirect_uri are required");
            // No sign-in or consent page is shown and any client_id value is accepted, unlike
            // trakt.tv, where the user must sign in and approve the app before the redirect with a
            // code.
            var location = redirect + (redirect.Contains('?') ? "&" : "?") + "code=" + r.S.IssueCode(redirect);
            if (r.Q("state") != null)
                location += "&state=" + Uri.EscapeDataString(r.Q("state"));
            return new Reply { Status = 302, Location = location };
        }

        static Reply GrantToken(Req r)
        {
            var b = r.Body;
            // Only a non-empty client_id is required and client_secret is never read, unlike
            // trakt.tv, which rejects a token request without the app's matching client_secret.
            if (string.IsNullOrEmpty(J.Str(b, "client_id")))
                return Reply.Error(401, "invalid_client");
            Token t;
            switch (J.Str(b, "grant_type"))
            {
                case "authorization_code":
                    var code = J.Str(b, "code") ?? "";
                    if (!r.S.Codes.TryGetValue(code, out var redirect) || (redirect != "" && redirect != J.Str(b, "redirect_uri")))
                        return Reply.Error(401, "invalid_grant");
                    r.S.Codes.Remove(code);
                    t = r.S.IssueToken(r.S.Me);
                    break;
                case "refresh_token":
                    var refresh = J.Str(b, "refresh_token") ?? "";
                    if (!r.S.RefreshTokens.TryGetValue(refresh, out var old))
                        return Reply.Error(401, "invalid_grant");
                    r.S.RefreshTokens.Remove(refresh);
                    t = r.S.IssueToken(old.User);
                    break;
                default:
                    return Reply.Error(400, "unsupported_grant_type");
            }
            return Reply.Ok(new
            {
                access_token = t.Access,
                token_type = "bearer",
                expires_in = t.ExpiresIn,
                refresh_token = t.Refresh,
                scope = "public",
                created_at = new DateTimeOffset(t.CreatedAt).ToUnixTimeSeconds()
            });
        }

        /// <summary>Runs a handler for the user named in the path ("me" needs a token); 404 for an unknown user.</summary>
        static Reply ForUser(Req r, Func<UserState, Reply> handler)
        {
            var name = r["user"];
            if (name == "me")
                return RequireUser(r) ?? handler(r.User);
            var u = r.S.Users.TryGetValue(name, out var found) ? found
                : r.S.Users.Values.FirstOrDefault(x => string.Equals(x.Name.Replace(' ', '-'), name, StringComparison.OrdinalIgnoreCase));
            return u != null ? handler(u) : Reply.Error(404, "user not found");
        }

        /// <summary>Like ForUser, for writes: only the signed-in user's own data.</summary>
        static Reply OwnUser(Req r, Func<UserState, Reply> handler) =>
            r["user"] == "me" || string.Equals(r["user"], r.User.Username, StringComparison.OrdinalIgnoreCase) ? handler(r.User) : Reply.Error(403, "not your account");

        static Reply Settings(Req r)
        {
            var u = r.User;
            var last = u.History.Where(h => h.Kind == "episode").OrderByDescending(h => h.WatchedAt).FirstOrDefault();
            var cover = last != null ? r.C.FindEpisode(last.ItemId).Show : r.C.Shows.First();
            // Timezone, date format, connections and sharing texts are fixed here, whereas
            // trakt.tv returns the signed-in account's own settings.
            return Reply.Ok(new
            {
                user = new
                {
                    username = u.Username,
                    @private = false,
                    name = u.Name,
                    vip = false,
                    vip_ep = false,
                    ids = new { slug = u.Username },
                    joined_at = J.Iso(u.JoinedAt),
                    location = "",
                    about = "",
                    images = new { avatar = new { full = $"https://avatars.example/{u.Username}.png" } }
                },
                account = new { timezone = "UTC", date_format = "dd/mm/yy", time_24hr = true, cover_image = ImageBase + "original" + cover.BackdropPath },
                connections = new { facebook = false, twitter = true, google = false, tumblr = false, medium = false, slack = false },
                sharing_text = new { watching = "I'm watching [item]", watched = "I just watched [item]", rated = "[item] [stars]" },
                limits = new { recommendations = new { item_count = r.S.RecommendationLimit } }
            });
        }

        #endregion
    }
}
