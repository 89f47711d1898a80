/*
 * Binds a show or movie suggestion to a recommendation card, or, when built as a footer, drives
 * the list's load-more controls. The constructor picks the mode and looks up only that mode's
 * views, so the other mode's view properties stay null. Fill sets Item or MovieItem, which swaps
 * the weak property-changed subscriptions, then writes the text fields and starts a Picasso image
 * load. Later change events rewrite the title and overview, and reload the picture once the image
 * manager reports its final URL. In footer mode, UpdateFooterItem redraws from the data source's
 * loading, error and more-items state on each DataLoaded event.
 */
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using System;
using System.ComponentModel;
using MIROVIA.Common;
using MIROVIA.Core.Infra;
using MIROVIA.Core.ViewModels.Home;
using MIROVIA.Core.ViewModels.MovieDetails;
using MIROVIA.Core.ViewModels.Recommendations;
using MIROVIA.Droid.UI.Services;
using MIROVIA.Helpers;
using MIROVIA.Helpers.IOC;
using MIROVIA.Helpers.WeakSubscription;
using MIROVIA.i18n;
using i18nTranslations = MIROVIA.i18n.Translations;

namespace MIROVIA.Droid.UI.Views.Recommendations {
	public class RecommendationResultViewHolder : RecyclerView.ViewHolder {
		private ShowSuggestion _item;
		/// <summary>
		/// Shared by Item and MovieItem; setting either disposes the other's image subscription.
		/// </summary>
		private NotifyPropertyChangedEventSubscription _inpcImageSubscription;
		private MovieSuggestion _movieItem;
		/// <summary>
		/// Read only by the footer logic, though the constructor stores it in both modes.
		/// </summary>
		private readonly IRecommendationsItemsDataSource _data;
		private NotifyPropertyChangedEventSubscription _inpcMovieSubscription;
		private NotifyPropertyChangedEventSubscription _inpcShowSubscription;

		public ImageView ShowImage { get; }
		public TextView Year { get; set; }
		public TextView ShowStatus { get; set; }
		public TextView OverView { get; set; }
		public TextView EpisodesInfos { get; set; }
		public TextView Rating { get; }
		public View RatingImage { get; set; }
		public TextView ShowTitle { get; }
		public TextView LoadMoreButton { get; set; }
		/// <summary>
		/// Set only by the constructor; false for card holders.
		/// </summary>
		public bool IsFooter { get; }

		public TextView FooterText { get; set; }

		public View ProgressRing { get; set; }

		/// <summary>
		/// Setting the item swaps subscriptions: the old ones are disposed first so a reused holder
		/// never updates for a previous suggestion.
		/// </summary>
		public ShowSuggestion Item
		{
			get { return _item; }
			set
			{
				_inpcImageSubscription?.Dispose(); _inpcImageSubscription = null;
				_inpcShowSubscription?.Dispose(); _inpcShowSubscription = null;
				_item = value;
				if (value != null)
				{
					_inpcShowSubscription = value.WeakSubscribe(WeakSubscribeShowPropertyChanged);
					_inpcImageSubscription = value.WideImageUrlManager.WeakSubscribe(WeakSubscribeImagePropertyChanged);
				}
			}
		}
		/// <summary>
		/// Shares the image subscription field with Item, so only the last one set keeps the image
		/// in sync.
		/// </summary>
		private MovieSuggestion MovieItem
		{
			get { return _movieItem; }
			set
			{
				_inpcImageSubscription?.Dispose(); _inpcImageSubscription = null;
				_inpcMovieSubscription?.Dispose(); _inpcMovieSubscription = null;
				_movieItem = value;
				if (value != null)
				{
					_inpcMovieSubscription = value.WeakSubscribe(WeakSubscribeMoviePropertyChanged);
					_inpcImageSubscription = value.WideImageUrlManager.WeakSubscribe(WeakSubscribeImagePropertyChanged);
				}
			}
		}

