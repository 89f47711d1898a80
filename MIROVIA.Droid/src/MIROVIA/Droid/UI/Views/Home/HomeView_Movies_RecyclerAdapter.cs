/*
 * Backs the home movie list. Flatten turns a dictionary of groups to movies into one array of
 * rows: each group gives a header, then its movies unless collapsed, then a padding row. Parallel
 * arrays hold each row's view type and the position of its group's header. Ids, view types, holder
 * creation and binding all read these arrays by position, so Flatten must run again before
 * NotifyDataSetChanged whenever groups or collapsed states change, as UpdateData and header taps
 * do. Recycled movie rows have their pending Picasso loads cancelled.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Square.Picasso;
using MIROVIA.Core.ViewModels.Home;
using MIROVIA.Core.ViewModels.MoviesLists;
using MIROVIA.Domain.Enums;

namespace MIROVIA.Droid.UI.Views.Home
{
    public class HomeView_Movies_RecyclerAdapter : RecyclerView.Adapter
    {
        private const int PaddingViewType = 2;

        internal const int ItemAsGridViewType = 3;

        internal const int GroupHeaderAsGridViewType = 5;
        /// <summary>
        /// Entry i is the position of the header of the group that row i belongs to.
        /// </summary>
        private int[] _previousSection;

        private int[] _viewTypesGrid;
        /// <summary>
        /// Item1 is the group (null for padding rows); Item2 is the movie (null for header rows).
        /// </summary>
        private Tuple<HomeMovieGroup, MovieInListViewModel>[] _data;

        internal Dictionary<HomeMovieGroup, ObservableCollection<MovieInListViewModel>>
            OriginalsMovies
        {
            get;
            private set;
        }

        public HomeView_Movies_RecyclerAdapter(Dictionary<HomeMovieGroup, ObservableCollection<MovieInListViewModel>>
            movies)
        {
            // Stable ids let RecyclerView match rows across a full refresh; GetItemId supplies
            // them.
            HasStableIds = true;
            OriginalsMovies = movies;
            Flatten(movies);
        }

        public override long GetItemId(int position)
        {
            if (_data is null || position >= _data.Length || position < 0)
                return base.GetItemId(position);

            var item = _data[position];

            // Header rows carry no movie, so their id counts down from long.MaxValue by the
            // group's MovieStartupPage value. For example, a value of 2 gives long.MaxValue - 2,
            // so headers of different pages get distinct ids.
            if (item?.Item2 is null)
            {
                if (item?.Item1 is not null)
                    return long.MaxValue - (int)item.Item1.MovieStartupPage;

                // Reached only by a row that has neither a group nor a movie.
                return long.MaxValue;
            }

            return item.Item2.MovieInfo.IdAsLong;
        }

        internal void UpdateData(Dictionary<HomeMovieGroup, ObservableCollection<MovieInListViewModel>> Movies)
        {
            OriginalsMovies = Movies;
            Flatten(Movies);
            NotifyDataSetChanged();
        }

        internal void Flatten(Dictionary<HomeMovieGroup, ObservableCollection<MovieInListViewModel>> casted)
        {
            if (casted is null)
            {
                _data = Array.Empty<Tuple<HomeMovieGroup, MovieInListViewModel>>();
                return;
            }

            // Each group takes one header row, its movies when expanded, and one padding row. For
            // example, an expanded group of 3 plus a collapsed group gives 5 + 2 = 7 rows.
            var sizeNeeded = casted.Sum(g =>
            {
                var res = 1; //header
                res += g.Key.IsCollapsed ? 0 : g.Value.Count;
                res = res + 1; // padding
                return res;
            });

            var newData = new Tuple<HomeMovieGroup, MovieInListViewModel>[sizeNeeded];
            var prev = new int[sizeNeeded];
            var types = new int[sizeNeeded];

            var posShift = 0;

            foreach (var g in casted)
            {
                var key = g.Key;
                newData[posShift] = new Tuple<HomeMovieGroup, MovieInListViewModel>(key, null);

                types[posShift] = GroupHeaderAsGridViewType;

                // Remembers the header position so each movie of this group, and the padding after
                // it, points back to it.
                var posShiftC = posShift;
                prev[posShift] = posShiftC;

                posShift++;

                if (!key.IsCollapsed)
                    foreach (var c in g.Value)
                    {
                        newData[posShift] = new(key, c);

                        prev[posShift] = posShiftC;

                        types[posShift] = ItemAsGridViewType;
                        posShift++;
                    }

                // The padding row has no group, so binding falls back to collectionAndWatchList
                // and MediaItemStatus.None for it.
                newData[posShift] = new(null, MovieInListViewModel.ForPadding());
                types[posShift] = PaddingViewType;

                prev[posShift] = posShiftC;
                posShift++;
            }

            // The three arrays are assigned one after another only after all of them are built, so
            // their lengths match.
            _previousSection = prev;
            _viewTypesGrid = types;
            _data = newData;
        }

        private Tuple<HomeMovieGroup, MovieInListViewModel> GetItemForPosition(int position)
        {
            if (_data is null || position >= _data.Length || position < 0)
                return default;

            return _data[position];
        }

        public override int ItemCount => _data?.Length ?? 0;

        public override int GetItemViewType(int position)
        {
            // Out-of-range positions report the movie item type.
            if (_viewTypesGrid is null || position >= _viewTypesGrid.Length || position < 0)
                return ItemAsGridViewType;

            return _viewTypesGrid[position];
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            switch (viewType)
            {
                case ItemAsGridViewType:
                    {
                        var i = LayoutInflater.From(parent.Context)?.Inflate(MIROVIA.Droid.Resource.Layout.Home_MovieListItem_Grid, parent, false);
                        return new MovieInListViewHolder(i, false, false);
                    }
                case PaddingViewType:
                    {
                        var i = LayoutInflater.From(parent.Context)?.Inflate(MIROVIA.Droid.Resource.Layout.MovieListItem_Grid_Padding, parent, false);
                        return new MovieInListViewHolder(i, false, true);
                    }

                // Any unknown view type falls through to the header layout.
                default:
                case GroupHeaderAsGridViewType:
                    {
                        var i = LayoutInflater.From(parent.Context)?.Inflate(Droid.Resource.Layout.Home_MovieList_Header, parent, false);
                        return new HomeMovieHeaderViewHolder(i);
                    }
            }
        }

        internal int GetPreviousHeaderFromPosition(int curPos)
        {
            // Positions of 0 or below map to 0, the first header. Callers must pass positions
            // below ItemCount.
            if (curPos <= 0)
                return 0;

            return _previousSection[curPos];
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var type = GetItemViewType(position);

            // Padding rows bind through the same movie holder as items.
            if (type == ItemAsGridViewType || type == PaddingViewType)
            {
                var casted = (MovieInListViewHolder)holder;
                var item = GetItemForPosition(position);
                if (item.Item2 is not null)
                {
                    // The group's list gives the date shown under the movie; the watchlist and
                    // collection group (None) shows the latest of the three dates.
                    var status = item.Item1?.MovieStartupPage ?? MovieStartupPage.collectionAndWatchList;
                    // The group's list decides which date is shown; ToRate reuses the watched
                    // date.
                    var domainStatus = status switch
                    {
                        MovieStartupPage.Watchlist => MediaItemStatus.Watchlist,
                        MovieStartupPage.Collected => MediaItemStatus.Collected,
                        MovieStartupPage.Watched => MediaItemStatus.Watched,
                        MovieStartupPage.ToRate => MediaItemStatus.Watched,
                        _ => MediaItemStatus.None,
                    };

                    casted.Fill(item.Item2, domainStatus, false);
                }
            }
            else
            {
                var casted = (HomeMovieHeaderViewHolder)holder;
                var item = GetItemForPosition(position);
                // Passing the adapter lets the header's tap call back into Flatten and refresh the
                // list.
                casted.Fill(item.Item1, this);
            }
        }

        public override void OnViewRecycled(Java.Lang.Object holder)
        {
            if (holder is MovieInListViewHolder item)
            {
                if (item.Image is not null)
                {
                    // Cancelling stops a pending load from landing in a view now reused for
                    // another movie; resource 0 clears the old picture.
                    Picasso.Get().CancelRequest(item.Image);

                    item.Image.SetImageResource(0);
                }
            }

            base.OnViewRecycled(holder);
        }
    }
}
