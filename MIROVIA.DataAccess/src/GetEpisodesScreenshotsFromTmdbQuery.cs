/*
 * Finds aired, non-special episodes of shows in InfoOnHome that have no stored screenshot, fetches
 * their still images from TMDB and saves them as EpisodeScreenshot rows. ExecuteAsync reads the
 * show-to-TMDB id mapping and the candidate episodes under the shared database lock, groups the
 * episodes by show and skips shows without a usable TMDB id. Each show's seasons are packed into
 * batched append_to_response requests, several of which run concurrently. Each response is split
 * per season, matched to episodes by season and episode number, inserted in one call, and its ETag
 * stored. Finally the in-memory cache for GetShowSeasonsQuery is cleared.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using MIROVIA.AsyncHelpers;
using MIROVIA.DataAccess.Infra;
using MIROVIA.Domain;
using MIROVIA.Helpers;

namespace MIROVIA.DataAccess;

public class GetEpisodesScreenshotsFromTmdbQuery : TmdbQueryBase
{
    private static HttpClient CreateHttpClient()
    {
        // Every client is built on the static TmdbThrottleRequestFilter handler, so all requests
        // pass through it; each batch gets its own client with a one-minute timeout.
        return new HttpClient(TmdbThrottleRequestFilter) { Timeout = TimeSpan.FromMinutes(1) };
    }

    public async Task<OperationResult> ExecuteAsync()
    {
        #region Get episodes from shows with tmdb id that has a firstAired date, but no screenshot

        List<ShowTmDbIdMapping> showIdMapping;
        using (await _DbQueryLock.LockAsync().ConfigureAwait(false))
        {
            showIdMapping = await DbConnectionAsync.Table<ShowTmDbIdMapping>().ToListAsync();
        }
        List<EpisodeToTranslate> episodes;
        using (await _DbQueryLock.LockAsync().ConfigureAwait(false))
        {
            // The LEFT JOIN keeps episodes with no screenshot row, and ScreenshotUrl IS NULL
            // matches both a missing row and a row without a URL. The inner join to InfoOnHome
            // limits the result to those shows, and Season>0 leaves out season 0.
            episodes = await DbConnectionAsync.QueryAsync<EpisodeToTranslate>(
                "SELECT ep.Id, ep.Season, ep.Number, ep.ShowId FROM Episode ep " +
                "LEFT JOIN EpisodeScreenshot es on es.Id=ep.Id " +
                "JOIN InfoOnHome i ON i.Id=ep.ShowId " +
                "WHERE es.ScreenshotUrl IS NULL " +
                "AND ep.Season>0 " +
                "AND ep.FirstAired IS NOT NULL").ConfigureAwait(false);
        }

        #endregion
        
        var groupedEpisodesOnShows = episodes.GroupBy(e => e.ShowId);
        foreach (IGrouping<string, EpisodeToTranslate> epToTranslate in groupedEpisodesOnShows)
        {
            var showId = showIdMapping.FirstOrDefault(m => m.Id == epToTranslate.Key);
            // Shows with no mapping row, an empty TMDB id or the id "0" are skipped.
            if (string.IsNullOrEmpty(showId?.TmdbId) || showId.TmdbId == "0") continue;
            await TranslateEpisodesOfShowAsync(showId.TmdbId, epToTranslate).ConfigureAwait(false);
            
        }
        
        ClearMemoryCacheForQueryType<Season.GetShowSeasonsQuery>();
        return OperationResult.Empty;
    }

    private async Task TranslateEpisodesOfShowAsync(string tmDbId, IGrouping<string, EpisodeToTranslate> epToTranslate)
    {
        // At most 20 season keys go into one URL. With 45 seasons, seasons 1–20 form the first
        // batch, and the 21st season sends it and starts a second batch. Season 41 does the same,
        // and seasons 41–45 go out in the final call below. Each key keeps its trailing comma, so
        // the URL ends with a comma.
        var groupedSeasons = epToTranslate.GroupBy(e => e.Season);
        var tasks = new List<Task>();
        var targetKeys = new List<string>();
        var targetSeasons = new List<IGrouping<int, EpisodeToTranslate>>();
        var targetUrl = TmdbBaseApiUrl + "tv/" + tmDbId + "?api_key=" + TmDbApiKey + "&append_to_response=";
        var url = targetUrl;
        foreach (IGrouping<int, EpisodeToTranslate> seasonGrouping in groupedSeasons)
        {
            var nextKey = "season/" + seasonGrouping.Key + ",";
            var nextUrl = url + nextKey;
            if (targetKeys.Count < 20)
            {
                targetKeys.Add(nextKey);
                targetSeasons.Add(seasonGrouping);
                url = nextUrl;
                continue;
            }

            tasks.Add(FetchInfoForSeasonsAndShowAsync(url, targetKeys, targetSeasons));
            // Once six requests are pending, all of them are awaited before more are started.
            if (tasks.Count > 5)
            {
                await System.Threading.Tasks.Task.WhenAll(tasks).ConfigureAwait(false);
                tasks.Clear();
            }

            targetSeasons = new List<IGrouping<int, EpisodeToTranslate>>();
            targetKeys = new List<string>();
            targetKeys.Add(nextKey);
            targetSeasons.Add(seasonGrouping);
            url = targetUrl + nextKey;
        }

        // The last batch always holds at least one season, because every group from GroupBy is
        // non-empty.
        tasks.Add(FetchInfoForSeasonsAndShowAsync(url, targetKeys, targetSeasons));
        await
            System.Threading.Tasks.Task.WhenAll(tasks)
                .ConfigureAwait(
                    false);
    }

    private async Task FetchInfoForSeasonsAndShowAsync(string targetUrl, List<string> targetKeyes,
        List<IGrouping<int, EpisodeToTranslate>> targetSeasons)
    {
        try
        {
            var cacheKey = GetCacheKeyForUrl(targetUrl);
            string etag = null;
            using var httpClient = CreateHttpClient();
            using var httpRequest = new HttpRequestMessage(HttpMethod.Get, new Uri(targetUrl));
            await SetEtagToHttpRequestAsync(cacheKey, httpRequest).ConfigureAwait(false);
            using var result = await httpClient.SendAsync(httpRequest, HttpCompletionOption.ResponseHeadersRead)
                .ConfigureAwait(false);
            // A 304 response means the data is unchanged, so nothing is parsed or stored.
            if (result.StatusCode == HttpStatusCode.NotModified) return;
            etag = ExtractEtag(result);
            var jsonString = await result.Content.ReadAsStringAsync().ConfigureAwait(false);
            var resultJObject = JObject.Parse(jsonString);
            var propList = new List<TvDbEpisode>();
            foreach (var keyText in targetKeyes)
            {
                try
                {
                    // The response JSON names each appended season "season/N", without the comma
                    // used in the URL.
                    var key = keyText.Replace(",", "");
                    if (!resultJObject.TryGetValue(key, out JToken seasonInfoToken)) continue;

                    var obj = JsonConvert.DeserializeObject<TvDBSeasonInfoDTO>(seasonInfoToken.ToString(Formatting.None));
                    // Only episodes with a non-empty overview are kept.
                    var episodesWithScreenshots = obj.episodes.Where(t => !string.IsNullOrEmpty(t.overview)).ToList();
                    propList.AddRange(episodesWithScreenshots);
                }
                catch (Exception)
                {
                    // ignored
                }
            }

            // With no usable episodes, the method returns before inserting anything or storing the
            // ETag.
            if (!propList.Any()) return;

            var screenshots = new List<EpisodeScreenshot>(propList.Count);
            foreach (var episode in targetSeasons.SelectMany(s => s))
            {
                // Episodes are matched on both the season and episode numbers, because one
                // response can hold several seasons.
                var ep = propList.FirstOrDefault(t =>
                    t.episode_number == episode.Number && t.season_number == episode.Season);
                if (string.IsNullOrEmpty(ep?.still_path)) continue;
                screenshots.Add(new EpisodeScreenshot
                {
                    Id = episode.Id, ScreenshotUrl = ep.still_path
                });
            }

            using (await _DbQueryLock.LockAsync().ConfigureAwait(false))
            {
                await DbConnectionAsync.InsertAllAsync(screenshots, true).ConfigureAwait(false);
            }

            // The ETag is stored only after the insert succeeds, so a failed batch is fetched
            // again in full next time.
            await TryStoreEtagAsync(etag, cacheKey).ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            LoggingHelper.StoreLog(ex,
                $"Episode-Screenshot:{targetUrl.Split('?')[0]}:{Math.Ceiling((double)targetKeyes.Count / 4)}");
        }
    }

    public static Task<EpisodeScreenshot> GetEpisodeScreenShotAsync(string episodeId)
    {
        // Looks up the screenshot row whose primary key is the episode id.
        return DbConnectionAsync.FindAsync<EpisodeScreenshot>(episodeId);
    }
}
