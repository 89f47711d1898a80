/*
 * Loads the people of a movie or show from a remote endpoint and caches them in a local table per
 * show id. Without image lookup it simply maps the response. With image lookup it starts a
 * show-level image query in parallel, falls back to the cache and then to an uncached retry if the
 * response fails, and matches images to people by their numeric id. It then queries further images
 * for each season while guests still lack a picture, within a time budget. Saving replaces every
 * cached row for the show and clears GetEpisodeCastQuery's memory cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MIROVIA.AsyncHelpers;
using MIROVIA.DataAccess.Infra;
using MIROVIA.Domain;
using MIROVIA.Domain.Enums;

namespace MIROVIA.DataAccess
{
    public class GetMediaItemCastQuery : StandardQueryBase<List<ShowPeople>>
    {
        private readonly bool _doNotGetImages;
        private readonly string _mediaItemId;
        private readonly string _tmdbId;
        private readonly string _uriPrefix;

        public GetMediaItemCastQuery(string mediaItemId, MediaItemType mediaItemType, bool doNotGetImages = true)
            : this(mediaItemId, null, mediaItemType, doNotGetImages)
        {
        }

        public GetMediaItemCastQuery(string mediaItemId, string tmdbId, MediaItemType mediaItemType, bool doNotGetImages = true)
        {
            NeedAConnectedUser = false;
            GetParameters.Add("extended", "full");
            // The request parameters carry the same combined flag as the field below.
            GetParameters.Add("_doNotGetImages", (doNotGetImages || tmdbId == null).ToString());

            // Images are fetched only when the caller asks for them and an image-service id is
            // known; the first constructor passes a null id, so it never fetches images.
            _doNotGetImages = doNotGetImages || tmdbId == null;
            _mediaItemId = mediaItemId;
            _tmdbId = tmdbId;

            // Any type other than Movie, including unknown values, maps to the shows path.
            switch (mediaItemType)
            {
                case MediaItemType.Movie:
                    _uriPrefix = "movies";
                    break;
                case MediaItemType.Show:
                default:
                    _uriPrefix = "shows";
                    break;
            }
        }

        protected override string UriSuffix => _uriPrefix + "/" + _mediaItemId + "/people/";

        protected override async Task<List<ShowPeople>> ExecuteRemoteAsync(CancellationToken cancellationToken)
        {
            if (_doNotGetImages == false)
            {
                // Started without awaiting so the image request runs while the people request
                // below is in flight.
                var imagesFromTmdbQuery = new GetShowCastImagesFromTmdbQuery(_tmdbId);
                var castPeopleImageFromTmdbDtosTask = imagesFromTmdbQuery.ExecuteAsync(cancellationToken);

                GetShowCastResponseDto resultWithImages;
                try
                {
                    resultWithImages = await ExecuteGetAsync<GetShowCastResponseDto>(cancellationToken).ConfigureAwait(false);
                }
                catch (Exception)
                {
                    // A failed people request is not fatal here; the null leads to the fallback
                    // path below.
                    resultWithImages = null;
                }

                CastPeopleImageFromTmdbDto[] cpiTmdb = null;

                try
                {
                    // Image failures are swallowed, leaving cpiTmdb null, so people are still
                    // returned without pictures.
                    cpiTmdb = await castPeopleImageFromTmdbDtosTask.ConfigureAwait(false);
                }
                catch (Exception)
                {
                }

                IsNotModified = false;

                var peoplesResult = resultWithImages?.ToShowPeopleList(_mediaItemId);
                if (peoplesResult == null)
                {
                    // we did not get a response : we try to get the data from the previous query

                    peoplesResult = await ExecuteLocalAsync().ConfigureAwait(false);

                    if (peoplesResult == null || !peoplesResult.Any())
                    {
                        //so we did not have anything in cache already so we restart the query without image
                        DisableEtagManagement = true;

                        resultWithImages = await ExecuteGetAsync<GetShowCastResponseDto>(cancellationToken).ConfigureAwait(false);
                        peoplesResult = resultWithImages?.ToShowPeopleList(_mediaItemId);
                    }
                }

                if (peoplesResult == null)
                {
                    peoplesResult = new List<ShowPeople>();
                }

                // Collects the image-service ids already matched to a person, so the final loop
                // adds only people that matched nobody.
                var alreadyGetImagesFor = new List<int>();
                SetTmdbImageUrls(cpiTmdb, peoplesResult, alreadyGetImagesFor);

                //so now we have all people list
                //but some people does not have tmdb id : we will try to get that data from tmdb by fetching by season

                var delayTask = Task.Delay(12000);

                // Passed to the season image query, counting up from 1 on each successful call.
                var numberOfTimesWeAskedForImages = 1;
                // The loop ends when every guest has an image, when 12 seconds have passed since
                // the delay was started, or on the first failing call. The time is checked only
                // before each call, so a call started near the limit can run past it.
                while (peoplesResult.Any(sc => sc.Type == ShowPeopleType.Guest && string.IsNullOrEmpty(sc.ImageProfile)) && !delayTask.IsCompleted)
                {
                    CastPeopleImageFromTmdbDto[] tmdbResultPerSeason;
                    try
                    {
                        tmdbResultPerSeason = await new GetShowSeasonCastImagesFromTmdbQuery(_tmdbId, numberOfTimesWeAskedForImages).ExecuteAsync(cancellationToken).ConfigureAwait(false);
                        numberOfTimesWeAskedForImages++;

                        SetTmdbImageUrls(tmdbResultPerSeason, peoplesResult, alreadyGetImagesFor);
                    }
                    catch (Exception e)
                    {
                        e.WriteLineIfDebuggerAttached();
                        break;
                    }
                }

                if (cpiTmdb != null)
                {
                    // People known only to the show-level image list, with a non-empty profile
                    // path, are appended as new guests with a fresh random Id.
                    foreach (var characterAndName in cpiTmdb.Where(c => c.Id != null))
                    {
                        if (characterAndName.Id != null && alreadyGetImagesFor.Contains(characterAndName.Id.Value) == false && string.IsNullOrEmpty(characterAndName.ProfilePath) == false)
                        {
                            peoplesResult.Add(new ShowPeople
                            {
                                Id = Guid.NewGuid().ToString("N"),
                                CharacterName = characterAndName.character,
                                RealName = characterAndName.name,
                                ImageProfile = "http://image.tmdb.org/t/p/h632" + characterAndName.ProfilePath,
                                ShowId = _mediaItemId,
                                TmdbId = characterAndName.Id.Value.ToString(),
                                Type = ShowPeopleType.Guest
                            });
                        }
                    }
                }

                return peoplesResult;
            }

            // Without images the response is mapped directly and may be null if the response was
            // null.
            var resultNoImagesTask = ExecuteGetAsync<GetShowCastResponseDto>(cancellationToken).ConfigureAwait(false);

            var resultNoImages = await resultNoImagesTask;

            var peoples = resultNoImages?.ToShowPeopleList(_mediaItemId);

            return peoples;
        }

        /// <summary>
        /// For each person, finds the first entry with a non-null Id whose string form equals the
        /// person's TmdbId. If the entry has a profile path, it is appended to the image base URL.
        /// For example, TmdbId "42" and path "/a.jpg" give the base URL followed by "/a.jpg". A
        /// later call overwrites an image set by an earlier one.
        /// </summary>
        private static void SetTmdbImageUrls(CastPeopleImageFromTmdbDto[] result, List<ShowPeople> peoples, List<int> alreadyGetImagesFor)
        {
            if (result == null)
            {
                return;
            }

            foreach (var peopleShow in peoples)
            {
                var character =
                    result.Where(c => c.Id != null).FirstOrDefault(c => c.Id.ToString() == peopleShow.TmdbId);

                if (character != null)
                {
                    if (character.Id != null)
                    {
                        // The id is recorded even when there is no profile path, so that person is
                        // not added again later as an extra guest.
                        alreadyGetImagesFor.Add(character.Id.Value);
                    }

                    if (string.IsNullOrEmpty(character.ProfilePath) == false)
                    {
                        peopleShow.ImageProfile = "http://image.tmdb.org/t/p/h632" + character.ProfilePath;
                    }
                }
            }
        }

        protected override async Task<List<ShowPeople>> ExecuteLocalAsync()
        {
            // With images requested, the cache is never read, so each call goes to the remote
            // source.
            if (_doNotGetImages == false)
            {
                return null;
            }

            var peoplesInCache = await DbConnectionAsync.Table<ShowPeople>().Where(p => p.ShowId == _mediaItemId).ToListAsync().ConfigureAwait(false);

            // An empty table result is reported as null, the same as having no cache.
            if (peoplesInCache.Any() == false)
            {
                return null;
            }

            return peoplesInCache;
        }

        protected override async Task SaveLocalAsync(List<ShowPeople> toSave)
        {
            // Delete and insert share one transaction, so no reader sees the show with its rows
            // removed but the new rows not yet written; InsertAll therefore runs with
            // runInTransaction false.
            await DbConnectionAsync.RunInTransactionAsync(conn =>
            {
                {
                    //delete existing people info because we don't have a unique primay key.

                    conn.Table<ShowPeople>().Delete(p => p.ShowId == _mediaItemId);

                    //well now we basically update the DB with the new data we have or the same exact data : what? yes
                    //because in some cases we could remove some data but we save some other...
                    conn.InsertAll(toSave.Distinct(ModelBaseWithIdEqualityComparer.Instance), runInTransaction: false);
                }
            }).ConfigureAwait(false);

            // Drops GetEpisodeCastQuery's in-memory results after this show's people rows were
            // replaced.
            ClearMemoryCacheForQueryType<GetEpisodeCastQuery>();
        }

        public static async Task<ShowPeople> GetPeopleFromCacheAsync(string peopleId)
        {
            using (await _DbQueryLock.LockAsync().ConfigureAwait(false))
            {
                // Matches any cached person whose Id ends with peopleId and returns the first one,
                // or null. The lookup runs under the shared query lock.
                return await DbConnectionAsync.Table<ShowPeople>().Where(p => p.Id.EndsWith(peopleId)).FirstOrDefaultAsync().ConfigureAwait(false);
            }
        }
    }
}
