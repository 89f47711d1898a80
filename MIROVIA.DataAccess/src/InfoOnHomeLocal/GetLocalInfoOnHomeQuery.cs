/*
 * Reads home-screen entries from the local InfoOnHome table in two ways. The async path reads
 * every row under the shared query lock and keeps the result in a static slot. The static path
 * filters out hidden entries and entries with no episodes left unless told not to.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SQLite;
using MIROVIA.DataAccess.Infra;
using MIROVIA.Domain;

namespace MIROVIA.DataAccess.InfoOnHomeLocal
{
    public class GetLocalInfoOnHomeQuery : StandardQueryBase
    {
        private static List<InfoOnHome> _LastSeenList;
        /// <summary>
        /// Reading the getter hands back the stored list and clears it, so a second read returns
        /// null until ExecuteLocalAsync runs again.
        /// </summary>
        public static List<InfoOnHome> LastSeenList
        {
            get
            {    List<InfoOnHome> toReturn = _LastSeenList;
                _LastSeenList = null;
                return toReturn;
            }
            private set => _LastSeenList = value;
        }

        public async Task<List<InfoOnHome>> ExecuteLocalAsync()
        {
            using (var releaser = await _DbQueryLock.LockAsync().ConfigureAwait(false))
            {
                {
                    var toReturn = await DbConnectionAsync.Table<InfoOnHome>().ToListAsync().ConfigureAwait(false);
                    LastSeenList = toReturn;
                    return toReturn;
                }
            }
        }

        /// <summary>
        /// Runs synchronously on the underlying connection and does not take _DbQueryLock. With the
        /// defaults, an entry with EpisodeLeft 0 or IsHidden true is left out.
        /// </summary>
        public static List<InfoOnHome> ExecuteLocal(bool overrideEpisodeLeft =false, bool includeHidden = false )
        {
            var query = DbConnectionAsync.GetConnection().Table<InfoOnHome>();
            if (!includeHidden)
                query = query.Where(i => !i.IsHidden);
            if(!overrideEpisodeLeft)
                query = query.Where(i => i.EpisodeLeft > 0);
           
            return query.ToList();
        }

    }
}
