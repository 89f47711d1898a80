/*
 * Fetches a TV show's credits from TMDB and returns cast and crew entries as one array for image
 * lookups. A single static HttpClient with the throttle handler serves every instance, and the URL
 * comes from the overridable GenerateTargetUrl. Failures, including a 404 turned into
 * NotFoundException, yield an empty array unless ThrowsException is set, in which case they
 * propagate to the caller.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using MIROVIA.DataAccess.Infra;
using Newtonsoft.Json;

// ReSharper disable once CheckNamespace
namespace MIROVIA.DataAccess
{
    public class GetShowCastImagesFromTmdbQuery : TmdbQueryBase
    {
        protected readonly string _tmDbId;

        /// <summary>
        /// When true, any exception inside ExecuteAsync is rethrown instead of producing an empty
        /// array.
        /// </summary>
        public bool ThrowsException { get; set; }

        public GetShowCastImagesFromTmdbQuery(string tmdbId)
        {
            _tmDbId = tmdbId;
        }

        public async Task<CastPeopleImageFromTmdbDto[]> ExecuteAsync(CancellationToken cancellationToken)
        {
            try
            {
                using var request = new HttpRequestMessage(
                    HttpMethod.Get,
                    new Uri(GenerateTargetUrl()));

                using var answer = await _httpClient.SendAsync(
                        request,
                        HttpCompletionOption.ResponseHeadersRead,
                        cancellationToken)
                    .ConfigureAwait(false);

                if (answer.StatusCode == System.Net.HttpStatusCode.NotFound)
                {
                    throw new NotFoundException();
                }

                var answerJsonString = await answer.Content.ReadAsStringAsync().ConfigureAwait(false);
                var response = JsonConvert.DeserializeObject<ShowCastFromTmdbDto>(answerJsonString);

                // A missing cast list gives an empty result even when crew is present; a missing
                // crew list returns the cast alone.
                if (response.cast == null)
                {
                    return new CastPeopleImageFromTmdbDto[0];
                }
                else if (response.crew == null)
                {
                    return response.cast;
                }

                // Union keeps cast entries first and drops entries that the DTO's default equality
                // treats as duplicates.
                return response.cast.Union(response.crew).ToArray();
            }
            catch (Exception)
            {
                if (ThrowsException)
                {
                    throw;
                }
            }

            return new CastPeopleImageFromTmdbDto[0];
        }

        protected virtual string GenerateTargetUrl()
        {
            return TmdbBaseApiUrl + "tv/" + _tmDbId + "/credits" + $"?api_key={TmDbApiKey}";
        }

        /// <summary>
        /// Static, so every instance shares it; the one-minute timeout applies to each request.
        /// </summary>
        private static readonly HttpClient _httpClient = new HttpClient(TmdbThrottleRequestFilter) { Timeout = TimeSpan.FromMinutes(1) };
    }
}
