/*
 * Deletes the home-screen entry whose key is the given show id, with the work timed by PerfMonitor
 * and run under the shared query lock.
 */
using System.Threading.Tasks;
using MIROVIA.DataAccess.Infra;
using MIROVIA.Domain;
using MIROVIA.Helpers;

namespace MIROVIA.DataAccess.InfoOnHomeLocal
{
    public class RemoveInfoOnHomeForShowQuery : StandardQueryBase
    {
        private readonly string _showId;

        public RemoveInfoOnHomeForShowQuery(string showId)
        {
            _showId =  showId;
        }
        public async Task ExecuteAsync()
        {
            using (new PerfMonitor(nameof(RemoveInfoOnHomeForShowQuery)))
            {
                // The lock is held across both the lookup and the delete, so no other query under
                // the lock runs between them.
                using (var releaser = await _DbQueryLock.LockAsync().ConfigureAwait(false))
                {
                    // Lookup by primary key; when no entry exists the method returns without
                    // deleting anything.
                    var item = await DbConnectionAsync.FindAsync < InfoOnHome >(_showId).ConfigureAwait(false);
                    if (item != null)
                        await DbConnectionAsync.DeleteAsync(item).ConfigureAwait(false);
                }
            }
        }
    }
}