		/// <summary>
		/// Reloads the picture when the image manager resolves its final URL; ignored once the
		/// holder has no item.
		/// </summary>
		private void WeakSubscribeImagePropertyChanged(object sender, PropertyChangedEventArgs e) {
			// Prefers the show's TvdbId and falls back to the movie's ImdbId; a null result means
			// no item is bound, so late events for a cleared holder do nothing.
			var id = Item?.ShowInfo?.TvdbId ?? MovieItem?.MovieInfo?.ImdbId;
			if (id == null)
				return;
			// The image handler is subscribed only to WideImageUrlManager instances, so the sender
			// is always one.
			var imageManager = (ImageUrlManager)sender;
			if (e.PropertyName.Equals(nameof(ImageUrlManager.FinalImageUrl))) {
				try {
					// Cancels any pending load into this ImageView so a slower earlier request
					// cannot overwrite the new image.
					Square.Picasso.Picasso.Get().CancelRequest(ShowImage);

					Square.Picasso.Picasso.Get().Load(imageManager.FinalImageUrl)
							.Fit().CenterInside()
							.Tag("RecommendationView")
							.Into(ShowImage);
				}
				catch (Exception ex) {
					// Errors are logged for analytics and not rethrown, so a failed image load
					// leaves the card usable.
					Common.ErrorManagementService.RecordExceptionForAnalytic(ex, nameof(RecommendationResultViewHolder), "OnBindViewHolder - Image loading");
				}
			}
		}


		/// <summary>
		/// A footer holder binds load-more controls and redraws on each DataLoaded; an item holder
		/// binds the card fields instead.
		/// </summary>
		public RecommendationResultViewHolder (View view, bool isFooter = false, IRecommendationsItemsDataSource data = null) : base(view) {
			_data = data;
			if (isFooter) {
				_data = data;
				IsFooter = true;
				if (_data != null) {
					// The lambda is attached for the holder's lifetime, so each DataLoaded redraws
					// this footer.
					_data.DataLoaded += (_, __) => UpdateFooterItem();
				}
				ProgressRing = view.FindViewById<View>(Resource.Id.RecentFooter_ProgressBar);
				LoadMoreButton = view.FindViewById<TextView>(Resource.Id.RecentFooter_LoadButton);
				LoadMoreButton.Text = Translations.Global_LoadMoreButton_Text;
				// LoadMoreItemsAsync is called without being awaited; with no data source the
				// null-conditional makes the click do nothing.
				LoadMoreButton.Click += (_, __) => _data?.LoadMoreItemsAsync();
				FooterText = view.FindViewById<TextView>(Resource.Id.RecentFooter_Text);
				// Draws the initial state before any DataLoaded event has fired.
				UpdateFooterItem();
			}
			else {
				// Card mode leaves FooterText, LoadMoreButton and ProgressRing null, so
				// UpdateFooterItem must only run on footer holders.
				Year = view.FindViewById<TextView>(Resource.Id.ShowSearch_Year);
				OverView = view.FindViewById<TextView>(Resource.Id.ShowSearch_Overview);
				Rating = view.FindViewById<TextView>(Resource.Id.ShowSearch_Rating);
				RatingImage = view.FindViewById(Resource.Id.ShowSearch_RatingImage);
				ShowTitle = view.FindViewById<TextView>(Resource.Id.ShowSearch_Title);
				ShowImage = view.FindViewById<ImageView>(Resource.Id.ShowSearch_Image);
				ShowStatus = view.FindViewById<TextView>(Resource.Id.ShowSearch_ShowStatus);
				EpisodesInfos = view.FindViewById<TextView>(Resource.Id.ShowSearch_EpisodesInfos);
			}
		}

