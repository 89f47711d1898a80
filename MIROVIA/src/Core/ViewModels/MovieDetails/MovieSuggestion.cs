/*
 * A list item for one movie suggestion. The main constructor stores the MovieInfo and may start
 * poster and wide-image loads and a translation fetch, none of them awaited. TitleToDisplay and
 * OverviewToDisplay show the MovieInfo text until the translation sets an override through
 * SetProperty.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MIROVIA.Core.Common;
using MIROVIA.Core.Infra;
using MIROVIA.DataAccess;
using MIROVIA.Domain;
using MIROVIA.Domain.Enums;

namespace MIROVIA.Core.ViewModels.MovieDetails
{
    public class MovieSuggestion : SuggestionItemBase
    {
        private string _titleToDisplay;

        private string _overviewToDisplay;

        public MovieInfo MovieInfo { get; }

        public string TitleToDisplay
        {
            get
            {
                // A null override falls back to the MovieInfo title. For a show-more item
                // MovieInfo is null, so this yields null.
                return _titleToDisplay ?? MovieInfo?.Title;
            }
            set
            {
                SetProperty(ref _titleToDisplay, value, "TitleToDisplay");
            }
        }

        public string OverviewToDisplay
        {
            get
            {
                return _overviewToDisplay ?? MovieInfo?.Overview;
            }
            set
            {
                SetProperty(ref _overviewToDisplay, value, "OverviewToDisplay");
            }
        }

        /// <summary>
        /// Builds a show-more placeholder: no MovieInfo and no Id are set, and no image or
        /// translation load starts.
        /// </summary>
        public MovieSuggestion(bool isShowMoreButton)
            : base(MediaItemType.Movie)
        {
            IsShowMoreButton = isShowMoreButton;
        }

        /// <summary>
        /// Movie images are stored under the IMDb id, so that id is the one handed to the image
        /// managers, with the TMDB id as the second source.
        /// </summary>
        public MovieSuggestion(MovieInfo movieInfo, bool preloadPosterImages = true, bool autoLoadWideImage = false)
            : base(MediaItemType.Movie)
        {
            // Id is set before the translation fetch below starts, because the query reads it.
            Id = movieInfo.Id;
            MovieInfo = movieInfo;
            if (preloadPosterImages)
            {
                ImageUrlManager.InitImageUrlAsync(movieInfo.ImdbId, ShowImageType.MoviePoster, ShowImageType.MovieThumb, movieInfo.TmdbId).FireAndForgetSafeAsync();
            }

            if (autoLoadWideImage)
            {
                WideImageUrlManager.InitImageUrlAsync(movieInfo.ImdbId, ShowImageType.MovieBackground, new List<ShowImageType>
                {
                    ShowImageType.MovieThumb,
                    ShowImageType.MovieBanner
                }, movieInfo.TmdbId).FireAndForgetSafeAsync();
            }

            // Translation is fetched only for non-English data languages. English uses the
            // MovieInfo text as is.
            if (LocalSettingsService.Instance.UI_SelectedDataLanguage != AvailableLanguages.English)
            {
                // The fetch is not awaited, so the constructor returns with the original texts and
                // the translated ones replace them later.
                FetchTranslationAsync().FireAndForgetSafeAsync();
            }
        }

        private async Task FetchTranslationAsync()
        {
            try
            {
                TranslationForMovie translationForMovie = await new GetTranslationForMovieQuery(Id, LocalSettingsService.Instance.UI_SelectedDataLanguage).ExecuteAsync();
                // With no translation, both texts stay as in MovieInfo.
                if (translationForMovie == null)
                {
                    return;
                }

                // An empty translated text keeps the original one rather than blanking it.
                if (!string.IsNullOrEmpty(translationForMovie.Overview))
                {
                    OverviewToDisplay = translationForMovie.Overview;
                }

                if (!string.IsNullOrEmpty(translationForMovie.Title))
                {
                    // Title and overview are applied independently: a translation with only a
                    // title still replaces the title.
                    TitleToDisplay = translationForMovie.Title;
                }
            }
            catch (Exception ex)
            {
                // A failed fetch is swallowed, so the item keeps showing the MovieInfo texts.
                ex.WriteLineIfDebuggerAttached();
            }
        }
    }
}
