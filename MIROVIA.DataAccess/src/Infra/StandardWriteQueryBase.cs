using System.Collections.Generic;
using System.Threading.Tasks;
using MIROVIA.Domain;

namespace MIROVIA.DataAccess.Infra
{
    /// <summary>
    /// A remote <see cref="IQuery{T}"/> that handles insertions, modifications, and removal of objects passed to it, that is, the <see cref="Write"/> should have the same semantics as 'Insert', 'Update', 'Delete', or 'Upsert' commands in the REST spec.
    /// </summary>
    /// <typeparam name="T">An object to be inserted/manipulated on a remote server, local sqlite/in-memory cache, or both, depending on the QueryType.</typeparam>
    public abstract class StandardWriteQueryBase<T> : StandardQueryBase<T> where T : class, new()
    {
        #region Constructors and Destructors

        protected StandardWriteQueryBase()
        {
            DisableWriteToPersistentCache = true;
            // this routine always queries, and so is different from Query, which will use memory cache if not queried.
            // so we are going to not cache on reads, but will still clear the cache on a write.
            DisableReadFromCache = true;
            DisableEtagManagement = true;
        }

        #endregion

        #region  Methods

        protected override void OnRemoteExecuted(string c)
        {
            base.OnRemoteExecuted(c);

            // because we only writing to remote. if we use Both, or Local, we don't have to override this.
            Dictionary<string, object> inmemCache;
            // The shared cache registry is locked only while looking up this query type's
            // dictionary, and that dictionary is locked separately for the removal, so other query
            // types are not blocked during it.
            lock (StandardQueryBase.InMemoryCaches)
            {
                inmemCache = GetInMemoryCacheForQuery(GetType());
            }

            lock (inmemCache)
            {
                // Drops the entry keyed by c so the next read fetches from the server; a missing
                // key just returns false and does not throw.
                inmemCache.Remove(c, out var _);
            }
        }

        /// <summary>
        /// Write queries never read locally, so this always yields null for T.
        /// </summary>
        protected override Task<T> ExecuteLocalAsync()
        {
            return Task.FromResult<T>(default);
        }

        /// <summary>
        /// Nothing is stored locally; returns an already-completed task.
        /// </summary>
        protected override Task SaveLocalAsync(T c)
        {
            return RemoteQueryBase.TaskFromResulTrueCache;
        }

        #endregion
    }
}
