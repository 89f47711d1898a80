/*
 * Builds the home screen's list of user lists. It loads the user's own lists and liked lists,
 * sorts them by a saved choice, and mixes in section headers, two added entries and ad slots.
 * LoadUsersListsAsync first fills the collection from cached queries so something shows quickly.
 * It then fetches again with the caches bypassed and rebuilds the collection; both passes go
 * through GenerateUserList, which replaces UserLists as a whole. A Mediator refresh event forces a
 * reload, and ChangeSortAsync re-sorts the entries already shown without querying.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using MIROVIA.AsyncHelpers;
using MIROVIA.Common;
using MIROVIA.Core.Common;
using MIROVIA.Core.Infra;
using MIROVIA.DataAccess;
using MIROVIA.DataAccess.Infra;
using MIROVIA.Domain;
using MIROVIA.Domain.Enums;
using MIROVIA.Helpers;
using MIROVIA.Helpers.IOC;
using MIROVIA.i18n;
using Plugin.Settings;

namespace MIROVIA.Core.ViewModels.UserLists
{
    /// <summary>
    /// The constructor subscribes to a Mediator event, so Mediator keeps a reference to this
    /// instance through that handler until Dispose removes it.
    /// </summary>
    public class UserListsViewModel : BaseViewModel, IDisposable
    {
        #region private properties

        /// <summary>
        /// Makes loads run one at a time, so a refresh event that arrives during a load waits for
        /// it instead of fetching at the same moment.
        /// </summary>
        private readonly AsyncLock _loadUserListsAsyncLock = new AsyncLock();
        bool _isLoadingUserLists;
        bool _isUserListsEmpty;
        bool _isUserListsInError;
        ObservableCollection<UserListViewModel> _userLists;
        /// <summary>
        /// Counts shown on the added recommendations and watchlist entries; each stays null until
        /// its query succeeds and keeps its earlier value if a later query throws.
        /// </summary>
        int? _perRecoCount;
        int? _watchlistCount;

        #endregion

        #region ctor

        public UserListsViewModel()
        {
            Mediator.UserListsNeedRefresh += OnUserListsNeedRefresh;
        }

        void OnUserListsNeedRefresh(object sender, EventArgs e)
        {
            // Passes reload true so the lists are rebuilt even when already loaded; the handler
            // does not await the load.
            LoadUsersListsAsync(true).FireAndForgetSafeAsync();
        }

        #endregion

        #region binded properties

        /// <summary>
        /// True once UserLists has any entry at all, headers and ads included, and false while it
        /// is null.
        /// </summary>
        public bool IsUserListsLoaded => UserLists?.Any() ?? false;

        /// <summary>
        /// Set on every call to LoadUsersListsAsync, including the calls that return early.
        /// </summary>
        public bool IsUserListsAskedToLoadOnce { get; set; } = false;

        public bool IsLoadingUserLists
        {
            get { return _isLoadingUserLists; }
            set { SetProperty(ref _isLoadingUserLists, value); }
        }

        public bool IsUserListsEmpty
        {
            get { return _isUserListsEmpty; }
            set { SetProperty(ref _isUserListsEmpty, value); }
        }

        public bool IsUserListsInError
        {
            get { return _isUserListsInError; }
            set { SetProperty(ref _isUserListsInError, value); }
        }

        public ListSortOption SortToUse
        {
            // Stored as an int under the key "UserListsSort" through Plugin.Settings, with Rank
            // used when nothing is stored; setting it does not rebuild the list by itself.
            get => (ListSortOption)CrossSettings.Current.GetValueOrDefault("UserListsSort", (int)ListSortOption.Rank);
            set => CrossSettings.Current.AddOrUpdateValue("UserListsSort", (int)value);
        }

        public ObservableCollection<UserListViewModel> UserLists
        {
            get { return _userLists; }
            set { SetProperty(ref _userLists, value); }
        }
        #endregion
        #region public methods

        public async Task LoadUsersListsAsync(bool reload = false)
        {
            IsUserListsAskedToLoadOnce = true;
            // Before the first sync, the method only raises the loading flag and returns without
            // taking the lock, so a later call has to do the actual load.
            if (!LocalSettingsService.Instance.IsFirstSyncEverDone)
            {
                IsLoadingUserLists = true;
                return;
            }

            // Fast exit that avoids waiting on the lock when a normal load is not needed.
            if (IsUserListsLoaded && !reload)
                return;
            using (await _loadUserListsAsyncLock.LockAsync())
            {
                // Checked again because another caller may have finished a load while this one
                // waited for the lock.
                if (IsUserListsLoaded && !reload)
                    return;
                try
                {
                    IsLoading = true;
                    IsLoadingUserLists = true;
                    IsUserListsEmpty = false;
                    IsUserListsInError = false;

                    List<UserList> userLists;
                    try
                    {
                        // First pass: every query here uses DisableRemoteReading, so it reads only
                        // local data.
                        var personalRecoDto = await new GetPersonalRecommendationsQuery
                        {
                            DisableRemoteReading = true
                        }.ExecuteAsync();
                        _perRecoCount = personalRecoDto.Count;
                    }
                    catch (Exception e)
                    {
                        // A failed count query is only logged, so the lists still load and that
                        // entry keeps its previous count.
                        e.WriteLineIfDebuggerAttached();
                    }
                    try
                    {
                        var watchlistShows = await new GetWatchListShowsQuery("me")
                        {
                            DisableRemoteReading = true
                        }.ExecuteAsync();
                        var watchlistMovies = await new GetWatchListMoviesQuery("me")
                        {
                            DisableRemoteReading = true
                        }.ExecuteAsync();
                        // This counts watchlist shows plus watchlist movies. For example, 3 shows
                        // and 5 movies give 8.
                        _watchlistCount = watchlistShows.Count + watchlistMovies.Count;
                    }
                    catch (Exception e)
                    {
                        e.WriteLineIfDebuggerAttached();
                    }

                    userLists = await new GetUserListsQuery
                    {
                        DisableRemoteReading = true
                    }.ExecuteAsync();
                    var likedLists = await new GetLikedListQuery
                    {
                        DisableRemoteReading = true
                    }.ExecuteAsync();
                    // Own lists come before liked lists in the combined list; a null or empty
                    // result adds nothing.
                    var userListAll = new List<UserList>();
                    if (userLists != null && userLists.Any())
                        userListAll.AddRange(userLists);
                    if (likedLists != null && likedLists.Any())
                        userListAll.AddRange(likedLists);

                    // The collection is built from cached data only when some exists, and the
                    // spinner is cleared so those lists stay on screen while the fresh fetch runs.
                    if (userListAll.Any())
                    {
                        GenerateUserList(userListAll);
                        IsLoadingUserLists = false;
                    }

                    try
                    {
                        // Second pass skips every cache. The empty catch leaves userLists holding
                        // the first-pass value when this fetch throws, so a network error still
                        // shows the cached lists.
                        userLists = await new GetUserListsQuery
                        {
                            DisableReadFromCache = true,
                            DisableReadFromPersistentCache = true,
                            DisableMemoryCache = true
                        }.ExecuteAsync();
                    }
                    catch
                    {
                    }
                    try
                    {
                        // Same fallback as above: if this fetch throws, likedLists keeps the
                        // cached result.
                        likedLists = await new GetLikedListQuery
                        {
                            DisableReadFromCache = true,
                            DisableReadFromPersistentCache = true,
                            DisableMemoryCache = true
                        }.ExecuteAsync();
                    }
                    catch
                    {
                    }
                    userListAll = new List<UserList>();
                    if (userLists != null && userLists.Any())
                        userListAll.AddRange(userLists);
                    if (likedLists != null && likedLists.Any())
                        userListAll.AddRange(likedLists);

                    // When both fresh results are empty, the empty flag is set and the method
                    // returns without clearing UserLists; the finally block still resets the
                    // loading flags.
                    if (!userListAll.Any())
                    {
                        IsUserListsEmpty = !userListAll.Any();
                        return;
                    };
                    GenerateUserList(userListAll);
                    IsUserListsEmpty = false;
                }
                catch (Exception ex)
                {
                    // Reached by exceptions not caught above, for example from the cached list
                    // queries or from GenerateUserList; the finally block clears both loading
                    // flags on every path.
                    IsUserListsInError = true;
                    ErrorManagementService.RecordExceptionForAnalytic(ex, "HomeViewModel", "LoadUsersListsAsync");
                }
                finally
                {
                    IsLoadingUserLists = false;
                    IsLoading = false;
                }
            }
        }

        /// <summary>
        /// Builds a whole new collection and assigns it to UserLists only at the end, so bindings
        /// see one replacement. Entries flagged as watchlist or personal recommendations are
        /// dropped here.
        /// </summary>
        void GenerateUserList(List<UserList> itemsDto)
        {
            // OrderBy(IsLikedList) puts own lists (false) before liked lists (true), and the
            // chosen sort orders only within each group. Example with Alphabetic: own B, liked A,
            // own A become own A, own B, liked A.
            var aOrder = itemsDto.Where(i => !i.IsWatchlist && !i.IsPersonalRecommendations).OrderBy(l => l.IsLikedList);
            // Fallback order used when SortToUse matches none of the cases below.
            var order = aOrder.ThenBy(i => i.Rank);

            // Choose the sort to use
            switch (SortToUse)
            {
                case ListSortOption.Alphabetic:
                    order = aOrder.ThenBy(i => i.NameForSort);
                    break;
                case ListSortOption.AlphabeticReverse:
                    order = aOrder.ThenByDescending(i => i.NameForSort);
                    break;
                case ListSortOption.Rank:
                    order = aOrder.ThenBy(i => i.Rank);
                    break;
                case ListSortOption.RankReversed:
                    order = aOrder.ThenByDescending(i => i.Rank);
                    break;
                case ListSortOption.UpdatedAt:
                    order = aOrder.ThenBy(i => i.UpdatedAd);
                    break;
                case ListSortOption.UpdatedAtReverse:
                    order = aOrder.ThenByDescending(i => i.UpdatedAd);
                    break;
                case ListSortOption.Items:
                    order = aOrder.ThenBy(i => i.ItemCount);
                    break;
                case ListSortOption.ItemsReverse:
                    order = aOrder.ThenByDescending(i => i.ItemCount);
                    break;
            }
            var userListObservable = new ObservableCollection<UserListViewModel>(order.Select(l => new UserListViewModel(l)));
            // Both added entries are inserted at index 0. The recommendations entry goes in
            // second, so it ends up first, with the watchlist second and both ahead of every real
            // list.
            userListObservable.Insert(0, new UserListViewModel(new UserList
            {
                Id = "FAKE_WATCHLIST_ID",
                IsLikedList = false,
                Name = Translations.Watchlist_Name,
                Description = Translations.Watchlist_Description,
                ItemCount = _watchlistCount
            }));
            userListObservable.Insert(0, new UserListViewModel(new UserList
            {
                Id = "FAKE_RECOMMENDATIONS_ID",
                IsLikedList = false,
                Name = Translations.MyRecommendations_Name,
                Description = Translations.MyRecommendations_Description,
                ItemCount = _perRecoCount
            }));
            // The first entry at this point is the recommendations entry, built with IsLikedList
            // false, so the own-lists header goes to the very top.
            if (userListObservable.Count > 0 && !userListObservable.First().UserList.IsLikedList)
                userListObservable.Insert(0, new UserListViewModel(Translations.Home_UserLists_Code_OwnLists));
            // Finds the first real liked list and puts the liked-lists header just before it.
            // IsItem skips headers, break limits the header to one, and no header is added when
            // there are no liked lists.
            for (var index = 0; index < userListObservable.Count; index++)
            {
                var itemVm = userListObservable[index];
                if (!itemVm.IsItem || !itemVm.UserList.IsLikedList) 
                    continue;
                userListObservable.Insert(index, new UserListViewModel(Translations.Home_UserLists_Code_LikedLists));
                break;
            }
            // Ads are added only when they are not turned off and the input had at least one list;
            // that input count is taken before the watchlist and recommendation entries are
            // filtered out.
            if (!ServiceLocatorMirovia.InAppPurchaseManager.ShouldRemoveAds && itemsDto.Any())
            {
                var i = 0;
                var wasInserted = false;
                // Each insert makes the list longer, which the loop bound sees. With 12 entries, a
                // slot goes in at 4 (13 entries), then 14 is past the end: one ad. With 20
                // entries, slots go in at 4 and 14: two ads. The flag passed in is true, false,
                // true, and so on.
                for (var index = 4; index < userListObservable.Count; index+=10)
                {
                    var isAdult = i++%2 == 0;
                    userListObservable.Insert(index, new UserListViewModel(isAdult));
                    wasInserted = true;
                }
                // A list with fewer than five entries still gets one ad, added at the end with
                // true.
                if (!wasInserted)
                    userListObservable.Add(new UserListViewModel(true));
            }
            UserLists = userListObservable;
        }

        public async Task ChangeSortAsync()
        {
            // A null result means the chooser was dismissed. Otherwise the returned text is
            // matched case-insensitively against the same translated labels; text that matches
            // none leaves SortToUse unchanged, but the list is still rebuilt.
            var choosen = await ServiceLocatorMirovia.MessageService.OpenChooserAsync(Translations.MoviesLists_SortChoice_Title, string.Empty, Translations.UserLists_SortChoice_SortOption_Alphabetic, Translations.UserLists_SortChoice_SortOption_AlphabeticReverse, Translations.UserLists_SortChoice_SortOption_Rank, Translations.UserLists_SortChoice_SortOption_RankReverse, Translations.UserLists_SortChoice_SortOption_Items, Translations.UserLists_SortChoice_SortOption_ItemsReverse, Translations.UserLists_SortChoice_SortOption_UpdatedAt, Translations.UserLists_SortChoice_SortOption_UpdatedAtReverse);
            if(choosen == null)
                return;
            if (choosen.Equals(Translations.UserLists_SortChoice_SortOption_Alphabetic, StringComparison.OrdinalIgnoreCase))
                SortToUse = ListSortOption.Alphabetic;
            else if (choosen.Equals(Translations.UserLists_SortChoice_SortOption_AlphabeticReverse, StringComparison.OrdinalIgnoreCase))
                SortToUse = ListSortOption.AlphabeticReverse;
            else if (choosen.Equals(Translations.UserLists_SortChoice_SortOption_Rank, StringComparison.OrdinalIgnoreCase))
                SortToUse = ListSortOption.Rank;
            else if (choosen.Equals(Translations.UserLists_SortChoice_SortOption_RankReverse, StringComparison.OrdinalIgnoreCase))
                SortToUse = ListSortOption.RankReversed;
            else if (choosen.Equals(Translations.UserLists_SortChoice_SortOption_UpdatedAt, StringComparison.OrdinalIgnoreCase))
                SortToUse = ListSortOption.UpdatedAt;
            else if (choosen.Equals(Translations.UserLists_SortChoice_SortOption_UpdatedAtReverse, StringComparison.OrdinalIgnoreCase))
                SortToUse = ListSortOption.UpdatedAtReverse;
            else if (choosen.Equals(Translations.UserLists_SortChoice_SortOption_Items, StringComparison.OrdinalIgnoreCase))
                SortToUse = ListSortOption.Items;
            else if (choosen.Equals(Translations.UserLists_SortChoice_SortOption_ItemsReverse, StringComparison.OrdinalIgnoreCase))
                SortToUse = ListSortOption.ItemsReverse;

            // Re-sorts from the view models already shown, with headers and ads removed by IsItem.
            // No query runs, so the order changes without a reload; nothing happens before the
            // first load.
            var uls = UserLists?.Where(i => i.IsItem).Select(ul => ul.UserList).ToList();
            if (uls != null)
                GenerateUserList(uls);
        }

        public void Dispose()
        {
            // Removes the handler added in the constructor, so refresh events no longer reach this
            // instance.
            Mediator.UserListsNeedRefresh -= OnUserListsNeedRefresh;
        }

        #endregion
    }

}
