/*
 * Saves a user's rating for a show, movie, season or episode through the matching query object,
 * then notifies subscribers through the ItemRated event on one shared instance. Each rate method
 * awaits its query before raising the event. If a query throws, the exception propagates to the
 * caller and no event fires.
 */
using System;
using System.Threading.Tasks;
using MIROVIA.Core.Common;
using MIROVIA.DataAccess.Ratings;

namespace MIROVIA.Core.DataManagement
{
    public class RatingManagementService
    {
        public class ItemRatedEventArgs : EventArgs
        {
            public ItemRatedEventArgs(string itemId, int value)
            {
                ItemId = itemId;
                Value = value;
            }

            public string ItemId { get; }
            public int Value { get; }
        }

        public event EventHandler<ItemRatedEventArgs> ItemRated;

        /// <summary>
        /// The null-conditional invoke means raising the event with no subscribers does nothing.
        /// </summary>
        private void RaiseItemRated(string itemId, int chosenRating)
        {
            this.ItemRated?.Invoke(this, new ItemRatedEventArgs(itemId, chosenRating));
        }

        /// <summary>
        /// The constructor is private, so this property holds the only instance, and subscribers
        /// must attach to it.
        /// </summary>
        public static RatingManagementService Instance { get; } = new RatingManagementService();

        private RatingManagementService()
        {
        }
        
        public async Task RateAShowAsync(string showId, int chosenRating)
        {
            await new RateAShowQuery(showId, chosenRating).ExecuteAsync();
            
            RaiseItemRated(showId, chosenRating);
        }
        
        public async Task RateAMovieAsync(string movieId, int chosenRating)
        {
            // Only the movie query also receives the currently selected data language from local
            // settings.
            await new RateAMovieQuery(movieId, chosenRating, LocalSettingsService.Instance.UI_SelectedDataLanguage).ExecuteAsync();
            
            RaiseItemRated(movieId, chosenRating);
        }

        public async Task RateASeasonAsync(string showId, int season, string seasonId, int chosenRating)
        {
            await new RateASeasonQuery(showId, season, chosenRating, seasonId).ExecuteAsync();
            
            // The event carries seasonId rather than showId, so listeners see the season's own id.
            RaiseItemRated(seasonId, chosenRating);
        }

        public async Task RateAnEpisodeAsync(string episodeId, int chosenRating)
        {
            await new RateAnEpisodeQuery(episodeId, chosenRating).ExecuteAsync();
            
            RaiseItemRated(episodeId, chosenRating);
        }
    }
}
