/*
 * Finds a show's aired, non-season-0 episodes that have no stored screenshot, fetches their season
 * data from TMDB in batched show requests, and inserts the returned still paths as screenshot
 * rows. ExecuteAsync reads the episodes under the shared query lock and hands them to
 * TranslateEpisodesOfShowAsync. That method groups them by season, splits the seasons into batches
 * of at most 20 appended season keys, and runs one FetchInfoForSeasonsAndShowAsync per batch
 * concurrently. Each fetch sends a stored ETag, matches episodes by season and number, inserts
 * rows and then stores the new ETag. Cached GetShowSeasonsQuery results are cleared afterwards.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using MIROVIA.DataAccess.Infra;
using MIROVIA.DataAccess.Season;
using MIROVIA.Domain;

namespace MIROVIA.DataAccess;

public class GetEpisodesScreenshotsForShowFromTmdbQuery : TmdbQueryBase
{
    private readonly string _showId;
    private readonly string _tmDbId;
    private readonly HttpClient _HttpClient;

    public GetEpisodesScreenshotsForShowFromTmdbQuery(string showId, string tmDbId)
    {
        _showId = showId;
        _tmDbId = tmDbId;
        // Every request passes through the base class's TmdbThrottleRequestFilter handler, and
        // each request has a one-minute timeout.
        _HttpClient = new HttpClient(TmdbThrottleRequestFilter)
        {
            Timeout = TimeSpan.FromMinutes(1)
        };
    }

    public async Task<OperationResult> ExecuteAsync()
    {
        // The LEFT JOIN with IS NULL keeps episodes with no screenshot row or a null URL. The ?
        // parameter is bound to _showId.
        var selectQuery = "SELECT ep.Id,ep.Season, ep.Number, ep.ShowId " +
                          "FROM Episode ep " +
                          "LEFT JOIN EpisodeScreenshot es on es.Id=ep.Id " +
                          "WHERE es.ScreenshotUrl IS NULL " +
                          "AND ep.Season>0 " +
                          "AND ep.FirstAired IS NOT NULL " +
                          "AND ep.ShowId=?";

        List<EpisodeToTranslate> episodesToTranslate;
        using (await _DbQueryLock.LockAsync().ConfigureAwait(false))
        {
            episodesToTranslate = await DbConnectionAsync.QueryAsync<EpisodeToTranslate>(selectQuery, _showId).ConfigureAwait(false);
        }

        if (episodesToTranslate == null || !episodesToTranslate.Any())
            return OperationResult.Empty;

        // The WHERE clause fixes ShowId, so this yields a single group. The check above guarantees
        // FirstOrDefault returns it. The TMDB id, not _showId, goes into the URL.
        var episodeGroupedBy_show = episodesToTranslate.GroupBy(k => k.ShowId);

        await TranslateEpisodesOfShowAsync(_tmDbId, episodeGroupedBy_show.FirstOrDefault()).ConfigureAwait(false);

        //make sure we update all lists
        ClearMemoryCacheForQueryType<GetShowSeasonsQuery>();
        return OperationResult.Empty;
    }

    private Task TranslateEpisodesOfShowAsync(string showId, IGrouping<string, EpisodeToTranslate> targetSeasons)
    {
        var seasonsGrouped = targetSeasons.GroupBy(t => t.Season);

        var tasks = new List<Task>();

        var seasonKeys = new List<string>();
        var currentBatchSeasons = new List<IGrouping<int, EpisodeToTranslate>>();

        var url = $"{TmdbBaseApiUrl}tv/{showId}?api_key={TmDbApiKey}&append_to_response=";
        var batchUrl = url;
        foreach (var series in seasonsGrouped)
        {
            // Each key carries a trailing comma so keys can be concatenated into
            // append_to_response. The fetch strips the comma again before looking the key up.
            var seasonKey = $"season/{series.Key}" + ",";
            var extendedUrl = batchUrl + seasonKey;

            // A batch fills to 20 seasons, and the next season flushes it and starts a new one.
            // With 45 seasons the batches hold 20, 20 and 5, the last sent by the final Add below.
            if (seasonKeys.Count < 20)
            {
                seasonKeys.Add(seasonKey);
                currentBatchSeasons.Add(series);
                batchUrl = extendedUrl;
            }
            else
            {
                tasks.Add(FetchInfoForSeasonsAndShowAsync(batchUrl, seasonKeys, currentBatchSeasons));
                currentBatchSeasons = new List<IGrouping<int, EpisodeToTranslate>>();
                seasonKeys = new List<string>();

                seasonKeys.Add(seasonKey);
                currentBatchSeasons.Add(series);
                // A new batch is rebuilt from the base URL, so earlier batches' keys don't carry
                // over.
                batchUrl = url + seasonKey;
            }
        }

        // The last batch is always sent and holds at least one season.
        tasks.Add(FetchInfoForSeasonsAndShowAsync(batchUrl, seasonKeys, currentBatchSeasons));

        return Task.WhenAll(tasks);
    }

    private async Task FetchInfoForSeasonsAndShowAsync(string targetUrl,
        List<string> targetKeyes,
        List<IGrouping<int, EpisodeToTranslate>> targetSeasons)
    {
        // Any failure in a batch is swallowed, so Task.WhenAll doesn't fault and the other batches
        // still insert.
        try
        {
            string extractedEtag = null;
            // The key comes from the full batch URL, so each batch has its own stored ETag.
            var cacheKey = GetCacheKeyForUrl(targetUrl);

            using (var request = new HttpRequestMessage(HttpMethod.Get, new Uri(targetUrl)))
            {
                await SetEtagToHttpRequestAsync(cacheKey, request).ConfigureAwait(false);
                using (var response = await _HttpClient.SendAsync(request, HttpCompletionOption.ResponseHeadersRead).ConfigureAwait(false))
                {
                    // Not Modified means the response matches the stored ETag. Nothing is inserted
                    // and the ETag isn't rewritten.
                    if (response.StatusCode == System.Net.HttpStatusCode.NotModified)
                        return;

                    extractedEtag = ExtractEtag(response);

                    var seasonsContent = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                    string json = seasonsContent;
                    var showObject = JObject.Parse(json);

                    var episodeToTranslateList = new List<TvDbEpisode>();
                    foreach (var key in targetKeyes)
                    {
                        // A season that is absent or fails to deserialize is skipped while the
                        // rest are processed.
                        try
                        {
                            var cleanedKey = key.Replace(",", "");
                            if (!showObject.TryGetValue(cleanedKey, out JToken seasonToken))
                                continue;

                            var season = JsonConvert.DeserializeObject<TvDBSeasonInfoDTO>(seasonToken.ToString());
                            // Episodes with an empty overview are dropped, so their stills are
                            // never used.
                            var filtered = season.episodes.Where(t => !string.IsNullOrEmpty(t.overview)).ToList();
                            episodeToTranslateList.AddRange(filtered);
                        }
                        catch (Exception)
                        {
                        }
                    }

                    if (!episodeToTranslateList.Any())
                        return;

                    var screenshots = new List<EpisodeScreenshot>(episodeToTranslateList.Count);

                    var grouped = targetSeasons.SelectMany(s => s);
                    foreach (var episode in grouped)
                    {
                        // An episode is matched by season and number. Without a match or a
                        // still_path, it gets no row and stays selectable on the next run.
                        var ep = episodeToTranslateList.FirstOrDefault(t => t.episode_number == episode.Number && t.season_number == episode.Season);
                        if (!string.IsNullOrEmpty(ep?.still_path))
                        {
                            screenshots.Add(new EpisodeScreenshot()
                            {
                                Id = episode.Id,
                                ScreenshotUrl = ep.still_path
                            });
                        }
                    }

                    _ = await DbConnectionAsync.InsertAllAsync(screenshots, true).ConfigureAwait(false);

                    // The ETag is stored only after the insert succeeds. If an earlier step
                    // throws, the next run re-downloads instead of getting Not Modified.
                    await TryStoreEtagAsync(extractedEtag, cacheKey).ConfigureAwait(false);
                }
            }
        }
        catch (Exception)
        {
        }
    }
}
