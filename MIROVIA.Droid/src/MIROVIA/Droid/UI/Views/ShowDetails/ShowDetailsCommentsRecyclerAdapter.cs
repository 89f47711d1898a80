/*
 * Shows a show's comments from an ICommentsDataSource in a RecyclerView, with one extra footer row
 * after the last comment. Rows are comments, ads or that footer, and each kind has its own layout.
 * Any change to the source's collection refreshes the whole list. The footer's position is
 * remembered when it is bound so the next refresh can report it as removed.
 */
using AndroidX.RecyclerView.Widget;
using System;
using Android.Views;
using MIROVIA.Core.ViewModels.ShowDetails;
using Square.Picasso;
using Android.Content.Res;
using Android.Util;

namespace MIROVIA.Droid.UI.Views.ShowDetails
{
    /// <summary>
    /// The footer sits at index _data.Count, so positions 0 to Count-1 map straight onto the data
    /// source.
    /// </summary>
    class ShowDetailsCommentsRecyclerAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// Static, so every instance shares it and the most recently constructed adapter sets its
        /// value.
        /// </summary>
        internal static int _borderSizeInPixel;
        private const int ViewTypeFooter = 1;
        private const int ViewTypeItem = 0;
        private const int ViewTypeAd = 2;
        
        private readonly ICommentsDataSource _data;

        public ShowDetailsCommentsRecyclerAdapter(ICommentsDataSource commentsDatasource)
        {
            Resources? r = Resources.System!;
            float dp = r!.DisplayMetrics!.Density;
            // Converts 18dp to whole pixels, rounding to nearest: density 3.0 gives 18*3+0.5 =
            // 54.5, truncated to 54.
            _borderSizeInPixel = (int)(18 * dp + 0.5f);
 

            // Stable ids are valid here because GetItemId returns each comment's own id and a
            // fixed -1 for the footer.
            HasStableIds = true;
            _data = commentsDatasource;

            commentsDatasource.CollectionChanged += CommentsDatasource_CollectionChanged;
        }

        int _lastFooterPosition;

        private void CommentsDatasource_CollectionChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Reports the last bound footer position as removed, then asks for a full rebind. Both
            // calls use the data source's new state.
            NotifyItemRemoved(_lastFooterPosition);
            NotifyDataSetChanged();
        }

        public override long GetItemId(int position)
        {
            // Position Count is the footer row, which has no data item, so it gets the fixed id
            // -1.
            if (position == _data.Count)
            {
                return -1;
            }
            else
            {
                return _data.GetItemAt(position).IdAsLong;
            }
        }

        public override int GetItemViewType(int position)
        {
            // The footer is checked first so GetItemAt is never called with index Count.
            if (position == _data.Count)
                return ViewTypeFooter;
            if (_data.GetItemAt(position).IsAd == false)
                return ViewTypeItem;

            return ViewTypeAd;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var vh  = (ShowDetailsCommentsViewHolder)holder;
            if (vh.IsFooter == false)
            {
                var item = _data.GetItemAt(position);
                if (item.IsAd == true)
                {
                    vh.AdControl!.Reload();
                }
                else
                {
                    vh.Fill(item, false);
                }
            }
            else
            {
                // Only footers record their position. The next collection change reads this value.
                _lastFooterPosition = position;
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            if (viewType == ViewTypeAd)
            {
                var adView = LayoutInflater.From(parent.Context)!.Inflate(Resource.Layout.show_detail_comment_ad, parent, false);
                return new ShowDetailsCommentsViewHolder(adView, false, _data, isAd: true);
            }
            
            
            // Any view type other than ad or footer gets the normal comment layout.
            int layoutId = viewType ==  ViewTypeFooter ? Resource.Layout.show_detail_comments_item_load_more : Resource.Layout.show_detail_comment;
            return new ShowDetailsCommentsViewHolder(LayoutInflater.From(parent.Context)!.Inflate(layoutId, parent, false), viewType == ViewTypeFooter, _data, false);            
        }

        /// <summary>
        /// One more than the data count for the trailing footer. An empty source still gives one
        /// row.
        /// </summary>
        public override int ItemCount => _data.Count + 1;
    }
}