		public void UpdateFooterItem() {
			// With no data source, or an idle, error-free and empty one, the whole footer is
			// hidden.
			if (_data == null || (!_data.IsLoading && !_data.IsInError && _data.Count <= 0))
			{
				FooterText.Visibility = ViewStates.Gone;
				LoadMoreButton.Visibility = ViewStates.Gone;
				ProgressRing.Visibility = ViewStates.Gone;
				return;
			}
			// Example: IsLoading false, HasMoreItems true, IsInError false gives ring Gone, button
			// Visible, error text Gone; while loading, only the ring is visible.
			ProgressRing.Visibility = _data.IsLoading ? ViewStates.Visible : ViewStates.Gone;
			// The load-more button doubles as a retry after an error, and is hidden while loading.
			LoadMoreButton.Visibility = (!_data.IsLoading && (_data.HasMoreItems || _data.IsInError)) ? ViewStates.Visible : ViewStates.Gone;
			FooterText.Visibility = (!_data.IsLoading && _data.IsInError) ? ViewStates.Visible : ViewStates.Gone;
			// The text is assigned even when hidden, so it is current as soon as an error makes it
			// visible.
			FooterText.Text = _data.ErrorMessage;
		}

		/// <summary>
		/// Whichever of Item and MovieItem is set gets a quick peek; the movie call passes a
		/// callback that does nothing.
		/// </summary>
		private void DisplayQuickPeek()
		{
			var suggestion = Item;
			if (suggestion != null)
				((AndroidMessageService)ServiceLocatorMirovia.MessageService).DisplayShowQuickPeekAsync(suggestion, null);
			var movieSuggestion = MovieItem;
			if (movieSuggestion != null)
				((AndroidMessageService)ServiceLocatorMirovia.MessageService).DisplayMovieQuickPeekAsync(movieSuggestion, () => { return; });
		}

		/// <summary>
		/// Assigning MovieItem first subscribes to the new suggestion before its fields are
		/// written; suggestion and its MovieInfo are dereferenced without null checks.
		/// </summary>
		internal void Fill (MovieSuggestion suggestion) {
			MovieItem = suggestion;
			ShowTitle.Text = suggestion.TitleToDisplay;
			// An empty or null overview falls back to a translated placeholder text.
			OverView.Text = string.IsNullOrEmpty(suggestion.OverviewToDisplay) ? i18nTranslations.ShowDetails_ShowInfo_CastOrCrewEmpty_Text : suggestion.OverviewToDisplay;
			// The same setting hides the rating text and icon and decides whether the year carries
			// a " - " separator.
			var showRatings = !Core.Common.LocalSettingsService.Instance.HideRatingsOfNotYetRatedItems;
			Rating.Visibility = RatingImage.Visibility = (showRatings) ? ViewStates.Visible : ViewStates.Gone;
			// Example: Year 2019 gives "2019 - " when ratings show, "2019" when hidden, and an
			// empty string with no year.
			Rating.Text = suggestion.MovieInfo.RatingPercent;
			// The " - " separator is added only when the rating is shown after the year.
			Year.Text = suggestion.MovieInfo.Year.HasValue ? suggestion.MovieInfo.Year.Value.ToString() + (showRatings ? " - " : string.Empty) : string.Empty;
			// A runtime of zero or less hides the duration line.
			if (suggestion.MovieInfo.Runtime <= 0) {
				EpisodesInfos.Visibility = ViewStates.Gone;
			}
			else {
				EpisodesInfos.Visibility = ViewStates.Visible;
				// Runtime is taken as minutes, e.g. 125 becomes a two-hour-five-minute TimeSpan
				// before formatting.
				EpisodesInfos.Text = TimeSpan.FromMinutes(suggestion.MovieInfo.Runtime).ToHumanReadableTimeSpanString();
			}

			try {
				// Cancelled before either branch so a pending load for the previous suggestion
				// cannot land on this card.
				Square.Picasso.Picasso.Get().CancelRequest(ShowImage);
				if (string.IsNullOrEmpty(suggestion.WideImageUrlManager?.FinalImageUrl)) {
					// Clears the image so a recycled card does not keep the previous suggestion's
					// picture.
					ShowImage.SetImageResource(0);
				}
				else {
					// The placeholder shows until the download completes; if the URL arrives
					// later, the image handler loads it.
					Square.Picasso.Picasso.Get().Load(suggestion.WideImageUrlManager.FinalImageUrl)
						.Placeholder(Resource.Drawable.placeholder)
						.Fit().CenterInside()
						.Tag("RecommendationView")
						.Into(ShowImage);
				}
			}
			catch (Exception e) {
				ErrorManagementService.RecordExceptionForAnalytic(e, "GenreResultsRecyclerAdapter", "OnBindViewHolder - Image loading");
			}
		}

