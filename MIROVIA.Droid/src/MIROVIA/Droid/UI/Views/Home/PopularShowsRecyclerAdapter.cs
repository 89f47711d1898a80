/*
 * The adapter turns the observable collection of suggestion groups into three parallel arrays,
 * which Flatten builds and replaces whole. DataChanged reruns Flatten on the main thread and tells
 * the RecyclerView to reload. GetItemViewType and OnCreateViewHolder choose the holder for each
 * row, and OnBindViewHolder fills it from the flattened object at that position.
 * GetPreviousHeaderFromPosition gives the header row of any position. Readers copy an array
 * reference into a local first, so the bounds check and the indexing use the same array.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using MIROVIA.Common;
using MIROVIA.Core.ViewModels.Home;
using MIROVIA.Domain.Enums;
using MIROVIA.Enumerables;
using MIROVIA.Helpers.IOC;

namespace MIROVIA.Droid.UI.Views.Home
{
    /// <summary>
    /// Shows the popular and trending show groups as one flat list, as PopularMoviesRecyclerAdapter
    /// does for movies: each row has a view type, a bound object and the position of its section
    /// header, at the same index in three parallel arrays.
    /// </summary>
    public class PopularShowsRecyclerAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// HomeView_Popular pins the rows of this type as sticky headers.
        /// </summary>
        internal const int ViewTypeHeader = 0;
        /// <summary>
        /// PopularSpanSizeLookup compares against this value to give a row a single column, so it
        /// must stay the view type of the suggestion cells.
        /// </summary>
        internal const int ViewTypeItem = 1;
        /// <summary>
        /// No case in OnCreateViewHolder names this value; it reaches the default branch, which
        /// builds the ad cell.
        /// </summary>
        private const int ViewTypeAds = 2;
        private const int ViewTypeCaroussel = 3;
        private const int ViewTypePadding = 4;
        private const int ViewTypeShowMoreButton = 5;
        private const int ViewTypeTopByGenre = 6;

        private readonly ObservableCollection<ObservableKeyedList<ShowSuggestionGroup, ShowSuggestion>> _allPopularShows;
        private readonly HomeViewModel _homeViewModel;

        /// <summary>
        /// For each row, the flattened index of the header row of its section.
        /// </summary>
        private int[] _previousSection = Array.Empty<int>();
        /// <summary>
        /// Header, top-by-genre and carousel rows hold the group key; suggestion and button rows
        /// hold the ShowSuggestion; ad and padding rows hold null.
        /// </summary>
        private object[] _itemsFlattened = Array.Empty<object>();
        private int[] _viewTypes = Array.Empty<int>();

        public PopularShowsRecyclerAdapter(ObservableCollection<ObservableKeyedList<ShowSuggestionGroup, ShowSuggestion>> allPopularShows, HomeViewModel homeViewModel)
        {
            _allPopularShows = allPopularShows;
            _homeViewModel = homeViewModel;
            Flatten();
        }

        /// <summary>
        /// Row layout per group: ad gives [Ads, Padding]; the top-by-genre entry gives [TopByGenre,
        /// Padding]; carousel gives [Header, Carousel, Padding]; otherwise [Header, items..., Padding].
        /// </summary>
        private void Flatten()
        {
            var types = new List<int>();
            var sections = new List<int>();
            var items = new List<object>();

            // Starts at 0, so an ad placed before any header points at row 0.
            var headerPosition = 0;
            // A copy, so a group added while the list is built does not break the loop.
            foreach (var group in _allPopularShows?.ToList() ?? new List<ObservableKeyedList<ShowSuggestionGroup, ShowSuggestion>>())
            {
                if (group.Key.IsAd)
                {
                    types.Add(ViewTypeAds);
                    // An ad does not move headerPosition, so it keeps the previous section.
                    // Example: a group with two suggestions, then an ad, then a carousel gives
                    // rows Header, Item, Item, Padding, Ads, Padding, Header, Carousel, Padding,
                    // with sections 0,0,0,0,0,0,6,6,6.
                    sections.Add(headerPosition);
                    items.Add(null);
                }
                else if (group.Key.IsTopByGenrePlaceholder)
                {
                    // types.Count is the index the next added row will get, which makes this row
                    // its own section header.
                    headerPosition = types.Count;
                    types.Add(ViewTypeTopByGenre);
                    sections.Add(headerPosition);
                    items.Add(group.Key);
                }
                else if (group.Key.ShouldBeDisplayedAsCarousel)
                {
                    headerPosition = types.Count;
                    types.Add(ViewTypeHeader);
                    sections.Add(headerPosition);
                    items.Add(group.Key);

                    types.Add(ViewTypeCaroussel);
                    sections.Add(headerPosition);
                    items.Add(group.Key);
                }
                else
                {
                    headerPosition = types.Count;
                    types.Add(ViewTypeHeader);
                    sections.Add(headerPosition);
                    items.Add(group.Key);

                    // A copy of the group's suggestions, taken as the loop starts.
                    foreach (var suggestion in group.ToList())
                    {
                        // A show-more entry gets its own view type, so OnCreateViewHolder builds a
                        // view-more button for it instead of a tappable suggestion.
                        types.Add(suggestion.IsShowMoreButton ? ViewTypeShowMoreButton : ViewTypeItem);
                        sections.Add(headerPosition);
                        items.Add(suggestion);
                    }
                }

                // Each group, whatever its kind, ends with a padding row in its own section.
                types.Add(ViewTypePadding);
                sections.Add(headerPosition);
                items.Add(null);
            }

            // Published together, so a bind never reads arrays of different lengths.
            _previousSection = sections.ToArray();
            _itemsFlattened = items.ToArray();
            _viewTypes = types.ToArray();
        }

        /// <summary>
        /// A group or a suggestion was added or removed: every row is rebuilt, on the main thread.
        /// </summary>
        internal void DataChanged()
        {
            // The rebuild and the notification run together on the main thread, so the
            // RecyclerView never reads new arrays before it has been told they changed.
            ServiceLocatorMirovia.MainThreadDispatcher.RequestMainThreadAction(() =>
            {
                Flatten();
                NotifyDataSetChanged();
            });
        }

        public override int ItemCount => _viewTypes.Length;

        public override int GetItemViewType(int position)
        {
            var viewTypes = _viewTypes;
            // An out-of-range position answers ViewTypeItem, which the span lookup sizes as one
            // column.
            return position >= 0 && position < viewTypes.Length ? viewTypes[position] : ViewTypeItem;
        }

        /// <summary>
        /// Positions past the end fall back to the last row's section, and to 0 on an empty list.
        /// </summary>
        internal int? GetPreviousHeaderFromPosition(int position)
        {
            var sections = _previousSection;
            if (position >= 0 && position < sections.Length)
                return sections[position];

            // Example: with nine rows ending in section 6, position 12 returns 6.
            return sections.Length > 0 ? sections[^1] : 0;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            try
            {
                var items = _itemsFlattened;
                // The bounds check uses the local copy, which stays the same array even if a
                // rebuild replaces the field.
                if (position < 0 || position >= items.Length)
                    return;

                if (holder is HorizontalRecyclerViewHolder horizontalRecyclerViewHolder)
                {
                    // Each bind gives the carousel a new MediaItemInfoRecyclerAdapter over the
                    // group's related list; a null list leaves the holder as it was.
                    if (items[position] is ShowSuggestionGroup carouselGroup && carouselGroup.RelatedList != null)
                        horizontalRecyclerViewHolder.Fill(new MediaItemInfoRecyclerAdapter(carouselGroup.RelatedList), carouselGroup);
                    return;
                }

                // Ad and padding cells show nothing from the row, so they are not filled.
                if (holder is not PopularMediaItemViewHolder popularMediaItemViewHolder
                    || popularMediaItemViewHolder.IsAd
                    || popularMediaItemViewHolder.IsPadding)
                    return;

                if (popularMediaItemViewHolder.IsHeader)
                {
                    // Top-by-genre rows also get a header holder, so their title is set here too.
                    if (items[position] is ShowSuggestionGroup group && popularMediaItemViewHolder.ShowTitle != null)
                        popularMediaItemViewHolder.ShowTitle.Text = group.Key;
                }
                else if (popularMediaItemViewHolder.IsViewMoreButton)
                {
                    // The row's suggestion is not read: the button always opens the show
                    // recommendations.
                    popularMediaItemViewHolder.FillViewMore(MediaItemType.Show);
                }
                else if (items[position] is ShowSuggestion suggestion)
                {
                    popularMediaItemViewHolder.Fill(suggestion);
                }
            }
            catch (Exception ex)
            {
                // The exception is recorded and not rethrown, so a failing row leaves its cell as
                // it was and the list keeps working.
                ErrorManagementService.RecordExceptionForAnalytic(ex, nameof(PopularShowsRecyclerAdapter), nameof(OnBindViewHolder));
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var inflater = LayoutInflater.From(parent.Context);
            switch (viewType)
            {
                case ViewTypeHeader:
                    return new PopularMediaItemViewHolder(inflater.Inflate(Resource.Layout.popular_media_item_header, parent, false), true);

                case ViewTypeTopByGenre:
                    // The entry shows its header; a tap opens the top shows of every genre.
                    var entryView = inflater.Inflate(Resource.Layout.popular_media_item_header, parent, false);
                    entryView.Clickable = true;
                    entryView.Click += (_, _) => ServiceLocatorMirovia.NavigationService.NavigateToTopGenrePage(string.Empty, MediaItemType.Show);
                    return new PopularMediaItemViewHolder(entryView, true);

                case ViewTypeCaroussel:
                    return new HorizontalRecyclerViewHolder(inflater.Inflate(Resource.Layout.popular_media_caroussel, parent, false));

                case ViewTypeShowMoreButton:
                    return new PopularMediaItemViewHolder(inflater.Inflate(Resource.Layout.popular_media_item_button, parent, false), false, isViewMore: true);

                case ViewTypeItem:
                    var itemView = inflater.Inflate(Resource.Layout.popular_media_item_main, parent, false);
                    // The click handlers capture this holder, and the holder is reused across
                    // binds, so a tap acts on whichever suggestion was filled last.
                    var popularMediaItemViewHolder = new PopularMediaItemViewHolder(itemView, false);
                    // Tap and long press both open the quick peek.
                    itemView.Clickable = true;
                    itemView.Click += (_, _) => popularMediaItemViewHolder.DisplayQuickPeek();
                    itemView.LongClickable = true;
                    itemView.LongClick += (_, _) => popularMediaItemViewHolder.DisplayQuickPeek();
                    return popularMediaItemViewHolder;

                case ViewTypePadding:
                    return new PopularMediaItemViewHolder(inflater.Inflate(Resource.Layout.popular_media_padding, parent, false), false, isPadding: true);

                default:
                    // Besides ViewTypeAds, any view type not listed above also gets an ad cell.
                    return new PopularMediaItemViewHolder(inflater.Inflate(Resource.Layout.popular_media_ad, parent, false), false, isAd: true);
            }
        }
    }
}
