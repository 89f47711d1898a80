/*
 * Binds an ObservableCollection of UserListItemViewModel to a RecyclerView as list rows, grid
 * cells or ad rows. GetItemViewType picks a type for each item, OnCreateViewHolder inflates the
 * matching layout, and OnBindViewHolder either reloads the ad control or calls Fill on the holder.
 * Each holder keeps a subscription to its item's ImageUrlManager, so a later FinalImageUrl change
 * reloads the poster through Picasso. The holder replaces that subscription whenever Item is
 * reassigned. A click opens a show or movie page. A long press opens a removal menu, only on lists
 * whose IsLikedList is false.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using AndroidX.RecyclerView.Widget;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using MIROVIA.Core.Common;
using MIROVIA.Core.ViewModels.ListContent;
using MIROVIA.Droid.UI.Infra;
using MIROVIA.Core.ViewModels;
using MIROVIA.DataAccess;
using MIROVIA.Helpers.IOC;
using Android.Widget;
using Android.Content.Res;
using MIROVIA.Common;
using AndroidX.Lifecycle;
using MIROVIA.i18n;
using Plugin.CurrentActivity;
using RoundedRectangleTransformation = com.lorvavex.mirovia.Helpers.RoundedRectangleTransformation;
using Square.Picasso;
using MIROVIA.Domain.Enums;
using MIROVIA.Helpers;
using MIROVIA.Domain;
using MIROVIA.Helpers.WeakSubscription;

namespace MIROVIA.Droid.UI.Views.ListContent
{
    class ListContentRecyclerAdapter : RecyclerView.Adapter
    {
        const int ItemAsListViewType = 0;
        const int ItemAsGridViewType = 1;
        /// <summary>
        /// AdType is internal so ListContentViewSpanSizeLookup can give ad items the full row
        /// width.
        /// </summary>
        internal const int AdType = 2;

        /// <summary>
        /// UpdateData replaces this collection outright, and ItemCount treats null as zero items.
        /// </summary>
        ObservableCollection<UserListItemViewModel> _data;

        internal bool DisplayedAsGrid { get; set; }

        public ListContentRecyclerAdapter(ObservableCollection<UserListItemViewModel> items, bool displayedAsGrid)
        {
            _data = items;
            DisplayedAsGrid = displayedAsGrid;
        }

        public void UpdateData(ObservableCollection<UserListItemViewModel> items)
        {
            _data = items;
            // The whole list is rebound; no per-item change notifications are sent.
            NotifyDataSetChanged();
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var itemHolder = (ListContentItemViewHolder)holder;
            // Ad holders ignore the data item at this position and only reload their ad control.
            if (itemHolder.IsAd)
            {
                itemHolder.AdControl.Reload();
                return;
            }

            var serie = _data[position];
            itemHolder.Fill(serie);
        }

        public override int GetItemViewType(int position)
        {
            var item = _data[position];
            // Example: a non-ad item gives 1 when DisplayedAsGrid is true and 0 when false, so
            // holders from one mode are not recycled into the other; any ad gives 2 in both modes.
            return item.IsAd ? AdType : (DisplayedAsGrid ? ItemAsGridViewType : ItemAsListViewType);
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            if (viewType == ItemAsGridViewType || viewType == ItemAsListViewType)
            {
                // The layout is chosen from DisplayedAsGrid rather than from viewType, though
                // GetItemViewType derives both from the same flag.
                var itemLayout = LayoutInflater.From(parent.Context).Inflate(DisplayedAsGrid ? Resource.Layout.list_content_grid_row : Resource.Layout.list_content_row, parent, false);
                itemLayout.Clickable = true;
                var viewHolder = new ListContentItemViewHolder(itemLayout, DisplayedAsGrid);

                // The lambda captures this holder, so a click uses whatever Item the holder is
                // bound to at that moment.
                itemLayout.Click += (_, __) => viewHolder.ItemClicked();

                return viewHolder;
            }

            // Every other view type, which means AdType, inflates the ad layout and passes isAd so
            // the holder takes the root view as its AdControl.
            var layoutForAd = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.list_content_row_ad, parent, false);
            return new ListContentItemViewHolder(layoutForAd, DisplayedAsGrid, true);
        }

        public override int ItemCount => _data?.Count ?? 0;

        public class ListContentItemViewHolder : RecyclerView.ViewHolder
        {
            readonly bool _gridMode;

            UserListItemViewModel _item;
            /// <summary>
            /// Kept so the previous item's subscription can be disposed when a recycled holder is
            /// rebound.
            /// </summary>
            NotifyPropertyChangedEventSubscription _inpcSubscription;

            public ImageView ShowImage { get; }

            public TextView SubTitle { get; }

            public TextView Title { get; }

            public bool IsAd { get; }

            public AdControl AdControl { get; }

            public UserListItemViewModel Item
            {
                get
                {
                    return _item;
                }
                set
                {
                    // Disposing first stops image updates for the previous item from reaching this
                    // recycled holder.
                    _inpcSubscription?.Dispose();
                    _inpcSubscription = null;
                    _item = value;
                    if (value is not null)
                    {
                        _inpcSubscription?.Dispose();
                        // The handler reloads the poster when the new item's ImageUrlManager
                        // raises PropertyChanged.
                        _inpcSubscription = value.ImageUrlManager.WeakSubscribe(WeakSubscribePropertyChanged);
                    }
                }
            }

            internal void Fill(UserListItemViewModel item)
            {
                // Setting Item first moves the image-change subscription to the new item before
                // anything is drawn.
                Item = item;

                switch (item.Data.UserListItemType)
                {
                    case UserListItemType.Show:
                        Title.Text = item.Data.Title;
                        // Example: Year 2019 with status text S gives "2019 - S". When
                        // HowMuchAiredEpisodes is non-empty, " - " plus that text is appended.
                        var subText = (item.Data.Year.HasValue ? item.Data.Year.Value + " - " : string.Empty) + item.ShowInfoStatus;
                        if (!string.IsNullOrEmpty(item.HowMuchAiredEpisodes))
                        {
                            subText += " - " + item.HowMuchAiredEpisodes;
                        }
                        SubTitle.Text = subText;
                        // Cancels any pending load into this recycled ImageView before the new
                        // request below.
                        Picasso.Get().CancelRequest(ShowImage);
                        break;
                    case UserListItemType.Movie:
                        Title.Text = item.Data.Title;
                        var movieSubText = item.Data.Year.HasValue ? item.Data.Year.Value.ToString() : string.Empty;
                        // Each part gets a " - " separator only when text already precedes it;
                        // e.g. no year, a status and Runtime 95 give the converted status, then "
                        // - ", then 95 minutes in short form.
                        if (!string.IsNullOrWhiteSpace(item.Data.Status))
                        {
                            if (!string.IsNullOrWhiteSpace(movieSubText))
                            {
                                movieSubText += " - ";
                            }
                            movieSubText += StringHelpers.ConvertShowStatus(item.Data.Status);
                        }

                        if (item.Data.Runtime > 0)
                        {
                            if (!string.IsNullOrWhiteSpace(movieSubText))
                            {
                                movieSubText += " - ";
                            }

                            movieSubText += TimeSpan.FromMinutes(item.Data.Runtime).ToSmallHumanReadableTimeSpanString();
                        }

                        SubTitle.Text = movieSubText;
                        Picasso.Get().CancelRequest(ShowImage);
                        break;
                }

                // This runs for every item type. A type other than Show or Movie leaves the
                // previous Title and SubTitle text in place but still loads its image.
                var requestCreator = Picasso.Get()
                       .Load(item.ImageUrlManager.FinalImageUrl)
                       .Placeholder(ThemeHelper.BackgroundPlaceHolder)
                       .Transform(new RoundedRectangleTransformation(4))
                       .Fit();
                // CenterInside is added only in grid mode, after Fit.
                if (_gridMode)
                {
                    requestCreator.CenterInside();
                }
                requestCreator.Into(ShowImage);
            }

            void WeakSubscribePropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                // Checks against the item bound now, since a recycled holder may already show a
                // different item.
                var serie = Item;

                if (serie == null)
                {
                    return;
                }

                var imageUrlManager = (ImageUrlManager)sender;

                // Ignores changes to other properties, and events from a manager whose TvDbShowId
                // differs from the bound item's.
                if (!e.PropertyName.Equals(nameof(MIROVIA.Common.ImageUrlManager.FinalImageUrl)) || serie.ImageUrlManager.TvDbShowId != imageUrlManager.TvDbShowId)
                {
                    return;
                }

                try
                {
                    var requestCreator = Picasso.Get()
                     .Load(imageUrlManager.FinalImageUrl)
                     .Placeholder(ThemeHelper.BackgroundPlaceHolder)
                     .Transform(new RoundedRectangleTransformation(4))
                     .Fit();
                    if (_gridMode)
                    {
                        requestCreator.CenterInside();
                    }

                    requestCreator.Into(ShowImage);

                }
                catch (ObjectDisposedException ex)
                {
                    // A disposed object at this point is only logged, and the poster is left as it
                    // was.
                    ex.WriteLineIfDebuggerAttached();
                }
            }
            public ListContentItemViewHolder(View view, bool gridMode, bool isAd = false) : base(view)
            {
                _gridMode = gridMode;
                this.IsAd = isAd;

                // Ad holders use the whole view as AdControl and look up no text or image views,
                // so Title, SubTitle and ShowImage stay null for them.
                if (isAd)
                {
                    this.AdControl = view as AdControl;
                    return;
                }

                // Grid and list layouts use different ids for title and subtitle but the same
                // image id.
                if (gridMode)
                {
                    Title = view.FindViewById<TextView>(Resource.Id.list_content_row_title_details);
                    SubTitle = view.FindViewById<TextView>(Resource.Id.list_content_row_subTitle_details);
                    ShowImage = view.FindViewById<ImageView>(Resource.Id.show_row_image);
                }
                else
                {
                    Title = view.FindViewById<TextView>(Resource.Id.list_content_row_title);
                    SubTitle = view.FindViewById<TextView>(Resource.Id.list_content_row_subTitle);
                    ShowImage = view.FindViewById<ImageView>(Resource.Id.show_row_image);
                }

                view.LongClickable = true;
                // The long press is wired here; the normal click is wired by the adapter when it
                // creates the holder.
                view.LongClick += (_, __) => LongClick();
            }

            void LongClick()
            {
                ServiceLocatorMirovia.AnalyticsService.SendAction("action", "open context menu");

                var userList = Item?.ParentViewModel?.UserListViewModel;
                // The menu appears only for lists whose IsLikedList is false (the user's own). It is
                // anchored on the title view.
                if (userList is null || userList.UserList?.IsLikedList != false)
                {
                    return;
                }
                var menu = new PopupMenu(Title.Context, Title);

                menu.Inflate(Resource.Menu.popup_menu_context_userlist);

                // Of the listed entries, only the remove entry is kept, with a title that depends
                // on the list kind; the mark-as-seen and episode-loading entries are hidden.
                var item = menu.Menu.FindItem(Resource.Id.remove_from_list);

                menu.Menu.FindItem(Resource.Id.popup_menu_mark_as_seen)?.SetVisible(false);
                menu.Menu.FindItem(Resource.Id.popup_menu_mark_as_seen_all)?.SetVisible(false);

                // A list flagged as a recommendation gets the recommendation wording even if it is
                // also a watchlist.
                if (userList.IsRecommendation)
                {
                    item?.SetTitle(Translations.MediaItem_DoNotRecommendThisAnymore.ToLowerInvariant().Capitalize());
                }
                else if (userList.IsWatchlist)
                {
                    item?.SetTitle(Translations.MovieDetails_Menu_RemoveFromWatchlist.ToLowerInvariant().Capitalize());
                }
                else
                {
                    item?.SetTitle(Translations.Global_Delete_Text.ToLowerInvariant().Capitalize());
                }

                menu.Menu.FindItem(Resource.Id.popup_menu_load_next_episodes)?.SetVisible(false);
                menu.Menu.FindItem(Resource.Id.popup_menu_load_previous_episodes)?.SetVisible(false);
                menu.Show();
                // Each long press builds a new PopupMenu, so this handler is attached once per
                // menu.
                menu.MenuItemClick += Menu_MenuItemClick;
            }

            void Menu_MenuItemClick(object sender, PopupMenu.MenuItemClickEventArgs e)
            {
                switch (e.Item.ItemId)
                {
                    case Resource.Id.remove_from_list:
                        Item?.ParentViewModel.RemoveItemFromListAsync(Item);
                        break;
                }
            }

            public void ItemClicked()
            {
                var serie = Item?.Data;
                if (serie is null)
                {
                    return;
                }

                // Any type other than Show opens a movie page.
                if (serie.UserListItemType == UserListItemType.Show)
                {
                    ServiceLocatorMirovia.NavigationService.NavigateToShowPage(serie.ShowId, serie.Title, string.Empty, displayShowInfo: true, isRecommendations: false, posterUrl: string.Empty, serie.Overview, serie.Year);
                    return;
                }

                ServiceLocatorMirovia.NavigationService.NavigateToMoviePage(
                    serie.ShowId,
                    serie.Title,
                    serie.Overview,
                    serie.Year,
                    string.Empty,
                    string.Empty,
                    false);
            }
        }
    }
}
