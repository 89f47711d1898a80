/*
 * Fetches one page of the signed-in user's watch history from the remote "sync/history" endpoint
 * and keeps the newest page in a local SQLite cache. The query class supplies three hooks to its
 * base class: a remote fetch that maps the JSON through GetUserHistoryResponse, a local read that
 * pages cached UserHistoryItem rows and overlays translations and screenshots, and a save that
 * rewrites the cache only for page 1. GetUserHistoryResponseItem turns each entry into an episode
 * or movie item, or null for anything else, and the response then drops nulls and repeated ids
 * before screenshots are attached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MIROVIA.AsyncHelpers;
using MIROVIA.DataAccess.Infra;
using MIROVIA.DataAccess.Models;
using MIROVIA.Domain;
using MIROVIA.Domain.Enums;
using MIROVIA.Helpers;

namespace MIROVIA.DataAccess
{
    public class
        GetUserEpisodeHistoryQuery : StandardQueryBase<UserEpisodeHistoryResultPage>
    {
        /// <summary>
        /// Default remote limit; the local read pages by this constant even when a different
        /// pageSize is passed to the constructor.
        /// </summary>
        public const int PageSize = 80;

        /// <summary>
        /// One-based page number; it sets the local SQL offset and decides whether SaveLocalAsync
        /// writes anything.
        /// </summary>
        private readonly int _page;
        /// <summary>
        /// True only for English, in which case the cached titles and overviews are returned
        /// without a translation lookup.
        /// </summary>
        private readonly bool _ignoreTranslations;

        protected override string UriSuffix
        {
            get { return "sync/history"; }
        }

        public GetUserEpisodeHistoryQuery(AvailableLanguages lang,
            int page = 1, int pageSize = PageSize)
        {
            _page = page;
            _ignoreTranslations = ComputeIgnoreTranslations(lang);
            GetParameters.Add("page", page.ToString());
            GetParameters.Add("limit", pageSize.ToString());
            // The mapping reads overview, rating, votes and first_aired, which this extended form
            // is requested to supply.
            GetParameters.Add("extended", "full");
            DisableEtagManagement = true;
        }

        private static bool ComputeIgnoreTranslations(AvailableLanguages lang)
        {
            return lang == AvailableLanguages.English;
        }

        protected override async Task<UserEpisodeHistoryResultPage> ExecuteRemoteAsync(
            CancellationToken cancellationToken)
        {
            var response = await ExecuteGetAsync<GetUserHistoryResponse>(cancellationToken).ConfigureAwait(false);

            // Items are tagged with this user id, while the local read only returns rows whose
            // UserId is 'me'.
            return await response.ToUserEpisodeHistoryResultPageAsync(GetWatchedShowEpisodesQuery.UserId, true).ConfigureAwait(false);
        }

        protected override async Task<UserEpisodeHistoryResultPage> ExecuteLocalAsync()
        {
            // Newest first; for page 3 the offset is (3 - 1) * 80 = 160, so rows 161 to 240 are
            // returned.
            var cacheResponse = (await
                DbConnectionAsync.QueryAsync<UserHistoryItem>(
                    "SELECT * FROM UserHistoryItem " +
                    "WHERE UserId IN ('me') " +
                    "ORDER BY WatchedAt DESC " +
                    $"LIMIT {PageSize} OFFSET {(_page - 1)*PageSize}"));
            // All ids on the page are collected so translations are loaded with a single call.
            var episodeIds = cacheResponse.Select(u => u.EpisodeId).ToArray();

            List<EpisodeTranslation> translations = null;

            if (!_ignoreTranslations)
            {
                translations = await DbConnectionAsync.GetEpisodeTranslationToDbCacheInternalAsync(episodeIds);
            }

            foreach (var userHistoryItem in cacheResponse)
            {
                if (!_ignoreTranslations)
                {
                    // Linear search per item; a null translated title or overview keeps the cached
                    // text.
                    var translation = translations.FirstOrDefault(t => t.Id == userHistoryItem.EpisodeId);
                    if (translation != null)
                    {
                        userHistoryItem.Title = translation.Title ?? userHistoryItem.Title;
                        userHistoryItem.Overview = translation.Overview ?? userHistoryItem.Overview;
                    }
                }
                // Screenshots are looked up one item at a time, in page order, and an item keeps
                // its cached path when none is found.
                var screenshot = await
                    GetEpisodesScreenshotsFromTmdbQuery.GetEpisodeScreenShotAsync(userHistoryItem.EpisodeId);

                if (screenshot != null)
                {
                    userHistoryItem.ScreeenShotStillPath = screenshot.ScreenshotUrl;
                }
            }

            return new UserEpisodeHistoryResultPage {Results = cacheResponse};
        }

        protected override Task SaveLocalAsync(UserEpisodeHistoryResultPage toSave)
        {
            // Only page 1 replaces the cache, so later pages are returned to the caller but never
            // stored.
            if (_page > 1)
            {
                return Task.CompletedTask;
            }

            // Delete and insert share one transaction, so a failure while inserting leaves the
            // earlier cached rows in place.
            return DbConnectionAsync.RunInTransactionAsync(con =>
            {
                // Clears rows with a null or 'me' user id before the fresh page is written.
                con.Table<UserHistoryItem>().Delete(u => u.UserId == null || u.UserId == "me");
                // The false argument stops InsertAll from opening its own transaction inside the
                // one already running.
                con.InsertAll(toSave.Results, false);
            });
        }
    }

    /// <summary>
    /// A list of raw history entries that also carries the pagination info of the response.
    /// </summary>
    public class GetUserHistoryResponse : List<GetUserHistoryResponseItem>, IPaginatedResult
    {
        public PaginationInfo PaginationInfo { get; set; }

        public async Task<UserEpisodeHistoryResultPage> ToUserEpisodeHistoryResultPageAsync(string userId,
            bool getScreenShot)
        {
            UserEpisodeHistoryResultPage response;

            // Entries that map to null are dropped, then Distinct keeps only the first item for
            // each Id, so two entries with id "7" yield one item.
            response = new UserEpisodeHistoryResultPage()
            {
                PaginationInfo = PaginationInfo,
                Results = this.Select(e => e.ToUserEpisodeHistory(userId)).Where(h => h != null).Distinct(
                    new BasicItemEqualityComparer<UserHistoryItem>(arg => arg.Id)).ToList()
            };

            if (getScreenShot)
            {
                foreach (var userHistoryItem in response.Results)
                {
                    var screenshot = await
                        GetEpisodesScreenshotsFromTmdbQuery.GetEpisodeScreenShotAsync(userHistoryItem.EpisodeId)
                            .ConfigureAwait(false);

                    if (screenshot != null)
                    {
                        userHistoryItem.ScreeenShotStillPath = screenshot.ScreenshotUrl;
                    }
                }
            }


            return response;
        }
    }

    public class GetUserHistoryResponseItem
    {
        public string id { get; set; }

        public DateTime? watched_at { get; set; }

        public string action { get; set; }

        public string type { get; set; }

        public TraktEpisode episode { get; set; }

        public TraktShow show { get; set; }

        public Checkin.TraktMovie movie { get; set; }

        /// <summary>
        /// Yields only the watched time and history id, and only for episode entries; movie and
        /// other entries give null.
        /// </summary>
        public EpisodeWatchedAtInfo ToEpisodeWatchedAtInfo()
        {
            if (episode != null)
            {
                return new EpisodeWatchedAtInfo
                {
                    WatchedAt = watched_at,
                    HistoryItemId = id,
                };
            }
            return null;
        }

        /// <summary>
        /// An entry with an episode is mapped as an episode even if it also has a movie. Show ids
        /// and title come from show, so an episode entry needs a non-null show. Missing season,
        /// number, rating and votes become 0.
        /// </summary>
        public UserHistoryItem ToUserEpisodeHistory(string userId)
        {
            if (episode != null)
            {
                return new UserHistoryItem
                {
                    Id = id,
                    UserId = userId,
                    EpisodeId = episode.ids.trakt,
                    Action = action,
                    Number = episode.number ?? 0,
                    Season = episode.season ?? 0,
                    AbsoluteNumber = episode.number_abs,
                    ShowId = show.ids.trakt,
                    ShowTvDbId = show.ids.tvdb,
                    ShowTmDbId = show.ids.tmdb,
                    ShowTitle = show.title,
                    Title = episode.title,
                    WatchedAt = watched_at,
                    FirstAired = episode.first_aired,
                    Overview = episode.overview,
                    Rating = episode.rating ?? 0,
                    Votes = episode.votes ?? 0,
                    Type = MediaItemType.Show
                };
            }
            // Movies reuse the episode shape: Number and Season are -1, both EpisodeId and ShowId
            // hold the movie's trakt id, and ShowTvDbId holds the IMDb id.
            if (movie != null)
            {
                return new UserHistoryItem
                {
                    Type = MediaItemType.Movie,
                    Id = id,
                    UserId = userId,
                    EpisodeId = movie.ids.trakt,
                    Action = action,
                    Number = -1,
                    Season = -1,
                    AbsoluteNumber = null,
                    ShowId = movie.ids.trakt,
                    ShowTvDbId = movie.ids.imdb,
                    ShowTmDbId = movie.ids.tmdb,
                    ShowTitle = movie.title,
                    Title = movie.title,
                    WatchedAt = watched_at,
                    Overview = movie.overview,
                    Rating = movie.rating ?? 0,
                    Votes = movie.votes ?? 0
                };
            }
            // Returns null for entries with neither episode nor movie; the result page drops
            // them.
            return null;
        }
    }
}
