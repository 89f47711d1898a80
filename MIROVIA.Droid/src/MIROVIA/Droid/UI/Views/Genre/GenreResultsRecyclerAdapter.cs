/*
 * Lays out a genre's top items as one card per item, followed by a single footer row. The data
 * source serves both as the event source and, through a cast, as the item list; if the cast fails,
 * only the footer appears. Collection changes redraw every row, while property changes rebind only
 * the footer. The footer reflects IsLoading, HasMoreItems, IsInError and ErrorMessage, and its
 * button asks the source for the next page. A card click navigates by the card's position at click
 * time.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using MIROVIA.Common;
using MIROVIA.Core.Infra;
using MIROVIA.Core.ViewModels.Genres;
using MIROVIA.Core.ViewModels.Home;
using MIROVIA.Core.ViewModels.MovieDetails;
using MIROVIA.Droid.UI.Views.Recommendations;
using MIROVIA.Helpers.IOC;
using MIROVIA.i18n;

namespace MIROVIA.Droid.UI.Views.Genre
{
    /// <summary>
    /// The popular items of a genre as cards, then a footer that shows the loading, the error and
    /// the button that loads the next page. A card opens the page of its show or movie.
    /// </summary>
    class GenreResultsRecyclerAdapter : RecyclerView.Adapter
    {
        private const int ViewTypeItem = 0;
        private const int ViewTypeFooter = 2;

        private readonly ITopGenreItemsDataSource _data;
        private readonly IReadOnlyList<SuggestionItemBase> _items;

        public GenreResultsRecyclerAdapter(ITopGenreItemsDataSource data)
        {
            _data = data;
            // Example: with data null, _items is null, ItemCount is 1, and the footer hides all
            // its parts.
            _items = data as IReadOnlyList<SuggestionItemBase>;

            if (data != null)
            {
                data.CollectionChanged += (_, __) => NotifyDataSetChanged();
                // Property changes concern loading and errors, so only the last row, the footer,
                // is rebound.
                data.PropertyChanged += (_, __) => NotifyItemChanged(ItemCount - 1);
            }
        }

        /// <summary>
        /// The footer is always the last row, after the items.
        /// </summary>
        public override int ItemCount => (_items?.Count ?? 0) + 1;

        public override int GetItemViewType(int position)
        {
            // Any position at or past the item count is the footer; with 20 items, position 20 is
            // the footer and 0 to 19 are cards.
            return position >= (_items?.Count ?? 0) ? ViewTypeFooter : ViewTypeItem;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            if (viewType == ViewTypeFooter)
            {
                var footer = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.SearchResultCardLoader, parent, false);
                return new FooterViewHolder(footer, _data);
            }

            var view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.ShowResult_Card, parent, false);
            var holder = new RecommendationResultViewHolder(view);
            view.Clickable = true;
            // The holder's current position is read at click time, so a recycled card opens the
            // item it shows now.
            view.Click += (_, __) => OpenItem(holder.AdapterPosition);
            return holder;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            // A binding error is recorded instead of crashing the list; the row keeps what it
            // showed before.
            try
            {
                if (holder is FooterViewHolder footer)
                {
                    footer.Update();
                    return;
                }

                // A position past the items leaves the card as it was.
                if (_items == null || position >= _items.Count)
                {
                    return;
                }

                var itemHolder = (RecommendationResultViewHolder)holder;
                // A suggestion of any other kind leaves the card unfilled.
                switch (_items[position])
                {
                    case ShowSuggestion show:
                        itemHolder.Fill(show);
                        break;
                    case MovieSuggestion movie:
                        itemHolder.Fill(movie);
                        break;
                }
            }
            catch (Exception e)
            {
                ErrorManagementService.RecordExceptionForAnalytic(e, nameof(GenreResultsRecyclerAdapter), nameof(OnBindViewHolder));
            }
        }

        /// <summary>
        /// A detached card stops following its suggestion.
        /// </summary>
        public override void OnViewDetachedFromWindow(Java.Lang.Object holder)
        {
            if (holder is RecommendationResultViewHolder itemHolder)
            {
                itemHolder.Item = null;
            }

            base.OnViewDetachedFromWindow(holder);
        }

        private void OpenItem(int position)
        {
            // AdapterPosition is -1 (RecyclerView's NO_POSITION) when the holder is not bound to a
            // current position, so negative values are ignored.
            if (_items == null || position < 0 || position >= _items.Count)
            {
                return;
            }

            switch (_items[position])
            {
                case ShowSuggestion show:
                    // Shows and movies take different navigation arguments; missing info is passed
                    // as nulls.
                    ServiceLocatorMirovia.NavigationService.NavigateToShowPage(show.Id, show.ShowInfo?.Title, "", true, false, "", show.ShowInfo?.Overview, show.ShowInfo?.Year);
                    break;
                case MovieSuggestion movie:
                    ServiceLocatorMirovia.NavigationService.NavigateToMoviePage(movie.Id, movie.MovieInfo?.Title, movie.MovieInfo?.Overview, movie.MovieInfo?.Year, movie.MovieInfo?.Tagline, "");
                    break;
            }
        }

        private class FooterViewHolder : RecyclerView.ViewHolder
        {
            private readonly ITopGenreItemsDataSource _data;
            private readonly View _progressRing;
            private readonly TextView _loadMoreButton;
            private readonly TextView _footerText;

            public FooterViewHolder(View view, ITopGenreItemsDataSource data) : base(view)
            {
                _data = data;
                _progressRing = view.FindViewById<View>(Resource.Id.RecentFooter_ProgressBar);
                _loadMoreButton = view.FindViewById<TextView>(Resource.Id.RecentFooter_LoadButton);
                _loadMoreButton.Text = Translations.Global_LoadMoreButton_Text;
                _loadMoreButton.Clickable = true;
                // A tap requests the next page; any PropertyChanged the source raises afterwards
                // rebinds this footer through Update.
                _loadMoreButton.Click += (_, __) => _data?.LoadMoreItemsAsync().FireAndForgetSafeAsync();
                _footerText = view.FindViewById<TextView>(Resource.Id.RecentFooter_Text);
            }

            /// <summary>
            /// The load button also retries after an error; it is hidden while a page loads.
            /// </summary>
            public void Update()
            {
                if (_data == null)
                {
                    // Without a source, all three parts are hidden, leaving an empty footer row.
                    _progressRing.Visibility = _loadMoreButton.Visibility = _footerText.Visibility = ViewStates.Gone;
                    return;
                }

                _progressRing.Visibility = _data.IsLoading ? ViewStates.Visible : ViewStates.Gone;
                // Example: not loading, no more items and no error hides the button; the same
                // state with IsInError shows it beside the error text.
                _loadMoreButton.Visibility = !_data.IsLoading && (_data.HasMoreItems || _data.IsInError) ? ViewStates.Visible : ViewStates.Gone;
                _footerText.Visibility = !_data.IsLoading && _data.IsInError ? ViewStates.Visible : ViewStates.Gone;
                // The text is set even while hidden, so it is already current when an error shows
                // it.
                _footerText.Text = _data.ErrorMessage;
            }
        }
    }
}
