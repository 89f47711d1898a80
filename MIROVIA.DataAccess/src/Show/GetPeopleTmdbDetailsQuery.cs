/*
 * Fetches a person's TMDB details, with combined credits appended. The request carries a stored
 * ETag for this URL when one exists, and a 304 Not Modified reply makes the method return null
 * instead of details. Any other reply body is deserialized into TmdbPeopleDetails. The HttpClient
 * is static, so every instance shares it along with its throttling handler.
 */
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using MIROVIA.DataAccess.Infra;
using MIROVIA.DataAccess.People;

namespace MIROVIA.DataAccess.Show
{
    public class GetPeopleTmdbDetailsQuery : TmdbQueryBase
    {
        /// <summary>
        /// The one-minute timeout applies to every request from every instance, because the client
        /// is static.
        /// </summary>
        private static readonly HttpClient _httpClient = new HttpClient(TmdbThrottleRequestFilter) { Timeout = TimeSpan.FromMinutes(1) };

        private readonly string _tmdbId;

        public GetPeopleTmdbDetailsQuery(string tmdbPersonId)
        {
            _tmdbId = tmdbPersonId;
        }

        public async Task<TmdbPeopleDetails> ExecuteAsync(CancellationToken cancellationToken)
        {
            // The cache key below is derived from this full URL, including the API key and the
            // appended credits.
            string url = $"{TmdbBaseApiUrl}person/{_tmdbId}?api_key={TmDbApiKey}&append_to_response=combined_credits";
            using HttpRequestMessage request = new(HttpMethod.Get, new Uri(url));

            string cacheKey = GetCacheKeyForUrl(url);
            // This lets the server answer 304 when the cached version for this URL is still
            // current.
            await SetEtagToHttpRequestAsync(cacheKey, request).ConfigureAwait(false);

            using HttpResponseMessage response = await _httpClient.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false);

            // weak Etag: if not ModifiedSince => 304 when resquest mad with If-None-Match header
            if (response.StatusCode == System.Net.HttpStatusCode.NotModified)
                return null;

            // The response is disposed at the end of the method, so the body has to be read before
            // returning.
            string json = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            TmdbPeopleDetails details = JsonConvert.DeserializeObject<TmdbPeopleDetails>(json);
            return details;
        }
    }
}
