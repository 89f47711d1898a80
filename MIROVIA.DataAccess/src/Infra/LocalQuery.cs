/*
 * Base for queries answered only from local storage. The constructor leaves remote reading enabled
 * but turns off the memory cache and writes to both caches. The remote step returns null, marked
 * as not modified and ignored, and SaveLocalAsync does nothing, so nothing is fetched or saved.
 */
using System.Threading;
using System.Threading.Tasks;

namespace MIROVIA.DataAccess.Infra
{
    public abstract class LocalQuery<T> : StandardQueryBase<T> where T : class, new()
    {
        protected override string UriSuffix => this.GetType()?.ToString() + "_" + typeof(T)?.ToString();

        public LocalQuery()
        {
            DisableRemoteReading = false;
            DisableWriteToPersistentCache = true;
            DisableWriteToMemoryCache = true;
            DisableMemoryCache = true;
        }

        protected override Task<T> ExecuteRemoteAsync(CancellationToken token)
        {
            ResultWillBeIgnored = true;
            IsNotModified = true;
            return Task.FromResult<T>(null);
        }

        protected override Task SaveLocalAsync(T remote) => Task.CompletedTask;
    }
}
