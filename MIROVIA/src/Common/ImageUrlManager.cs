/*
 * Finds one image URL for a show or movie and publishes it as a bindable property. The loader
 * tries sources in a fixed order and stops at the first match: images already stored locally, then
 * TheTVDB for shows, then TMDB, then fanart.tv, and finally the caller's fallback image types.
 * Loads for one instance run one at a time under an async lock. A newer request or CancelLoad
 * changes TvDbShowId, and an older load sees the change after each await and returns without
 * writing its result. Callers can await the first non-empty URL through WaitFinalUrlAsync.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MIROVIA.AsyncHelpers;
using MIROVIA.Core.Common;
using MIROVIA.Core.Infra;
using MIROVIA.DataAccess;
using MIROVIA.DataAccess.Infra;
using MIROVIA.Domain;
using MIROVIA.Domain.Enums;
using MIROVIA.Helpers;

namespace MIROVIA.Common
{
    public class ImageUrlManager : BaseViewModel
    {
        readonly bool _usePreview;

        /// <summary>
        /// Completes once, with the first non-empty URL that is set. Later URL changes update the
        /// property but leave this task as it is.
        /// </summary>
        readonly TaskCompletionSource<string> _imageLoadTaskCompletionSource = new TaskCompletionSource<string>();
        /// <summary>
        /// Makes concurrent InitImageUrlAsync calls on one instance run one after another, so a
        /// second call can reuse the URL the first one found.
        /// </summary>
        readonly AsyncLock _initImageUrlAsyncLock = new AsyncLock();

        public ImageUrlManager(bool usePreview = false)
        {
            this._usePreview = usePreview;
        }

        string _showPosterUrl;

        public string FinalImageUrl
        {
            get => _showPosterUrl;
            // With preview on, "/fanart/" path segments become "/preview/". The waiting task is
            // completed only when SetProperty reports a real change to a non-empty value.
            internal set
            {
                if (_usePreview)
                {
                    value = value?.Replace("/fanart/", "/preview/");
                }

                var ret = SetProperty(ref _showPosterUrl, value);
                if (ret && !string.IsNullOrEmpty(value))
                    _imageLoadTaskCompletionSource.TrySetResult(value);
            }
        }

        public string TvDbShowId { get; private set; }

        public MediaItemType TargetMediaItemType { get; internal set; }

        public bool UseQueryCache { get; set; }

        public bool DoNotRemoteRead { get; set; }

        /// <summary>
        /// Wraps the single fallback in a list. When the caller gives none, the list holds the
        /// enum's default value.
        /// </summary>
        public Task InitImageUrlAsync(string tvDbShowId, ShowImageType type, ShowImageType fallbackType = default, string tmdbId = "", bool reload = false)
        {
            return InitImageUrlAsync(tvDbShowId, type, new List<ShowImageType> { fallbackType }, tmdbId, reload);
        }

        /// <summary>
        /// Every failure in the chain is swallowed, so on error the URL stays as it was, possibly
        /// null, and the waiting task may never complete.
        /// </summary>
        public async Task InitImageUrlAsync(string tvDbShowId, ShowImageType type, List<ShowImageType> fallbackTypes, string tmdbId = "", bool reload = false)
        {
            try
            {
                // A different id, compared ignoring case, clears the old URL. This happens before
                // the lock, so a load still running for the old id will see the change and stop.
                if (TvDbShowId == null || !TvDbShowId.Equals(tvDbShowId, StringComparison.OrdinalIgnoreCase))
                {
                    TvDbShowId = tvDbShowId;
                    FinalImageUrl = null;
                }

                if (string.IsNullOrEmpty(tvDbShowId))
                    return;

                using (await _initImageUrlAsyncLock.LockAsync())
                {
                    // An existing URL is kept unless a reload is asked for.
                    if (!string.IsNullOrEmpty(FinalImageUrl) && !reload) return;

                    var imagesForShow = await new GetLocalShowImagesLocalQuery(tvDbShowId).ExecuteAsync();
                    // The id is compared again after each await. A mismatch means a newer request
                    // or CancelLoad took over, and this result is dropped.
                    if (TvDbShowId != tvDbShowId) return;

                    ShowImage poster;

                    // Local TVDB images are used only for shows and only when not reloading. On
                    // reload, every source below is queried again.
                    if (TargetMediaItemType == MediaItemType.Show && imagesForShow != null && !reload)
                    {
                        poster = imagesForShow.Where(im => im.Origin == ShowImageOrigin.TvDb).FirstOfType(tvDbShowId, type);
                        if (poster != null)
                        {
                            FinalImageUrl = poster.Url;
                            return;
                        }
                    }

                    if (imagesForShow == null) imagesForShow = new List<ShowImage>();
                    if (TargetMediaItemType == MediaItemType.Show)
                    {
                        // TheTVDB is queried only on reload or when no TVDB image is stored
                        // locally, which avoids a remote call for shows that already have one.
                        if (reload || imagesForShow.All(im => im.Origin != ShowImageOrigin.TvDb))
                        {
                            //often shows that are not downloaded to db, have no or few images. 
                            try
                            {
                                var imagesFromTvdb = await new GetShowImagesFromTheTvDbQuery(tvDbShowId, type, reload).ExecuteAsync("en");
                                if (TvDbShowId != tvDbShowId) return;
                                if (imagesFromTvdb != null)
                                {
                                    imagesForShow.AddRange(imagesFromTvdb);
                                    poster = imagesFromTvdb.Where(im => im.Origin == ShowImageOrigin.TvDb).FirstOfType(tvDbShowId, type);
                                    if (poster != null)
                                    {
                                        FinalImageUrl = poster.Url;
                                        return;
                                    }
                                }
                            }
                            catch (Exception e)
                            {
                                e.WriteLineIfDebuggerAttached();
                            }
                        }
                    }
                    // The same rule holds for TMDB: it is queried only on reload or when no TMDB
                    // image is known yet.
                    if (reload || imagesForShow.All(im => im.Origin != ShowImageOrigin.TmDb))
                    {
                        //often shows that are not downloaded to db, have no or few images. 
                        try
                        {
                            if (TargetMediaItemType == MediaItemType.Show)
                            {
                                if (await TryToGetImageFromTmdbForShowAsync(tvDbShowId, type, tmdbId, imagesForShow))
                                    return;
                            }
                            else
                            {
                                // For a movie whose requested type is TvPoster, a true result does
                                // not end the search, so the fanart step below still runs.
                                if (await TryToGetImageFromTmdbForMovieAsync(tvDbShowId, type, tmdbId, imagesForShow))
                                    if (type != ShowImageType.TvPoster) return;
                            }
                        }
                        catch (Exception ex)
                        {
                            ex.WriteLineIfDebuggerAttached();
                        }
                    }

                    if (TvDbShowId != tvDbShowId) return;
                    // Searches everything gathered so far, local and remote, for the requested
                    // type.
                    poster = imagesForShow.FirstOfType(tvDbShowId, type);
                    if (poster != null)
                    {
                        FinalImageUrl = poster.Url;
                        return;
                    }

                    try
                    {
                        List<ShowImage> resultFanArt;

                        if (TargetMediaItemType == MediaItemType.Show)
                        {
                            // fanart.tv is asked first by the main id. If that returns nothing, it
                            // is asked again by the TMDB id, with the main id as the second
                            // argument.
                            var query = new GetShowImagesFromFanArtQuery(tvDbShowId, null, true);
                            resultFanArt = await query.ExecuteAsync(CancellationToken.None);

                            if (resultFanArt == null || !resultFanArt.Any())
                            {
                                query = new GetShowImagesFromFanArtQuery(tmdbId, tvDbShowId, true);
                                resultFanArt = await query.ExecuteAsync(CancellationToken.None);
                            }
                        }
                        else
                        {
                            var query = new GetMovieImagesFromFanArtQuery(tvDbShowId, null, true);
                            resultFanArt = await query.ExecuteAsync(CancellationToken.None);

                            if (resultFanArt == null || !resultFanArt.Any())
                            {
                                query = new GetMovieImagesFromFanArtQuery(tmdbId, tvDbShowId, true);
                                resultFanArt = await query.ExecuteAsync(CancellationToken.None);
                            }
                        }

                        if (TvDbShowId != tvDbShowId) return;
                        // A null fanart result counts as no image, so the fallback types are
                        // still tried.
                        if (resultFanArt == null) resultFanArt = new List<ShowImage>();
                        imagesForShow.AddRange(resultFanArt);

                        poster = resultFanArt.FirstOfType(tvDbShowId, type);
                        if (poster != null)
                        {
                            FinalImageUrl = poster.Url;
                            return;
                        }
                    }
                    catch (NotFoundException)
                    {
                    }

                    if (TvDbShowId != tvDbShowId) return;
                    // Fallbacks need at least one known image. Nothing found leaves the URL unset.
                    if (!imagesForShow.Any()) return;

                    // Fallback types are tried in list order against all gathered images, and the
                    // first type with a match wins.
                    for (var i = 0; i < fallbackTypes.Count; i++)
                    {
                        var fallback = fallbackTypes[i];
                        poster = imagesForShow.FirstOfType(tvDbShowId, fallback);
                        if (poster != null)
                            break;
                    }

                    if (poster != null)
                        FinalImageUrl = poster.Url;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// A true result tells the caller to stop: either an image was found or the request went
        /// stale. When no TMDB id is given, one is looked up with the main id first.
        /// </summary>
        async Task<bool> TryToGetImageFromTmdbForMovieAsync(string tvDbShowId, ShowImageType type, string tmdbId, List<ShowImage> imagesForShow)
        {
            if (string.IsNullOrEmpty(tmdbId))
            {
                var movieInfo = await new GetMovieInfoFromImdbdQuery(tvDbShowId).ExecuteAsync();
                tmdbId = movieInfo?.TmdbId;
                if (TvDbShowId != tvDbShowId) return true;
            }

            if (!string.IsNullOrEmpty(tmdbId))
            {
                var downloaded = await new GetMovieDetailsFromTmdbQuery(tmdbId, tvDbShowId, false) { DoNotStoreInCache = true }
                                          .ExecuteAsync(CancellationToken.None);
                if (TvDbShowId != tvDbShowId) return true;
                if (downloaded != null)
                {
                    // Downloaded images join the shared list, so later steps and fallbacks can
                    // also use them.
                    imagesForShow.AddRange(downloaded);
                    var poster = imagesForShow.FirstOfType(tvDbShowId, type);
                    if (poster != null)
                    {
                        FinalImageUrl = poster.Url;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Works like the movie helper for shows. It returns false when no TMDB id can be found or
        /// nothing is downloaded.
        /// </summary>
        async Task<bool> TryToGetImageFromTmdbForShowAsync(string tvDbShowId, ShowImageType type, string tmdbId, List<ShowImage> imagesForShow)
        {
            if (string.IsNullOrEmpty(tmdbId))
            {
                var showInfo = await new GetShowInfoFromTVDbIdQuery(tvDbShowId).ExecuteAsync();
                tmdbId = showInfo?.TmdbId;
                if (TvDbShowId != tvDbShowId) return true;
            }

            if (string.IsNullOrEmpty(tmdbId)) return false;

            var downloaded = await new GetShowDetailsFromTmdbQuery(tmdbId, tvDbShowId, false) { DoNotStoreInCache = true }
                                .ExecuteAsync(CancellationToken.None);
            if (TvDbShowId != tvDbShowId) return true;

            if (downloaded == null) return false;

            imagesForShow.AddRange(downloaded);
            var poster = imagesForShow.FirstOfType(tvDbShowId, type);
            if (poster != null)
            {
                FinalImageUrl = poster.Url;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Clearing the id makes every pending id check fail, so a running load ends without
        /// changing the URL.
        /// </summary>
        public void CancelLoad()
        {
            TvDbShowId = null;
        }

        /// <summary>
        /// The task never completes if no non-empty URL is ever set on this instance.
        /// </summary>
        public Task<string> WaitFinalUrlAsync()
        {
            return _imageLoadTaskCompletionSource.Task;
        }

        /// <summary>
        /// Sets the id without clearing the URL, so a later InitImageUrlAsync for the same id keeps
        /// the existing URL unless a reload is asked for.
        /// </summary>
        public void SetAsLoaded(string showInfoTvdbId)
        {
            TvDbShowId = showInfoTvdbId;
        }
    }
}
