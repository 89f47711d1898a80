/*
 * Binds one row of a comments list in one of three roles fixed at construction: a footer that
 * mirrors the comments source's loading, more-items and empty states; an ad row that only wraps an
 * AdControl; or a comment row. Fill sets the current Item and remembers whether the row is in the
 * main view, and the spoiler-reveal, like and unlike handlers call Fill again with that flag. A
 * long press or the more-action icon opens a popup menu built from user info and locally read
 * likes. Its choices call remote queries and then either redraw the row or reload the source.
 * Tapping a comment opens its replies, and tapping the author opens a profile page.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Text.Method;
using Android.Util;
using Android.Views;
using Android.Widget;
using com.lorvavex.mirovia.Helpers;
using Square.Picasso;
using MIROVIA.Common;
using MIROVIA.Core.Common;
using MIROVIA.Core.ViewModels;
using MIROVIA.Core.ViewModels.ShowDetails;
using MIROVIA.DataAccess;
using MIROVIA.DataAccess.Infra;
using MIROVIA.Domain;
using MIROVIA.Droid.UI.Infra;
using MIROVIA.Droid.UI.Services;
using MIROVIA.Helpers.IOC;
using MIROVIA.i18n;
using Application = Android.App.Application;
using Uri = Android.Net.Uri;

namespace MIROVIA.Droid.UI.Views.ShowDetails
{
    public class ShowDetailsCommentsViewHolder : AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder
    {
        private readonly ICommentsDataSource _data;

        public bool IsFooter { get; }
        public TextView CommentText { get; }
        public TextView CommentAuthor { get; }
        public TextView CommentDate { get; }
        public TextView LikeNumber { get; }
        public TextView SpoilerButton { get; }
        public ImageView UserAvatar { get; }
        public TextView IsReview { get; }
        public ImageView MoreActionImage { get; }
        public AdControl AdControl { get; }
        public CommentViewModel Item { get; set; }
        public View ProgressRing { get; }
        public View LoadMoreButton { get; }
        public TextView NoResultText { get; }
        public bool IsAd { get; }
        /// <summary>
        /// The forMainView flag from the last Fill; it is reused when the row redraws itself, and
        /// it blocks reply navigation in the main view.
        /// </summary>
        private bool _lastForMainView;
        /// <summary>
        /// The popup currently shown, or null once it has been dismissed.
        /// </summary>
        public PopupMenu DisplayedPopupMenu { get; private set; }


        /// <summary>
        /// The role flags decide which child views are looked up, and properties for the other
        /// roles stay null, so Fill and the handlers must check IsAd and IsFooter first. A footer
        /// subscribes to both CollectionChanged and PropertyChanged of the source, so it redraws on
        /// every change, and its load-more button asks the source for the next page.
        /// </summary>
        public ShowDetailsCommentsViewHolder(View view, bool isFooter, ICommentsDataSource data, bool isAd = false) : base(view)
        {
            IsFooter = isFooter;
            IsAd = isAd;
            _data = data;
            if (isFooter)
            {
                data.CollectionChanged += Data_CollectionChanged;
                data.PropertyChanged += (_, __) => UpdateFooterItem();
                ProgressRing = view.FindViewById<View>(Resource.Id.show_details_comments_cell_footer_ring);
                LoadMoreButton = view.FindViewById(Resource.Id.show_details_comments_cell_footer_load_more_button);
                NoResultText = view.FindViewById<TextView>(Resource.Id.show_details_comments_cell_footer_no_result);
                NoResultText.Text = Translations.Global_NothingToDisplayHere_Text;
                _data = data;
                LoadMoreButton.Click += (_, __) => data.LoadMoreItemsAsync();
                LoadMoreButton.Clickable = true;
                UpdateFooterItem();
                
                return;
            }

            if (isAd)
            {
                // The ad row's root view is itself expected to be the AdControl; if it is not,
                // AdControl stays null.
                AdControl = view as AdControl;
                
                return;
            }

            CommentText = view.FindViewById<TextView>(Resource.Id.show_details_comments_cell_comment_text);
            CommentAuthor = view.FindViewById<TextView>(Resource.Id.show_details_comments_cell_comment_author);
            CommentDate = view.FindViewById<TextView>(Resource.Id.show_details_comments_cell_comment_date);
            LikeNumber = view.FindViewById<TextView>(Resource.Id.show_details_comments_cell_comment_likes);
            SpoilerButton = view.FindViewById<TextView>(Resource.Id.show_details_comments_cell_spoiler_button);
            SpoilerButton.Clickable = true;
            SpoilerButton.Click += (__, _) => RevealSpoiler();
            SpoilerButton.Text = Translations.ShowDetails_ShowComments_SpoilerAlertButtonText;
            UserAvatar = view.FindViewById<ImageView>(Resource.Id.show_details_comments_cell_avatar);
            IsReview = view.FindViewById<TextView>(Resource.Id.show_details_comments_cell_is_review);
            MoreActionImage = view.FindViewById<ImageView>(Resource.Id.show_details_comments_cell_more_action);
            MoreActionImage.Rotation = 90;
            MoreActionImage.SetImageResource(ThemeHelper.MoreActionDrawable);
            MoreActionImage.Clickable = true;
            MoreActionImage.Click += (__, _) => DisplayMoreActionAsync();
            // A long press anywhere on the row opens the same menu as the icon.
            view.LongClick += (__, _) => DisplayMoreActionAsync();
            view.Clickable = true;
            view.Click += (__, _) => DisplayReplies();
            
            var username = view.FindViewById(Resource.Id.show_details_comments_cell_author_container);
            username.Clickable = true;
            username.Click += (__, _) => DisplayAuthorPage();
        }

        /// <summary>
        /// Opens the author's trakt.tv profile through an ACTION_VIEW intent on the current
        /// activity. Any exception, including one from a null Item or from no app handling the
        /// intent, is recorded for analytics and not rethrown.
        /// </summary>
        private void DisplayAuthorPage()
        {
            try
            {
                var uriUrl = new Intent(Intent.ActionView, Uri.Parse($"https://trakt.tv/users/{Item.Comment.User.username}"));
                Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity.StartActivity(uriUrl);
            }
            catch (Exception ex)
            {
                ErrorManagementService.RecordExceptionForAnalytic(ex, "AndroidMessageService", "OpenFacebookPage");
            }
        }
        /// <summary>
        /// Item and the flag are stored before the role checks, so ad and footer rows record them
        /// too. A footer here reads visibility straight from the source, without the IsLoading
        /// check that UpdateFooterItem applies.
        /// </summary>
        public void Fill(CommentViewModel item,bool forMainView = false)
        {
            Item = item;   
            _lastForMainView = forMainView;
            
            if (IsAd)
            {
                return;
            }
            if (IsFooter)
            {
                NoResultText.Visibility = _data.IsCommentSourceEmpty ? ViewStates.Visible : ViewStates.Gone;
                LoadMoreButton.Visibility = _data.HasMoreItems ? ViewStates.Visible : ViewStates.Gone;
                return;
            }

            if (item == null)
            {
                return;
            }

            // Until the spoiler is revealed, the row shows FalseGodText at 30% opacity; after the
            // reveal it shows the real text at full opacity. The spoiler button becomes Invisible
            // rather than Gone after the reveal, so it keeps its space.
            CommentText.Text = item.ForceDisplay ? item.Comment.Text : item.FalseGodText;
            SpoilerButton.Visibility = item.ForceDisplay
                ? ViewStates.Invisible
                : (item.Comment.Spoiler ? ViewStates.Visible : ViewStates.Gone);
            CommentText.Alpha = item.ForceDisplay ? 1 : 0.3f;
            CommentAuthor.Text = item.Comment.User?.DisplayableName;
            // The review label is shown only for a comment that is a spoiler and is not a review.
            IsReview.Visibility = item.Comment.Review ? ViewStates.Gone : (item.Comment.Spoiler ? ViewStates.Visible : ViewStates.Gone);
            CommentDate.Text = item.Comment.CreatedAtLabel;
            // The main view shows only the like count. Elsewhere the text becomes, for example, "3
            // replies - 12", or "<no-reply word> - 12" when replies are 0 or fewer.
            if (forMainView)
            {
                LikeNumber.Text = $"{item.Comment.Likes}";
            }
            else if (item.Comment.Replies <= 0)
            {
                LikeNumber.Text = $"{Translations.ShowDetails_ShowComments_Code_ReplyNumberNone} - {item.Comment.Likes}";
            }
            else
            {
                // One reply uses the singular format and two or more use the plural; the reply
                // count is the format's first argument.
                var replyNmberText = item.Comment.Replies > 1
                    ? Translations.ShowDetails_ShowComments_Code_ReplyNumberPlural
                    : Translations.ShowDetails_ShowComments_Code_ReplyNumberSingular;
                LikeNumber.Text = $"{string.Format(replyNmberText, item.Comment.Replies)} - {item.Comment.Likes}";
            }
            
            var avatar = item?.Comment?.User?.Avatar;
            // The fallback icon follows the theme, black on a light theme and white otherwise, and
            // it serves as both placeholder and error image.
            int iconId =LocalSettingsService.Instance.UI_IsLightThemeSelected ? Resource.Drawable.IconTransparentBlack : Resource.Drawable.IconTransparentWhite;
            // Without an avatar URL the icon itself is loaded, unrounded. The tag groups these
            // Picasso requests under the comments fragment's name.
            if (string.IsNullOrEmpty(avatar))
            {
                Picasso.Get()
                    .Load(iconId)
                    .Tag("ShowDetails_3_CommentsFragment")
                    .Placeholder(iconId)
                    .Error(iconId)
                    .Into(UserAvatar);
                return;
            }
            // A real avatar is rounded with the border size that the comments adapter defines.
            Picasso.Get()
                .Load(avatar)
                .Tag("ShowDetails_3_CommentsFragment")
                .Placeholder(iconId)
                .Error(iconId)                
                .Transform(new RoundedRectangleTransformation(ShowDetailsCommentsRecyclerAdapter._borderSizeInPixel))
                .Into(UserAvatar);
        }

        /// <summary>
        /// Builds and shows a fresh popup on each open. Two queries run first: the signed-in user
        /// name, so that delete is offered only on the user's own comments, and the liked comments
        /// read with remote reading disabled, so that exactly one of like or unlike is visible.
        /// </summary>
        private async Task DisplayMoreActionAsync()
        {
            if (Item?.Comment == null)
            {
                return;
            }

            var userInfo = await new GetUserInfoQuery().ExecuteAsync();
            var isCurrentUserComment = userInfo.UserName == Item?.Comment?.User?.username;
            bool isLiked = (await new GetLikedCommentsQuery
                {
                    DisableRemoteReading = true
                }
                .ExecuteAsync()).Any(lk => lk.Id == Item.Comment.Id);

            ServiceLocatorMirovia.AnalyticsService.SendAction("action", "ShowCommentMoreActionClicked");
			// The popup is themed by wrapping the application context with an overlap-anchor
			// style, and it is anchored to the more-action icon even when it is opened by a long
			// press.
			var contextThemeWrapper = new ContextThemeWrapper(Application.Context, Resource.Style.AppTheme_PopupMenuOverlapAnchor);
            DisplayedPopupMenu = new PopupMenu(contextThemeWrapper, MoreActionImage);
            DisplayedPopupMenu.Inflate(Resource.Menu.show_details_comments_item_small_cell_menu);
            
            DisplayedPopupMenu.Menu.FindItem(Resource.Id.show_details_comments_item_small_cell_menu_reply).SetTitle(MIROVIA.i18n.Translations.ShowDetails_ReplyComment_ButtonText);
            
            var itemRemove = DisplayedPopupMenu.Menu.FindItem(Resource.Id.show_details_comments_item_small_cell_menu_delete);
            itemRemove.SetVisible(isCurrentUserComment);
            itemRemove.SetTitle(Translations.Global_Delete_Text);
            
            var itemLike = DisplayedPopupMenu.Menu.FindItem(Resource.Id.show_details_comments_item_small_cell_menu_like);
            itemLike.SetTitle(string.Format(Translations.ShowDetails_ShowComments_Code_Like, Item.Comment.User?.DisplayableName));

            itemLike.SetVisible(!isLiked);
            
            var itemUnLike = DisplayedPopupMenu.Menu.FindItem(Resource.Id.show_details_comments_item_small_cell_menu_unlike);
            itemUnLike.SetTitle(string.Format(Translations.ShowDetails_ShowComments_Code_UnLike, Item.Comment.User?.DisplayableName));

            itemUnLike.SetVisible(isLiked);

            // The dismiss handler unsubscribes itself and clears DisplayedPopupMenu.
            DisplayedPopupMenu.DismissEvent += DisplayedPopupMenu_DismissEvent;
            DisplayedPopupMenu.Show();
            DisplayedPopupMenu.MenuItemClick += Menu_MenuItemClickAsync;            
        }

        private void DisplayedPopupMenu_DismissEvent(object sender, PopupMenu.DismissEventArgs e)
        {
            if (DisplayedPopupMenu != null)
            {
                DisplayedPopupMenu.DismissEvent -= DisplayedPopupMenu_DismissEvent;
            }
            DisplayedPopupMenu = null;
        }

        /// <summary>
        /// Each choice first sends an analytics action. Reply goes through the message service only
        /// when that service is an AndroidMessageService, and it passes the comment id and a
        /// "replying to" caption with the author's name.
        /// </summary>
        private async void Menu_MenuItemClickAsync(object sender, PopupMenu.MenuItemClickEventArgs e)
        {
            switch (e.Item.ItemId)
            {
                case Resource.Id.show_details_comments_item_small_cell_menu_reply:
                    ServiceLocatorMirovia.AnalyticsService.SendAction("action", "CommentMenu_Reply");
                    if (ServiceLocatorMirovia.MessageService is AndroidMessageService service)
                    {
                        service.AddACommentReplyAsync(Item?.Comment?.Id, string.Format(Translations.ShowDetails_ReplyComment_ReplyingToFormat, Item?.Comment?.User?.DisplayableName));
                    }

                    break;
                case Resource.Id.show_details_comments_item_small_cell_menu_delete:
                    ServiceLocatorMirovia.AnalyticsService.SendAction("action", "CommentMenu_Delete");
                    try
                    {
                        await new DeleteCommentToShowQuery(Item?.Comment?.Id).ExecuteAsync();
                        ServiceLocatorMirovia.MessageService.DisplayToastAsync(Translations.Global_ItsDone);
                        // After a successful delete, the list is reloaded from the source.
                        _data?.ForceReloadAsync();
                    }
                    catch (NotFoundException )
                    {
                        _data?.ForceReloadAsync();
                    }
                    catch (Exception ex)
                    {
                        ServiceLocatorMirovia.MessageService.DisplayErrorToastAsync(ex);
                        ErrorManagementService.RecordExceptionForAnalytic(ex,"ShowDetailsCommentsViewHolder","CommentMenu_Delete");
                    }

                    break;
                case Resource.Id.show_details_comments_item_small_cell_menu_like:
                    ServiceLocatorMirovia.AnalyticsService.SendAction("action", "CommentMenu_Like");
                    try
                    {
                        await new LikeACommentQuery(Item?.Comment?.Id).ExecuteAsync();
                        ServiceLocatorMirovia.MessageService.DisplayToastAsync(Translations.Global_ItsDone);
                        // Like and unlike change the local count by one only after the query
                        // succeeds, then redraw with the same main-view flag; for example, 12
                        // likes become 13 after a like.
                        Item.Comment.Likes += 1;
                        Fill(Item,_lastForMainView);
                    }
                    catch (Exception ex)
                    {
                        ServiceLocatorMirovia.MessageService.DisplayErrorToastAsync(ex);
                        ErrorManagementService.RecordExceptionForAnalytic(ex, "ShowDetailsCommentsViewHolder", "CommentMenu_Like");
                    }

                    break;
                case Resource.Id.show_details_comments_item_small_cell_menu_unlike:
                    ServiceLocatorMirovia.AnalyticsService.SendAction("action", "CommentMenu_Unlike");
                    try
                    {
                        await new UnLikeACommentQuery(Item?.Comment?.Id).ExecuteAsync();
                        ServiceLocatorMirovia.MessageService.DisplayToastAsync(Translations.Global_ItsDone);
                        Item.Comment.Likes -= 1;
                        Fill(Item,_lastForMainView);
                    }
                    catch (Exception ex)
                    {
                        ServiceLocatorMirovia.MessageService.DisplayErrorToastAsync(ex);
                        ErrorManagementService.RecordExceptionForAnalytic(ex, "ShowDetailsCommentsViewHolder", "CommentMenu_Unlike");
                    }

                    break;
            }
        }

        /// <summary>
        /// A tap opens replies only outside the main view and only when the reply count is above 0.
        /// A null Item or comment makes hasReplies false.
        /// </summary>
        private void DisplayReplies()
        {
            if (_lastForMainView)
            {
                return;
            }
            var hasReplies = Item?.Comment?.Replies > 0;
            if (!hasReplies)
            {
                return;
            }

            ServiceLocatorMirovia.MessageService.DisplayCommentWithRepliesAsync(Item);
        }

        private void Data_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateFooterItem();
        }

        /// <summary>
        /// While the source is loading, only the progress ring shows. Once idle, the load-more
        /// button shows if more items exist, and the empty text shows if the source is empty.
        /// </summary>
        private void UpdateFooterItem()
        {
            ProgressRing.Visibility = _data.IsLoading ? ViewStates.Visible : ViewStates.Gone;
            LoadMoreButton.Visibility = (!_data.IsLoading && _data.HasMoreItems) ? ViewStates.Visible : ViewStates.Gone;
            NoResultText.Visibility =
                (!_data.IsLoading && _data.IsCommentSourceEmpty) ? ViewStates.Visible : ViewStates.Gone;
        }

        /// <summary>
        /// The reveal flag is stored on the view model rather than the row, then the row redraws
        /// with the last main-view flag.
        /// </summary>
        private void RevealSpoiler()
        {
            Item.ForceDisplay = true;
            Fill(Item, _lastForMainView);
        }
    }
}
