/*
 * Runs a cache-first query for one result type, checking a per-type in-memory dictionary, then a
 * persistent SQLite copy, and only then the remote source. ExecuteAsync checks both caches before
 * taking a lock keyed by the URL-derived cache key, then checks memory again inside that lock, so
 * concurrent callers for the same key share one remote fetch. A fresh remote result is written to
 * the persistent store and then to memory. Every local read or write runs under the shared
 * _DbQueryLock, and certain SQLite failures are retried once before the error surfaces.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using SQLite;
using MIROVIA.AsyncHelpers;
using MIROVIA.DataAccess.Repair;
using MIROVIA.Domain;
using MIROVIA.Helpers;

namespace MIROVIA.DataAccess.Infra
{
    /// <summary>
    /// T needs a parameterless constructor because ExecuteAsync returns a new, empty T when remote
    /// reading is disabled and the caches missed.
    /// </summary>
    public abstract class StandardQueryBase<T> : RemoteQueryBase
        where T : class, new()
    {
        #region Public properties
        /// <summary>
        /// Skips both cache lookups in ExecuteAsync, but the remote result is still written to the
        /// caches unless the write flags are also set.
        /// </summary>
        public bool DisableReadFromCache { get; set; }
        /// <summary>
        /// Only drops the SQLite fallback in ReadFromCacheAsync; the memory lookup still happens.
        /// </summary>
        public bool DisableReadFromPersistentCache { get; set; }
        public bool DisableWriteToMemoryCache { get; set; }
        public bool DisableWriteToPersistentCache { get; set; }
        public bool DisableMemoryCache { get; set; }
        /// <summary>
        /// When set, a cache miss yields new T() rather than null.
        /// </summary>
        public bool DisableRemoteReading { get; set; }
        /// <summary>
        /// On a not-modified response, ExecuteAsync then returns default(T) without reading any
        /// cache.
        /// </summary>
        public bool ResultWillBeIgnored { get; set; }
        #endregion

        #region Methods and abstract methods to implement
        #region Remote
        /// <summary>
        /// Executed after a remote execution. 
        /// Can be used to process informations that come
        /// in headers when a remote reading has been made.
        /// </summary>
        /// <param name="cacheKey">Intended to be used as a key in a dictionary. It is unique for the remote being read.</param>
        protected virtual void OnRemoteExecuted(string cacheKey) { }

        /// <summary>
        /// Called once per ExecuteAsync, or twice when a not-modified response finds no local copy.
        /// </summary>
        protected abstract Task<T> ExecuteRemoteAsync(CancellationToken cancellationToken);
        #endregion

        #region Local
        /// <summary>
        /// Always invoked under _DbQueryLock by ReadLocalWithRetryAsync; a null return counts as a
        /// cache miss.
        /// </summary>
        protected abstract Task<T> ExecuteLocalAsync();
        protected abstract Task SaveLocalAsync(T remote);
        #endregion

        #region Methods implementations
        public Task<T> ExecuteAsync()
        {
            return ExecuteAsync(CancellationToken.None);
        }

        /// <summary>
        /// The lock key carries a CACHE_ prefix, so it differs from the plain per-URL lock that
        /// ExecuteAsync may already hold when calling here.
        /// </summary>
        private async Task<T> ReadFromCacheAsync(string cacheKeyForUrl, bool onlyMemoryCache = false)
        {
            #region Verify in-memory cache first to limit concurent access to DB
            using (await GetQueryAsyncLock($"CACHE_{cacheKeyForUrl}").LockAsync().ConfigureAwait(false))
            {
                #region First try to obtain results from the in-memory cache
                Dictionary<string, object> memCache;
                // The outer dictionary is read under its own lock because ClearAllCacheAsync swaps
                // it out under that same lock.
                lock (InMemoryCaches)
                {
                    memCache = GetInMemoryCacheForQuery(this.GetType());
                }

                // Attempt to read from in-memory cache
                lock (memCache)
                {
                    if (memCache.TryGetValue(cacheKeyForUrl, out var cachedObj) && cachedObj != null)
                    {
                        var result = cachedObj as T;
                        return result;
                    }
                }
                #endregion

                #region Fallback to DB cache in case we don't have anything in memory (or don't want them)
                // ExecuteAsync passes onlyMemoryCache as true for its re-check inside the per-URL
                // lock, so the database is read at most once before the remote call.
                if (DisableReadFromPersistentCache || onlyMemoryCache)
                {
                    return null;
                }
                else
                {
                    var cachedResult = await ReadLocalWithRetryAsync().ConfigureAwait(false);
                    return cachedResult;
                }
                #endregion
            }
            #endregion
        }

        protected async Task<T> ReadLocalWithRetryAsync()
        {
            try
            {
                using (await _DbQueryLock.LockAsync().ConfigureAwait(false))
                {
                    return await ExecuteLocalAsync().ConfigureAwait(false);
                }
            }
            catch (SQLiteException ex)
            {
                try
                {
                    switch (ex.Result)
                    {
                        // Waits between 130 and 253 ms (120 plus Next(10, 134), whose upper bound
                        // is exclusive), then retries once; a second failure propagates.
                        case SQLite3.Result.Locked:
                            {
                                // Let's delay here and re-attempt to read later... in the hope the lock issue
                                // will be gone.
                                await Task.Delay(120 + _Random.Next(10, 134)).ConfigureAwait(false);

                                using (await _DbQueryLock.LockAsync().ConfigureAwait(false))
                                {
                                    return await ExecuteLocalAsync().ConfigureAwait(false);
                                }
                            }
                        // Full takes the repair route too; if the repair or the retry fails with
                        // Full, the catch below turns it into NoMoreSpaceOnDeviceException.
                        case SQLite3.Result.Corrupt:
                        case SQLite3.Result.Full:
                            {
                                // Database in bad state, try to repair it and retry afterwards;
                                // the repair is a query of its own and takes the query lock itself.
                                await new TryToRepairDbQuery().ExecuteAsync().ConfigureAwait(false);

                                using (await _DbQueryLock.LockAsync().ConfigureAwait(false))
                                {
                                    return await ExecuteLocalAsync().ConfigureAwait(false);
                                }
                            }
                        default:
                            {
                                // Only results other than Locked, Corrupt and Full reach this
                                // rethrow, so the Full filter below never matches it.
                                throw;
                            }
                    }
                }
                catch (SQLiteException ex2)
                    when (ex2.Result == SQLite3.Result.Full)
                {
                    throw new NoMoreSpaceOnDeviceException(ex2.Message, ex2);
                }
            }
        }

        /// <summary>
        /// A hit from the unlocked check returns at once. Otherwise the per-URL lock makes a second
        /// caller for the same key wait and then find the first caller's result in memory.
        /// </summary>
        public async Task<T> ExecuteAsync(CancellationToken cancellationToken)
        {
            // The key is computed from the formatted URL before EnsureInitAsync runs.
            var cacheKeyForUrl = GetCacheKeyForUrl(GetFormattedUrl());

            await EnsureInitAsync().ConfigureAwait(false);

            // Demo mode forces cache reads back on and blocks remote reads only when the query
            // needs a connected user.
            if (IsDemoMode)
            {
                DisableReadFromCache = false;
                DisableReadFromPersistentCache = false;
                DisableRemoteReading = NeedAConnectedUser;
            }

            if (!DisableReadFromCache)
            {
                var cachedResultNoLock = await ReadFromCacheAsync(cacheKeyForUrl, onlyMemoryCache: false).ConfigureAwait(false);

                if (cachedResultNoLock != null)
                {
                    return cachedResultNoLock;
                }
            }

            using (await GetQueryAsyncLock(cacheKeyForUrl).LockAsync().ConfigureAwait(false))
            {
                if (!DisableReadFromCache)
                {
                    #region Verify in-memory cache
                    // Only memory is checked again, since the persistent store was already read
                    // before the lock and a concurrent fetch under this lock stores its result in
                    // memory.
                    var memCachedResult = await ReadFromCacheAsync(cacheKeyForUrl, onlyMemoryCache: true).ConfigureAwait(false);

                    if (memCachedResult != null)
                    {
                        return memCachedResult;
                    }
                    #endregion
                }

                if (DisableRemoteReading)
                {
                    return new T();
                }

                #region Execute remote if data cache is not enough, we were still unable to get a proper result
                var remote = await ExecuteRemoteAsync(cancellationToken).ConfigureAwait(false);
                // Receives the same key used for both caches, so header data can be stored
                // alongside the cached entry.
                OnRemoteExecuted(cacheKeyForUrl);
                #endregion

                #region If we have a 304 from etag response, try read from cache
                // On a not-modified response the value returned by ExecuteRemoteAsync is discarded
                // and the local copy is used instead.
                if (IsNotModified)
                {
                    if (ResultWillBeIgnored)
                    {
                        return default(T);
                    }
                    else
                    {
                        var localResultOfNotModifiedRemote = await ReadFromCacheAsync(cacheKeyForUrl, onlyMemoryCache: false).ConfigureAwait(false);

                        if (localResultOfNotModifiedRemote == null)
                        {
                            // A 304 with nothing stored locally can't be answered, so etags are
                            // turned off on this instance to force a full body. That result is
                            // returned without being written to either cache.
                            DisableEtagManagement = true;
                            var remoteWithoutEtag = await ExecuteRemoteAsync(cancellationToken).ConfigureAwait(false);

                            return remoteWithoutEtag;
                        }
                        else
                        {
                            return localResultOfNotModifiedRemote;
                        }
                    }
                }
                #endregion

                #region Write to cache
                // The persistent write comes first; if it throws, memory is left unchanged and the
                // exception reaches the caller.
                if (!DisableWriteToPersistentCache)
                {
                    await SaveLocalInternal(cacheKeyForUrl, remote).ConfigureAwait(false);
                }

                if (!DisableWriteToMemoryCache)
                {
                    Dictionary<string, object> memCache;
                    lock (InMemoryCaches)
                    {
                        memCache = GetInMemoryCacheForQuery(GetType());
                    }

                    lock (memCache)
                    {
                        memCache[cacheKeyForUrl] = remote;
                    }
                }
                #endregion

                return remote;
            }
        }

        /// <summary>
        /// Catch clauses of one try don't catch exceptions thrown by their siblings. So exceptions
        /// rethrown or converted in the SQLite handler skip the general handler, and only
        /// non-SQLite failures from the first save clear the etag.
        /// </summary>
        private async Task SaveLocalInternal(string cacheKeyForUrl, T remote)
        {
            try
            {
                using (await _DbQueryLock.LockAsync().ConfigureAwait(false))
                {
                    await SaveLocalAsync(remote).ConfigureAwait(false);
                }
            }
            catch (SQLiteException ex)
            {
                try
                {
                    switch (ex.Result)
                    {
                        // All three results get one retry after a fixed 220 ms, with no repair
                        // step, unlike the read path.
                        case SQLite3.Result.Locked:
                        case SQLite3.Result.Corrupt:
                        case SQLite3.Result.Full:
                            {
                                await Task.Delay(220).ConfigureAwait(false);

                                using (await _DbQueryLock.LockAsync().ConfigureAwait(false))
                                {
                                    await SaveLocalAsync(remote).ConfigureAwait(false);
                                }
                                break;
                            }
                        default:
                            {
                                throw;
                            }
                    }
                }
                catch (SQLiteException ex2)
                    when (ex2.Result == SQLite3.Result.Full)
                {
                    throw new NoMoreSpaceOnDeviceException(ex2.Message, ex2);
                }
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) { Debugger.Break(); }
                // Clears the etag for this key and rethrows with the original stack trace
                // preserved by ExceptionDispatchInfo.
                await ClearEtagForUrlAsync(cacheKeyForUrl).ConfigureAwait(false);
                ExceptionDispatchInfo.Capture(ex).Throw();
            }
        }
        #endregion

        #region Utility methods
        /// <summary>
        /// Removes only this instance's current URL entry from its type's memory cache and leaves
        /// the persistent store alone.
        /// </summary>
        public void ClearMemoryCacheForQuery()
        {
            Dictionary<string, object> cacheForQuery;
            lock (InMemoryCaches)
            {
                cacheForQuery = GetInMemoryCacheForQuery(this.GetType());
            }

            var url = GetFormattedUrl();
            var cacheKeyForUrl = GetCacheKeyForUrl(url);

            lock (cacheForQuery)
            {
                if (cacheForQuery.TryGetValue(cacheKeyForUrl, out var obj))
                {
                    cacheForQuery.Remove(cacheKeyForUrl);
                }
            }
        }

        #region Class methods
        /// <summary>
        /// The outer dictionary is replaced rather than cleared, so per-type dictionaries already
        /// held by running queries become detached. ClearAsync then runs, followed by deleting
        /// every row of the listed tables in a single transaction.
        /// </summary>
        public static async Task ClearAllCacheAsync()
        {
            lock (InMemoryCaches)
            {
                InMemoryCaches = new Dictionary<string, Dictionary<string, object>>();
            }

            await ClearAsync();

            await DbConnectionAsync.RunInTransactionAsync((conn) =>
            {
                conn.DeleteAll<Episode>();
                conn.DeleteAll<ShowInfo>();
                conn.DeleteAll<ShowPeople>();
                conn.DeleteAll<InfoOnHome>();
                conn.DeleteAll<ShowSeason>();
                conn.DeleteAll<UserInfo>();
                conn.DeleteAll<WatchedShowEpisodeInfo>();
                conn.DeleteAll<CollectedShowAssociation>();
                conn.DeleteAll<WatchedShowAssociation>();
                conn.DeleteAll<WatchListShowAssociation>();
                conn.DeleteAll<HiddenItem>();
            });
        }
        #endregion
        #endregion
        #endregion
        /// <summary>
        /// Shared by all instances and used only for the retry delay jitter when the database is
        /// locked.
        /// </summary>
        private static readonly Random _Random = new Random((int)DateTime.UtcNow.Ticks);
    }
}
