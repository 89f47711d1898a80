/*
 * Extension reads on the async SQLite connection. GetEpisodeTranslationToDbCacheInternalAsync
 * returns the cached EpisodeTranslation rows whose Id is in the given array, through one filtered
 * query on the table.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MIROVIA.Domain;
using SQLite;

namespace MIROVIA.DataAccess
{
    public static class SQLiteAsyncConnectionExtensions
    {
        /// <summary>The stored translations of the given episodes.</summary>
        public static Task<List<EpisodeTranslation>> GetEpisodeTranslationToDbCacheInternalAsync(this SQLiteAsyncConnection connection, string[] episodeIds)
            => connection.Table<EpisodeTranslation>().Where(t => episodeIds.Contains(t.Id)).ToListAsync();
    }
}
