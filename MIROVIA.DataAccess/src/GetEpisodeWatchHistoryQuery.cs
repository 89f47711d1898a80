/*
 * Fetches the full watch history of one episode from the server and merges in that episode's
 * locally queued seen/unseen changes, so the list reflects changes not yet synced. The constructor
 * turns off etag handling, cache reads and persistent cache writes, and the local read and save do
 * nothing, so results come only from the server call and this class stores none of them.
 * ExecuteRemoteAsync reads the queued ItemToSetAsSeenOrUnseen rows under the shared query lock,
 * then hands them with the converted server entries to a helper that edits that list in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MIROVIA.AsyncHelpers;
using MIROVIA.DataAccess.Infra;
using MIROVIA.Domain;

namespace MIROVIA.DataAccess
{

    public class GetEpisodeWatchHistoryQuery : StandardQueryBase<List<EpisodeWatchedAtInfo>>
    {
        private readonly string _episodeId;
        protected override string UriSuffix => "sync/history/episodes/" + _episodeId;
        private static int PageSize = 80;

        public GetEpisodeWatchHistoryQuery(string episodeId)
        {
            DisableEtagManagement = true;
            DisableReadFromCache = true;
            DisableWriteToPersistentCache = true;
            _episodeId = episodeId;
            GetParameters.Add("limit", PageSize.ToString());
            GetParameters.Add("extended", "full");
            // A fresh GUID per instance gives each request a distinct query string.
            GetParameters.Add("random", Guid.NewGuid().ToString("N"));
        }

        protected override async Task<List<EpisodeWatchedAtInfo>> ExecuteRemoteAsync(CancellationToken cancellationToken)
        {
            GetUserHistoryResponse response =
                await ExecuteGetAsync<GetUserHistoryResponse>(cancellationToken).ConfigureAwait(false);
            // Etag management is switched off in the constructor, so this early null return is not
            // taken unless that flag is changed afterwards.
            if (IsNotModified && !DisableEtagManagement)
            {
                return null;
            }
            List<ItemToSetAsSeenOrUnseen> localItemToSetAsSeenOrUnseen;
            using (await _DbQueryLock.LockAsync().ConfigureAwait(false))
            {
                localItemToSetAsSeenOrUnseen = await DbConnectionAsync.Table<ItemToSetAsSeenOrUnseen>()
                    .Where(item => item.EpisodeId == _episodeId)
                    .ToListAsync().ConfigureAwait(false);
            }
            // Entries whose conversion yields null are dropped before the merge.
            var items = response.Select(it => it.ToEpisodeWatchedAtInfo()).Where(e => e != null).ToList();
            IncludeItemToSetAsSeenOrUnseenInServerItems(localItemToSetAsSeenOrUnseen, items);
            return items;
        }

        private static void IncludeItemToSetAsSeenOrUnseenInServerItems(List<ItemToSetAsSeenOrUnseen> localItemToSetAsSeenOrUnseenList, List<EpisodeWatchedAtInfo> serverItems)
        {
            if (serverItems == null)
            {
                return;
            }

            if (localItemToSetAsSeenOrUnseenList == null)
            {
                return;
            }

            // Each queued "seen" appends one entry; a missing timestamp falls back to the current
            // UTC time.
            foreach (var setAsSeen in localItemToSetAsSeenOrUnseenList.Where(it => it.IsSeen))
            {
                serverItems.Add(new EpisodeWatchedAtInfo { WatchedAt = setAsSeen.When.GetValueOrDefault(DateTime.UtcNow)});
            }

            foreach (var setAsUnseen in localItemToSetAsSeenOrUnseenList.Where(it => !it.IsSeen))
            {
                // A queued "unseen" removes the entry with the same WatchedAt; if none matches,
                // the first entry is removed instead, e.g. server times [t1, t2] with an unseen at
                // t3 leave [t2]. An empty list is left unchanged.
                var itemSeenInServer =
                    serverItems.FirstOrDefault(ep => ep.WatchedAt == setAsUnseen.When);
                if (itemSeenInServer != null)
                {
                    serverItems.Remove(itemSeenInServer);
                    continue;
                }

                //No matching match was found
                //Remove the first episode since it might have been seen at setAsUnseen.When
                if (serverItems.Any())
                {
                    serverItems.RemoveAt(0);
                }
            }
        }

        /// <summary>
        /// There is no local copy of this history, so the local read yields null.
        /// </summary>
        protected override Task<List<EpisodeWatchedAtInfo>> ExecuteLocalAsync()
        {
            return Task.FromResult((List<EpisodeWatchedAtInfo>)null);
        }

        protected override Task SaveLocalAsync(List<EpisodeWatchedAtInfo> localItem)
        {
            return Task.CompletedTask;
        }

    }
}
