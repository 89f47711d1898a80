/*
 * Turns a list of keyed movie suggestion groups into three parallel arrays that drive a
 * RecyclerView: a view type, the index of the section's header row, and the object to bind, each
 * indexed by row position. Flatten builds all three at once, and RemoveSuggestion and Refill
 * replace them while keeping them the same length. OnCreateViewHolder inflates a layout for each
 * view type, and OnBindViewHolder reads the object at the same position and casts it to the type
 * that view type implies. A group becomes either an ad row plus padding, a header plus carousel
 * plus padding, or a header, one row per suggestion and a closing padding row.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using AndroidX.RecyclerView.Widget;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.Content;
using MIROVIA.Core;
using MIROVIA.Core.Infra;
using MIROVIA.Core.ViewModels.MovieDetails;
using MIROVIA.Core.ViewModels.MoviesLists;
using MIROVIA.Droid.UI.Views.Settings;
using MIROVIA.Enumerables;
using static MIROVIA.Droid.UI.Views.Home.PopularMediaItemViewHolder;
using Object = Java.Lang.Object;
using String = Java.Lang.String;
using MIROVIA.Domain.Enums;

namespace MIROVIA.Droid.UI.Views.Home
{
    public class PopularMoviesRecyclerAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// View type codes stored in _viewTypes, returned by GetItemViewType and switched on in
        /// OnCreateViewHolder; the item and show-more codes are visible elsewhere in the assembly.
        /// </summary>
        private const int ViewTypeHeader = 0;
        internal const int ViewTypeItem = 1;
        private const int ViewTypeAds = 2;
        private const int ViewTypeCaroussel = 3;
        private const int ViewTypePadding = 4;
        internal const int ViewTypeShowMoreButton = 5;

        /// <summary>
        /// For each row, the position of the header row of its section; ad rows reuse the last
        /// header seen, or 0 when no header precedes them.
        /// </summary>
        private int[] _previousSection;
        /// <summary>
        /// Object bound at each row: the group key for headers, carousels and plain padding rows,
        /// the suggestion for item and show-more rows, and null for ad rows and carousel padding.
        /// </summary>
        private object[] _itemsFlattened;
        /// <summary>
        /// View type for each row; its length is the ItemCount.
        /// </summary>
        private int[] _viewTypes;
        /// <summary>
        /// Null or empty input leaves all three arrays null, so ItemCount reports 0 until Refill
        /// supplies data.
        /// </summary>
        public PopularMoviesRecyclerAdapter(ObservableCollection<ObservableKeyedList<MovieSuggestionGroup, MovieSuggestion>> populars)
        {
            if (populars is null || !populars.Any())
            {
                return;
            }

            Flatten(populars);
        }

        /// <summary>
        /// Example: groups [plain with 2 suggestions, ad, carousel] give types [H, I, I, P, A, P,
        /// H, C, P] and sections [0, 0, 0, 0, 0, 0, 6, 6, 6].
        /// </summary>
        private void Flatten(ObservableCollection<ObservableKeyedList<MovieSuggestionGroup, MovieSuggestion>> populars)
        {
            List<int> trueTypes = new(); 
            List<int> sections = new();
            List<object> itemsFlattened = new();

            // Kept across loop iterations so an ad group is attached to the header of the group
            // before it.
            var headerSectionPosition = 0;
            for (var keyPos = 0; keyPos < populars.Count; keyPos++)
            {
                var group = populars[keyPos];
                if(group.Key.IsAd)
                {
                    trueTypes.Add(ViewTypeAds);
                    sections.Add(headerSectionPosition);
                    itemsFlattened.Add(null);
                    trueTypes.Add(ViewTypePadding);
                    sections.Add(headerSectionPosition);
                    itemsFlattened.Add(null);
                }
                else if (group.Key.ShouldBeDisplayedAsCarousel)
                {
                    // The header's index is the row count before it is added, which is its own
                    // position in the final arrays.
                    headerSectionPosition = trueTypes.Count;
                    trueTypes.Add(ViewTypeHeader);
                    trueTypes.Add(ViewTypeCaroussel);
                    trueTypes.Add(ViewTypePadding);

                    sections.Add(headerSectionPosition);
                    sections.Add(headerSectionPosition);
                    sections.Add(headerSectionPosition);

                    itemsFlattened.Add(group.Key);
                    itemsFlattened.Add(group.Key);
                    itemsFlattened.Add(null);
                }
                else
                {
                    headerSectionPosition = trueTypes.Count;
                    trueTypes.Add(ViewTypeHeader);
                    sections.Add(headerSectionPosition);
                    itemsFlattened.Add(group.Key);

                    foreach (var item in group)
                    {
                        // Show-more rows still store the suggestion, although binding them does
                        // not read it.
                        trueTypes.Add(item.IsShowMoreButton ? ViewTypeShowMoreButton : ViewTypeItem);
                        itemsFlattened.Add(item);
                        sections.Add(headerSectionPosition);
                    }
                    trueTypes.Add(ViewTypePadding);
                    sections.Add(headerSectionPosition);
                    itemsFlattened.Add(group.Key);
                }
            }

            // The old arrays are replaced whole, so nothing from an earlier flatten survives.
            _previousSection = sections.ToArray();
            _itemsFlattened = itemsFlattened.ToArray();
            _viewTypes = trueTypes.ToArray();
        }

        /// <summary>
        /// Only rows holding a MovieSuggestion can match, so header, ad, carousel and padding rows
        /// are never removed; with no match the arrays stay unchanged.
        /// </summary>
        internal void RemoveSuggestion(string movieId)
        {
            for (int i = 0; i < _itemsFlattened.Length; i++)
            {
                var suggestion = _itemsFlattened[i] as MovieSuggestion;
                if (suggestion is null || suggestion.Id != movieId)
                {
                    continue;
                }

                // The RecyclerView is notified before the arrays shrink. Header indexes after i
                // are shifted down by one so they still point at their header rows.
                NotifyItemRemoved(i);

                var sectionsList = _previousSection.ToList();
                sectionsList.RemoveAt(i);
                // Example: removing row 2 when a later header sits at 4 turns that header's
                // entries from 4 into 3, matching its new position.
                _previousSection = sectionsList.Select(s => s > i ? s - 1 : s).ToArray();

                var itemsFlattenedList = _itemsFlattened.ToList();
                itemsFlattenedList.RemoveAt(i);
                _itemsFlattened = itemsFlattenedList.ToArray();

                var viewTypesList = _viewTypes.ToList();
                viewTypesList.RemoveAt(i);
                _viewTypes = viewTypesList.ToArray();

                // Stops after the first match, so a duplicated id removes only its first row.
                break;
            }


        }

        /// <summary>
        /// Rebuilds every array and refreshes the whole list, without per-row change notifications.
        /// </summary>
        internal void Refill(ObservableCollection<ObservableKeyedList<MovieSuggestionGroup, MovieSuggestion>> popularMovies)
        {
            Flatten(popularMovies);
            NotifyDataSetChanged();
        }

        /// <summary>
        /// Null arrays, left by an empty constructor input, count as zero rows.
        /// </summary>
        public override int ItemCount => _viewTypes?.Length ?? 0;

        /// <summary>
        /// Only NullReferenceException is caught and written out; a failed cast or any other
        /// exception still propagates.
        /// </summary>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            try
            {
                if(holder is PopularMediaItemViewHolder popularMediaItemViewHolder)
                {
                    if (_itemsFlattened == null)
                    {
                        return;
                    }
                    if (popularMediaItemViewHolder.IsAd)
                    {
                        return;
                    }
                    if (popularMediaItemViewHolder.IsPadding)
                    {
                        return;
                    }

                    // A header row holds the group key, whose own Key string becomes the section
                    // title.
                    if (popularMediaItemViewHolder.IsHeader)
                    {
                        // The title is only set when the holder has a title view whose current
                        // text is non-null and the position is inside the array.
                        if (popularMediaItemViewHolder.ShowTitle?.Text != null
                            && _itemsFlattened != null && _itemsFlattened.Length > position)
                        {
                            popularMediaItemViewHolder.ShowTitle.Text = ((MovieSuggestionGroup)_itemsFlattened[position]).Key;
                        }
                    } 
                    else if (popularMediaItemViewHolder.IsViewMoreButton)
                    {
                        // Every show-more button opens the movie recommendations, whatever
                        // section it belongs to.
                        popularMediaItemViewHolder.FillViewMore(MediaItemType.Movie);
                    }
                    else if (popularMediaItemViewHolder is not null)
                    {
                        // Positions beyond the array are skipped rather than bound.
                        if (_itemsFlattened.Length > position)
                        {
                            popularMediaItemViewHolder.Fill((MovieSuggestion)_itemsFlattened[position]);
                        }
                    }
                } 
                else if(holder is HorizontalRecyclerViewHolder horizontalRecyclerViewHolder && holder is not null 
                        && _itemsFlattened != null && _itemsFlattened.Length > position)
                {
                    var movieGroup = (MovieSuggestionGroup)_itemsFlattened[position];
                    if (movieGroup?.RelatedList is not null)
                    {
                        horizontalRecyclerViewHolder.Fill(new MediaItemInfoRecyclerAdapter(movieGroup.RelatedList), movieGroup);
                    }
                }
            }
            catch(NullReferenceException ex)
            {
                ex.WriteLineIfDebuggerAttached();
            }
        }

        /// <summary>
        /// Past the end it falls back to the last row's header, and with no rows to 0; with the
        /// example sections, position 5 gives 0 and position 20 gives 6.
        /// </summary>
        internal int GetPreviousHeaderFromPosition(int curPos)
        {
            if (_previousSection.Length > curPos)
            {
                return _previousSection[curPos];
            }

            return _previousSection.Length > 0 ? _previousSection[^1] : 0;
        }

        /// <summary>
        /// Positions beyond the array are treated as ordinary items.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            if (_viewTypes.Length > position)
            {
                return _viewTypes[position];
            }

            return ViewTypeItem;
        }

        /// <summary>
        /// The final branch handles ViewTypeAds and any unrecognized code.
        /// </summary>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            if (viewType == ViewTypeHeader)
            {
                var popularHeaderView = LayoutInflater.From(parent.Context)?.Inflate(Resource.Layout.popular_media_item_header, parent, false);
                return new PopularMediaItemViewHolder(popularHeaderView, true);
            }
            else if(viewType == ViewTypeCaroussel)
            {
                var popularHeaderView = LayoutInflater.From(parent.Context)?.Inflate(Resource.Layout.popular_media_caroussel, parent, false);
                return new HorizontalRecyclerViewHolder(popularHeaderView);
            }
            else if(viewType == ViewTypeShowMoreButton)
            {
                var popularHeaderView = LayoutInflater.From(parent.Context)?.Inflate(Resource.Layout.popular_media_item_button, parent, false);
                return new PopularMediaItemViewHolder(popularHeaderView, false, isViewMore: true);
            }
            else if (viewType == ViewTypeItem)
            {
                var popularHeaderView = LayoutInflater.From(parent.Context)?.Inflate(Resource.Layout.popular_media_item_main, parent, false);
                // The click handlers capture the holder rather than a position, so after recycling
                // they act on whatever suggestion was last bound to it.
                PopularMediaItemViewHolder popularMediaItemViewHolder = new(popularHeaderView, false);
                // Tap and long press both open the same quick peek; handlers are attached once,
                // when the holder is created.
                popularHeaderView.Clickable = true;
                popularHeaderView.Click += (_,_) =>
                {
                    popularMediaItemViewHolder.DisplayQuickPeek();
                };
                popularHeaderView.LongClickable = true;
                popularHeaderView.LongClick += (_, _) => 
                {
                    popularMediaItemViewHolder.DisplayQuickPeek();
                };

                return popularMediaItemViewHolder;
            }
            else if (viewType == ViewTypePadding)
            {
                var popularHeaderView = LayoutInflater.From(parent.Context)?.Inflate(Resource.Layout.popular_media_padding, parent, false);
                var padding = new PopularMediaItemViewHolder(popularHeaderView, false, isPadding: true);
                return padding;
            }
            else
            {
                var popularHeaderView = LayoutInflater.From(parent.Context)?.Inflate(Resource.Layout.popular_media_ad, parent, false);
                var ad = new PopularMediaItemViewHolder(popularHeaderView, false, isAd: true);
                return ad;
            }
        }
    }
}
