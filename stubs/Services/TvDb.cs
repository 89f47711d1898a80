// Stands in for TheTVDB API v2 (api.thetvdb.com): login with an API key for a token, then series images read from the catalogue.
using System.Security.Cryptography;

namespace MIROVIA.Services
{
    public static class TvDb
    {
        public static Router Routes()
        {
            var r = new Router();
            r.Post("login", Login)
             .Get("series/{id}/images/query", Images);
            return r;
        }

        static Reply Login(Req r)
        {
            if (string.IsNullOrEmpty(J.Str(r.Body, "apikey")))
                return Reply.Ok(new { Error = "API Key Required" }, 401);
            // Any non-empty apikey gets a token here, and the token is random hex kept in the
            // shared state. The real service checks the key and returns a JWT.
            var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(24)).ToLowerInvariant();
            r.S.TvdbTokens.Add(token);
            return Reply.Ok(new { token });
        }

        /// <summary>series/{tvdbId}/images/query?keyType=poster|season; needs the login token.</summary>
        static Reply Images(Req r)
        {
            if (r.Bearer == null || !r.S.TvdbTokens.Contains(r.Bearer))
                return Reply.Ok(new { Error = "Not authorized" }, 401);
            var show = r.C.Shows.FirstOrDefault(s => s.Tvdb.ToString() == r["id"]);
            if (show == null)
                return Reply.Ok(new { Error = "Resource not found" }, 404);
            var keyType = r.Q("keyType") ?? "poster";
            var subKey = r.Q("subKey");
            var images = new List<(string File, string SubKey, string Resolution)>();
            switch (keyType)
            {
                case "poster":
                    images.Add(($"posters/{show.Tvdb}-1.jpg", "", "680x1000"));
                    images.Add(($"posters/{show.Tvdb}-2.jpg", "", "680x1000"));
                    break;
                case "season":
                    images.AddRange(show.Seasons.Select(se => ($"seasons/{show.Tvdb}-{se.Number}.jpg", se.Number.ToString(), "400x578")));
                    break;
            }
            images = images.Where(i => subKey == null || i.SubKey == subKey).ToList();
            if (images.Count == 0)
                return Reply.Ok(new { Error = "Resource not found" }, 404);
            return Reply.Ok(new
            {
                data = images.Select((i, n) => new
                {
                    id = show.Tvdb * 100 + n,
                    keyType,
                    subKey = i.SubKey,
                    fileName = i.File,
                    languageId = 7,
                    resolution = i.Resolution,
                    ratingsInfo = new { average = Math.Round(Math.Max(0, show.Rating - n * 0.5), 1), count = show.Votes / 100 + 1 },
                    thumbnail = "_cache/" + i.File
                }).ToList()
            });
        }
    }
}
