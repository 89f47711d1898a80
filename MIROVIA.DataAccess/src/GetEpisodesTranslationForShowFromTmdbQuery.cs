/*
 * Fills in missing episode overviews and screenshots for one show from TMDB. ExecuteAsync reads,
 * under a shared lock, the episodes past season 0 with an air date that lack an overview or a
 * screenshot. It then hands them, the TMDB id and a language code to TranslateEpisodesOfShowAsync,
 * with FetchInfoForSeasonsAndShowAsync as the fetch callback. The callback sends a GET carrying
 * any stored ETag and saves the new ETag only when the answer changed seasons. Cached season query
 * results are cleared after a run that found episodes.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using MIROVIA.Domain;
using MIROVIA.DataAccess.Infra;
using MIROVIA.DataAccess.Season;

namespace MIROVIA.DataAccess
{
    public class GetEpisodesTranslationForShowFromTmdbQuery : TmdbQueryBase
    {
        private readonly string _targetLanguage;
        private readonly string _showId;
        private readonly string _tmDbId;

        /// <summary>
        /// Each instance owns its own client, built on the shared throttling handler and given a
        /// one-minute timeout.
        /// </summary>
        private readonly HttpClient _httpClient = new HttpClient(TmdbThrottleRequestFilter)
        {
            Timeout = TimeSpan.FromMinutes(1)
        };



        public GetEpisodesTranslationForShowFromTmdbQuery(AvailableLanguages language, string showId, string tmDbId)
        {
            this._showId = showId;
            _tmDbId = tmDbId;

            // Brazil and Portuguese both map to "pt", and any value not listed falls back to "en".
            switch (language)
            {
                case AvailableLanguages.French:
                    _targetLanguage = "fr";
                    break;
                case AvailableLanguages.Spanish:
                    _targetLanguage = "es";
                    break;
                case AvailableLanguages.Brazil:
                case AvailableLanguages.Portuguese:
                    _targetLanguage = "pt";
                    break;
                case AvailableLanguages.English:
                default:
                    _targetLanguage = "en";
                    break;

            }
        }


        public async Task<OperationResult> ExecuteAsync(CancellationToken cancellationToken)
        {
            //Find an episode with the lacking elements
            var query = @"SELECT ep.Id,ep.Season, ep.Number, ep.ShowId, length(et.Overview) as OverviewLength, length(es.ScreenshotUrl) as ScreenshotUrlLength "
                + " FROM Episode ep LEFT JOIN EpisodeTranslation et ON et.Id=ep.Id " +
                " LEFT JOIN EpisodeScreenshot es ON es.Id=ep.Id" +
                " WHERE ep.ShowId=?" +
                " AND (et.Overview IS NULL OR es.ScreenshotUrl IS NULL)" +
                " AND ep.Season>0 AND ep.FirstAired IS NOT NULL ";

            System.Collections.Generic.List<EpisodeToTranslate> resultats;
            // The lock covers only the database read, so the TMDB calls below run without holding
            // it.
            using (await _DbQueryLock.LockAsync().ConfigureAwait(false))
            {
                resultats = await DbConnectionAsync.QueryAsync<EpisodeToTranslate>(query, _showId).ConfigureAwait(false);
            }


            // With nothing to fill in, no request is made and the season cache is left as it is.
            if (resultats == null || !resultats.Any())
            {
                return OperationResult.Empty;
            }

            // The query filters on a single ShowId, so there is one group and it holds every row
            // returned.
            await GetEpisodesTranslationsFromTmdbQuery.TranslateEpisodesOfShowAsync(_tmDbId, _targetLanguage,
                resultats.GroupBy(k => k.ShowId).FirstOrDefault(),
                this.FetchInfoForSeasonsAndShowAsync, cancellationToken).ConfigureAwait(false);

            // Cached season query results are dropped because the episode data behind them may
            // have just changed.
            ClearMemoryCacheForQueryType<GetShowSeasonsQuery>();
            return OperationResult.Empty;

        }




        private async Task FetchInfoForSeasonsAndShowAsync(string targetUrl,
            System.Collections.Generic.List<string> targetKeyes,
            System.Collections.Generic.List<System.Linq.IGrouping<int, EpisodeToTranslate>> targetSeasons,
            CancellationToken cancellationToken)
        {

            try
            {
                string etag;
                string cacheKeyForUrl;
                bool seasonsChanged;

                using (var request = new HttpRequestMessage(HttpMethod.Get, new Uri(targetUrl)))
                {
                    cacheKeyForUrl = GetCacheKeyForUrl(targetUrl);
                    // The ETag is looked up under a key derived from the URL, and the same key is
                    // reused below to store the new one.
                    await SetEtagToHttpRequestAsync(cacheKeyForUrl, request).ConfigureAwait(false);

                    if (cancellationToken.IsCancellationRequested)
                    {
                        return;
                    }
                    // ResponseHeadersRead returns once the headers arrive, so the body is consumed
                    // inside this using block, while the response is still open.
                    using (var answer = await _httpClient.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancellationToken)
                    .ConfigureAwait(false))
                    {
                        if (cancellationToken.IsCancellationRequested)
                        {
                            return;
                        }
                        // The ETag is taken before the body is handled so it can be stored
                        // afterwards.
                        etag = ExtractEtag(answer);
                        seasonsChanged = await GetEpisodesTranslationsFromTmdbQuery.ManageTranslationsAnswersFromTmdb(targetKeyes, targetSeasons, answer)
                            .ConfigureAwait(false);
                    }
                }

                //if seasons unchanged, there is no point moving forward
                if (!seasonsChanged)
                {
                    return;
                }

                // The ETag is saved only after the answer was applied, so an exception before this
                // point keeps the old one and the next run asks again.
                await TryStoreEtagAsync(etag, cacheKeyForUrl).ConfigureAwait(false);
            }
            catch (Exception)
            {

            }
        }

    }
}
