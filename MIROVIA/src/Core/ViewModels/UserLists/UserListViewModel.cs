using System;
using System.Linq;
using System.Threading.Tasks;
using MIROVIA.Common;
using MIROVIA.Core.Infra;
using MIROVIA.DataAccess;
using MIROVIA.Domain;
using MIROVIA.Domain.Enums;
using MIROVIA.i18n;

namespace MIROVIA.Core.ViewModels.UserLists
{
    /// <summary>
    /// One row of a user lists screen: a list, a section header or an ad slot. Only list rows
    /// (IsItem) carry a UserList.
    /// </summary>
    public class UserListViewModel : BaseViewModel
    {
        #region ctor

        public UserListViewModel(UserList userList)
        {
            UserList = userList;
            IsItem = true;

            UpdateDisplayableNumberOfItem();

            // The four images come from the first items of the list, read in the background.
            LoadFirstItemsImagesAsync().FireAndForgetSafeAsync();
        }

        /// <summary>
        /// A list shown on the add-to-a-list screen, for the media item that screen adds.
        /// </summary>
        public UserListViewModel(UserList userList, MediaItemType mediaItemType, string targetMediaItemId) : this(userList)
        {
            TargetMediaItemType = mediaItemType;
            TargetMediaItemId = targetMediaItemId;
        }

        /// <summary>
        /// A section header row.
        /// </summary>
        public UserListViewModel(string header)
        {
            Header = header;
            IsHeader = true;
        }

        /// <summary>
        /// An ad slot; the screens alternate ads with and without an image.
        /// </summary>
        public UserListViewModel(bool isAdWithImage)
        {
            IsAd = true;
            IsAdWithImage = isAdWithImage;
        }

        #endregion

        #region binded properties

        public UserList UserList { get; }

        public bool IsItem { get; }

        public bool IsHeader { get; }

        public string Header { get; }

        public bool IsAd { get; }

        public bool IsAdWithImage { get; }

        public MediaItemType TargetMediaItemType { get; }

        public string TargetMediaItemId { get; }

        public bool IsWatchlist => UserList?.IsWatchlist == true;

        public bool IsRecommendation => UserList?.IsPersonalRecommendations == true;

        /// <summary>
        /// Only the user's own lists can be edited: not liked lists, nor the watchlist and
        /// recommendations shown as lists.
        /// </summary>
        public bool CanEdit => IsItem && !UserList.IsLikedList && !IsWatchlist && !IsRecommendation;

        public bool CanDelete => CanEdit;

        private string _displayableNumberOfItem;
        public string DisplayableNumberOfItem
        {
            get => _displayableNumberOfItem;
            private set => SetProperty(ref _displayableNumberOfItem, value);
        }

        public ImageUrlManager FirstImageUrlManager { get; } = new ImageUrlManager(true);
        public ImageUrlManager SecondImageUrlManager { get; } = new ImageUrlManager(true);
        public ImageUrlManager ThirdImageUrlManager { get; } = new ImageUrlManager(true);
        public ImageUrlManager FourthImageUrlManager { get; } = new ImageUrlManager(true);

        #endregion

        #region public methods

        /// <summary>
        /// Deletes the list on trakt. With removeFromUserLists, the screens showing lists are told
        /// to reload; otherwise the caller removes the row itself. Errors reach the caller.
        /// </summary>
        public async Task DeleteAsync(bool removeFromUserLists)
        {
            await new DeleteUserListQuery(UserList.Id).ExecuteAsync();

            if (removeFromUserLists)
            {
                Mediator.RaiseUserListsNeedRefresh();
            }
        }

        #endregion

        #region private methods

        /// <summary>
        /// A list whose item count is unknown shows no count until its items are read.
        /// </summary>
        private void UpdateDisplayableNumberOfItem()
        {
            var itemCount = UserList?.ItemCount;
            if (!itemCount.HasValue)
            {
                DisplayableNumberOfItem = string.Empty;
                return;
            }

            // The list data holds no follower count, so that part of the text shows "-".
            DisplayableNumberOfItem = string.Format(
                itemCount.Value > 1 ? Translations.Home_UserLists_Code_NumberOfElementPlural : Translations.Home_UserLists_Code_NumberOfElementSingle,
                itemCount.Value,
                "-");
        }

        private async Task LoadFirstItemsImagesAsync()
        {
            try
            {
                // Own lists belong to "me"; liked lists to their owner.
                var items = await new GetListItemsQuery(UserList.Id, UserList.UserName ?? "me").ExecuteAsync();
                if (items == null)
                {
                    return;
                }

                if (!UserList.ItemCount.HasValue)
                {
                    UserList.ItemCount = items.Count;
                    UpdateDisplayableNumberOfItem();
                }

                var imageUrlManagers = new[] { FirstImageUrlManager, SecondImageUrlManager, ThirdImageUrlManager, FourthImageUrlManager };
                var firstItems = items.Take(imageUrlManagers.Length).ToList();
                for (var i = 0; i < firstItems.Count; i++)
                {
                    var item = firstItems[i];
                    var imageUrlManager = imageUrlManagers[i];
                    if (item.UserListItemType == UserListItemType.Movie)
                    {
                        // Movies are looked up by their IMDb id, as the image manager expects.
                        imageUrlManager.TargetMediaItemType = MediaItemType.Movie;
                        imageUrlManager.InitImageUrlAsync(item.ImdbId, ShowImageType.TvPoster, ShowImageType.PosterSmall, item.TmdbId).FireAndForgetSafeAsync();
                    }
                    else
                    {
                        imageUrlManager.TargetMediaItemType = MediaItemType.Show;
                        imageUrlManager.InitImageUrlAsync(item.TvdbId, ShowImageType.TvPoster, ShowImageType.PosterSmall, item.TmdbId).FireAndForgetSafeAsync();
                    }
                }
            }
            catch (Exception ex)
            {
                ex.WriteLineIfDebuggerAttached();
            }
        }

        #endregion
    }
}
