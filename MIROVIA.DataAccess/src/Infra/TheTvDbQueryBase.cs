/*
 * Keeps one TheTVDB sign-in token shared by all queries. LoginAsync posts the API key once and
 * caches the token it gets back. CleareExistingTokenAsync drops the token so that the next
 * LoginAsync signs in again. Both methods take the same lock.
 */
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using MIROVIA.AsyncHelpers;
using Newtonsoft.Json;

namespace MIROVIA.DataAccess.Infra
{
    /// <summary>Base of the TheTVDB queries: the API address, its sign-in token and the HTTP client on the app's network.</summary>
    public abstract class TheTvDbQueryBase : HttpQueryBase
    {
        protected const string TvDbBaseUrl = "https://api.thetvdb.com";
        public static string TvDbApiKey { get; set; } = "YOUR_TVDB_API_KEY";

        private static readonly AsyncLock _tokenLock = new AsyncLock();
        private static string _token;

        /// <summary>
        /// Each call builds a new HttpClient on the handler that RemoteQueryBase provides, and the
        /// caller disposes it.
        /// </summary>
        protected static HttpClient CreateHttpClient()
            => new HttpClient(RemoteQueryBase.CreateHttpMessageHandler());

        /// <summary>Signs in once with the API key and keeps the token for the following calls.</summary>
        protected static async Task<string> LoginAsync(CancellationToken cancellationToken)
        {
            using (await _tokenLock.LockAsync().ConfigureAwait(false))
            {
                // Callers that were waiting on the lock get the token the first caller fetched
                // instead of signing in again.
                if (_token != null)
                    return _token;

                var url = TvDbBaseUrl + "/login";
                using var client = CreateHttpClient();
                using var body = new StringContent(JsonConvert.SerializeObject(new { apikey = TvDbApiKey }), Encoding.UTF8, "application/json");
                using var response = await client.PostAsync(url, body, cancellationToken).ConfigureAwait(false);
                // A failed sign-in throws and leaves _token null, as does an answer without a
                // token, so the next call tries again.
                response.EnsureSuccessStatusCode();
                _token = (await DeserializeAnswerAsync<LoginAnswer>(response, url, cancellationToken).ConfigureAwait(false))?.token;
                return _token;
            }
        }

        protected static async Task CleareExistingTokenAsync(CancellationToken cancellationToken)
        {
            using (await _tokenLock.LockAsync().ConfigureAwait(false))
                _token = null;
        }

        private class LoginAnswer
        {
            public string token { get; set; }
        }
    }
}