		/// <summary>
		/// Mirrors the movie overload, but shows status and episode counts instead of the runtime
		/// line.
		/// </summary>
		internal void Fill (ShowSuggestion suggestion) {
			Item = suggestion;
			ShowTitle.Text = suggestion.TitleToDisplay;
			OverView.Text = string.IsNullOrEmpty(suggestion.OverviewToDisplay) ? i18nTranslations.ShowDetails_ShowInfo_CastOrCrewEmpty_Text : suggestion.OverviewToDisplay;
			var showRatings = !Core.Common.LocalSettingsService.Instance.HideRatingsOfNotYetRatedItems;
			// A null or empty status gives an empty string; otherwise the converted status gets
			// the separator only when ratings are shown.
			ShowStatus.Text = string.IsNullOrEmpty(suggestion.ShowInfo.Status) ? string.Empty : suggestion.ShowInfo.Status.ConvertShowStatus() + (showRatings ? " - " : string.Empty); // can be null and break the ui
			RatingImage.Visibility = Rating.Visibility = (showRatings) ? ViewStates.Visible : ViewStates.Gone;
			Rating.Text = suggestion.ShowInfo.RatingPercent;
			Year.Text = suggestion.ShowInfo.Year.HasValue ? suggestion.ShowInfo.Year.Value.ToString() + (showRatings ? " - " : string.Empty) : string.Empty;
			// Builds e.g. "12 episodes - 45 …", using the singular label when 1 or fewer episodes
			// have aired.
			EpisodesInfos.Text = suggestion.ShowInfo.AiredEpisodes.ToString() + " " + (suggestion.ShowInfo.AiredEpisodes > 1 ? Translations.ShowDetails_Code_Episode_AiredEpisodesPlural : Translations.ShowDetails_Code_Episode_AiredEpisodesSingle).ToLowerInvariant() + " - " + suggestion.ShowInfo.Runtime.ToString() + " " + Translations.ShowDetails_Episode_Runtime_Text.ToLowerInvariant();

			try {
				Square.Picasso.Picasso.Get().CancelRequest(ShowImage);
				// Same cancel-then-clear-or-load sequence as the movie overload, for the same
				// reasons.
				if (string.IsNullOrEmpty(suggestion.WideImageUrlManager?.FinalImageUrl)) {
					ShowImage.SetImageResource(0);
				}
				else {
					Square.Picasso.Picasso.Get().Load(suggestion.WideImageUrlManager.FinalImageUrl)
						.Placeholder(Resource.Drawable.placeholder)
						.Fit().CenterInside()
						.Tag("RecommendationView")
						.Into(ShowImage);
				}
			}
			catch (Exception e) {
				ErrorManagementService.RecordExceptionForAnalytic(e, "GenreResultsRecyclerAdapter", "OnBindViewHolder - Image loading");
			}
		}

		/// <summary>
		/// Runs on any property change and rewrites only the title and overview; a sender that is
		/// not a ShowSuggestion is ignored.
		/// </summary>
		private void WeakSubscribeShowPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			var suggestion = sender as ShowSuggestion;
			if (suggestion == null)
				return;

			ShowTitle.Text = suggestion.TitleToDisplay;
			OverView.Text = string.IsNullOrEmpty(suggestion.OverviewToDisplay) ? i18nTranslations.ShowDetails_ShowInfo_CastOrCrewEmpty_Text : suggestion.OverviewToDisplay;
		}

		/// <summary>
		/// Movie counterpart of the show handler, with the same empty-overview fallback.
		/// </summary>
		private void WeakSubscribeMoviePropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			var suggestion = sender as MovieSuggestion;
			if (suggestion == null)
				return;

			ShowTitle.Text = suggestion.TitleToDisplay;
			OverView.Text = string.IsNullOrEmpty(suggestion.OverviewToDisplay) ? MIROVIA.i18n.Translations.ShowDetails_ShowInfo_CastOrCrewEmpty_Text : suggestion.OverviewToDisplay;
		}
	}
}
