/*
 * Shows the items of one list and lets the user re-sort them, remove one or delete the whole list.
 * On navigation it resolves the list's description and then loads the items twice: first from the
 * cache, then forced from trakt. The raw items are kept in _loadedItems. GenerateItems sorts them
 * by the stored sort option, wraps each one in a row view model, puts ad rows between them and
 * replaces Items with the result. Sorting and removing work on _loadedItems without reloading.
 * Loads run one at a time under an async lock. A removal is sent to the watchlist, recommendations
 * or list service depending on the list, then reported through the mediator.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using MIROVIA.AsyncHelpers;
using MIROVIA.Common;
using MIROVIA.Core.DataManagement;
using MIROVIA.Core.Infra;
using MIROVIA.Core.ViewModels.UserLists;
using MIROVIA.DataAccess;
using MIROVIA.DataManagement;
using MIROVIA.Domain;
using MIROVIA.Domain.Enums;
using MIROVIA.Helpers.IOC;
using MIROVIA.i18n;
using MIROVIA.MVVM.NavigationFramework;
using Plugin.Settings;

namespace MIROVIA.Core.ViewModels.ListContent
{
    /// <summary>
    /// The content of one list (a user list, a liked list, the watchlist or the ignored
    /// recommendations), opened with the list id under "id".
    /// </summary>
    public class ListContentViewModel : BaseViewModel
    {
        #region private properties

        /// <summary>
        /// Makes RefreshAsync calls run one after another, so a pull-to-refresh cannot overlap a
        /// navigation load; the call that finishes last decides _loadedItems.
        /// </summary>
        private readonly AsyncLock _refreshAsyncLock = new AsyncLock();
        /// <summary>
        /// Null until navigation supplies a valid id. While null, RefreshAsync does nothing and a
        /// back navigation does not count as a return to a loaded page.
        /// </summary>
        private string _listId;
        /// <summary>
        /// The source of every rebuild. Removals also update it, so a later re-sort does not bring
        /// a removed item back. It starts empty, so a rebuild before any load gives no rows.
        /// </summary>
        private List<UserListItem> _loadedItems = new List<UserListItem>();
        private UserListViewModel _userListViewModel;
        /// <summary>
        /// GenerateItems replaces this with a new collection each time; only
        /// RemoveItemFromListAsync edits it in place.
        /// </summary>
        private ObservableCollection<UserListItemViewModel> _items;
        /// <summary>
        /// Counts only real items: a list holding nothing but ad rows is empty.
        /// </summary>
        private bool _isEmpty;

        #endregion

        #region binded properties

        public UserListViewModel UserListViewModel
        {
            get => _userListViewModel;
            private set => SetProperty(ref _userListViewModel, value);
        }

        public ObservableCollection<UserListItemViewModel> Items
        {
            get => _items;
            private set => SetProperty(ref _items, value);
        }

        public bool IsEmpty
        {
            get => _isEmpty;
            private set => SetProperty(ref _isEmpty, value);
        }

        /// <summary>
        /// Kept in settings across sessions, with Rank when nothing is stored. A stored int that
        /// matches no option falls to the default branch of GenerateItems, which orders by rank.
        /// </summary>
        private ListContentSortOption SortToUse
        {
            // Stored as an int, like the user lists sort.
            get => (ListContentSortOption)CrossSettings.Current.GetValueOrDefault("ListContentSort", (int)ListContentSortOption.Rank);
            set => CrossSettings.Current.AddOrUpdateValue("ListContentSort", (int)value);
        }

        #endregion

        #region navigation

        protected override async Task OnNavigatedToCoreAsync(PageNavigationMode navMode, IDictionary<string, string> context)
        {
            // Coming back from a child page keeps the loaded content as it is. A back navigation
            // that arrives before any id was set goes on to the id check instead.
            if (navMode == PageNavigationMode.Back && _listId != null)
            {
                return;
            }

            // A null context, a missing key or an empty id shows a generic toast without waiting
            // for it, then leaves the page.
            if (context == null || !context.TryGetValue(NavigationParameter.ItemId, out var listId) || string.IsNullOrEmpty(listId))
            {
                ServiceLocatorMirovia.MessageService.DisplayToastAsync(Translations.Error_GenericText_Part1_Text).FireAndForgetSafeAsync();
                ServiceLocatorMirovia.NavigationService.NavigateBack();
                return;
            }

            // Set before the list lookup so the item loads below can run even if the lookup
            // throws.
            _listId = listId;

            try
            {
                // FindUserListAsync falls back to a placeholder when nothing matches; the catch
                // below covers a query that throws.
                UserListViewModel = new UserListViewModel(await FindUserListAsync(listId));
            }
            catch (Exception ex)
            {
                ErrorManagementService.RecordExceptionForAnalytic(ex, nameof(ListContentViewModel), nameof(FindUserListAsync));
                // The placeholder has an empty name and the user "me", so the items are still
                // requested as one of the user's own lists.
                UserListViewModel = new UserListViewModel(new UserList { Id = listId, Name = string.Empty, UserName = "me" });
            }

            // The lists page counts the items as they are now, while the cached ones may be those
            // read when that page first loaded (its images): shown first, they are read from trakt.
            await RefreshAsync(false);
            // Both calls are awaited in turn, so the forced result always replaces the cached one.
            await RefreshAsync(true);
        }

        #endregion

        #region public methods

        /// <summary>
        /// With force, the items are read from trakt instead of the cache.
        /// </summary>
        public async Task RefreshAsync(bool force)
        {
            // Nothing can be loaded before navigation has supplied the id.
            if (_listId == null)
            {
                return;
            }

            using (await _refreshAsyncLock.LockAsync())
            {
                try
                {
                    IsLoading = true;

                    // The owner's user name selects whose list is read; "me" is used when the list
                    // info is missing, the same as for placeholders.
                    var query = new GetListItemsQuery(_listId, UserListViewModel?.UserList?.UserName ?? "me");
                    if (force)
                    {
                        // All three cache layers are turned off, so none of them can answer a
                        // forced load.
                        query.DisableReadFromCache = true;
                        query.DisableReadFromPersistentCache = true;
                        query.DisableMemoryCache = true;
                    }

                    // A null answer counts as an empty list, so the page shows its empty state
                    // instead of failing.
                    _loadedItems = await query.ExecuteAsync() ?? new List<UserListItem>();
                    GenerateItems();
                }
                catch (Exception ex)
                {
                    // On failure the previous _loadedItems and Items are kept, so a failed forced
                    // load leaves the cached items on screen.
                    ErrorManagementService.RecordExceptionForAnalytic(ex, nameof(ListContentViewModel), nameof(RefreshAsync));
                    ServiceLocatorMirovia.MessageService.DisplayErrorToastAsync(ex).FireAndForgetSafeAsync();
                }
                finally
                {
                    IsLoading = false;
                }
            }
        }

        public async Task ChangeSortAsync()
        {
            // Eight options are offered. The result is the translated label, compared
            // case-insensitively against the same labels below.
            var choosen = await ServiceLocatorMirovia.MessageService.OpenChooserAsync(Translations.MoviesLists_SortChoice_Title, string.Empty, Translations.ListContent_SortChoice_SortOption_Alphabetic, Translations.ListContent_SortChoice_SortOption_AlphabeticReverse, Translations.ListContent_SortChoice_SortOption_Rank, Translations.ListContent_SortChoice_SortOption_RankReverse, Translations.ListContent_SortChoice_SortOption_Year, Translations.ListContent_SortChoice_SortOption_YearReverse, Translations.ListContent_SortChoice_SortOption_ListedAt, Translations.ListContent_SortChoice_SortOption_ListedAtReverse);
            // Null means the chooser was dismissed, so the sort is left unchanged.
            if (choosen == null)
                return;
            // A label that matches none of these leaves SortToUse unchanged; the rows are still
            // rebuilt below.
            if (choosen.Equals(Translations.ListContent_SortChoice_SortOption_Alphabetic, StringComparison.OrdinalIgnoreCase))
                SortToUse = ListContentSortOption.Alphabetic;
            else if (choosen.Equals(Translations.ListContent_SortChoice_SortOption_AlphabeticReverse, StringComparison.OrdinalIgnoreCase))
                SortToUse = ListContentSortOption.AlphabeticReverse;
            else if (choosen.Equals(Translations.ListContent_SortChoice_SortOption_Rank, StringComparison.OrdinalIgnoreCase))
                SortToUse = ListContentSortOption.Rank;
            else if (choosen.Equals(Translations.ListContent_SortChoice_SortOption_RankReverse, StringComparison.OrdinalIgnoreCase))
                SortToUse = ListContentSortOption.RankReversed;
            else if (choosen.Equals(Translations.ListContent_SortChoice_SortOption_Year, StringComparison.OrdinalIgnoreCase))
                SortToUse = ListContentSortOption.Year;
            else if (choosen.Equals(Translations.ListContent_SortChoice_SortOption_YearReverse, StringComparison.OrdinalIgnoreCase))
                SortToUse = ListContentSortOption.YearReverse;
            else if (choosen.Equals(Translations.ListContent_SortChoice_SortOption_ListedAt, StringComparison.OrdinalIgnoreCase))
                SortToUse = ListContentSortOption.ListedAt;
            else if (choosen.Equals(Translations.ListContent_SortChoice_SortOption_ListedAtReverse, StringComparison.OrdinalIgnoreCase))
                SortToUse = ListContentSortOption.ListedAtReverse;

            // The loaded items are sorted again in memory, without reloading.
            GenerateItems();
        }

        /// <summary>
        /// Raises an Items change without changing the items, so the page rebinds them (e.g. after
        /// switching between list and grid).
        /// </summary>
        public void SimulateItemsChange()
        {
            RaisePropertyChanged(nameof(Items));
        }

        /// <summary>
        /// Asks for confirmation, deletes the list and leaves the page.
        /// </summary>
        public async Task DeleteAsync()
        {
            // Read once, so the check, the question and the delete all use the same view model.
            var userListViewModel = UserListViewModel;
            // A missing view model, or a CanDelete that is false or null, returns without any
            // message.
            if (userListViewModel?.CanDelete != true)
            {
                return;
            }

            // The list name is shown as the question's text. A "no" returns with nothing changed.
            if (!await ServiceLocatorMirovia.MessageService.AskQuestionAsync(Translations.MovieDetails_AskRemovingTitle, userListViewModel.UserList.Name))
            {
                return;
            }

            try
            {
                IsLoading = true;
                // The page is left only after the delete returns. If it throws, the page stays and
                // shows the error toast.
                await userListViewModel.DeleteAsync(removeFromUserLists: true);
                ServiceLocatorMirovia.NavigationService.NavigateBack();
            }
            catch (Exception ex)
            {
                ErrorManagementService.RecordExceptionForAnalytic(ex, nameof(ListContentViewModel), nameof(DeleteAsync));
                ServiceLocatorMirovia.MessageService.DisplayErrorToastAsync(ex).FireAndForgetSafeAsync();
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// Removes an item from the list shown: from the watchlist or the ignored recommendations
        /// for those two, from the trakt list otherwise.
        /// </summary>
        public async Task RemoveItemFromListAsync(UserListItemViewModel item)
        {
            // Ad rows have no Data, so asking to remove one does nothing.
            var data = item?.Data;
            var userList = UserListViewModel?.UserList;
            if (data == null || userList == null)
            {
                return;
            }

            // Every item type other than Movie is treated as a show.
            var mediaItemType = data.UserListItemType == UserListItemType.Movie ? MediaItemType.Movie : MediaItemType.Show;

            try
            {
                IsLoading = true;

                // The recommendations check comes before the watchlist check, and a list that is
                // neither goes to the trakt list query.
                if (userList.IsPersonalRecommendations)
                {
                    // The service shows its own toasts, success or failure.
                    await PersonalRecommendationsManagementService.Instance.SetPersonalRecommendationAsync(data.ShowId, mediaItemType, false);
                }
                else if (userList.IsWatchlist)
                {
                    if (mediaItemType == MediaItemType.Movie)
                    {
                        await MovieManagementService.TryToUnWatchlistAsync(data.ShowId);
                    }
                    else
                    {
                        await ShowManagementService.RemoveShowFromWatchlistAsync(data.ShowId);
                    }
                }
                else
                {
                    // Both movies and shows pass their ShowId, with the media type telling them
                    // apart; only this branch shows the done toast here.
                    await new RemoveMediaItemFromAListQuery(userList.Id, data.ShowId, mediaItemType).ExecuteAsync();
                    ServiceLocatorMirovia.MessageService.DisplayToastAsync(Translations.Global_ItsDone).FireAndForgetSafeAsync();
                }

                // Reached only when the removal above returned without throwing. The row is
                // removed in place rather than rebuilt, so the other rows, ads included, stay in
                // the collection as they are.
                _loadedItems.Remove(data);
                Items?.Remove(item);
                // When the last real item goes, only ad rows remain, for example [ad], and the
                // page switches to its empty state.
                IsEmpty = Items == null || !Items.Any(i => !i.IsAd);
                // Lets the user lists page refresh its counts.
                Mediator.RaiseUserListsNeedRefresh();
            }
            catch (Exception ex)
            {
                ErrorManagementService.RecordExceptionForAnalytic(ex, nameof(ListContentViewModel), nameof(RemoveItemFromListAsync));
                ServiceLocatorMirovia.MessageService.DisplayErrorToastAsync(ex).FireAndForgetSafeAsync();
            }
            finally
            {
                IsLoading = false;
            }
        }

        #endregion

        #region private methods

        /// <summary>
        /// The watchlist and the ignored recommendations are built here, as on the user lists page;
        /// other lists are looked for among the cached own and liked lists, then on trakt.
        /// </summary>
        private static async Task<UserList> FindUserListAsync(string listId)
        {
            // The two built-in lists are made here with translated texts, with no query.
            if (listId == UserList.FAKE_WATCHLIST_ID)
            {
                return new UserList
                {
                    Id = UserList.FAKE_WATCHLIST_ID,
                    Name = Translations.Watchlist_Name,
                    Description = Translations.Watchlist_Description,
                    UserName = "me"
                };
            }

            if (listId == UserList.FAKE_RECOMMENDATIONS_ID)
            {
                return new UserList
                {
                    Id = UserList.FAKE_RECOMMENDATIONS_ID,
                    Name = Translations.MyRecommendations_Name,
                    Description = Translations.MyRecommendations_Description,
                    UserName = "me"
                };
            }

            // The order is cached own lists, cached liked lists, remote own lists, then remote
            // liked lists. Thanks to ??, a later query runs only when the earlier ones found no
            // match, and a query that returns null is simply passed over.
            var userList = (await new GetUserListsQuery { DisableRemoteReading = true }.ExecuteAsync())?.FirstOrDefault(l => l.Id == listId)
                           ?? (await new GetLikedListQuery { DisableRemoteReading = true }.ExecuteAsync())?.FirstOrDefault(l => l.Id == listId)
                           ?? (await new GetUserListsQuery().ExecuteAsync())?.FirstOrDefault(l => l.Id == listId)
                           ?? (await new GetLikedListQuery().ExecuteAsync())?.FirstOrDefault(l => l.Id == listId);

            // A list found nowhere gets a placeholder with an empty name and the user "me".
            return userList ?? new UserList { Id = listId, Name = string.Empty, UserName = "me" };
        }

        /// <summary>
        /// Sorts the loaded items and, unless ads are removed, puts an ad at index 4 and then every
        /// 10 slots, as on the user lists page.
        /// </summary>
        private void GenerateItems()
        {
            IEnumerable<UserListItem> order;
            // Missing years and dates go last in both directions. For example, years 2001, null
            // and 1999 give 1999, 2001, null with Year and 2001, 1999, null with YearReverse.
            switch (SortToUse)
            {
                case ListContentSortOption.Alphabetic:
                    order = _loadedItems.OrderBy(i => i.TitleForSort);
                    break;
                case ListContentSortOption.AlphabeticReverse:
                    order = _loadedItems.OrderByDescending(i => i.TitleForSort);
                    break;
                case ListContentSortOption.RankReversed:
                    order = _loadedItems.OrderByDescending(i => i.Rank);
                    break;
                case ListContentSortOption.Year:
                    order = _loadedItems.OrderBy(i => i.Year ?? int.MaxValue);
                    break;
                case ListContentSortOption.YearReverse:
                    order = _loadedItems.OrderByDescending(i => i.Year ?? int.MinValue);
                    break;
                case ListContentSortOption.ListedAt:
                    order = _loadedItems.OrderBy(i => i.ListedAt ?? DateTime.MaxValue);
                    break;
                case ListContentSortOption.ListedAtReverse:
                    order = _loadedItems.OrderByDescending(i => i.ListedAt ?? DateTime.MinValue);
                    break;
                case ListContentSortOption.Rank:
                default:
                    // Rank is also used for any stored value that matches no case.
                    order = _loadedItems.OrderBy(i => i.Rank);
                    break;
            }

            // Each row gets this view model as its parent, for the actions the row triggers.
            var items = new ObservableCollection<UserListItemViewModel>(order.Select(i => new UserListItemViewModel(i, this)));

            // An empty list gets no ad rows, and neither does any list once ad removal applies.
            if (items.Any() && !ServiceLocatorMirovia.InAppPurchaseManager.ShouldRemoveAds)
            {
                var wasInserted = false;
                // The bound is the count, which grows with each ad. With 20 items, ads go to index
                // 4 (count 21) and index 14 (count 22), and 24 stops the loop, so 9 real items lie
                // between two ads. With 12 items there is one ad, at index 4.
                for (var index = 4; index < items.Count; index += 10)
                {
                    items.Insert(index, new UserListItemViewModel(null, this));
                    wasInserted = true;
                }

                // A list of 1 to 4 items never reaches index 4, so its single ad goes at the end:
                // with 3 items it lands at index 3.
                if (!wasInserted)
                {
                    items.Add(new UserListItemViewModel(null, this));
                }
            }

            // Based on the loaded items, so ad rows never make the list look non-empty.
            IsEmpty = !_loadedItems.Any();
            // Set last, so the page receives the finished collection in a single property change.
            Items = items;
        }

        #endregion
    }
}
