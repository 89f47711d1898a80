/*
 * Lists show status changes in a RecyclerView, one view holder per change, with a single row type.
 * Binding fills the title, label and image, and subscribes weakly to the item's ImageUrlManager.
 * If that manager later publishes a FinalImageUrl, the image is reloaded without a rebind. Tapping
 * a row goes to the show's page by its TMDB id. UpdateData swaps the backing list and rebinds
 * every row.
 */
using Android.Views;
using AndroidX.RecyclerView.Widget;
using System.Collections.Generic;
using System;
using MIROVIA.Core.ViewModels.ShowStatusChanges;
using MIROVIA.Common;
using Android.Widget;
using Square.Picasso;
using MIROVIA.Helpers.WeakSubscription;
using MIROVIA.Droid.UI.Infra;
using MIROVIA.Helpers.IOC;
using R = global::Android.Resource;
using MIROVIA.Core.Common;

namespace MIROVIA.Droid.UI.Views.ShowStatusChanges
{
    class ShowStatusChangesRecyclerAdapter : RecyclerView.Adapter
    {
        public ShowStatusChangesRecyclerAdapter(IList<ShowStatusChangeItemViewModel> items)
        {
            _data = items;
        }

        /// <summary>
        /// Replaces the list reference and asks the RecyclerView to rebind everything. No
        /// item-level diff is done.
        /// </summary>
        public void UpdateData(IList<ShowStatusChangeItemViewModel> items)
        {
            _data = items;
            NotifyDataSetChanged();
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var viewHolder  = (ShowStatusChangesItemViewHolder)holder;
            var item = _data[position];

            viewHolder.Fill(item);
        }

        private const int ItemAsListViewType = 0;
        private IList<ShowStatusChangeItemViewModel> _data;

        public override int GetItemViewType(int position)
        {
            return ItemAsListViewType;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView =LayoutInflater.From(parent.Context).Inflate(Resource.Layout.show_status_changes_item_30, parent, false);
            // The click handler reads the holder's current Item when the tap happens. A recycled
            // view therefore opens whichever show it shows at that moment.
            itemView.Clickable = true;
            var item = new ShowStatusChangesItemViewHolder(itemView);
            itemView.Click += (_, __) => item.ItemClicked();
 

            return item;
        }

        /// <summary>
        /// A null list counts as zero rows instead of throwing.
        /// </summary>
        public override int ItemCount => _data?.Count ?? 0;

        public class ShowStatusChangesItemViewHolder : RecyclerView.ViewHolder
        {
            public ShowStatusChangesItemViewHolder(View view): base(view)
            {
                Title = view.FindViewById<TextView>(Resource.Id.Title);
                SubTitle = view.FindViewById<TextView>(Resource.Id.SubTitle);
                ShowImage = view.FindViewById<ImageView>(Resource.Id.show_image);

            }

            /// <summary>
            /// Setting Item first drops the subscription to the previous item's ImageUrlManager. A
            /// recycled holder then stops reacting to image updates meant for its old item. Setting
            /// null leaves no subscription.
            /// </summary>
            public ShowStatusChangeItemViewModel? Item
            {
                get => _item;
                set
                {
                    _inpcSubscription?.Dispose();
                    _inpcSubscription = null;
                    _item = value;
                    if (value != null)
                    {
                        _inpcSubscription?.Dispose();
                        _inpcSubscription = value.ImageUrlManager.WeakSubscribe(WeakSubscribePropertyChanged);
                    }
                }
            }

            public ImageView ShowImage { get; }
            public TextView SubTitle { get; }
            public TextView Title { get; }

            internal void Fill(ShowStatusChangeItemViewModel item)
            {
                Item = item;
                // The title shows the show title and its formatted update date, joined by " - ".
                Title.Text = item.Data!.Title + " - " + DateFormatHelper.GetFormattedValueForDate(item.Data.UpdatedAt);
                SubTitle.Text = item.Label;
    
                
                // Cancels any pending load for this ImageView from an earlier binding. Without it,
                // a slow old request could finish after the new one and show the wrong image.
                Picasso.Get().CancelRequest(ShowImage);
         
                // Loads whatever URL the manager has now. A later URL comes through
                // WeakSubscribePropertyChanged.
                Picasso.Get().Load(item.ImageUrlManager.FinalImageUrl)
                    .Placeholder(ThemeHelper.BackgroundPlaceHolder)
                    .Transform(new com.lorvavex.mirovia.Helpers.RoundedRectangleTransformation(4))
                    .Fit()
                    .Into(ShowImage);
                
            }

            public void ItemClicked()
            {
                var data = Item?.Data;
                // Nothing happens if the holder has no item or the item has no data.
                if (data is null)
                {
                    return;
                }
                
                ServiceLocatorMirovia
                    .NavigationService
                    .NavigateToShowPageUsingTmdbId(data.TmdbId, data.Title, true);
            }

            private MIROVIA.Helpers.WeakSubscription.NotifyPropertyChangedEventSubscription? _inpcSubscription;
            private ShowStatusChangeItemViewModel? _item;

            private void WeakSubscribePropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
            {
                // Reached from the weak subscription to the current item's ImageUrlManager.
                var vm = Item;
                if (vm == null)
                {
                    return;
                }

                var manager = (ImageUrlManager)sender;

                // Reacts only to FinalImageUrl changes, and only when the sender's TvDbShowId
                // matches the bound item's manager. Events from any other manager are ignored.
                if (e.PropertyName!.Equals("FinalImageUrl")
                    && vm.ImageUrlManager.TvDbShowId == manager.TvDbShowId)
                {
                    try
                    {
                        Picasso.Get().Load(manager.FinalImageUrl)
                            .Placeholder(ThemeHelper.BackgroundPlaceHolder)
                            .Transform(new com.lorvavex.mirovia.Helpers.RoundedRectangleTransformation(4))
                            .Fit()
                            .Into(ShowImage);
                    }
                    catch (ObjectDisposedException ex)
                    {
                        ex.WriteLineIfDebuggerAttached();
                    }
                }
            }
        }
    }
}
