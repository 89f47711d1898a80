/*
 * Pages through TMDB's list of TV shows changed since a given date and returns, as strings, the
 * ids that also appear among the supplied shows. Each page is fetched with a new throttled client
 * with a one-minute timeout, deserialized, and filtered against the shows' TmdbId values. The loop
 * stops when a page fails to deserialize or the reported page count is passed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using MIROVIA.AsyncHelpers;
using MIROVIA.DataAccess.Infra;
using MIROVIA.Domain;
using static System.Diagnostics.Debug;

namespace MIROVIA.DataAccess
{
    public class TmdbModifiedResultsDto
    {
        [JsonProperty("results")]
        public TmdbModifiedResultDto[] Results { get; set; }

        [JsonProperty("page")]
        public long Page { get; set; }

        [JsonProperty("total_pages")]
        public long TotalPages { get; set; }
    }

    public class TmdbModifiedResultDto
    {
        [JsonProperty("id")]
        public long? Id { get; set; }
    }
    public class GetLastModifiedShowsFromTmdbQuery : TmdbQueryBase
    {
        private readonly DateTime _lastSync;
        private readonly List<ShowInfo> _showInfos;
        private static readonly AsyncLock _lock = new AsyncLock();
        private CancellationTokenSource CancelationSource { get; } = new CancellationTokenSource();
        private static HttpClient CreateHttpClient()
        {
            return new HttpClient(TmdbThrottleRequestFilter) { Timeout = TimeSpan.FromMinutes(1) };
        }
        public GetLastModifiedShowsFromTmdbQuery(DateTime lastSync, List<ShowInfo> showInfos)
        {
            _lastSync = lastSync;
            _showInfos = showInfos;
        }

        public async Task<List<string>> ExecuteAsync(CancellationToken cancellationToken)
        {
            var result = new List<string>();

            string query;
            // Only the calendar date of the last sync is sent; its time of day is dropped.
            var dateKey = _lastSync.ToString("yyyy-MM-dd");
            using (await _lock.LockAsync())
            {
                query = $"{TmdbBaseApiUrl}tv/changes?api_key={TmDbApiKey}&start_date={dateKey}";
            }

            TmdbModifiedResultsDto tmsId;
            // The caller's token is linked to this query's own source, so cancelling it also
            // cancels that source until the registration is disposed.
            using (cancellationToken.Register(CancelationSource.Cancel))
            {
                long page = 1;
                do
                {
                    using var request = new HttpRequestMessage(HttpMethod.Get, $"{query}&page={page}");
                    using var response = await CreateHttpClient().SendAsync(request).ConfigureAwait(false);
                    string getResult;
                    using (response)
                    { getResult = await response.Content.ReadAsStringAsync().ConfigureAwait(false); }
                    tmsId = JsonConvert.DeserializeObject<TmdbModifiedResultsDto>(getResult);

                    // Ids are compared as text: a result id of 123 becomes "123" and is kept only
                    // if some show's TmdbId is "123"; a null id becomes null.
                    var existing = _showInfos.Select(s => s.TmdbId).ToList();
                    if (tmsId != null)
                    {
                        var tmsIds = tmsId.Results.Select(r => r.Id?.ToString()).ToList();
                        result.AddRange(tmsIds.Where(r => existing.Contains(r)));
                    }
                    page++;
                } while (tmsId != null && page <= tmsId.TotalPages);
            }
            return result;
        }
    }
}
