/*
 * Loads a show's TMDb details and turns them into image rows: one poster per season, plus the main
 * poster and the backdrop. It also copies rating, vote count, original name and creators onto the
 * local ShowInfo row. Unless forceRefresh is set, stored TMDb images are returned as they are. A
 * per-URL async lock and a second check stop concurrent callers from downloading the same show
 * twice. Writes run under a shared DB lock in one transaction, and then the ETag is saved and two
 * other queries' memory caches are cleared. Any exception is passed to WriteLineIfDebuggerAttached
 * and yields null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using MIROVIA.AsyncHelpers;
using MIROVIA.DataAccess.Infra;
using MIROVIA.Domain;

namespace MIROVIA.DataAccess
{
    public class GetShowDetailsFromTmdbQuery: TmdbQueryBase
    {
        /// <summary>
        /// Used only to build the TMDb request URL.
        /// </summary>
        private readonly string _tmDbId;
        /// <summary>
        /// Keys both the ShowImage rows and the ShowInfo row, so images are stored under the TVDb
        /// id even though they are fetched by TMDb id.
        /// </summary>
        private readonly string _tvDbId;
        /// <summary>
        /// When true, both cache checks are skipped and the data is always downloaded.
        /// </summary>
        private readonly bool _forceRefresh;

        /// <summary>
        /// A new client is created per download with the throttling handler and a one-minute
        /// timeout; the using at the call site disposes it.
        /// </summary>
        static HttpClient CreateHttpClient()
        {
            var httpClient= new HttpClient(TmdbThrottleRequestFilter) { Timeout = TimeSpan.FromMinutes(1) };
           return httpClient;
        }
        public GetShowDetailsFromTmdbQuery(string tmDbId,string tvDbId, bool forceRefresh)
        {
            _tmDbId = tmDbId;
            _tvDbId = tvDbId;
            _forceRefresh = forceRefresh;
        }

        #region Public methods
        /// <summary>
        /// When true, the built list is returned without writing images or show fields, without
        /// storing the ETag and without clearing memory caches.
        /// </summary>
        public bool DoNotStoreInCache { get; set; }

        public async Task<List<ShowImage>> ExecuteAsync(System.Threading.CancellationToken cancellationToken)
        {
            try
            {
               
                // Lock-free fast path: if stored TMDb images exist, they are returned without
                // taking the per-URL lock.
                if (!_forceRefresh)
                {
                    var showImages2 = await DbConnectionAsync.Table<ShowImage>().Where(s => s.ShowId == _tvDbId && s.Origin == ShowImageOrigin.TmDb).ToListAsync().ConfigureAwait(false);

                    if (showImages2 != null && showImages2.Any())
                    {
                        return showImages2;
                    }
                }
                var url = $"{ TmdbBaseApiUrl }tv/{_tmDbId}?api_key={TmDbApiKey}";

                var cacheKeyForUri = this.GetCacheKeyForUrl(url);

                // Serializes callers for the same URL; the re-read below lets a caller that waited
                // return rows the first caller just stored.
                using (await GetQueryAsyncLock(cacheKeyForUri).LockAsync().ConfigureAwait(false))
                {
                    var showImages1 = await DbConnectionAsync.Table<ShowImage>().Where(s => s.ShowId == _tvDbId && s.Origin == ShowImageOrigin.TmDb).ToListAsync().ConfigureAwait(false);

                    var hasCached = showImages1 != null && showImages1.Any();

                    if (!_forceRefresh && hasCached)
                    {
                        return showImages1;
                    }

                    using var httpRequestMessage = new HttpRequestMessage(HttpMethod.Get, new Uri($"{TmdbBaseApiUrl}tv/{_tmDbId}?api_key={TmDbApiKey}"));
                    // Cached rows can only exist here when forceRefresh is set, so the ETag is
                    // sent only then, and a 304 reply returns null instead of the stored rows.
                    if (hasCached) 
                    await SetEtagToHttpRequestAsync(cacheKeyForUri, httpRequestMessage).ConfigureAwait(false);

                    using var httpClient = CreateHttpClient();
                    // Reading headers first lets the 304 check happen before any body is read.
                    using var response = await httpClient.SendAsync(httpRequestMessage, HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false);

                    if (response.StatusCode == System.Net.HttpStatusCode.NotModified)
                    {
                        return null;
                    }

                    // The ETag is taken now but stored only after the transaction succeeds, so a
                    // failed write does not leave an ETag that would suppress the next download.
                    var etag = ExtractEtag(response);

                    var showDetailsFromTmdb = await DeserializeAnswerAsync<ShowDetailsFromTmdbDto>(response, url, cancellationToken).ConfigureAwait(false);



                    var toInsert = new List<ShowImage>();
                    if (showDetailsFromTmdb.seasons != null)
                    {
                        // Seasons without a poster path or season number are skipped;
                        // CreateImageFromImdbInfo reads season_number.Value and would throw on a
                        // missing number.
                        toInsert = showDetailsFromTmdb.seasons.Where(s => !string.IsNullOrEmpty(s.poster_path) && s.season_number.HasValue).Select(CreateImageFromImdbInfo).ToList();
                    }

                    if (!string.IsNullOrEmpty(showDetailsFromTmdb.poster_path))
                    {
                        toInsert.Add(new ShowImage()
                        {
                            Origin = ShowImageOrigin.TmDb,
                            ShowId = _tvDbId,
                            Id = Guid.NewGuid().ToString("N"),
                            Lang = "00",
                            Likes = 900,
                            Type = ShowImageType.TvPoster,
                            Url = "http://image.tmdb.org/t/p/w500" + showDetailsFromTmdb.poster_path
                        });
                    }

                    if (showDetailsFromTmdb.backdrop_path != null)
                    {
                        toInsert.Add(new ShowImage()
                        {
                            Origin = ShowImageOrigin.TmDb,
                            ShowId = _tvDbId,
                            Id = Guid.NewGuid().ToString("N"),
                            Lang = "00",
                            Likes = 900,
                            Type = ShowImageType.ShowBackground,
                            Url = "http://image.tmdb.org/t/p/w780" + showDetailsFromTmdb.backdrop_path
                        });
                    }

                    if (!DoNotStoreInCache)
                    {
                        // A reply with no vote average, vote count, original name or creators that
                        // also produced no images is returned as an empty list without touching
                        // the database. For example, a body of {} leaves the stored rows and ETag
                        // as they were.
                        if (!showDetailsFromTmdb.vote_average.HasValue)
                        {
                            if (!showDetailsFromTmdb.vote_count.HasValue && showDetailsFromTmdb.original_name == null && showDetailsFromTmdb.created_by == null)
                            {
                                if (!toInsert.Any())
                                {
                                    return toInsert;
                                }
                            }
                        }

                        // The shared lock plus the transaction make the show update, the delete
                        // and the insert land together.
                        using (await _DbQueryLock.LockAsync().ConfigureAwait(false))
                        {
                            await DbConnectionAsync.RunInTransactionAsync(con =>
                            {
                                var show = con.Table<ShowInfo>().FirstOrDefault(i => i.TvdbId == _tvDbId);
                                if (show != null)
                                {
                                    show.RatingTmdb = showDetailsFromTmdb.vote_average;
                                    show.VotesTmdb = showDetailsFromTmdb.vote_count;
                                    show.OrignalName = showDetailsFromTmdb.original_name;
                                    // Creator names are joined with ", ", so creators A and B give
                                    // "A, B"; a null list gives an empty string.
                                    show.CreatedBy = showDetailsFromTmdb?.created_by == null ? string.Empty : string.Join(", ", showDetailsFromTmdb.created_by.Select(cb => cb.name));

                                    con.InsertOrReplace(show);

                                }
                                // Old TMDb rows are deleted first because every run makes new Guid
                                // ids, so inserting alone would pile up duplicates.
                                con.Table<ShowImage>().Delete(i => i.ShowId == _tvDbId && i.Origin == ShowImageOrigin.TmDb);
                                // False means no inner transaction, since this already runs inside
                                // RunInTransactionAsync.
                                con.InsertAll(toInsert, false);
                            }).ConfigureAwait(false);

                            await TryStoreEtagAsync(etag, cacheKeyForUri).ConfigureAwait(false);
                            // Clears the memory caches of these queries so their next run reads
                            // the rows just written.
                            ClearMemoryCacheForQueryType<GetShowImagesFromFanArtQuery>();
                            ClearMemoryCacheForQueryType<GetShowInfoQuery>();
                        }
                    }

                    return toInsert;
                }
            }
            catch (Exception ex)
            {
                ex.WriteLineIfDebuggerAttached();
            }

            // Reached only when an exception was caught above.
            return null;
        }
        #endregion

        #region Private methods


        /// <summary>
        /// Builds a season poster keyed by the TVDb id; the caller must have filtered out seasons
        /// without a season number.
        /// </summary>
        private ShowImage CreateImageFromImdbInfo(SeasonFromTmdbDto im)
        {
            return new ShowImage()
            {
                Origin = ShowImageOrigin.TmDb,
                ShowId = _tvDbId,
                Id = Guid.NewGuid().ToString("N"),
                Lang = "00",
                Season = im.season_number.Value,
                Likes = 900,
                Type = ShowImageType.SeasonPoster,
                Url = "http://image.tmdb.org/t/p/w500" + im.poster_path
            };

        }

        #endregion

    }




}
