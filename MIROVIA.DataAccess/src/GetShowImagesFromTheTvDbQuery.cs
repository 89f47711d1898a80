/*
 * Fetches a show's poster or season images from TheTVDB and keeps them in the local ShowImage
 * table, which also serves as the cache. The table is checked twice: once before and once after
 * taking a per-URL lock. Concurrent callers for the same show then wait for one download and reuse
 * its rows. On a miss it logs in for a bearer token and requests the image list. Not-found answers
 * retry through a chain of languages, and an unauthorized answer clears the token and retries.
 * Results are ranked and, unless DoNotStoreInCache is set, replace the stored rows for that show,
 * origin and type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using MIROVIA.DataAccess.Infra;
using MIROVIA.DataAccess.TvDb;
using MIROVIA.Domain;

namespace MIROVIA.DataAccess
{
    public class GetShowImagesFromTheTvDbQuery : TheTvDbQueryBase
    {
        #region variables declaration
        /// <summary>
        /// One shared instance is returned whenever the language chain runs out, so every such
        /// caller gets the same list object.
        /// </summary>
        private static readonly List<ShowImage> _EmptyList = new List<ShowImage>();

        private readonly string _tvDbId;

        private readonly ShowImageType _showImageType;

        
        private readonly bool _forceRefresh;

        #endregion

        #region properties
        /// <summary>
        /// When true, downloaded images are returned but the table is left unchanged.
        /// </summary>
        public bool DoNotStoreInCache
        {
            get; set;
        }
        #endregion

        #region ctor
        /// <summary>
        /// With forceRefresh true, both cache lookups are skipped and the service is always
        /// queried.
        /// </summary>
        public GetShowImagesFromTheTvDbQuery(string tvDBId, ShowImageType showImageType, bool forceRefresh)
        {
            _tvDbId = tvDBId;
            _showImageType = showImageType;
            _forceRefresh = forceRefresh;
        }
        #endregion

        #region public methods


        /// <summary>
        /// Runs without cancellation; a null result means a 304 answer or an exception.
        /// </summary>
        public Task<List<ShowImage>> ExecuteAsync(string language = "en")
        {
            return this.ExecuteAsync(language, CancellationToken.None);
        }

        private async Task<List<ShowImage>> ExecuteAsync(string language, CancellationToken cancellationToken)
        {
            try
            {
                // ShowImageType.TvBanner maps to the service key type "season"; every other value
                // falls back to posters.
                string type = "poster";

                var finalImageType = ShowImageType.TvPoster;

                if (_showImageType == ShowImageType.TvBanner)
                {
                    type = "season";

                    finalImageType = ShowImageType.TvBanner;
                }

                if (!_forceRefresh)
                {
                    // _DbQueryLock serializes access to the shared connection for every read and
                    // write here.
                    using (await _DbQueryLock.LockAsync().ConfigureAwait(false))
                    {
                        List<ShowImage> cachedShowImages = await DbConnectionAsync.Table<ShowImage>().Where(s => s.ShowId == _tvDbId && s.Origin == ShowImageOrigin.TvDb && s.Type == finalImageType).ToListAsync().ConfigureAwait(false);

                        // An empty result counts as a miss, so a show stored with zero images is
                        // queried again each time.
                        if (cachedShowImages != null && cachedShowImages.Any())
                        {
                            return cachedShowImages;
                        }
                    }
                }

                string baseUrl = TvDbBaseUrl;

                string url = baseUrl + "/series/" + _tvDbId + "/images/query?keyType=" + type;

                // The lock key comes from the URL, which includes the show id and key type but not
                // the language. Callers for the same show and type therefore queue here whatever
                // language they ask for.
                string key = GetCacheKeyForUrl(url);

                using (var queryLock = await GetQueryAsyncLock(key).LockAsync().ConfigureAwait(false))
                {
                    // Repeats the lookup under the per-URL lock, so a caller that waited behind a
                    // download finds the rows just inserted.
                    if (!_forceRefresh)
                    {
                        using (await _DbQueryLock.LockAsync().ConfigureAwait(false))
                        {
                            // Sorted by Likes descending, matching the order of freshly downloaded
                            // results.
                            List<ShowImage> cachedShowImages = await DbConnectionAsync.Table<ShowImage>().Where(s => s.ShowId == _tvDbId && s.Origin == ShowImageOrigin.TvDb && s.Type == finalImageType).OrderByDescending(im => im.Likes).ToListAsync().ConfigureAwait(false);

                            if (cachedShowImages != null && cachedShowImages.Any())
                            {
                                return cachedShowImages;
                            }
                        }
                    }

                    ShowImagesFromTheTvDbDto re;

                    using (HttpRequestMessage req = new HttpRequestMessage(HttpMethod.Get, new Uri(url)))
                    {
                        string token = await LoginAsync(cancellationToken).ConfigureAwait(false);

                        req.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", token);

                        req.Headers.AcceptLanguage.Clear();

                        req.Headers.AcceptLanguage.ParseAdd(language);

                        req.Headers.Accept.ParseAdd("application/json");

                        using (var client = CreateHttpClient())
                        {
                            // Clears any client-wide language so only the request header set above
                            // is sent.
                            client.DefaultRequestHeaders.AcceptLanguage.Clear();

                            using (var resp = await client.SendAsync(req, HttpCompletionOption.ResponseContentRead, cancellationToken).ConfigureAwait(false))
                            {
                                if (resp.StatusCode == System.Net.HttpStatusCode.NotModified)
                                {
                                    //we return null, to say that there is no need to refresh the cache
                                    //consider this as an update HTTP 304
                                    //response is 304, nothing to update
                                    return null;
                                }

                                //ex: http://thetvdb.com/banners/seasons/79824-1.jpg
                                if (resp.StatusCode == System.Net.HttpStatusCode.NotFound)
                                {
                                    //maybe language not found, try another language
                                    switch (language)
                                    {
                                        // Fallback chain: en goes to fr, fr to es, es to de, and
                                        // both de and it go to ko. Any other language, including
                                        // ko, ends at the empty list, so the chain stops after at
                                        // most five requests. The URL lock is released before each
                                        // nested call because that call takes the lock for the
                                        // same key again.
                                        case "fr":
                                            queryLock.Dispose();
                                            return await ExecuteAsync("es", cancellationToken).ConfigureAwait(false);
                                        case "es":
                                            queryLock.Dispose();
                                            return await ExecuteAsync("de", cancellationToken).ConfigureAwait(false);
                                        case "de":
                                            queryLock.Dispose();
                                            return await ExecuteAsync("ko", cancellationToken).ConfigureAwait(false);
                                        case "it":
                                            queryLock.Dispose();
                                            return await ExecuteAsync("ko", cancellationToken).ConfigureAwait(false);
                                        case "en":
                                            queryLock.Dispose();
                                            return await ExecuteAsync("fr", cancellationToken).ConfigureAwait(false);
                                        default:
                                            return _EmptyList;                                        

                                    }
                                }

                                //bad credential
                                if (resp.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                                {
                                    // Drops the cached token so that LoginAsync in the retried
                                    // call fetches a new one; the retry keeps the same language.
                                    await CleareExistingTokenAsync(cancellationToken).ConfigureAwait(false);

                                    queryLock.Dispose();

                                    return await ExecuteAsync(language, cancellationToken).ConfigureAwait(false);
                                }


                                re = await DeserializeAnswerAsync<ShowImagesFromTheTvDbDto>(resp, url, cancellationToken).ConfigureAwait(false);
                            }
                        }
                    }

                    List<ShowImage> toInsert = new List<ShowImage>();

                    if (re.data != null)
                    {
                        // Entries without a file name are dropped. The rest are ranked by average
                        // rating, then rating count, and Likes records the rank. For example, the
                        // best image gets 800 - 0 = 800 and the third gets 798, so sorting by
                        // Likes reproduces this order later.
                        toInsert = re.data.Where(s => !string.IsNullOrEmpty(s.fileName)).OrderByDescending(si => si.ratingsInfo.average).ThenByDescending(si => si.ratingsInfo.count).Select((im, index) => new ShowImage()
                        {
                            Origin = ShowImageOrigin.TvDb,
                            ShowId = _tvDbId,
                            Id = Guid.NewGuid().ToString("N"),
                            Lang = "00",
                            Likes = 800 - index,
                            Type = finalImageType,
                            Url = "http://thetvdb.com/banners/" + im.fileName
                        }).ToList();
                    }

                    if (!DoNotStoreInCache)
                    {
                        using (await _DbQueryLock.LockAsync().ConfigureAwait(false))
                        {                                        

                            // Delete and insert share one transaction, so readers see either the
                            // old set or the new one. InsertAll is told not to open its own
                            // transaction inside it.
                            await DbConnectionAsync.RunInTransactionAsync(con =>
                            {
                                con.Table<ShowImage>().Delete(i => i.ShowId == _tvDbId && i.Origin == ShowImageOrigin.TvDb && i.Type == finalImageType);

                                con.InsertAll(toInsert, runInTransaction: false);

                            }).ConfigureAwait(false);

                            // Drops the in-memory results cached for GetShowImagesFromFanArtQuery
                            // after this table changes.
                            MIROVIA.DataAccess.Infra.StandardQueryBase.ClearMemoryCacheForQueryType<GetShowImagesFromFanArtQuery>();
                        }
                    }
                    // Returns the new list whether or not it was stored.
                    return toInsert.OrderByDescending(im => im.Likes).ToList();
                }
            }
            catch (Exception ex)
            {
                // Any failure, including cancellation, is only written out and ends in null.
                ex.WriteLineIfDebuggerAttached();
            }

            return null;
        }

        #endregion
    }

}
