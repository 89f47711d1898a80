/*
 * Binds one row of a movie list in a RecyclerView. A row is a count header, an empty padding row
 * or a movie card. Fill writes the view model's recommended badge, title, subtitle, rating and
 * poster into a card, and keeps the status and rate flag it was given so later refreshes can reuse
 * them. Setting Item subscribes weakly to the model's property changes, and each change re-runs
 * Fill with those stored values. Card holders also listen to the rating and personal
 * recommendation services and update only when an event's id matches the bound movie. A long click
 * opens a popup menu whose choice is sent to the movie services for the item that opened it.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using com.lorvavex.mirovia.Helpers;
using Plugin.CurrentActivity;
using Square.Picasso;
using MIROVIA.Core.Common;
using MIROVIA.Core.DataManagement;
using MIROVIA.Core.ViewModels.MoviesLists;
using MIROVIA.Domain;
using MIROVIA.Domain.Enums;
using MIROVIA.Helpers;
using MIROVIA.Helpers.IOC;
using MIROVIA.Helpers.WeakSubscription;
using MIROVIA.i18n;

namespace MIROVIA.Droid.UI.Views
{
    public class MovieInListViewHolder : RecyclerView.ViewHolder
    {
        /// <summary>
        /// Set only by the constructor. A header holder has only Title, taken from the row view
        /// itself, and a padding holder has no child views, so the other view properties stay null
        /// for both.
        /// </summary>
        public bool IsHeader { get; set; }
        public bool IsPadding { get; set; }

        public ImageView Image { get; set; }
        public TextView Title { get; set; }
        public TextView Subtitle { get; set; }
        public TextView UserRating { get; set; }
        public View IsRecommended { get; set; }

        /// <summary>
        /// Watches the currently bound Item. It is replaced whenever Item changes, so an item that
        /// no longer belongs to this recycled holder cannot trigger a refill.
        /// </summary>
        private NotifyPropertyChangedEventSubscription _inpcSubscription;

        /// <summary>
        /// Snapshot of Item taken at long click, so the menu handler acts on the movie that opened
        /// the popup even if the holder is rebound before a choice is made.
        /// </summary>
        private MovieInListViewModel _itemToUseForMenu;
        private MovieInListViewModel _item;
        public MovieInListViewModel Item
        {
            get => _item;
            set
            {
                // Disposing first keeps at most one live subscription per holder, and assigning
                // null leaves none.
                _inpcSubscription?.Dispose();
                _inpcSubscription = null;

                _item = value;
                if (value != null)
                    _inpcSubscription = value.WeakSubscribe(WeakSubscribePropertyChanged);
            }
        }

        /// <summary>
        /// Uses the status and rate flag stored by the last Fill. Because Fill assigns Item again,
        /// each property change also disposes and re-creates the subscription.
        /// </summary>
        void WeakSubscribePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) => Fill(Item, _mediaItemStatus, _isItemsToRate);

        public MovieInListViewHolder(View view, bool isHeader = false, bool isPadding = false) : base(view)
        {
            // Header and padding holders return before child lookup, click wiring and service
            // subscriptions, so they never react to clicks or service events.
            if (isHeader)
            {
                Title = view as TextView;
                IsHeader = true;
                return;
            }
            else if (isPadding)
            {
                IsPadding = true;
                return;
            }

            Image = view.FindViewById<ImageView>(Resource.Id.listCardImage);
            Title = view.FindViewById<TextView>(Resource.Id.listCardTitle);
            Title.Typeface = RegularTypeFacedTextView.TypefaceRegular.Value;
            Subtitle = view.FindViewById<TextView>(Resource.Id.listCardItemTitle);
            Subtitle.Typeface = RegularTypeFacedTextView.TypefaceRegular.Value;
            UserRating = view.FindViewById<TextView>(Resource.Id.listCardItemUserRating);
            IsRecommended = view.FindViewById(Resource.Id.listCardItemIsRecommended);

            view.Clickable = true;
            view.Click += (_, __) => { Click(); };

            view.LongClickable = true;
            view.LongClick += (_, __) => LongClick();

            // The subscriptions live as long as these fields. Each handler compares the event id
            // with the current Item, so a recycled holder reacts only to the movie it now shows.
            _PersonalRecommendationRemovedSubscription = PersonalRecommendationsManagementService.Instance.WeakSubscribe<PersonalRecommendationsManagementService, string>(nameof(PersonalRecommendationsManagementService.PersonalRecommendationRemoved), OnPersonalRecommendationRemoved);
            _PersonalRecommendationAddedSubscription = PersonalRecommendationsManagementService.Instance.WeakSubscribe<PersonalRecommendationsManagementService, string>(nameof(PersonalRecommendationsManagementService.PersonalRecommendationAdded), OnPersonalRecommendationAdded);
            _ItemRatedSubscription = RatingManagementService.Instance.WeakSubscribe<RatingManagementService, RatingManagementService.ItemRatedEventArgs>(nameof (RatingManagementService.ItemRated), OnItemRated);
        }

        WeakEventSubscription<RatingManagementService, RatingManagementService.ItemRatedEventArgs> _ItemRatedSubscription;

        private void OnItemRated(object sender, RatingManagementService.ItemRatedEventArgs e)
        {
            // Copied to a local so the null check and the later uses see the same reference.
            var item = Item;
            if (item == null)
                return;

            if (e.ItemId != item.MovieInfo.Id)
                return;

            // The new rating is stored on the shared model, then only the subtitle and rating text
            // are recomputed, leaving the poster alone.
            item.MovieInfo.UserRating = e.Value;
            ComputeRating(item);
        }

        WeakEventSubscription<PersonalRecommendationsManagementService, string> _PersonalRecommendationAddedSubscription;

        private void OnPersonalRecommendationAdded(object sender, string e)
        {
            var item = Item;
            if (item == null)
                return;

            if (e != item.MovieInfo.Id)
                return;

            // Updates the model flag and then only the badge visibility.
            item.MovieInfo.IsRecommended = true;
            ComputeIsRecommended(item);
        }

        WeakEventSubscription<PersonalRecommendationsManagementService, string> _PersonalRecommendationRemovedSubscription;

        private void OnPersonalRecommendationRemoved(object sender, string e)
        {
            var item = Item;
            if (item == null)
                return;

            if (e != item.MovieInfo.Id)
                return;

            item.MovieInfo.IsRecommended = false;
            ComputeIsRecommended(item);
        }

        MediaItemStatus _mediaItemStatus;
        bool _isItemsToRate;
        /// <summary>
        /// A null item is ignored and the previous content stays on screen. Padding rows have
        /// nothing to fill.
        /// </summary>
        internal void Fill(MovieInListViewModel item, MediaItemStatus mediaItemStatus, bool isItemsToRate)
        {
            if (item == null)
                return;

            if (IsPadding)
                return;

            // Stored so ComputeRating and later property-change refills use the same flag.
            _isItemsToRate = isItemsToRate;

            ComputeIsRecommended(item);

            Item = item;

            Title.Text = item.MovieInfo.Title;

            // Must be stored before ComputeRating, which reads it from the field rather than a
            // parameter.
            _mediaItemStatus = mediaItemStatus;

            ComputeRating(item);

            // Cancels any pending load for this recycled ImageView, so a slower request for the
            // previous item cannot overwrite the new poster.
            Picasso.Get().CancelRequest(Image);
            if (String.IsNullOrEmpty(item.MovieInfo.ImageUrl))
            {
                // Resource id 0 clears the image, so a movie without a URL does not show the
                // recycled poster.
                Image.SetImageResource(0);
            }
            else
            {
                // The tag groups all these requests so they can be handled together by tag. Fit
                // scales to the view bounds, and the transformation rounds the corners.
                Picasso.Get()
                .Load(item.MovieInfo.ImageUrl)
                .Tag(nameof(Resource.Id.MoviesLists_ListFragment))
                .Fit()
                .CenterInside()
                .Transform(new RoundedRectangleTransformation(4))
                .Into(Image);
            }
        }

        /// <summary>
        /// Handles two layouts. With a dedicated rating view, the subtitle keeps its line breaks
        /// and the percent goes in that view. Without one, the subtitle is flattened and the
        /// percent is appended. For example, subtitle "A", newline, "B" with a rating whose percent
        /// text is P becomes "A B - P".
        /// </summary>
        private void ComputeRating(MovieInListViewModel item)
        {   
            var subtitle = item.SubtitleFor(_mediaItemStatus, _isItemsToRate, true);

            if (UserRating != null)
            {
                // Shown only when the display setting is on and the movie has a rating. Otherwise
                // Gone, so it takes no space.
                UserRating.Visibility = LocalSettingsService.Instance.Display_DisplayRatingsOnHomeItems && item.MovieInfo.UserRating.HasValue ? ViewStates.Visible : ViewStates.Gone;
                UserRating.Text = item.MovieInfo.UserRatingPercent;

                Subtitle.Text = subtitle;
            }
            else
            {
                Subtitle.Text = subtitle.Replace(Environment.NewLine, " ");

                if (item.MovieInfo.UserRating.HasValue && LocalSettingsService.Instance.Display_DisplayRatingsOnHomeItems) //If there is no "userRating" view, add percent directly in subtitle
                    Subtitle.Text += " - " + item.MovieInfo.UserRatingPercent;
            }             
        }

        private void ComputeIsRecommended(MovieInListViewModel item)
        {
            if (IsPadding)
                return;

            // Visible only when both the setting and the item's flag are true.
            IsRecommended.Visibility = LocalSettingsService.Instance.Display_DisplayIsRecommendedStatusOnHomeItems && item.IsRecommended ? ViewStates.Visible : ViewStates.Gone;
        }

        /// <summary>
        /// Reads Item at click time, so it opens whichever movie is currently bound.
        /// </summary>
        void Click() => ServiceLocatorMirovia.NavigationService.NavigateToMoviePage(this.Item.MovieInfo.Id, this.Item.MovieInfo.Title);

        void LongClick()
        {
            // Sent before the null check, so it is recorded even when no item is bound.
            ServiceLocatorMirovia.AnalyticsService.SendAction("action", "open context menu");
            
            var item = Item;
            if (item == null)
                return;

            _itemToUseForMenu = item;

            // A new popup per long click, themed dark and anchored to the title. The handler is
            // attached only to this popup, so handlers do not pile up across long clicks.
            var popup = new PopupMenu(new ContextThemeWrapper(this.Title.Context, Resource.Style.AppTheme_PopupMenuThemeDark), Title);
            popup.Inflate(Resource.Menu.MovieDetailsView_MenuItems);

            // Passes the menu and item to shared movie-page code, which adjusts the menu's items
            // before it is shown.
            MovieDetailsView.ManageMovieManagementMenuItems(popup.Menu, item, true);

            VibrationService.ConfirmPullToRefresh();
            popup.Show();

            popup.MenuItemClick += Menu_MenuItemClick;
        }

        private void Menu_MenuItemClick(object sender, PopupMenu.MenuItemClickEventArgs e)
        {
            var movie = _itemToUseForMenu?.MovieInfo;

            if (movie == null)
                return;

            // Ids not listed fall to default and do nothing.
            switch (e.Item.ItemId)
            {
                case Resource.Id.MovieDetailsView_MenuItems_CheckIn:
                    // Builds a fresh MovieInfo carrying only the fields copied here, with an empty
                    // tagline.
                    ServiceLocatorMirovia.MessageService.DisplayCheckinMovieAsync(new MovieInfo { Title = movie.Title, Tagline = String.Empty, Id = movie.Id, Released = movie.ReleasedAt, ImdbId = movie.ImdbId });
                    break;
                case Resource.Id.MovieDetailsView_MenuItems_RemoveFromPersonalRecommendations:
                    PersonalRecommendationsManagementService.Instance.SetPersonalRecommendationAsync(movie.Id, MediaItemType.Movie, false);
                    break;
                case Resource.Id.MovieDetailsView_MenuItems_AddToPersonalRecommendations:
                    PersonalRecommendationsManagementService.Instance.SetPersonalRecommendationAsync(movie.Id, MediaItemType.Movie, true);
                    break;
                case Resource.Id.MovieDetailsView_MenuItems_AddToList:
                    ServiceLocatorMirovia.NavigationService.NavigateToAddMediaItemToAListPage(movie.Id, MediaItemType.Movie, movie.Title);
                    break;
                case Resource.Id.MovieDetailsView_MenuItems_Share:
                    MovieDetailsView.Share(CrossCurrentActivity.Current.Activity, movie.Id, movie.Title);
                    break;
                case Resource.Id.MovieDetailsView_MenuItems_Rate:
                    ServiceLocatorMirovia.MessageService.DisplayRateMovieAsync(movie?.Id, movie?.Title);
                    break;
                case Resource.Id.MovieDetailsView_MenuItems_AddToMyMovies:
                    MovieManagementService.TryToAddAsync(movie.Id, movie.Title, string.Empty);
                    break;
                case Resource.Id.MovieDetailsView_MenuItems_RemoveFromCollection:
                    MovieManagementService.TryToUnCollectAsync(movie.Id);
                    break;
                case Resource.Id.MovieDetailsView_MenuItems_AddToCollection:
                    MovieManagementService.TryToCollectAsync(movie.Id);
                    break;
                case Resource.Id.MovieDetailsView_MenuItems_AddToWatchList:
                    MovieManagementService.TryToWatchlistAsync(movie.Id);
                    break;
                case Resource.Id.MovieDetailsView_MenuItems_RemoveFromWatchlist:
                    MovieManagementService.TryToUnWatchlistAsync(movie.Id);
                    break;
                // Watched and rewatched share one call.
                case Resource.Id.MovieDetailsView_MenuItems_SetAsWatched:
                case Resource.Id.MovieDetailsView_MenuItems_SetReWatched:
                    MovieManagementService.TryToSetAsWatchedAsync(movie.Id, movie.Title, String.Empty);
                    break;
                case Resource.Id.MovieDetailsView_MenuItems_SetAsNotWatched:
                    MovieManagementService.TryToSetAsNotWatchedAsync(movie.Id);
                    break;
                case Resource.Id.MovieDetailsView_MenuItems_RemoveFromAllLists:
                    MovieManagementService.TryToRemoveAsync(movie.Id);
                    break;
                case Resource.Id.MovieDetailsView_MenuItems_ViewFullImage:
                    ServiceLocatorMirovia.NavigationService?.DisplayImageFullScreen(movie.ImageUrl);
                    break;
                case Resource.Id.MovieDetailsView_MenuItems_ViewJustWatch:
                    ServiceLocatorMirovia.MessageService.OpenJustWatchAsync(movie?.Title);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// The plural format is used only when the count exceeds 1, so 0 and 1 both use the
        /// singular format. For example, 3 fills the plural format with 3.
        /// </summary>
        public void FillHeader(in int moviesCount) => Title.Text = string.Format(moviesCount > 1 ? Translations.MovieList_NumberOfElementPlural : Translations.MovieList_NumberOfElementSingle, moviesCount);
    }
}
