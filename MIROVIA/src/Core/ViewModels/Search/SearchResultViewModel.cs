/*
 * Represents one row of the search list: a group header when given a non-empty label, an ad
 * placeholder when given an empty label or a null result, and a media result otherwise. A result
 * row's image is found lazily: reading ImageUrl while it is empty starts a background lookup and
 * returns null, and the lookup later sets ImageUrl. Movies query fan art, while other types query
 * TheTvDb first and fall back to fan art. The first non-empty URL set completes the task that
 * WaitFinalUrlAsync hands out.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MIROVIA.Common;
using MIROVIA.Core.Infra;
using MIROVIA.DataAccess;
using MIROVIA.Domain;
using MIROVIA.Domain.Enums;
using MIROVIA.i18n;

namespace MIROVIA.Core.ViewModels.Search
{
    public class SearchResultViewModel : BaseViewModel
    {
        public bool IsAd { get; set; }

        public bool IsHeader { get; set; }

        public string HeaderLabel { get; set; }

        public bool IsLocalResult { get; set; }

        public bool IsManaged { get; set; }

        private string _imageUrl;

        public MediaSearchResult Data { get; set; }

        public string YearInfo { get; set; }

        public string ShowInfoStatus => StringHelpers.ConvertShowStatus(Data?.Status);



        private readonly TaskCompletionSource<String> _imageLoadTaskCompletionSource = new TaskCompletionSource<string>();

        public string ImageUrl
        {
            get
            {
                // Every read while empty starts another lookup, so repeated reads before one
                // finishes can run several at once; header and ad rows have no Data and start
                // none.
                if (string.IsNullOrEmpty(_imageUrl))
                {
                    InitImageUrl();
                    return null;
                }
                return _imageUrl;
            }
            set
            {
                var result = SetProperty(ref _imageUrl, value);
                // Only the first non-empty URL completes the task; later values still notify, but
                // the task keeps the first, and it stays pending if no URL is ever set.
                if (result && !string.IsNullOrEmpty(_imageUrl))
                {
                    _imageLoadTaskCompletionSource.TrySetResult(value);
                }
            }
        }

        public SearchResultViewModel(string label, bool isManaged = false)
        {
            // Null or empty marks an ad row, and isManaged is then ignored.
            if (string.IsNullOrEmpty(label))
            {
                IsAd = true;
            }
            else
            {
                IsManaged = isManaged;
                IsHeader = true;
                HeaderLabel = label;
            }
        }

        public SearchResultViewModel(MediaSearchResult result, bool isManaged = false, bool isLocalResult = false, string imageUrl = "")
        {
            _imageLoadTaskCompletionSource = new TaskCompletionSource<string>();

            // A null result gives an ad row with no Data, so it never looks up an image.
            if (result == null)
            {
                IsAd = true;
                return;
            }

            IsManaged = isManaged;
            IsLocalResult = isLocalResult;
            // With the default empty URL, the first ImageUrl read starts a lookup.
            _imageUrl = imageUrl;
            Data = result;

            if (result != null)
            {
                if (result.Year.HasValue)
                    YearInfo = result.Year.Value.ToString();
            }
        }

        public Task<string> WaitFinalUrlAsync()
        {
            return _imageLoadTaskCompletionSource.Task;
        }

        private void InitImageUrl()
        {
            if (Data == null)
            {
                return;
            }

            if (Data?.MediaItemType == MediaItemType.Movie)
            {
                TaskUtilities.FireAndForgetSafeAsync(InitMovieFanArtAsync());
            }
            else
            {
                TaskUtilities.FireAndForgetSafeAsync(InitTheTvDbAsync());
            }
        }

        /// <summary>
        /// Tries fan art by the id in TvdbId and, if nothing comes back, by TmdbId with TvdbId as
        /// the second id. It then picks a logo or poster and sets ImageUrl unless a URL was set
        /// while awaiting. Errors only go to debug output.
        /// </summary>
        private async Task InitMovieFanArtAsync()
        {
            try
            {
                if (string.IsNullOrEmpty(Data.TvdbId))
                {
                    return;
                }

                var query = new GetMovieImagesFromFanArtQuery(Data.TvdbId, null, false)
                {
                    DisableWriteToPersistentCache = true
                };

                var cancellationToken = CancellationToken.None;
                var images = await query.ExecuteAsync(cancellationToken);

                if (images?.Any() != true)
                {
                    query = new GetMovieImagesFromFanArtQuery(Data.TmdbId, Data.TvdbId, false)
                    {
                        DisableWriteToPersistentCache = true
                    };

                    images = await query.ExecuteAsync(cancellationToken);
                }

                if (images?.Any() == true)
                {
                    var firstImage = images.FirstOfType(Data.TvdbId, ShowImageType.Logo, ShowImageType.TvPoster);
                    if (firstImage?.Url != null)
                    {
                        // Rechecked after the awaits because another lookup started by a later
                        // read may already have set a URL.
                        if (!string.IsNullOrEmpty(_imageUrl))
                        {
                            return;
                        }

                        ImageUrl = firstImage.Url;
                    }
                }
            }
            catch (Exception e)
            {
                e.WriteLineIfDebuggerAttached();
            }
        }

        /// <summary>
        /// Reached only as the fallback from the TheTvDb lookup; it makes one fan-art query by
        /// TvdbId and swallows any error.
        /// </summary>
        private async Task InitShowFanArtAsync()
        {
            try
            {
                if (string.IsNullOrEmpty(Data.TvdbId))
                {
                    return;
                }

                var query = new GetShowImagesFromFanArtQuery(Data.TvdbId, null, false)
                {
                    DisableWriteToPersistentCache = true
                };

                var cancellationToken = CancellationToken.None;
                var images = await query.ExecuteAsync(cancellationToken);

                var firstImage = images?.FirstOfType(Data.TvdbId, ShowImageType.Logo, ShowImageType.TvPoster);

                if (firstImage?.Url != null)
                {
                    if (!string.IsNullOrEmpty(_imageUrl))
                    {
                        return;
                    }

                    ImageUrl = firstImage.Url;
                }
            }
            catch (Exception)
            {
            }
        }

        private async Task InitTheTvDbAsync()
        {
            try
            {
                var posters = await new GetShowImagesFromTheTvDbQuery(Data.TvdbId, ShowImageType.Logo, false)
                {
                    DoNotStoreInCache = true
                }.ExecuteAsync("en");

                if (posters != null)
                {
                    var poster = posters.FirstOfType(Data.TvdbId, ShowImageType.Logo, ShowImageType.TvPoster);
                    if (poster?.Url == null)
                    {
                        return;
                    }
                    if (!string.IsNullOrEmpty(_imageUrl))
                    {
                        return;
                    }

                    ImageUrl = poster.Url;
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // Runs after every path, including the early returns and swallowed errors, so any
                // show left without a URL falls back to fan art.
                if (string.IsNullOrEmpty(_imageUrl))
                {
                    TaskUtilities.FireAndForgetSafeAsync(InitShowFanArtAsync());
                }
            }
        }
    }
}
