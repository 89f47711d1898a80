/*
 * Holds the state for a page listing the most popular movies or shows, optionally filtered by one
 * genre. Navigation supplies a "Genre" and a "MediaItemType" value; if either is missing or
 * invalid, the page shows an error toast and navigates back. Init rebuilds the datasource that
 * matches the current media type and genre, and it refreshes the heading text. ChangeGenreAsync
 * lets the user pick a genre from one of two translated lists, which the constructor builds once,
 * and then runs Init again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MIROVIA.Core.Infra;
using MIROVIA.Core.ViewModels.Search;
using MIROVIA.Domain;
using MIROVIA.Domain.Enums;
using MIROVIA.Helpers.IOC;
using MIROVIA.MVVM.NavigationFramework;
using MIROVIA.i18n;

namespace MIROVIA.Core.ViewModels.Genres
{
    public class GenreViewModel : BaseViewModel
    {
        /// <summary>
        /// Each Init call rebuilds only one of these two datasources, chosen by MediaItemType; the
        /// other one keeps whatever instance it last held.
        /// </summary>
        private TopPopularShowsDatasource _showsDatasource;
        private TopPopularMoviesDatasource _moviesDatasource;
        private MediaItemType _mediaItemType;
        private string _genreDisplay;

        public GenreViewModel()
        {
            BuildGenresOptions();
        }

        #region Bindable Members

        public TopPopularShowsDatasource ShowsDatasource
        {
            get { return _showsDatasource; }
            set { SetProperty(ref _showsDatasource, value); }
        }

        public TopPopularMoviesDatasource MoviesDatasource
        {
            get { return _moviesDatasource; }
            set { SetProperty(ref _moviesDatasource, value); }
        }
        
        public MediaItemType MediaItemType
        {
            get { return _mediaItemType; }
            // SetProperty returns false for an equal value, so Init runs only on a real change of
            // type, and it uses whatever SelectedGenre holds at that moment.
            set
            {
                // But call full reset if there was a change
                if (SetProperty(ref _mediaItemType, value))
                {
                    Init(false);
                }
            }
        }

        public string GenreToDisplay
        {
            get { return _genreDisplay; }
            set { SetProperty(ref _genreDisplay, value); }
        }

        #endregion

        #region State Members

        /// <summary>
        /// Holds a genre Value, not its translated label; the "All" entry stores an empty string
        /// here, which Init treats as no genre filter.
        /// </summary>
        private string SelectedGenre { get; set; }

        public List<AvailableGenre> AvailableGenresMovies { get; set; }
        public List<AvailableGenre> AvailableGenres { get; set; }

        #endregion

        /// <summary>
        /// Both context keys are required. MediaItemType must parse through Enum.TryParse, which
        /// accepts an enum name or a numeric string. On any failure the page shows the toast and
        /// navigates back, and the base handler still runs on every path.
        /// </summary>
        protected override Task OnNavigatedToCoreAsync(PageNavigationMode navMode, IDictionary<string, string> context)
        {
            if (!context.TryGetValue("Genre", out var genre))
            {
                ServiceLocatorMirovia.MessageService.DisplayErrorToastAsync(null, "");
                ServiceLocatorMirovia.NavigationService.NavigateBack();
                return base.OnNavigatedToCoreAsync(navMode, context);
            }

            if (!context.TryGetValue("MediaItemType", out var mediaItemType) || !System.Enum.TryParse(mediaItemType, out MediaItemType itemType))
            {
                ServiceLocatorMirovia.MessageService.DisplayErrorToastAsync(null, "");
                ServiceLocatorMirovia.NavigationService.NavigateBack();
                return base.OnNavigatedToCoreAsync(navMode, context);
            }

            // This is assigned before SelectedGenre, so a type change first runs Init through the
            // setter with the previous genre; the explicit Init below then rebuilds with the genre
            // from navigation.
            MediaItemType = itemType;

            SelectedGenre = genre;

            Init(false);

            return base.OnNavigatedToCoreAsync(navMode, context);
        }

        private void Init(bool forceReload = false)
        {
            // Any value other than Movie falls through to the shows datasource.
            if (MediaItemType == MediaItemType.Movie)
            {
                MoviesDatasource = new TopPopularMoviesDatasource(SelectedGenre);
            }
            else
            {
                ShowsDatasource = new TopPopularShowsDatasource(SelectedGenre);
            }

            // An empty or null genre gives the plain popular heading. Otherwise the genre is
            // lowercased, passed through Capitalize, and inserted into the genre heading format.
            var genreToDisplay = string.IsNullOrEmpty(SelectedGenre) ? Translations.Home_Code_Popular_Popular : string.Format(Translations.Home_Code_Popular_PopularGenreFormat, SelectedGenre.ToLowerInvariant().Capitalize());
            GenreToDisplay = genreToDisplay;
        }


        /// <summary>
        /// Presents the labels of the list for the current media type, with "All" first, and maps
        /// the chosen label back to its entry.
        /// </summary>
        public async Task ChangeGenreAsync()
        {
            // Prepare the list of genres with translation
            var availables = MediaItemType == MediaItemType.Movie ? AvailableGenresMovies : AvailableGenres;

            string answer = await ServiceLocatorMirovia.MessageService.OpenChooserAsync(Translations.SearchView_GenreDialog_Title, Translations.SearchView_GenreDialog_Message,
                availables.Select(av => av.Label).ToArray());

            // The match is by label, so a cancelled dialog or an unknown answer yields null and
            // leaves the genre unchanged; with duplicate labels, the first entry wins.
            var result = availables.FirstOrDefault(av => av.Label == answer);
            if (result != null)
            {
                SelectedGenre = result.Value;
                Init(false);
            }
        }

        /// <summary>
        /// Only each entry's Value is used, both as the stored genre and as the input to the
        /// translated label. The "All" entry with an empty Value is inserted at index 0 so it
        /// appears first in the chooser.
        /// </summary>
        private void BuildGenresOptions()
        {
            AvailableGenres = GenresConstants.ShowsGenresNamesAndSlugs.Select(g => new AvailableGenre
            {
                Value = g.Value,
                Label = i18n.StringHelpers.TranslateGenreSlug(g.Value)
            }).ToList();
            AvailableGenres.Insert(0, new AvailableGenre()
            {
                Value = string.Empty,
                Label = Translations.SearchView_Genre_All
            });

            AvailableGenresMovies = GenresConstants.MoviesGenresNamesAndSlugs.Select(g => new AvailableGenre
            {
                Value = g.Value,
                Label = i18n.StringHelpers.TranslateGenreSlug(g.Value)
            }).ToList();
            AvailableGenresMovies.Insert(0, new AvailableGenre()
            {
                Value = string.Empty,
                Label = Translations.SearchView_Genre_All
            });
        }
    }
}
