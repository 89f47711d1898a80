/*
 * Fetches one kind of hidden-item list from the remote "users/hidden/" endpoint, maps each entry
 * to a HiddenItem tagged with that kind, and caches the list locally. The kind passed to the
 * constructor fixes the URI suffix, the Origin filter used when reading, and the rows replaced
 * when saving, so all three paths work on the same subset. A static helper reads distinct ids of
 * cached rows with Origin 1 or 2 while holding the shared query lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using MIROVIA.DataAccess.Infra;
using MIROVIA.Domain;

namespace MIROVIA.DataAccess
{
    public class GetHiddenItemsQuery :
        StandardQueryBase<List<HiddenItem>>
    {
        private readonly HiddenItemType _whichKindOfItem;
        private readonly string _uriSuffix;
        protected override string UriSuffix => _uriSuffix;

        public GetHiddenItemsQuery(HiddenItemType c)
        {
            this._whichKindOfItem = c;
            // A single request with page 0 and limit 1000 is made, and no further pages are
            // requested.
            this.GetParameters.Add("page", "0");
            this.GetParameters.Add("limit", "1000");
            var uriSuffix = "users/hidden/";
            switch (_whichKindOfItem)
            {
                case HiddenItemType.ProgressWatched:
                    uriSuffix += "progress_watched";
                    break;
                case HiddenItemType.ProgressCollected:
                    uriSuffix += "progress_collected";
                    break;
                case HiddenItemType.Calendar:
                    uriSuffix += "calendar";
                    break;
                // Any value not matched above, including the recommendations kind, ends up with
                // the recommendations suffix.
                default: //recommendations
                    uriSuffix += "recommendations";
                    break;
            }
            this._uriSuffix = uriSuffix;
        }

        protected override async Task<List<HiddenItem>> ExecuteRemoteAsync(CancellationToken cancellationToken)
        {
            var response = await ExecuteGetAsync<List<GetHiddenItemResponse>>(cancellationToken).ConfigureAwait(false);
            // When the server reports not-modified and ETag handling is on, null is returned and
            // the response is never mapped.
            if (IsNotModified && !DisableEtagManagement)
            {
                return null;
            }

            var dbGroup = response.Select(i => i.ToHiddenItem(_whichKindOfItem)).ToList();
            return dbGroup;
        }
        protected override async Task<List<HiddenItem>> ExecuteLocalAsync()
        {
            // The cast is done once into a local so the query compares Origin against a plain
            // byte.
            var whichKindOfItem = (byte)_whichKindOfItem;
            var hiddenItems = await DbConnectionAsync.Table<HiddenItem>()
                .Where(hI => hI.Origin == whichKindOfItem)
                .ToListAsync().ConfigureAwait(false);
            return hiddenItems;
        }
        protected override async Task SaveLocalAsync(List<HiddenItem> toSave)
        {
            await DbConnectionAsync.RunInTransactionAsync(conn =>
            {
                var whichKindOfItem = (byte)_whichKindOfItem;
                // The delete and the insert share one transaction and touch only rows of this
                // kind, so cached rows of other kinds are kept. runInTransaction is false because
                // the outer call already provides the transaction.
                var itemsInCache = conn.Table<HiddenItem>().Delete(hI => hI.Origin == whichKindOfItem);
                conn.InsertAll(toSave, runInTransaction: false);
            }).ConfigureAwait(false);
        }


        internal static async Task<List<IdHolder>> GetHiddenShowsAnsSeasonsIdsFromCacheAsync()
        {
            using (var locks = await _DbQueryLock.LockAsync().ConfigureAwait(false))
            {
                // DISTINCT returns each id once, even when it is cached under both origins.
                var query = $"SELECT DISTINCT TraktId From HiddenItem WHERE Origin={(byte)1} OR Origin={(byte)2};";
                return await DbConnectionAsync.QueryAsync<IdHolder>(query).ConfigureAwait(false);
            }
        }


        /// <summary>
        /// Receives the single column of the raw SQL result, so the property name must match
        /// TraktId.
        /// </summary>
        internal class IdHolder
        {
            public string TraktId { get; set; }
        }
    }
}
