#if __ANDROID__
using System.ComponentModel;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Square.Picasso;
using MIROVIA.Common;
using MIROVIA.Core.ViewModels.UserLists;
using MIROVIA.Helpers.IOC;
using MIROVIA.Helpers.WeakSubscription;
using MIROVIA.i18n;
using MIROVIA.MVVM;

namespace MIROVIA.Droid.UI.Views.UserLists
{
    /// <summary>
    /// Generic <see cref="RecyclerView.ViewHolder"/> (header, ad or standard data cell)
    /// </summary>
    public class UserListViewHolder : RecyclerView.ViewHolder
    {
        /// <summary>
        /// Gets or sets the four image views
        /// </summary>
        public ImageView[] Images { get; set; }

        /// <summary>
        /// Gets or sets the title <see cref="TextView"/>
        /// </summary>
        public TextView Title { get; set; }

        /// <summary>
        /// Gets or sets the subtitle <see cref="TextView"/>
        /// </summary>
        public TextView Subtitle { get; set; }

        /// <summary>
        /// Gets or sets the subsubtitle <see cref="TextView"/>
        /// </summary>
        public TextView SubSubtitle { get; set; }

        /// <summary>
        /// Gets or sets the ad control
        /// </summary>
        public AdControl AdControl { get; internal set; }

        private UserListViewModel _item;

        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="view">Underlying View for this ViewHolder</param>
        /// <param name="isHeader">Is it a (kind of) header ? (otherwise it's a data content)</param>
        /// <param name="isAd">Is it an ad ?</param>
        public UserListViewHolder(View view, bool isHeader, bool isAd = false) : base(view)
        {
            if(isHeader)
            {
                Title = view.FindViewById<TextView>(Resource.Id.title);
                return;
            }

            if(isAd)
            {
                AdControl = view as AdControl;
                return;
            }

            Images = new[] { view.FindViewById<ImageView>(Resource.Id.itemUserListView_imageView1),view.FindViewById<ImageView>(Resource.Id.itemUserListView_imageView2),view.FindViewById<ImageView>(Resource.Id.itemUserListView_imageView3),view.FindViewById<ImageView>(Resource.Id.itemUserListView_imageView4)};
            Title = view.FindViewById<TextView>(Resource.Id.name);
            Subtitle = view.FindViewById<TextView>(Resource.Id.description);
            SubSubtitle = view.FindViewById<TextView>(Resource.Id.numberOfItems);
            view.Clickable = true;
            view.Click += (_,__) => Click();
            view.LongClickable = true;
            view.LongClick += (_, __) => LongClick();
        }

        /// <summary>
        /// Sets the value specified by <paramref name="headerText"/> as header of this holder
        /// </summary>
        /// <param name="headerText">Header value</param>
        internal void Fill(string headerText)
        {
            Title.Text = headerText;
        }

        /// <summary>
        /// Gets or sets the weak subscription, in order to be able to not listen to its event when its no more necessary
        /// </summary>
        public NotifyPropertyChangedEventSubscription WeakSubscription { get; internal set; }

        /// <summary>
        /// Gets or sets the current item being displayed
        /// </summary>
        public UserListViewModel Item
        {
            get => _item;
            set
            {
                if(_item != null)
                {
                    Item.FirstImageUrlManager.PropertyChanged -= FirstImageUrlManagerPropertyChanged;
                    Item.SecondImageUrlManager.PropertyChanged -= SecondImageUrlManagerPropertyChanged;
                    Item.ThirdImageUrlManager.PropertyChanged -= ThirdImageUrlManagerPropertyChanged;
                    Item.FourthImageUrlManager.PropertyChanged -= FourthImageUrlManagerPropertyChanged;
                }

                _item = value;

                if(_item != null)
                {
                    Item.FirstImageUrlManager.PropertyChanged += FirstImageUrlManagerPropertyChanged;
                    Item.SecondImageUrlManager.PropertyChanged += SecondImageUrlManagerPropertyChanged;
                    Item.ThirdImageUrlManager.PropertyChanged += ThirdImageUrlManagerPropertyChanged;
                    Item.FourthImageUrlManager.PropertyChanged += FourthImageUrlManagerPropertyChanged;
                }
            }
        }

        /// <summary>
        /// Sets the image in the <paramref name="targetImage"/> according to the <paramref name="imageUrlManager"/>. This image is downloaded by Picasso
        /// </summary>
        /// <param name="targetImage">Where to place the image</param>
        /// <param name="imageUrlManager">Image Url Manager of the image to display</param>
        private void SetImage(ImageView targetImage, ImageUrlManager imageUrlManager)
        {
            ServiceLocatorMirovia.MainThreadDispatcher.RequestMainThreadAction(() =>
            {
                Picasso.Get()
                    .CancelRequest(targetImage);
                Picasso.Get()
                    .Load(imageUrlManager.FinalImageUrl)
                    .Tag("HomeView_UserLists")
                    .Placeholder(Resource.Drawable.loading_image_animation)
                    .CenterInside()
                    .Fit()
                    .Into(targetImage);
            });
        }

