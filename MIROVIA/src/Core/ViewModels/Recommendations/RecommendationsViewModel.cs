/*
 * Page view model that holds either a movie or a show recommendations list, chosen by the
 * MediaItemType read from the navigation context. Each navigation or switch builds a fresh list,
 * which starts its own load. Add, view and hide act on an item position in the active list and
 * ignore positions out of range. Add and hide remove the item from the list at once and start the
 * service call without awaiting it.
 */
using System;
using System.Threading.Tasks;
using MIROVIA.Core.DataManagement;
using MIROVIA.Core.Infra;
using MIROVIA.Core.ViewModels.Home;
using MIROVIA.DataAccess.Recommandations;
using MIROVIA.DataManagement;
using MIROVIA.Domain.Enums;
using MIROVIA.Helpers.IOC;
using MIROVIA.i18n;
using MIROVIA.MVVM.NavigationFramework;
using Tasks = System.Threading.Tasks;

namespace MIROVIA.Core.ViewModels.Recommendations
{
    public class RecommendationsViewModel : BaseViewModel
    {
        protected override Task OnNavigatedToCoreAsync(PageNavigationMode navMode, System.Collections.Generic.IDictionary<string, string> context)
        {
            // A missing or unparsable MediaItemType key shows an error toast and navigates back,
            // but still runs the base navigation step; for example, "Movie" selects the movie
            // list.
            if (!context.TryGetValue(nameof(MediaItemType), out var itemTypeRaw) || !Enum.TryParse(itemTypeRaw, out MediaItemType newMediaItemType))
            {
                ServiceLocatorMirovia.MessageService.DisplayErrorToastAsync();

                ServiceLocatorMirovia.NavigationService.NavigateBack();
                return base.OnNavigatedToCoreAsync(navMode, context);
            }

            MediaItemType = newMediaItemType;

            Init(false);

            return base.OnNavigatedToCoreAsync(navMode, context);
        }

        /// <summary>
        /// Only the list for the current type is replaced; the other keeps whatever instance it
        /// held before.
        /// </summary>
        private void Init(bool forceReload = false)
        {
            if (MediaItemType == MediaItemType.Movie)
            {
                MoviesDatasource = new MoviesRecommendationsDatasource();
            }
            else
            {
                ShowsDatasource = new ShowsRecommendationsDatasource();
            }
        }

        private ShowsRecommendationsDatasource _showsDatasource;
        public ShowsRecommendationsDatasource ShowsDatasource
        {
            get => _showsDatasource;
            set => SetProperty(ref _showsDatasource, value);
        }

        
        private MoviesRecommendationsDatasource _moviesDatasource;
        public MoviesRecommendationsDatasource MoviesDatasource
        {
            get => _moviesDatasource;
            set => SetProperty(ref _moviesDatasource, value);
        }

        private MediaItemType _mediaItemType;
        public MediaItemType MediaItemType
        {
            get => _mediaItemType;
            set => SetProperty(ref _mediaItemType, value);
        }

