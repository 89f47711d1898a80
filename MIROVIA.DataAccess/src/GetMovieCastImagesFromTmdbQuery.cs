/*
 * Fetches a movie's credits from TMDb by its id and returns the cast and crew entries as one
 * array. A single static HttpClient, built on the base's throttling handler with a one-minute
 * timeout, serves every instance. Any failure, including a 404 turned into NotFoundException,
 * becomes an empty array unless ThrowsException is set. Subclasses can override the URL.
 */
using System.Linq;
using Newtonsoft.Json;
using System;
using System.Net;
using System.Threading.Tasks;
using System.Xml.Serialization;
using System.Threading;
using System.Net.Http;
using MIROVIA.DataAccess.Infra;

namespace MIROVIA.DataAccess
{
    public class GetMovieCastImagesFromTmdbQuery : TmdbQueryBase
    {
        private static readonly HttpClient _httpClient =
           new HttpClient(TmdbThrottleRequestFilter)
           {
               Timeout = TimeSpan.FromMinutes(1),
           };

        protected readonly string _tmDbId;

        /// <summary>
        /// When true, failures are rethrown to the caller; when false, they are swallowed and an
        /// empty array is returned.
        /// </summary>
        public bool ThrowsException { get; set; }

        public GetMovieCastImagesFromTmdbQuery(string tmDbId)
        {
            _tmDbId = tmDbId;
        }

        public async Task<CastPeopleImageFromTmdbDto[]> ExecuteAsync(CancellationToken cancellationToken)
        {
            try
            {
                string targetUrl = GenerateTargetUrl();

                using (var request = new HttpRequestMessage(HttpMethod.Get, new Uri(targetUrl)))
                using (HttpResponseMessage httpResponseMessage = await _httpClient.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false))
                {
                    if (httpResponseMessage.StatusCode == HttpStatusCode.NotFound)
                        throw new NotFoundException();

                    var responseString = await httpResponseMessage.Content.ReadAsStringAsync().ConfigureAwait(false);
                    var showData = JsonConvert.DeserializeObject<ShowCastFromTmdbDto>(responseString);
                    // A missing cast gives an empty result even if crew is present.
                    if (showData.cast == null)
                        return new CastPeopleImageFromTmdbDto[0];

                    if (showData.crew == null)
                        return showData.cast;

                    // Union yields the cast first, then the crew entries not already present under
                    // the DTO's equality.
                    return showData.cast.Union(showData.crew).ToArray();
                }
            }
            catch (Exception)
            {
                if (ThrowsException)
                    throw;
            }

            return new CastPeopleImageFromTmdbDto[0];
        }

        protected virtual string GenerateTargetUrl()
        {
            // For id 550 this gives the base URL followed by movie/550/credits with the api_key
            // query parameter.
            return $"{TmdbBaseApiUrl}movie/{_tmDbId}/credits?api_key={TmDbApiKey}";
        }
    }
}