        /// <summary>
        /// Sets the value specified by <paramref name="item"/> to be displayed
        /// </summary>
        /// <param name="item">Item to fill with</param>
        internal void Fill(UserListViewModel item)
        {
            WeakSubscription?.Dispose();
            Item = item;
            WeakSubscription = item.WeakSubscribe((sender, e) =>
            {
                if(!ReferenceEquals(sender, item))
                    return;

                if(e.PropertyName == nameof(UserListViewModel.DisplayableNumberOfItem))
                    SubSubtitle.Text = item.DisplayableNumberOfItem;
            });

            Title.Text = item.UserList.Name;
            Subtitle.Visibility = string.IsNullOrEmpty(item.UserList.Description) ? ViewStates.Gone : ViewStates.Visible;
            Subtitle.Text = item.UserList.Description;
            SubSubtitle.Text = item.DisplayableNumberOfItem;
            SetImage(Images[0], item.FirstImageUrlManager);
            SetImage(Images[1], item.SecondImageUrlManager);
            SetImage(Images[2], item.ThirdImageUrlManager);
            SetImage(Images[3], item.FourthImageUrlManager);
        }

        /// <summary>
        /// Triggered when the fourth image is changed
        /// </summary>
        private void FourthImageUrlManagerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var currentItem = Item;
            var currentSender = (ImageUrlManager) sender;
            if(currentItem.FourthImageUrlManager.TvDbShowId != currentSender.TvDbShowId)
                return;

            SetImage(Images[3], currentItem.FourthImageUrlManager);
        }

        /// <summary>
        /// Triggered when the third image is changed
        /// </summary>
        private void ThirdImageUrlManagerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var currentItem = Item;
            var currentSender = (ImageUrlManager) sender;
            if(currentItem.ThirdImageUrlManager.TvDbShowId != currentSender.TvDbShowId)
                return;

            SetImage(Images[2], currentItem.ThirdImageUrlManager);
        }

        /// <summary>
        /// Triggered when the second image is changed
        /// </summary>
        private void SecondImageUrlManagerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var currentItem = Item;
            var currentSender = (ImageUrlManager) sender;
            if(currentItem.SecondImageUrlManager.TvDbShowId != currentSender.TvDbShowId)
                return;

            SetImage(Images[1], currentItem.SecondImageUrlManager);
        }

        /// <summary>
        /// Triggered when the first image is changed
        /// </summary>
        private void FirstImageUrlManagerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var currentItem = Item;
            var currentSender = (ImageUrlManager) sender;
            if(currentItem.FirstImageUrlManager.TvDbShowId != currentSender.TvDbShowId)
                return;

            SetImage(Images[0], currentItem.FirstImageUrlManager);
        }

        /// <summary>
        /// Triggered when the item is clicked. Will open the list that the item refers to
        /// </summary>
        private void Click()
        {
            ServiceLocatorMirovia.NavigationService.NavigateToListContentPage(Item?.UserList?.Id);
        }

        /// <summary>
        /// Triggered when the item is long clicked. Opens the context menu of an editable list
        /// </summary>
        private void LongClick()
        {
            if(Item?.CanEdit != true)
                return;
            ServiceLocatorMirovia.AnalyticsService.SendAction("action", "open context menu");
            var popup = new PopupMenu(Title.Context, Title);
            popup.Inflate(Resource.Menu.add_in_list_modal_bottom_navigation);
            popup.Menu.FindItem(Resource.Id.card_action_watch_it)?.SetVisible(false);
            popup.Menu.FindItem(Resource.Id.card_action_share_item)?.SetVisible(false);
            popup.Menu.FindItem(Resource.Id.card_action_seen_it)?.SetVisible(false);
            popup.Menu.FindItem(Resource.Id.card_action_remove_from_list)?.SetTitle(Translations.Global_Delete_Text);
            popup.Menu.FindItem(Resource.Id.card_action_edit_user_list)?.SetTitle(Translations.Show_List_Edit_Text);
            popup.Show();
            popup.MenuItemClick += Menu_MenuItemClick;
        }

        /// <summary>
        /// Triggered when one of the possible action from the menu is triggered
        /// </summary>
        private void Menu_MenuItemClick(object sender, PopupMenu.MenuItemClickEventArgs e)
        {
            switch(e.Item.ItemId)
            {
                case Resource.Id.card_action_remove_from_list:
                    Item?.DeleteAsync(true);
                    break;
                case Resource.Id.card_action_edit_user_list:
                    ServiceLocatorMirovia.NavigationService.NavigateToCreateAListPage(Item);
                    break;
            }
        }
    }
}
#endif