        /// <summary>
        /// For shows, a search result is built from four fields of the removed item; for movies,
        /// the release label is the header lowercased, passed through Capitalize and trimmed, then
        /// joined with " : " and the date, or empty when no displayable date exists.
        /// </summary>
        public void AddSuggestion(in int topPosition)
        {
            switch (MediaItemType)
            {
                case MediaItemType.Show:
                    // Out-of-range positions do nothing, so a stale position after a removal
                    // cannot throw here.
                    if (topPosition >= 0 && ShowsDatasource.Count > topPosition)
                    {
                        var item = ShowsDatasource[topPosition];
                        ShowsDatasource.RemoveAt(topPosition);

                        var showSearchResult = new Domain.MediaSearchResult
                        {
                            Id = item.ShowInfo.Id,
                            TvdbId = item.ShowInfo.TvdbId,
                            Title = item.ShowInfo.Title,
                            Status = item.ShowInfo.Status
                        };

                        // The item is already gone from the list whether or not this call later
                        // succeeds.
                        Tasks.TaskUtilities.FireAndForgetSafeAsync(ShowManagementService.TryToManageShowAsync(showSearchResult, true));
                    }

                    break;
                case MediaItemType.Movie:
                    if (topPosition >= 0 && MoviesDatasource.Count > topPosition)
                    {
                        var item = MoviesDatasource[topPosition];
                        MoviesDatasource.RemoveAt(topPosition);

                        var releaseDate = item?.MovieInfo?.ReleasedDisplayable != null
                            ? string.Concat(Translations.MovieDetails_ReleaseDateHeader.ToLowerInvariant().Capitalize().TrimEnd(), " : ", item.MovieInfo.ReleasedDisplayable)
                            : string.Empty;

                        Tasks.TaskUtilities.FireAndForgetSafeAsync(MovieManagementService.TryToAddAsync(item.MovieInfo.Id,
                            item.MovieInfo?.Title,
                            releaseDate));
                    }

                    break;
                default:
                    // Only shows and movies are handled; any other type throws.
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Opens the detail page for the item at the position without removing it from the list.
        /// </summary>
        public void ViewMore(in int topPosition)
        {
            switch (MediaItemType)
            {
                case MediaItemType.Show:
                    if (topPosition >= 0 && ShowsDatasource.Count > topPosition)
                    {
                        var item = ShowsDatasource[topPosition];
                        ServiceLocatorMirovia.NavigationService.NavigateToShowPage(item.Id, item.ShowInfo?.Title, "", true, true, "", item.ShowInfo?.Overview, item.ShowInfo?.Year);
                    }
                    break;
                case MediaItemType.Movie:
                    if (topPosition >= 0 && MoviesDatasource.Count > topPosition)
                    {
                        var item = MoviesDatasource[topPosition];
                        ServiceLocatorMirovia.NavigationService.NavigateToMoviePage(item.Id, item.MovieInfo?.Title, item.MovieInfo?.Overview, item.MovieInfo?.Year, item?.MovieInfo?.Tagline, "");
                    }

                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Runs synchronously despite its name: the toast starts, the item is removed and the hide
        /// call starts, none of them awaited.
        /// </summary>
        public void RemoveSuggestionAsync(int topPosition)
        {
            switch (MediaItemType)
            {
                case MediaItemType.Show:
                    if (topPosition >= 0 && ShowsDatasource.Count > topPosition)
                    {
                        Tasks.TaskUtilities.FireAndForgetSafeAsync(
                            ServiceLocatorMirovia.MessageService.DisplayToastAsync(Translations.Recommendations_HidingRecommendation));

                        var item = ShowsDatasource[topPosition];
                        ShowsDatasource.RemoveAt(topPosition);
                        Tasks.TaskUtilities.FireAndForgetSafeAsync(RecommendationManagementService.HideAsync(item.ShowInfo));

                    }

                    break;
                case MediaItemType.Movie:
                    if (topPosition >= 0 && MoviesDatasource.Count > topPosition)
                    {
                        Tasks.TaskUtilities.FireAndForgetSafeAsync(
                            ServiceLocatorMirovia.MessageService.DisplayToastAsync(Translations.Recommendations_HidingRecommendation));

                        var item = MoviesDatasource[topPosition];
                        MoviesDatasource.RemoveAt(topPosition);
                        Tasks.TaskUtilities.FireAndForgetSafeAsync(RecommendationManagementService.HideAsync(item.MovieInfo));
                    }

                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public void SwitchToMovies()
        {
            // If we attempt to change to the same value then the binding update does not work
            MediaItemType = MediaItemType.Movie;
            // Init always builds a new list, so switching to the current type still restarts its
            // load.
            Init();
        }

        public void SwitchToShows()
        {
            // If we attempt to change to the same value then the binding update does not work
            MediaItemType = MediaItemType.Show;
            Init();
        }
    }
}
