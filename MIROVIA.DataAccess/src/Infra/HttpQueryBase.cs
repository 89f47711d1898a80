/*
 * Keeps one ETag per request key in a SQLite file that all instances share, so HTTP queries can
 * send If-None-Match and record the ETag each response returns. The static constructor starts a
 * single background initialization. Each store operation first awaits it through
 * EnsureEtagDbInitAsync, then takes the one shared _dbAsyncLock, so reads and writes run one at a
 * time. A caller builds the key with GetCacheKeyForUrl, calls SetEtagToHttpRequestAsync before
 * sending and TryStoreEtagAsync after the response, and removes entries with the Clear methods.
 * The file also holds JSON helpers that wrap parse errors with the URL.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SQLite;
using MIROVIA.AsyncHelpers;

namespace MIROVIA.DataAccess.Infra
{
    public class HttpQueryBase : StandardQueryBase
    {
        /// <summary>
        /// Assigned only inside InitDbAsync, so callers must await EnsureEtagDbInitAsync before
        /// using it or they may find it unset.
        /// </summary>
        static SQLiteAsyncConnection _EtagSqLiteAsyncConnection;

        static readonly Task _InitTask;
        readonly static AsyncLock _InitDbAsyncLock;

        /// <summary>
        /// Serializes every read and write after initialization, so the delete-then-insert in
        /// TryStoreEtagAsync is never interleaved with another operation.
        /// </summary>
        readonly static AsyncLock _dbAsyncLock;

        /// <summary>
        /// Only the instance methods check this; the static ClearAsync and ClearEtagsForQueryAsync
        /// run regardless.
        /// </summary>
        internal bool DisableEtagManagement { get; set; }

        static HttpQueryBase()
        {
            // Both locks are created before InitDbAsync is called, because its background task
            // takes _InitDbAsyncLock as soon as it runs.
            _InitDbAsyncLock = new AsyncLock();
            _dbAsyncLock = new AsyncLock();
            _InitTask = InitDbAsync();
        }

        /// <summary>
        /// Once _InitTask has completed, this returns synchronously without allocating, which keeps
        /// the common path cheap; before that, callers wait for it.
        /// </summary>
        internal static async ValueTask EnsureEtagDbInitAsync()
        {
            if (_InitTask.IsCompleted)
                return;
            await _InitTask;
        }

        static Task InitDbAsync()
        {
            var finalPath = System.IO.Path.Combine(DbPath, "etags.db");

            return Task.Run(async () =>
            {
                using (var releaser = await _InitDbAsyncLock.LockAsync().ConfigureAwait(false))
                {
                    _EtagSqLiteAsyncConnection = new SQLiteAsyncConnection(finalPath, SQLiteOpenFlags.Create | SQLiteOpenFlags.FullMutex | SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.SharedCache, storeDateTimeAsTicks: true);

                    var connection = _EtagSqLiteAsyncConnection.GetConnection();
                    // Makes SQLite wait up to 10 seconds for a lock held by another connection
                    // instead of failing at once.
                    connection.BusyTimeout = TimeSpan.FromSeconds(10);
                    connection.SkipLock = false;

                    // SQLite starts user_version at 0 in a new file, which is how a fresh database
                    // is recognized below.
                    var version = await _EtagSqLiteAsyncConnection.ExecuteScalarAsync<string>("PRAGMA user_version").ConfigureAwait(false);
                    await _EtagSqLiteAsyncConnection.ExecuteScalarAsync<string>("PRAGMA journal_mode = WAL;").ConfigureAwait(false);

                    // The table is created once and the version is then raised to 1, so later
                    // starts skip this step.
                    if (version == "0")
                    {
                        await _EtagSqLiteAsyncConnection.CreateTableAsync<EtagValue>(CreateFlags.AllImplicit).ConfigureAwait(false);

                        await _EtagSqLiteAsyncConnection.ExecuteScalarAsync<string>("PRAGMA user_version=1;")
                                                        .ConfigureAwait(false);
                        version = "1";
                    }

                    // Copies pages from the write-ahead log back into the main database file.
                    await _EtagSqLiteAsyncConnection.ExecuteScalarAsync<string>("PRAGMA wal_checkpoint;").ConfigureAwait(false);
                }
            });
        }

        /// <summary>
        /// Deletes every row in one transaction.
        /// </summary>
        internal protected static async Task ClearAsync()
        {
            await EnsureEtagDbInitAsync().ConfigureAwait(false);
            using (var releaser = await _dbAsyncLock.LockAsync().ConfigureAwait(false))
            {
                await _EtagSqLiteAsyncConnection
                      .RunInTransactionAsync(c =>
                      {
                          c.DeleteAll<EtagValue>();
                      })
                      .ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Returns the first ETag header value, or null when the response has none.
        /// </summary>
        protected string ExtractEtag(HttpResponseMessage response)
        {
            if (response.Headers.TryGetValues("etag", out var values))
            {
                return values.FirstOrDefault();
            }
            return null;
        }

        protected async Task TryStoreEtagAsync(HttpResponseMessage response, string cacheKeyForUrl)
        {
            if (!this.DisableEtagManagement && response.Headers != null)
            {
                string v = this.ExtractEtag(response);
                if(v != null)
                    await this.TryStoreEtagAsync(v, cacheKeyForUrl).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Replaces the stored value for the key by deleting and then inserting under the lock. Any
        /// exception, including a failed initialization, is swallowed, so a failed store never
        /// breaks the request.
        /// </summary>
        protected async Task TryStoreEtagAsync(string etag, string cacheKeyForUrl)
        {
            if (!this.DisableEtagManagement && etag != null)
            {
                try
                {
                    await EnsureEtagDbInitAsync().ConfigureAwait(false);

                    var obj = new EtagValue
                    {
                        Id = cacheKeyForUrl,
                        Etag = etag,
                    };

                    using (var releaser = await _dbAsyncLock.LockAsync().ConfigureAwait(false))
                    {
                        await _EtagSqLiteAsyncConnection.Table<EtagValue>().DeleteAsync(i => i.Id == cacheKeyForUrl).ConfigureAwait(false);

                        await _EtagSqLiteAsyncConnection.InsertAsync(obj).ConfigureAwait(false);
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        protected async Task ClearEtagForUrlAsync(string cacheKeyForUrl)
        {
            if (!this.DisableEtagManagement)
            {
                await EnsureEtagDbInitAsync().ConfigureAwait(false);

                using (var releaser = await _dbAsyncLock.LockAsync().ConfigureAwait(false))
                {
                    await _EtagSqLiteAsyncConnection.Table<EtagValue>().DeleteAsync(i => i.Id == cacheKeyForUrl).ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// When a non-empty ETag is stored for the key, it is sent as If-None-Match so the server
        /// can reply that nothing changed. Lookup errors only go to debug output, and the request
        /// then goes out without the header.
        /// </summary>
        protected async Task SetEtagToHttpRequestAsync(string cacheKeyForUrl, HttpRequestMessage request)
        {
            if (!this.DisableEtagManagement)
            {
                await EnsureEtagDbInitAsync().ConfigureAwait(false);

                using (var releaser = await _dbAsyncLock.LockAsync().ConfigureAwait(false))
                {
                    try
                    {
                        var result = await _EtagSqLiteAsyncConnection.Table<EtagValue>().FirstOrDefaultAsync(e => e.Id == cacheKeyForUrl).ConfigureAwait(false);
                        if (!string.IsNullOrEmpty(result?.Etag))
                        {
                            request.Headers.TryAddWithoutValidation("If-None-Match", result.Etag);
                        }
                    }
                    catch (Exception ex)
                    {
                        ex.WriteLineIfDebuggerAttached();
                    }
                }
            }
        }

        /// <summary>
        /// Keys begin with the query type's Name, the same prefix GetCacheKeyForUrl writes. For
        /// example, ClearEtagsForQueryAsync&lt;ShowQuery&gt;() removes "ShowQuery_YQ%3D%3D".
        /// </summary>
        public static async Task ClearEtagsForQueryAsync<T>()
        {
            var typeName = typeof(T).Name;
            await EnsureEtagDbInitAsync().ConfigureAwait(false);
            using (var releaser = await _dbAsyncLock.LockAsync().ConfigureAwait(false))
            {
                await _EtagSqLiteAsyncConnection.Table<EtagValue>().DeleteAsync(i => i.Id.StartsWith(typeName)).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Example: type ShowQuery and uri "a" give "ShowQuery_YQ%3D%3D"; the Base64 text is
        /// escaped because it may contain '+', '/' and '='.
        /// </summary>
        /// <summary>Reads a JSON answer; an answer that can't be read throws a DeserializationException naming the URL.</summary>
        protected static async Task<T> DeserializeAnswerAsync<T>(HttpResponseMessage response, string url, System.Threading.CancellationToken cancellationToken)
        {
            // The whole body is read into a string before parsing.
            var content = await response.Content.ReadAsStringAsync(cancellationToken).ConfigureAwait(false);
            return Deserialize<T>(content, url);
        }

        /// <summary>
        /// Only JsonException is wrapped; any other exception passes through unchanged.
        /// </summary>
        protected static T Deserialize<T>(string content, string url)
        {
            try
            {
                return JsonConvert.DeserializeObject<T>(content);
            }
            catch (JsonException ex)
            {
                throw new Exceptions.DeserializationException(ex.Message, url, ex);
            }
        }

        /// <summary>
        /// The prefix is the runtime type name, so two query types that ask for the same URI keep
        /// separate ETags.
        /// </summary>
        protected string GetCacheKeyForUrl(string uri)
        {
            var prefix = (GetType()).Name;
            var hash = GetHashForString(uri);

            var cacheKeyForUrl = prefix + "_" + Uri.EscapeDataString(hash);
            return cacheKeyForUrl;
        }

        /// <summary>
        /// Returns plain Base64 of the UTF-8 bytes, which can be reversed and grows by about a
        /// third. For example, "ab" gives "YWI=".
        /// </summary>
        static string GetHashForString(string v)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(v));
        }
    }

    /// <summary>
    /// Id is the primary key holding the cache key, so the table stores at most one ETag per key.
    /// </summary>
    public class EtagValue
    {
        public string Etag { get; set; }

        [PrimaryKey, Indexed] public string Id { get; set; }
    }
}
