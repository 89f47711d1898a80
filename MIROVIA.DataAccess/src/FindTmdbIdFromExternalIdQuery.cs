/*
 * Looks up a show's TMDB id from an external id by calling TMDB's find endpoint. The URL combines
 * the base class's API url and key with the chosen source. The reply is read as a string and only
 * the first TV result's id is kept; any exception yields null.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using MIROVIA.DataAccess.Infra;

namespace MIROVIA.DataAccess
{
    internal class FindTmdbIdFromExternalIdQuery : TmdbQueryBase
    {
        internal enum FindTmdbIdExternalIdType
        {
            TvdbId,
            ImdbId
        }
        private readonly string _tvDbId;
        private readonly FindTmdbIdExternalIdType _idType;
        private readonly HttpClient _httpClient = new HttpClient(TmdbThrottleRequestFilter);

        public bool DoNotStoreInCache { get; set; }


        public FindTmdbIdFromExternalIdQuery(string tvDbId, FindTmdbIdExternalIdType idType)
        {
            _tvDbId = tvDbId;
            _idType = idType;
        }
        internal async Task<int?> ExecuteAsync(CancellationToken cancellationToken)
        {
            try
            {
                // Any value other than TvdbId maps to "imdb_id", so the enum picks the
                // external_source parameter.
                var idType = _idType == FindTmdbIdExternalIdType.TvdbId ? "tvdb_id" : "imdb_id";
                var uri = TmdbBaseApiUrl + "find/" + _tvDbId + "?external_source=" + idType +
                    "&api_key=" + TmDbApiKey;
                string getResult;
                using (var message = new HttpRequestMessage(HttpMethod.Get, new Uri(uri)))
                using (var response = await _httpClient.SendAsync(message))
                {
                    getResult = await response.Content.ReadAsStringAsync();
                }
                var x = JsonConvert.DeserializeObject<FindTmdbIdFromExternalIdResponseDto>(getResult);
                // Null-conditional steps return null for an empty reply, a missing tv_results or
                // an empty array, rather than throwing.
                return x?.tv_results?.FirstOrDefault()?.id;
            }
            catch (Exception)
            {
            }
            return null;
        }
    }

    internal class FindTmdbIdFromExternalIdResponseDto
    {
        public Tv_ResultsDto[] tv_results { get; set; }
    }

    internal class Tv_ResultsDto
    {
        public int? id { get; set; }
    }
}
