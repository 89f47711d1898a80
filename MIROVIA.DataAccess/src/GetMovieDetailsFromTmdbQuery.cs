/*
 * Fetches a movie's poster and backdrop image records from TMDb, using ShowImage rows already
 * stored for the IMDb id unless a refresh is forced. The stored rows are checked under the shared
 * database lock, then checked again under a per-URL lock, so callers waiting on the same URL reuse
 * rows just written. The request carries a stored ETag, and a 304 reply yields null. Otherwise,
 * unless DoNotStoreInCache is set, the new images replace the stored TMDb images in one
 * transaction with the MovieInfo update, and the ETag is then saved. Any exception also yields
 * null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using MIROVIA.AsyncHelpers;
using MIROVIA.DataAccess.Infra;
using MIROVIA.Domain;

namespace MIROVIA.DataAccess
{
	public class GetMovieDetailsFromTmdbQuery : TmdbQueryBase
	{
		/// <summary>
		/// Used to build the request URL and to find the MovieInfo row by TmdbId; _imdbId keys the
		/// stored ShowImage rows instead.
		/// </summary>
		private readonly string _tmDbId;
		private readonly string _imdbId;
		private readonly bool _forceRefresh;

		/// <summary>
		/// Each call creates a new client over the TmdbThrottleRequestFilter handler, with a
		/// one-minute timeout.
		/// </summary>
		private static HttpClient CreateHttpClient()
		{
			return new HttpClient(TmdbThrottleRequestFilter)
			{
				Timeout = TimeSpan.FromMinutes(1)
			};
		}

		public GetMovieDetailsFromTmdbQuery(string tmDbId, string imdbId, bool forceRefresh)
		{
			_tmDbId = tmDbId;
			_imdbId = imdbId;
			_forceRefresh = forceRefresh;
		}
		/// <summary>
		/// When true, the images are built and returned, but nothing is written, no ETag is saved
		/// and no memory cache is cleared.
		/// </summary>
		public bool DoNotStoreInCache { get; set; }

		public async Task<List<ShowImage>> ExecuteAsync(CancellationToken cancellationToken)
		{
			try
			{
				if (!_forceRefresh)
				{
					using(await _DbQueryLock.LockAsync())
					{
						var cached =
							await DbConnectionAsync
							.Table<ShowImage>()
							.Where(s => s.ShowId == _imdbId && s.Origin == ShowImageOrigin.TmDb)
							.ToListAsync().ConfigureAwait(false);

						if (cached != null && cached.Any())
						{
							return cached;
						}
					}
				}

				var url = TmdbBaseApiUrl + "movie/" + _tmDbId + "?" + "api_key=" + TmDbApiKey;

					// Try to read from http cache.
					var cacheKeyForUrl = GetCacheKeyForUrl(url);

					// A caller that waited on this lock may find rows that the previous holder
					// just stored, so the check is repeated here.
					using (await GetQueryAsyncLock(cacheKeyForUrl).LockAsync().ConfigureAwait(false))
					{
						if (!_forceRefresh)
						{
							var cached =
								await DbConnectionAsync
								.Table<ShowImage>()
								.Where(s => s.ShowId == _imdbId && s.Origin == ShowImageOrigin.TmDb)
								.ToListAsync().ConfigureAwait(false);

							if (cached != null && cached.Any())
							{
								return cached;
							}
						}

						string etag;
						ShowDetailsFromTmdbDto showDetailsFromTmdb;

						using (var request = new HttpRequestMessage(HttpMethod.Get, new Uri(url)))
						{
						// A 304 reply to the stored ETag returns null, not the stored rows.
						await SetEtagToHttpRequestAsync(cacheKeyForUrl, request).ConfigureAwait(false);

						using (var httpClient = CreateHttpClient())
						{
							// Reading headers only lets the 304 case return before any body is
							// read.
							using (var response = await httpClient.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false))
							{
								if (response.StatusCode == System.Net.HttpStatusCode.NotModified)
								{
									// It is cached and the data has not changed.
									return null;
								}

								etag = ExtractEtag(response);

								showDetailsFromTmdb =
								await DeserializeAnswerAsync<ShowDetailsFromTmdbDto>(response, url, cancellationToken).ConfigureAwait(false);
							}
						}
						}

						var toInsert = new List<ShowImage>();

						if (!String.IsNullOrEmpty(showDetailsFromTmdb.poster_path))
						{
							toInsert.Add(new ShowImage
							{
								Origin = ShowImageOrigin.TmDb,
								ShowId = _imdbId,
								Id = Guid.NewGuid().ToString("N"),
								Lang = "00",
								Likes = 900,
								Type = ShowImageType.MoviePoster,
								Url = "http://image.tmdb.org/t/p/w500" + showDetailsFromTmdb.poster_path
							});
						}

						// Only null is skipped here, so an empty backdrop_path still adds a row.
						if (showDetailsFromTmdb.backdrop_path != null)
						{
							toInsert.Add(new ShowImage
							{
								Origin = ShowImageOrigin.TmDb,
								ShowId = _imdbId,
								Id = Guid.NewGuid().ToString("N"),
								Lang = "00",
								Likes = 900,
								Type = ShowImageType.MovieBackground,
								Url = "http://image.tmdb.org/t/p/w780" + showDetailsFromTmdb.backdrop_path
							});
						}

						if (!DoNotStoreInCache)
						{
							// store value in database.
							using(await _DbQueryLock.LockAsync().ConfigureAwait(false))
							{
								await DbConnectionAsync.RunInTransactionAsync(con =>
								{
									var minfo = con.Table<MovieInfo>().Where(i => i.TmdbId == _tmDbId).FirstOrDefault();

									if (minfo != null)
									{
										minfo.RatingTmdb = showDetailsFromTmdb.vote_average;
										minfo.VotesTmdb = showDetailsFromTmdb.vote_count;
										minfo.Budget = showDetailsFromTmdb.budget;
										con.InsertOrReplace(minfo);
									}

									// Deleting before inserting replaces every stored TMDb image
									// for the id; if toInsert is empty, the old rows are removed
									// and none are added.
									con.Table<ShowImage>().Delete(
										i => i.ShowId == _imdbId && i.Origin == ShowImageOrigin.TmDb);
									con.InsertAll(toInsert, false);

								}).ConfigureAwait(false);

								// Store the new etag for the url.
								await TryStoreEtagAsync(etag, cacheKeyForUrl).ConfigureAwait(false);

								// Cached results of these query types may hold the old images or
								// ratings, so they are dropped.
								ClearMemoryCacheForQueryType<GetShowImagesFromFanArtQuery>();
								ClearMemoryCacheForQueryType<GetShowInfoQuery>();
							}
						}
						return toInsert;
				}
			}
			catch (Exception)
			{
			}
			return null;
		}
	}
}
