/*
 * Loads one page of a user's episode watch history from the server, optionally adding an episode
 * screenshot and stored episode translations to each entry, and caches the first page in the local
 * database. The remote and local reads build the same page shape: the remote one converts the
 * server response, the local one reads cached UserHistoryItem rows for the same user id.
 * SaveLocalAsync replaces that user's cached rows in one transaction. The user id is normalised
 * once in the constructor, and that form is used in the URL, the cache filter and the delete.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using EmojiOne;
using SQLite;
using MIROVIA.AsyncHelpers;
using MIROVIA.DataAccess.Infra;
using MIROVIA.Domain;

namespace MIROVIA.DataAccess
{
    public class GetFriendHistoryQuery : StandardQueryBase<UserEpisodeHistoryResultPage>
    {
        private readonly int _page;
        private readonly bool _includeScreenshots;
        private readonly string _userId;
        private readonly bool _ignoreTranslations;
        public const int DefaultPageSize = 60;
        protected override string UriSuffix => "users/" + _userId + "/history";

        public GetFriendHistoryQuery(string userId, bool includeScreenshots, AvailableLanguages requestedLanguages, int page = 1, int pageSize = DefaultPageSize)
        {
            _page = page;
            _includeScreenshots = includeScreenshots;
            // Spaces become hyphens before URL escaping, so "a b" becomes "a-b"; this stored form
            // is also the key of cached rows.
            _userId = Uri.EscapeDataString(userId.Replace(" ", "-"));
            GetParameters.Add("page", page.ToString());
            GetParameters.Add("limit", pageSize.ToString());
            DisableEtagManagement = true; //This is the main feed and therefore Etags won't work. Simply get the latest data!
            GetParameters.Add("extended", "full");
            _ignoreTranslations = ComputeIgnoreTranslations(requestedLanguages);
        }

        private static bool ComputeIgnoreTranslations(AvailableLanguages requestedLanguages)
        {
            // Translations are skipped only when no language is requested.
            return requestedLanguages == AvailableLanguages.none;
        }

        protected override async Task<UserEpisodeHistoryResultPage> ExecuteRemoteAsync(CancellationToken cancellationToken)
        {
            GetUserHistoryResponse response =
                await ExecuteGetAsync<GetUserHistoryResponse>(cancellationToken).ConfigureAwait(false);

            if (IsNotModified && !DisableEtagManagement)
            {
                return null;
            }

            var result = await response.ToUserEpisodeHistoryResultPageAsync(_userId, false).ConfigureAwait(false);

            if (_includeScreenshots)
            {            
                // Screenshots are fetched one item at a time, each through its own
                // GetEpisodeScreenShotQuery with etags off.
                foreach (var item in result.Results)
                {
                    item.EpisodeScreenshot = await
                        new GetEpisodeScreenShotQuery(item.EpisodeId)
                        {
                            DisableEtagManagement = true
                        }.ExecuteAsync().ConfigureAwait(false);
                }
            }

            if (!_ignoreTranslations)
            {
                using (await _DbQueryLock.LockAsync())
                {
                    // Episode ids are collected first so all translations come from one database
                    // query; each item then gets the subset whose Id equals its EpisodeId.
                    var episodeIds = result.Results.Select(dto => dto.EpisodeId).ToArray();
                    var translations = await DbConnectionAsync.Table<EpisodeTranslation>()
                        .Where(t => episodeIds.Contains(t.Id)).ToListAsync();

                    foreach (var item in result.Results)
                    {
                        var episodeId = item.EpisodeId;
                        item.Translations = translations.Where(t => t.Id == episodeId).ToList();
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Applies the same enrichment as the remote path to rows that SaveLocalAsync stored for
        /// this user id.
        /// </summary>
        protected override async Task<UserEpisodeHistoryResultPage> ExecuteLocalAsync()
        {
            var results = await DbConnectionAsync.Table<UserHistoryItem>()
                .Where(item => item.UserId == _userId).ToListAsync();

            // An empty cache yields null rather than an empty page.
            if (results.Count == 0)
            {
                return null;
            }

            if (_includeScreenshots)
            {
                foreach (var item in results)
                {
                    item.EpisodeScreenshot = await
                        new GetEpisodeScreenShotQuery(item.EpisodeId)
                        {
                            DisableEtagManagement = true
                        }.ExecuteAsync().ConfigureAwait(false);
                }
            }

            // The cache read already holds the query lock (ReadLocalWithRetryAsync), so it is not taken again here.
            if (!_ignoreTranslations)
            {
                var episodeIds = results.Select(dto => dto.EpisodeId).ToArray();
                var translations = await DbConnectionAsync.Table<EpisodeTranslation>()
                    .Where(t => episodeIds.Contains(t.Id)).ToListAsync();

                foreach (var item in results)
                {
                    var episodeId = item.EpisodeId;
                    item.Translations = translations.Where(t => t.Id == episodeId).ToList();
                }
            }

            return new UserEpisodeHistoryResultPage
            {
                Results = results
            };
        }

        protected override async Task SaveLocalAsync(UserEpisodeHistoryResultPage toSave)
        {
            //Only save the first page in the DB
            if (_page > 1)
            {
                return;
            }          

            // Delete and insert run in one transaction, so the user's cached rows are replaced as
            // a whole; InsertAll is passed false so it does not open its own transaction inside
            // this one.
            await DbConnectionAsync.RunInTransactionAsync(con =>
            {
                //Wipe out current state since we are overwriting with a newly-fetched page.
                if (_userId == "me")
                {
                    //We get rid of everything that belongs to the current user OR that is anonymous
                    con.Table<UserHistoryItem>().Delete(u =>
                        u.UserId == null || (u.UserId == _userId));
                }
                else 
                {
                    // Another user's refresh only removes rows carrying that user's id.
                    con.Table<UserHistoryItem>().Delete(u => u.UserId == _userId);
                }   

                con.InsertAll(toSave.Results, false);

                return;
            });

            return;
        }
    }
}
