/*
 * Fetches the credits of one TV episode from TMDB and returns its regular cast and guest stars as
 * one array. All instances share one static HttpClient with a one-minute timeout, built on the
 * base class's throttling handler. Any exception, including a timeout or cancellation, is
 * swallowed and gives an empty array.
 */
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using MIROVIA.DataAccess.Infra;

namespace MIROVIA.DataAccess
{
    public class GetEpisodeCastImagesFromTmdbQuery : TmdbQueryBase
    {
        private static readonly HttpClient _httpClient = new HttpClient(TmdbThrottleRequestFilter)
        {
            Timeout = TimeSpan.FromMinutes(1)
        };

        private readonly string _tmdbId;
        private readonly int _season;
        private readonly int _episode;

        public GetEpisodeCastImagesFromTmdbQuery(string tmdbId, int season, int episode)
        {
            _tmdbId = tmdbId;
            _season = season;
            _episode = episode;
        }

        public async Task<CastPeopleImageFromTmdbDto[]> ExecuteAsync(CancellationToken cancellationToken)
        {
            try
            {
                // For tmdbId "1399", season 1 and episode 2, this appends
                // tv/1399/season/1/episode/2/credits to the base URL, with the API key as the
                // query string.
                var requestUri = TmdbBaseApiUrl + @"tv/" + _tmdbId + @"/season/" + _season + @"/episode/" + _episode + @"/credits?api_key=" + TmDbApiKey;
                using (var requestMessage = new HttpRequestMessage(HttpMethod.Get, new Uri(requestUri)))
                using (var response = await _httpClient.SendAsync(requestMessage, HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false))
                {
                    var jsonResult = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    // If the body deserializes to null, the next line throws and the catch turns
                    // that into an empty array.
                    var dto = JsonConvert.DeserializeObject<ShowCastFromTmdbDto>(jsonResult);

                    // Guest stars come back only when a cast array is present.
                    if (dto.cast == null)
                    {
                        return new CastPeopleImageFromTmdbDto[0];
                    }
                    else if (dto.guest_stars == null)
                    {
                        return dto.cast;
                    }
                    else
                    {
                        return dto.cast.Union(dto.guest_stars).ToArray();
                    }
                }
            }
            catch (Exception)
            {
            }

            return new CastPeopleImageFromTmdbDto[0];
        }
    }
}
