// Stands in for the remote web services the app calls (trakt.tv, TMDB, TheTVDB, fanart.tv, news feeds) on 127.0.0.1.
//
// A request for https://HOST/PATH?Q arrives here as /HOST/PATH?Q (the first path segment is the original host).
//
// Run:   dotnet run --project stubs/Services -- --urls http://127.0.0.1:5080
//        dotnet run --project stubs/Services -- 5080                (same, plain port)
//        extra options: --catalogue PATH (another catalogue file), --locked (the account answers 423), --quiet (no log)
// Tests: var app = await ServicesApp.StartAsync();                  // free port on 127.0.0.1, no log
//        var url = ServicesApp.Address(app);                        // e.g. http://127.0.0.1:41234
//        ServicesApp.State(app).AccountLocked = true;               // optional: inspect or change the state
//        await app.StopAsync();
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;

namespace MIROVIA.Services
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            ServicesApp.Build(args).Run();
        }
    }

    public static class ServicesApp
    {
        public static WebApplication Build(string[] args)
        {
            var rest = new List<string>();
            bool locked = false, quiet = false;
            string cataloguePath = null;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--locked")
                    locked = true;
                else if (args[i] == "--quiet")
                    quiet = true;
                else if (args[i] == "--catalogue" && i + 1 < args.Length)
                    cataloguePath = args[++i];
                else if (int.TryParse(args[i], out var port))
                    rest.AddRange(new[] { "--urls", "http://127.0.0.1:" + port });
                else
                    rest.Add(args[i]);
            }
            if (!rest.Any(a => a.StartsWith("--urls")))
                rest.AddRange(new[] { "--urls", "http://127.0.0.1:5080" });

            var builder = WebApplication.CreateBuilder(new WebApplicationOptions
            {
                Args = rest.ToArray(),
                ApplicationName = typeof(ServicesApp).Assembly.GetName().Name,
                ContentRootPath = AppContext.BaseDirectory
            });
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.Logging.AddFilter("Microsoft.Hosting.Lifetime", LogLevel.Information);
            builder.Logging.AddFilter("MIROVIA.Services", LogLevel.Information);
            if (quiet)
                builder.Logging.ClearProviders();
            var state = new ServiceState(Catalogue.Load(cataloguePath)) { AccountLocked = locked };
            builder.Services.AddSingleton(state);

            var app = builder.Build();
            var hosts = new Dictionary<string, Router>(StringComparer.OrdinalIgnoreCase);
            var trakt = Trakt.Routes();
            hosts["api.trakt.tv"] = trakt;
            hosts["trakt.tv"] = trakt;
            hosts["api.themoviedb.org"] = Tmdb.Routes();
            hosts["api.thetvdb.com"] = TvDb.Routes();
            hosts["webservice.fanart.tv"] = Fanart.Routes();
            var news = News.Routes();
            hosts["www.bing.com"] = news;
            hosts["news.google.com"] = news;
            var log = app.Services.GetRequiredService<ILoggerFactory>().CreateLogger("MIROVIA.Services");
            app.Run(ctx => HandleAsync(ctx, state, hosts, log));
            return app;
        }

        public static async Task<WebApplication> StartAsync(string url = "http://127.0.0.1:0", params string[] extraArgs)
        {
            var app = Build(new[] { "--urls", url, "--quiet" }.Concat(extraArgs).ToArray());
            await app.StartAsync().ConfigureAwait(false);
            return app;
        }

        /// <summary>The address the server listens on (with the real port when it was started on port 0).</summary>
        public static string Address(WebApplication app) =>
            app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();

        public static ServiceState State(WebApplication app) => app.Services.GetRequiredService<ServiceState>();

        static async Task HandleAsync(HttpContext ctx, ServiceState state, Dictionary<string, Router> hosts, ILogger log)
        {
            var parts = ctx.Request.Path.Value.Split('/', StringSplitOptions.RemoveEmptyEntries);
            Reply reply;
            if (parts.Length == 0 || !hosts.TryGetValue(parts[0], out var router))
            {
                reply = Reply.Error(404, "unknown host");
            }
            else
            {
                var req = new Req { Ctx = ctx, S = state, Host = parts[0].ToLowerInvariant(), Parts = parts.Skip(1).ToArray() };
                reply = await ReadBodyAsync(req).ConfigureAwait(false);
                if (reply == null)
                {
                    lock (state.Sync)
                    {
                        reply = router.Dispatch(req);
                    }
                }
            }
            await WriteAsync(ctx, reply).ConfigureAwait(false);
            log.LogInformation("{Method} {Path}{Query} -> {Status}", ctx.Request.Method, ctx.Request.Path, ctx.Request.QueryString, ctx.Response.StatusCode);
        }

        static async Task<Reply> ReadBodyAsync(Req req)
        {
            var request = req.Ctx.Request;
            if (request.HasFormContentType)
            {
                var form = await request.ReadFormAsync().ConfigureAwait(false);
                var o = new JsonObject();
                foreach (var kv in form)
                    o[kv.Key] = kv.Value.ToString();
                req.Body = o;
                return null;
            }
            using var reader = new StreamReader(request.Body, Encoding.UTF8);
            var text = await reader.ReadToEndAsync().ConfigureAwait(false);
            if (string.IsNullOrWhiteSpace(text))
                return null;
            try
            {
                req.Body = JsonNode.Parse(text);
                return null;
            }
            catch (JsonException)
            {
                return Reply.Error(400, "body is not JSON");
            }
        }

        static readonly JsonSerializerOptions JsonOptions = new()
        {
            DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
        };

        public static string ToJson(object body) => JsonSerializer.Serialize(body, JsonOptions);

        /// <summary>Writes a reply; a GET that answers 200 gets an ETag made from its body, and If-None-Match on it gives 304.</summary>
        static async Task WriteAsync(HttpContext ctx, Reply reply)
        {
            foreach (var h in reply.Headers)
                ctx.Response.Headers[h.Key] = h.Value;
            if (reply.Location != null)
                ctx.Response.Headers.Location = reply.Location;
            byte[] bytes = null;
            if (reply.Body != null)
                bytes = Encoding.UTF8.GetBytes(reply.Body as string ?? ToJson(reply.Body));
            if (bytes != null && reply.Status == 200 && HttpMethods.IsGet(ctx.Request.Method))
            {
                var etag = "\"" + Convert.ToHexString(SHA256.HashData(bytes), 0, 12).ToLowerInvariant() + "\"";
                ctx.Response.Headers.ETag = etag;
                var inm = ctx.Request.Headers.IfNoneMatch.ToString();
                if (inm.Split(',').Any(t => t.Trim().Replace("W/", "") == etag))
                {
                    ctx.Response.StatusCode = 304;
                    return;
                }
            }
            ctx.Response.StatusCode = reply.Status;
            if (bytes != null)
            {
                ctx.Response.ContentType = reply.ContentType;
                ctx.Response.ContentLength = bytes.Length;
                await ctx.Response.Body.WriteAsync(bytes).ConfigureAwait(false);
            }
        }
    }

    /// <summary>One request, as the handlers see it.</summary>
    public class Req
    {
        public HttpContext Ctx;
        public ServiceState S;
        public string Host;
        public string[] Parts;
        public JsonNode Body;
        public UserState User;
        public Dictionary<string, string> Args = new();

        public Catalogue C => S.Catalogue;
        public DateTime Now => DateTime.UtcNow;
        public string this[string name] => Args.TryGetValue(name, out var v) ? v : null;

        public string Q(string name)
        {
            var v = Ctx.Request.Query[name].ToString();
            return string.IsNullOrEmpty(v) ? null : v;
        }

        public int QInt(string name, int fallback) => int.TryParse(Q(name), out var v) ? v : fallback;

        public string Bearer
        {
            get
            {
                var auth = Ctx.Request.Headers.Authorization.ToString();
                return auth.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? auth.Substring(7).Trim() : null;
            }
        }
    }

    public class Reply
    {
        public int Status = 200;
        public object Body;
        public string ContentType = "application/json; charset=utf-8";
        public string Location;
        public Dictionary<string, string> Headers = new();

        public static Reply Ok(object body, int status = 200) => new() { Status = status, Body = body };
        public static Reply Empty(int status = 204) => new() { Status = status };
        public static Reply Error(int status, string message) => new() { Status = status, Body = new { error = message } };

        /// <summary>
        /// One page of a list, with the X-Pagination-* headers. page=0 counts as page 1; without a limit the
        /// list is cut at defaultLimit, or sent whole when defaultLimit is 0.
        /// </summary>
        public static Reply Page<T>(Req r, IEnumerable<T> items, int defaultLimit = 10)
        {
            var all = items.ToList();
            int page = Math.Max(1, r.QInt("page", 1));
            int limit = r.QInt("limit", defaultLimit);
            if (limit <= 0)
                limit = Math.Max(all.Count, 1);
            int pages = Math.Max(1, (all.Count + limit - 1) / limit);
            var reply = Ok(all.Skip((page - 1) * limit).Take(limit).ToList());
            reply.Headers["X-Pagination-Page"] = page.ToString();
            reply.Headers["X-Pagination-Limit"] = limit.ToString();
            reply.Headers["X-Pagination-Page-Count"] = pages.ToString();
            reply.Headers["X-Pagination-Item-Count"] = all.Count.ToString();
            return reply;
        }
    }

    /// <summary>Matches METHOD + path segments against patterns such as "shows/{id}/seasons"; first match wins.</summary>
    public class Router
    {
        readonly List<(string Method, string[] Parts, bool Auth, Func<Req, Reply> Handler)> _routes = new();

        /// <summary>Run before a handler that needs a signed-in user; a non-null reply stops the call.</summary>
        public Func<Req, Reply> Guard;
        /// <summary>Run before every handler (e.g. to find the user behind a token); a non-null reply stops the call.</summary>
        public Func<Req, Reply> Before;

        public Router Get(string pattern, Func<Req, Reply> h, bool auth = false) => Map("GET", pattern, h, auth);
        public Router Post(string pattern, Func<Req, Reply> h, bool auth = false) => Map("POST", pattern, h, auth);
        public Router Put(string pattern, Func<Req, Reply> h, bool auth = false) => Map("PUT", pattern, h, auth);
        public Router Delete(string pattern, Func<Req, Reply> h, bool auth = false) => Map("DELETE", pattern, h, auth);

        Router Map(string method, string pattern, Func<Req, Reply> h, bool auth)
        {
            _routes.Add((method, pattern.Split('/', StringSplitOptions.RemoveEmptyEntries), auth, h));
            return this;
        }

        public Reply Dispatch(Req r)
        {
            bool pathKnown = false;
            foreach (var route in _routes)
            {
                if (route.Parts.Length != r.Parts.Length)
                    continue;
                var args = new Dictionary<string, string>();
                bool ok = true;
                for (int i = 0; i < route.Parts.Length && ok; i++)
                {
                    var p = route.Parts[i];
                    if (p.StartsWith("{"))
                        args[p.Trim('{', '}')] = r.Parts[i];
                    else
                        ok = string.Equals(p, r.Parts[i], StringComparison.OrdinalIgnoreCase);
                }
                if (!ok)
                    continue;
                pathKnown = true;
                if (!string.Equals(route.Method, r.Ctx.Request.Method, StringComparison.OrdinalIgnoreCase))
                    continue;
                r.Args = args;
                var stop = Before?.Invoke(r);
                if (stop == null && route.Auth)
                    stop = Guard?.Invoke(r);
                return stop ?? route.Handler(r);
            }
            // An unmatched path or method answers {"error": ...} for every host, including TMDB
            // and fanart.tv, whose real APIs answer with their own error bodies, such as the
            // status_code form that Tmdb.NotFound imitates.
            return pathKnown ? Reply.Error(405, "method not allowed") : Reply.Error(404, "not found");
        }
    }

    /// <summary>Small helpers to read request bodies and to write dates.</summary>
    public static class J
    {
        public static JsonNode Get(JsonNode n, string key) =>
            n is JsonObject o && o.TryGetPropertyValue(key, out var v) ? v : null;

        public static IEnumerable<JsonNode> Arr(JsonNode n, string key) =>
            Get(n, key) is JsonArray a ? a.Where(x => x != null) : Enumerable.Empty<JsonNode>();

        public static string Str(JsonNode n, string key) => Str(Get(n, key));

        public static string Str(JsonNode n)
        {
            if (n is not JsonValue v)
                return null;
            return v.TryGetValue<string>(out var s) ? s : v.ToJsonString().Trim('"');
        }

        public static bool Bool(JsonNode n, string key) => Get(n, key) is JsonValue v && v.TryGetValue<bool>(out var b) && b;

        public static double? Num(JsonNode n, string key) => double.TryParse(Str(n, key), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var d) ? d : null;

        public static DateTime? Date(JsonNode n, string key) =>
            DateTime.TryParse(Str(n, key), System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AdjustToUniversal | System.Globalization.DateTimeStyles.AssumeUniversal, out var d) ? d : null;

        public static string Iso(DateTime d) => d.ToUniversalTime().ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'");

        public static string Iso(DateTime? d) => d.HasValue ? Iso(d.Value) : null;
    }
}
