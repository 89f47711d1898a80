/*
 * PrepareToggleShowOrSeasonIsHiddenQuery records a pending hide or unhide request for a show or
 * season and updates the local hidden-item and home caches, all in one transaction.
 * ProcessItemsToBeSetAsHiddenQuery later reads every pending request and posts it remotely,
 * handling hide requests before unhide requests and season ids before show ids. Before each post
 * it stores the target path in _uriSuffix, and UriSuffix returns that field. It also sets the
 * required token type to User before each post.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using MIROVIA.DataAccess.Infra;
using MIROVIA.DataAccess.Models;
using MIROVIA.Domain;

namespace MIROVIA.DataAccess
{
    public class PrepareToggleShowOrSeasonIsHiddenQuery :
        LocalQuery<OperationResultBoolean>
    {
        private readonly string _showId;
        private readonly string _seasonId;
        private readonly bool _isForSeason;
        private readonly bool _isRemoveOperation;

        /// <summary>
        /// A remove operation targets the same path with "/remove" appended.
        /// </summary>
        protected override string UriSuffix =>
            "users/hidden/progress_watched" + ((_isRemoveOperation) ? "/remove" : string.Empty);

        public PrepareToggleShowOrSeasonIsHiddenQuery(string showId, string seasonId,
            bool isRemoveOperation = false)
        {
            this._showId = showId;
            this._seasonId = seasonId;
            // A null or empty season id means the whole show is the target.
            this._isForSeason = string.IsNullOrEmpty(seasonId) == false;
            this._isRemoveOperation = isRemoveOperation;
        }

        protected override async Task<OperationResultBoolean> ExecuteLocalAsync()
        {
            await DbConnectionAsync.RunInTransactionAsync(conn =>
            {
                try
                {
                    // Before recording the new request, pending requests in the opposite direction
                    // for the same target are deleted. For a show the filter uses only ShowId, so
                    // pending season rows of that show are cleared as well, because season rows
                    // also carry the ShowId.
                    if (_isRemoveOperation)
                    {
                        if (_isForSeason)
                        {
                            conn.Table<ItemToSetAsHiddenOrNot>().Where(it =>
                                it.SeasonId == _seasonId && it.SetAsHidden == true).Delete();
                        }
                        else
                        {
                            conn.Table<ItemToSetAsHiddenOrNot>().Where(it =>
                                it.ShowId == _showId && it.SetAsHidden == true).Delete();
                        }
                    }
                    else
                    {
                        if (_isForSeason)
                        {
                            conn.Table<ItemToSetAsHiddenOrNot>().Where(it =>
                                it.SeasonId == _seasonId && it.SetAsHidden == false).Delete();
                        }
                        else
                        {
                            conn.Table<ItemToSetAsHiddenOrNot>().Where(it =>
                                it.ShowId == _showId && it.SetAsHidden == false).Delete();
                        }
                    }

                    // SetAsHidden is the inverse of the remove flag, so the inserted row states
                    // the latest intent for this target.
                    var itemNeeded = new ItemToSetAsHiddenOrNot
                    {
                        CreatedAt = DateTime.Now,
                        SeasonId = _seasonId,
                        SetAsHidden = !_isRemoveOperation,
                        ShowId = _showId
                    };
                    conn.Insert(itemNeeded);

                    var allHiddenItems = conn.Table<HiddenItem>().Where(hi => hi.ShowId == _showId).ToList();
                    // For a season, the matches are season rows of this show whose TraktId is the
                    // season id. For a show, they are the show's non-season rows. Only Origin 1 or
                    // 2 is considered in both cases.
                    var toProcess = _isForSeason
                        ? allHiddenItems.Where(hi => hi.Origin == 2 || hi.Origin == 1).Where(hi => hi.IsSeason)
                            .Where(hi => hi.TraktId == _seasonId).ToList()
                        : allHiddenItems.Where(hi => hi.Origin == 2 || hi.Origin == 1).Where(hi => hi.IsSeason == false)
                            .ToList();
                    if (_isRemoveOperation)
                    {
                        foreach (var item in toProcess)
                        {
                            conn.Delete<HiddenItem>(item.Id);
                        }
                    }
                    else
                    {
                        // If the item is already cached as hidden, nothing is inserted. The return
                        // only leaves the lambda, so the finally block below still runs.
                        if (toProcess.Any())
                        {
                            return;
                        }

                        // The new cached row gets Origin 1, the "progress_watched" type, and a
                        // fresh GUID in "N" format, which is 32 hex digits with no hyphens.
                        conn.Insert(new HiddenItem()
                        {
                            Origin = 1,
                            TraktId = _isForSeason ? _seasonId : _showId,
                            ShowId = _showId,
                            Type = "progress_watched",
                            IsSeason = _isForSeason,
                            Id = Guid.NewGuid().ToString("N")
                        });
                    }
                }
                finally
                {
                    // Only show operations update the home cache: IsHidden becomes true when
                    // hiding and false when removing. This runs even after the early return above.
                    if (_isForSeason == false)
                    {
                        var showFromHomepageCache = conn.Table<InfoOnHome>().FirstOrDefault(i => i.Id == _showId);
                        if (showFromHomepageCache != null)
                        {
                            showFromHomepageCache.IsHidden = _isRemoveOperation == false;
                            conn.Update(showFromHomepageCache);
                        }
                    }
                }
            }).ConfigureAwait(false);

            // The cached HiddenItem rows just changed, so the memory cache for
            // GetHiddenSeasonsLocalQuery is cleared to stop it from returning stale seasons.
            ClearMemoryCacheForQueryType<GetHiddenSeasonsLocalQuery>();
            return OperationResultBoolean.True;
        }
    }

    public class ProcessItemsToBeSetAsHiddenQuery : StandardWriteQueryBase<OperationResult<int>>
    {
        private string _uriSuffix;
        protected override string UriSuffix => _uriSuffix;

        public ProcessItemsToBeSetAsHiddenQuery()
        {
            // This query neither reads from nor writes to the cache, so every run goes to the
            // remote side.
            DisableWriteToPersistentCache = true;
            DisableReadFromCache = true;
        }

        protected override async Task<OperationResult<int>> ExecuteRemoteAsync(CancellationToken cancellationToken)
        {
            List<ItemToSetAsHiddenOrNot> itemsToProcess;
            // The lock is held only while the pending rows are read. The remote posts below run
            // outside it.
            using (var locks = await _DbQueryLock.LockAsync())
            {
                itemsToProcess = await DbConnectionAsync.Table<ItemToSetAsHiddenOrNot>().ToListAsync().ConfigureAwait(false);
            }

            // Hide requests are processed first and unhide requests second. The two returned
            // counts are added together to form the result.
            int itemsProcessed = await ProcessItemsToSetAsHiddenAsync(itemsToProcess.Where(it => it.SetAsHidden), true).ConfigureAwait(false);
            itemsProcessed += await ProcessItemsToSetAsHiddenAsync(itemsToProcess.Where(it => it.SetAsHidden == false)
                , false).ConfigureAwait(false);
            return OperationResult<int>.From(itemsProcessed);
        }

        /// <summary>
        /// Posts the items to uri, as shows when they are shows the app holds, else as seasons.
        /// </summary>
        private async Task<ToggleEpisodeWatchedInfoResponseDto> SetOrRemoveMultipleItemsAsWatchedInternalAsync(string uri, List<ItemWithIdsAndWatchedAt> items, HttpMethod method, bool setAsWatched = false)
        {
            // UriSuffix returns this field, so it must be set before the post below.
            _uriSuffix = uri;
            var ids = items.Select(i => i.ids.trakt).ToArray();
            // The whole batch is sent as shows if any one id matches a ShowInfo.Id, and as seasons
            // otherwise. For example, with ids ["a", "b"] where only "a" is a cached show, both
            // ids go in the shows array.
            var areShows = await DbConnectionAsync.Table<ShowInfo>().Where(s => ids.Contains(s.Id)).CountAsync().ConfigureAwait(false) > 0;
            var parameter = areShows ? new ManagedWatchedInfoParameterDto { shows = items.ToArray() } : new ManagedWatchedInfoParameterDto { seasons = items.ToArray() };
            return await ExecutePostAsync<ToggleEpisodeWatchedInfoResponseDto, ManagedWatchedInfoParameterDto>(parameter).ConfigureAwait(false);
        }

        private async Task<int> ProcessItemsToSetAsHiddenAsync(IEnumerable<ItemToSetAsHiddenOrNot> items, bool isSetAsHidden)
        {
            // Rows with a non-empty SeasonId go to the season batch. The show batch below only
            // takes rows with an empty SeasonId, so no row lands in both.
            var processedSeasonItemIds = items.Where(i => string.IsNullOrEmpty(i.SeasonId) == false).Select(it => it.SeasonId).ToArray();
            int itemsProcessed = 0;
            if (processedSeasonItemIds.Any())
            {
                var seasonIdsWithWatchedAt = processedSeasonItemIds.Select(id =>
                    new ItemWithIdsAndWatchedAt(id)).ToList();

                ToggleEpisodeWatchedInfoResponseDto response;
                // These posts need a user access token, so the token type is set before each call.
                RequiredAccessTokenType = AccessTokenType.User;
                if (isSetAsHidden)
                {
                    response = await SetOrRemoveMultipleItemsAsWatchedInternalAsync("sync/watched"
                         , seasonIdsWithWatchedAt, HttpMethod.Post, setAsWatched: true).ConfigureAwait(false);
                }
                else
                {
                    response = await SetOrRemoveMultipleItemsAsWatchedInternalAsync("sync/watched/remove"
                         , seasonIdsWithWatchedAt, HttpMethod.Post).ConfigureAwait(false);
                }
                // The count is read from response.added.seasons, and becomes 0 when added is null.
                itemsProcessed = response.added?.seasons ?? 0;
            }

            // Rows with neither a ShowId nor a SeasonId fall into neither batch and are not
            // posted.
            var processedShowItemIds = items.Where(i => string.IsNullOrEmpty(i.ShowId) == false).Where(i => string.IsNullOrEmpty(i.SeasonId))
                .Select(it => it.ShowId).ToArray();
            if (processedShowItemIds.Any())
            {
                var showsIdsWithWatchedAt = processedShowItemIds.Select(id =>
                    new ItemWithIdsAndWatchedAt(id)).ToList();

                ToggleEpisodeWatchedInfoResponseDto response;
                RequiredAccessTokenType = AccessTokenType.User;
                if (isSetAsHidden)
                {
                    response = await SetOrRemoveMultipleItemsAsWatchedInternalAsync("sync/watched"
                        , showsIdsWithWatchedAt, HttpMethod.Post, setAsWatched: true).ConfigureAwait(false);
                }
                else
                {
                    response = await SetOrRemoveMultipleItemsAsWatchedInternalAsync("sync/watched/remove"
                        , showsIdsWithWatchedAt, HttpMethod.Post).ConfigureAwait(false);
                }
                itemsProcessed = response.added?.shows ?? 0;
            }
            return itemsProcessed;
        }
    }

    /// <summary>
    /// Pairs an optional watch time with a history item id; both may be null.
    /// </summary>
    public class EpisodeWatchedAtInfo
    {
        public DateTime? WatchedAt { get; set; }
        public string HistoryItemId { get; set; }
    }
}
