/*
 * Sends trakt.tv requests and turns their answers into results or exceptions. A query sets
 * BaseUrl, UriSuffix, GetParameters and its flags, and every Execute method goes through
 * SendAsync. SendAsync refreshes the user's token when one will be sent, then adds the trakt
 * headers, the bearer token and, on GET, the stored ETag. It handles 304, failures, empty answers,
 * string answers, and JSON with paging info. The HttpClient, the token and the events are static,
 * so every query shares them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Maui.Storage;
using MIROVIA.DataAccess.Login;
using MIROVIA.Domain;
using Newtonsoft.Json;

namespace MIROVIA.DataAccess.Infra
{
    /// <summary>Which token a call needs.</summary>
    public enum AccessTokenType
    {
        User
    }

    /// <summary>
    /// The trakt.tv calls: the URL from BaseUrl, UriSuffix and GetParameters, the trakt headers and the
    /// user's bearer token, ETags, JSON, and the status codes mapped to the exceptions the app handles.
    /// </summary>
    public abstract class RemoteQueryBase : HttpQueryBase
    {
        #region App values and the signed-in user
        /// <summary>
        /// Replacing _HttpMessageHandlerProvider makes Client build a new HttpClient on its next
        /// use.
        /// </summary>
        internal static Func<HttpMessageHandler> _HttpMessageHandlerProvider;
        internal static string _ClientId;
        internal static string _ClientSecret;

        public const string AccessTokenCachedKey = "TraktAccessTokenInfo";
        public static LoginQueryResponse AccessTokenInfo { get; set; }
        public static readonly Task<bool> TaskFromResulTrueCache = Task.FromResult(true);

        /// <summary>trakt refused the user's token: the user must sign in again.</summary>
        public static event EventHandler TraktAuthorizationLost;
        /// <summary>trakt answered that the user's account is locked.</summary>
        public static event EventHandler AccountLocked;

        /// <summary>
        /// Stores the token answer as JSON in the app preferences under AccessTokenCachedKey; a
        /// null response is stored as the JSON text null.
        /// </summary>
        public static void SaveAccesInfoToRoamingSettings(LoginQueryResponse response)
            => Preferences.Default.Set(AccessTokenCachedKey, JsonConvert.SerializeObject(response));
        #endregion

        #region What a query sets
        protected virtual string BaseUrl => "https://api.trakt.tv/";
        protected virtual string UriSuffix => string.Empty;
        protected Dictionary<string, string> GetParameters { get; } = new Dictionary<string, string>();
        protected bool NeedAConnectedUser { get; set; } = true;
        protected bool DoNotSendTraktAuthentInfo { get; set; }
        protected bool DumpAnswer { get; set; }
        protected bool NoNeedToDezerializeOnASeparateThread { get; set; }
        protected AccessTokenType RequiredAccessTokenType { get; set; }
        /// <summary>The server answered 304: the ETag sent still holds.</summary>
        public bool IsNotModified { get; protected set; }
        #endregion

        /// <summary>The app's network, as SetAppValues handed it in.</summary>
        internal static HttpMessageHandler CreateHttpMessageHandler()
            => _HttpMessageHandlerProvider?.Invoke() ?? new HttpClientHandler();

        private static HttpClient _client;
        private static Func<HttpMessageHandler> _clientProvider;

        private static HttpClient Client
        {
            get
            {
                var provider = _HttpMessageHandlerProvider;
                // The client is built on first use, and built again whenever the current handler
                // provider differs from the one the client was built from.
                if (_client == null || provider != _clientProvider)
                {
                    _clientProvider = provider;
                    _client = new HttpClient(CreateHttpMessageHandler());
                }
                return _client;
            }
        }

        public string GetFormattedUrl()
        {
            var suffix = UriSuffix ?? string.Empty;
            // When the base ends with a slash, exactly one slash joins base and suffix: base "x/"
            // with suffix "/shows" gives "x/shows". Parameters are escaped and appended after "?",
            // or after "&" if the URL already has a query, so {page: 2} gives "x/shows?page=2".
            var url = BaseUrl.EndsWith("/") ? BaseUrl + suffix.TrimStart('/') : BaseUrl + suffix;
            if (GetParameters.Count == 0)
                return url;

            var query = string.Join("&", GetParameters.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value ?? string.Empty)));
            return url + (url.Contains("?") ? "&" : "?") + query;
        }

        protected Task<TResult> ExecuteGetAsync<TResult>(CancellationToken cancellationToken)
            => SendAsync<TResult>(HttpMethod.Get, null, false, false, cancellationToken);

        protected Task<TResult> ExecutePostAsync<TResult, TParameter>(TParameter parameter, bool isRetry = false, bool skipTmdbConfigurationCheck = false)
            => SendAsync<TResult>(HttpMethod.Post, parameter, isRetry, skipTmdbConfigurationCheck, CancellationToken.None);

        protected Task<TResult> ExecutePutAsync<TResult, TParameter>(TParameter parameter, bool isRetry = false)
            => SendAsync<TResult>(HttpMethod.Put, parameter, isRetry, false, CancellationToken.None);

        protected Task ExecuteDeleteAsync(CancellationToken cancellationToken)
            => SendAsync<object>(HttpMethod.Delete, null, false, false, cancellationToken);

        /// <summary>
        /// skipTmdbConfigurationCheck: the call is part of the sign-in itself, so no token refresh is
        /// waited for or started before it.
        /// </summary>
        private async Task<TResult> SendAsync<TResult>(HttpMethod method, object body, bool isRetry, bool skipTmdbConfigurationCheck, CancellationToken cancellationToken)
        {
            // The token is sent unless the query opts out or no user is signed in. When it is
            // sent, a refresh runs first, except for sign-in calls flagged by
            // skipTmdbConfigurationCheck.
            var sendToken = !DoNotSendTraktAuthentInfo && AccessTokenInfo != null;
            if (sendToken && !skipTmdbConfigurationCheck)
                await new RefreshTokenQuery().ExecuteAsync().ConfigureAwait(false);

            // The token actually sent is kept so that, after a 401, a token replaced by a refresh
            // can be told apart from the refused one.
            var tokenUsed = AccessTokenInfo;
            var url = GetFormattedUrl();
            var cacheKeyForUrl = GetCacheKeyForUrl(url);
            // The flag is reset on each call, so a 304 from an earlier call on the same object is
            // not reported again.
            IsNotModified = false;

            using var request = new HttpRequestMessage(method, url);
            request.Headers.TryAddWithoutValidation("trakt-api-version", "2");
            request.Headers.TryAddWithoutValidation("trakt-api-key", _ClientId);
            if (sendToken)
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", tokenUsed.access_token);
            if (body != null)
                request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            if (method == HttpMethod.Get)
                await SetEtagToHttpRequestAsync(cacheKeyForUrl, request).ConfigureAwait(false);

            using var response = await Client.SendAsync(request, cancellationToken).ConfigureAwait(false);
            // A 304 returns default(TResult), just as an empty answer does; callers can tell the
            // two apart only through IsNotModified.
            if (response.StatusCode == HttpStatusCode.NotModified)
            {
                IsNotModified = true;
                return default;
            }

            var content = await response.Content.ReadAsStringAsync(cancellationToken).ConfigureAwait(false);
            if (DumpAnswer)
                Debug.WriteLine($"{url} => {content}");

            if (!response.IsSuccessStatusCode)
            {
                // A refresh that was running when the call went out may have brought a new token: try once more with it.
                if (response.StatusCode == HttpStatusCode.Unauthorized && sendToken && !isRetry)
                {
                    // isRetry limits this to a single repeat. The repeat happens only if
                    // AccessTokenInfo now holds a different object from the one sent; otherwise
                    // the 401 falls through to ManageNonSuccessStatusCode.
                    await RefreshTokenQuery.GetRefreshTokenPendingTaskAsync(true).ConfigureAwait(false);
                    if (AccessTokenInfo != null && AccessTokenInfo != tokenUsed)
                        return await SendAsync<TResult>(method, body, true, skipTmdbConfigurationCheck, cancellationToken).ConfigureAwait(false);
                }

                // The base mapping throws for every status, so the default below is returned only
                // when an override returns without throwing.
                ManageNonSuccessStatusCode(response, content, url);
                return default;
            }

            // The ETag is stored only after a successful GET, which matches the GETs that send
            // one.
            if (method == HttpMethod.Get)
                await TryStoreEtagAsync(response, cacheKeyForUrl).ConfigureAwait(false);

            // An empty body, or a TResult of object as ExecuteDeleteAsync uses, gives default
            // without any parsing.
            if (string.IsNullOrWhiteSpace(content) || typeof(TResult) == typeof(object))
                return default;
            // A string answer is the content as sent (the rating queries read no field of it).
            if (typeof(TResult) == typeof(string))
                return (TResult)(object)content;

            // JSON is parsed on a thread-pool thread unless the query sets the flag. Results that
            // implement IPaginatedResult also get the answer's paging headers.
            var result = NoNeedToDezerializeOnASeparateThread
                ? Deserialize<TResult>(content, url)
                : await Task.Run(() => Deserialize<TResult>(content, url), cancellationToken).ConfigureAwait(false);
            if (result is IPaginatedResult paginated)
                paginated.PaginationInfo = ReadPaginationInfo(response);
            return result;
        }

        /// <summary>The X-Pagination-* headers of a list answer.</summary>
        private static PaginationInfo ReadPaginationInfo(HttpResponseMessage response)
        {
            // A missing or non-integer header counts as 0, so a list answer without paging headers
            // still gets a PaginationInfo marked successful.
            int Header(string name) => response.Headers.TryGetValues(name, out var values) && int.TryParse(values.FirstOrDefault(), out var value) ? value : 0;
            return new PaginationInfo
            {
                Page = Header("X-Pagination-Page"),
                ItemByPage = Header("X-Pagination-Limit"),
                TotalNumberOfPage = Header("X-Pagination-Page-Count"),
                TotalNumberOfItems = Header("X-Pagination-Item-Count"),
                IsSuccessfull = true,
            };
        }

        /// <summary>Maps a failed answer to the exception the app handles; queries add their own cases.</summary>
        protected virtual void ManageNonSuccessStatusCode(HttpResponseMessage responseMessage, string responseContent, string requestInitiator, string controllerName = "")
        {
            // Every status ends in an exception. 401, 423 and 404 map to their own exceptions, and
            // 423 also raises AccountLocked. Any 5xx and 429 count as trakt being unavailable.
            // Anything else, such as 400, becomes an HttpRequestException carrying the status and
            // the body.
            var status = (int)responseMessage.StatusCode;
            switch (status)
            {
                case 401:
                    // Only a refused user token loses the sign-in; a refused sign-in code doesn't.
                    if (responseMessage.RequestMessage?.Headers.Authorization != null)
                        TraktAuthorizationLost?.Invoke(null, EventArgs.Empty);
                    throw new NotAuthorizedByTraktException($"{requestInitiator}: {responseContent}");
                case 423:
                    // The static events are raised with a null sender, because no query instance
                    // is passed to them.
                    AccountLocked?.Invoke(null, EventArgs.Empty);
                    throw new AccountLockedException();
                case 404:
                    throw new NotFoundException();
            }

            if (status >= 500 || status == 429)
                throw new TraktNotAvailableException($"{status} {requestInitiator}");
            throw new HttpRequestException($"{status} {requestInitiator}: {responseContent}", null, responseMessage.StatusCode);
        }
    }
}
