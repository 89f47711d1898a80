using System.Collections.Generic;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Square.Picasso;
using MIROVIA.Core.ViewModels.MoviesLists;
using MIROVIA.Domain.Enums;

namespace MIROVIA.Droid.UI.Views.MoviesLists
{
    /// <summary>
    /// One movie list of the movies screen: a header with the number of movies at position 0,
    /// then one row (or grid cell) per movie, so position p shows the movie at p - 1.
    /// </summary>
    public class MoviesList_RecyclerAdapter : RecyclerView.Adapter
    {
        internal const int HeaderViewType = 0;
        private const int ItemAsListViewType = 1;
        private const int ItemAsGridViewType = 2;

        private readonly MediaItemStatus _mediaItemStatus;
        private IList<MovieInListViewModel> _data;

        public MoviesList_RecyclerAdapter(IList<MovieInListViewModel> items, MediaItemStatus mediaItemStatus)
        {
            _data = items;
            _mediaItemStatus = mediaItemStatus;
        }

        /// <summary>
        /// Grid cells or list rows; the fragment sets it before it swaps the layout manager.
        /// </summary>
        public bool DisplayedAsGrid { get; set; }

        /// <summary>
        /// Set for the movies to rate: their subtitle is the date they were watched.
        /// </summary>
        public bool IsItemsToRate { get; set; }

        /// <summary>
        /// Replaces the whole list and rebinds every row.
        /// </summary>
        public void UpdateData(IList<MovieInListViewModel> items)
        {
            _data = items;
            NotifyDataSetChanged();
        }

        public override int ItemCount => 1 + (_data?.Count ?? 0);

        public override int GetItemViewType(int position)
        {
            if (position <= 0)
            {
                return HeaderViewType;
            }

            return DisplayedAsGrid ? ItemAsGridViewType : ItemAsListViewType;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            switch (viewType)
            {
                case HeaderViewType:
                    {
                        var view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.simple_textview, parent, false);
                        return new MovieInListViewHolder(view, isHeader: true);
                    }
                case ItemAsGridViewType:
                    {
                        var view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.Home_MovieListItem_Grid, parent, false);
                        return new MovieInListViewHolder(view);
                    }
                default:
                    {
                        var view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.MoviesList_ListItem, parent, false);
                        return new MovieInListViewHolder(view);
                    }
            }
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var movieHolder = (MovieInListViewHolder)holder;

            if (movieHolder.IsHeader)
            {
                movieHolder.FillHeader(_data?.Count ?? 0);
                return;
            }

            if (_data == null || position - 1 >= _data.Count)
            {
                return;
            }

            movieHolder.Fill(_data[position - 1], _mediaItemStatus, IsItemsToRate);
        }

        /// <summary>
        /// A recycled cell drops its pending poster load and its poster.
        /// </summary>
        public override void OnViewRecycled(Java.Lang.Object holder)
        {
            if (holder is MovieInListViewHolder movieHolder && movieHolder.Image != null)
            {
                Picasso.Get().CancelRequest(movieHolder.Image);
                movieHolder.Image.SetImageResource(0);
            }

            base.OnViewRecycled(holder);
        }
    }
}
