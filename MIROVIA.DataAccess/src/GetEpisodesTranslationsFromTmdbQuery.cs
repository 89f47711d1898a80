/*
 * Fetches translated episode titles, overviews and stills from TMDB for one show and one language,
 * and stores them. TranslateEpisodesOfShowAsync groups the wanted episodes by season and builds
 * one URL per batch of up to 20 seasons. It hands each URL, its season keys and its season groups
 * to the caller's fetch delegate. ManageTranslationsAnswersFromTmdb then reads an answer against
 * those same keys and groups and writes the results in one transaction under the shared database
 * lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using MIROVIA.DataAccess.Infra;
using MIROVIA.Domain;
using Newtonsoft.Json.Linq;

namespace MIROVIA.DataAccess
{
    /// <summary>Episode titles, summaries and stills of a show in one language, read from TMDB season by season.</summary>
    internal class GetEpisodesTranslationsFromTmdbQuery : TmdbQueryBase
    {
        /// <summary>Asks for the seasons of the episodes given, 20 seasons a call (TMDB's limit for append_to_response).</summary>
        internal static async Task TranslateEpisodesOfShowAsync(string tmdbId, string targetLanguage, IGrouping<string, EpisodeToTranslate> episodesOfShow,
            Func<string, List<string>, List<IGrouping<int, EpisodeToTranslate>>, CancellationToken, Task> fetchInfoForSeasonsAndShowAsync,
            CancellationToken cancellationToken)
        {
            // A missing episode group or an empty TMDB id makes the call a no-op, and no request
            // is sent.
            if (episodesOfShow == null || string.IsNullOrEmpty(tmdbId))
                return;

            foreach (var seasons in episodesOfShow.GroupBy(e => e.Season).Chunk(20))
            {
                // Each key ends with a comma so the keys can simply be concatenated: seasons 1 and
                // 2 put "season/1,season/2," into the URL. The same keys are passed on so the
                // answer can later be read by them.
                var targetKeys = seasons.Select(s => "season/" + s.Key + ",").ToList();
                var url = TmdbBaseApiUrl + "tv/" + tmdbId + "?api_key=" + TmDbApiKey + "&language=" + targetLanguage + "&append_to_response=" + string.Concat(targetKeys);
                await fetchInfoForSeasonsAndShowAsync(url, targetKeys, seasons.ToList(), cancellationToken).ConfigureAwait(false);
            }
        }

        /// <summary>Stores the translations and stills of the answer; returns whether any episode got one.</summary>
        internal static async Task<bool> ManageTranslationsAnswersFromTmdb(List<string> targetKeys, List<IGrouping<int, EpisodeToTranslate>> targetSeasons, HttpResponseMessage answer)
        {
            if (answer.StatusCode == HttpStatusCode.NotModified || !answer.IsSuccessStatusCode)
                return false;

            var json = JObject.Parse(await answer.Content.ReadAsStringAsync().ConfigureAwait(false));
            // The answer holds each appended season under its key without the comma, for example
            // "season/1". Seasons that are missing from the answer or have no episodes are
            // skipped, and the rest are flattened into one list.
            var tmdbEpisodes = targetKeys
                .Select(key => json.TryGetValue(key.Replace(",", ""), out var season) ? season.ToObject<TvDBSeasonInfoDTO>()?.episodes : null)
                .Where(episodes => episodes != null)
                .SelectMany(episodes => episodes)
                .ToList();

            var translations = new List<EpisodeTranslation>();
            var screenshots = new List<EpisodeScreenshot>();
            foreach (var episode in targetSeasons.SelectMany(s => s))
            {
                // Episodes are matched on both season number and episode number. An episode gets a
                // translation only when TMDB has a non-empty overview, and a still only when TMDB
                // has a still path; the two checks are independent.
                var tmdbEpisode = tmdbEpisodes.FirstOrDefault(t => t.season_number == episode.Season && t.episode_number == episode.Number);
                if (!string.IsNullOrEmpty(tmdbEpisode?.overview))
                    translations.Add(new EpisodeTranslation { Id = episode.Id, Title = tmdbEpisode.name, Overview = tmdbEpisode.overview });
                if (!string.IsNullOrEmpty(tmdbEpisode?.still_path))
                    screenshots.Add(new EpisodeScreenshot { Id = episode.Id, ScreenshotUrl = tmdbEpisode.still_path });
            }

            if (!translations.Any() && !screenshots.Any())
                return false;

            var translatedIds = translations.Select(t => t.Id).ToArray();
            using (await _DbQueryLock.LockAsync().ConfigureAwait(false))
            {
                await DbConnectionAsync.RunInTransactionAsync(con =>
                {
                    // Old translations of the newly translated episodes are deleted before the
                    // insert, so an episode never ends up with two translation rows. Stills use
                    // INSERT OR REPLACE instead of a delete.
                    con.Table<EpisodeTranslation>().Delete(t => translatedIds.Contains(t.Id));
                    con.InsertAll(translations);
                    con.InsertAll(screenshots, "OR REPLACE");
                }).ConfigureAwait(false);
            }
            return true;
        }
    }
}
