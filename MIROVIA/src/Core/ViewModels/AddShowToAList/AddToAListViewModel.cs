/*
 * Backs a page that lets the user put one show or media item into one of their lists, and create,
 * update or delete lists from there. Navigation supplies the target id and media type, which are
 * stored and passed into every UserListViewModel built later. Loading runs in two passes under one
 * lock: a first pass that may read cached lists, then a forced refresh that replaces UserLists.
 * Create, update and delete change UserLists in place and raise a mediator event about list
 * changes. They report failures with an error toast, and every method here toggles IsLoading.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using MIROVIA.AsyncHelpers;
using MIROVIA.Common;
using MIROVIA.Core.Infra;
using MIROVIA.DataAccess;
using MIROVIA.Domain;
using MIROVIA.Domain.Enums;
using MIROVIA.Helpers.IOC;
using MIROVIA.i18n;
using MIROVIA.Core.ViewModels.UserLists;
using MIROVIA.MVVM.NavigationFramework;

namespace MIROVIA.Core.ViewModels.AddShowToAList
{
    public class AddToAListViewModel : BaseViewModel
    {
        /// <summary>
        /// Held for the whole of InitAsync, so the cached pass and the forced refresh it triggers
        /// do not overlap or write UserLists at the same time.
        /// </summary>
        readonly AsyncLock _initAsyncLock = new AsyncLock();

        private bool _isUserListsEmpty;
        public bool IsUserListsEmpty
        {
            get => _isUserListsEmpty;
            set => SetProperty(ref _isUserListsEmpty, value);
        }

        private string _showName;
        public string ShowName
        {
            get => _showName;
            set => SetProperty(ref _showName, value);
        }

        /// <summary>
        /// Cleared at the start of each InitAsync pass and set only when that pass fails outside
        /// the swallowed first fetch.
        /// </summary>
        private bool _isInError;
        public bool IsInError
        {
            get => _isInError;
            set => SetProperty(ref _isInError, value);
        }

        private ObservableCollection<UserListViewModel> _userLists;
        public ObservableCollection<UserListViewModel> UserLists
        {
            get => _userLists;
            set => SetProperty(ref _userLists, value);
        }

        /// <summary>
        /// Both are set from navigation parameters before InitAsync starts, and each
        /// UserListViewModel built here receives them.
        /// </summary>
        string _targetShowId;
        MediaItemType _mediaItemType;

        protected override Task OnNavigatedToCoreAsync(PageNavigationMode navMode, IDictionary<string, string> context)
        {
            // A missing sId shows an unawaited error toast and goes back. Base is still called so
            // navigation completes, but InitAsync is never started.
            if (!context.TryGetValue("sId", out var sId))
            {
                ServiceLocatorMirovia.MessageService.DisplayErrorToastAsync();
                ServiceLocatorMirovia.NavigationService.NavigateBack();
                return base.OnNavigatedToCoreAsync(navMode, context);
            }
            _targetShowId = sId;

            // Enum.TryParse here is case-sensitive and also accepts numeric strings, so "1" parses
            // even when no member has that value.
            if (!(context.TryGetValue("MediaItemType", out string mediaItemTypeString) && Enum.TryParse(mediaItemTypeString, out MediaItemType mediaItemType)))
            {
                ServiceLocatorMirovia.MessageService.DisplayErrorToastAsync();
                ServiceLocatorMirovia.NavigationService.NavigateBack();
                return base.OnNavigatedToCoreAsync(navMode, context);
            }
            _mediaItemType = mediaItemType;

            // dpt is optional; without it ShowName keeps its previous value.
            if (context.TryGetValue("dpt", out var dpt))
            {
                ShowName = dpt;
            }

            // Not awaited, so navigation returns at once while lists load; exceptions are left to
            // FireAndForgetSafeAsync.
            InitAsync(forceRefresh: false).FireAndForgetSafeAsync();

            return base.OnNavigatedToCoreAsync(navMode, context);
        }

        /// <summary>
        /// Called with false on navigation, and that pass starts a second pass with true, which
        /// bypasses the cache. For example, a cached read shows older lists quickly, then the
        /// refresh pass replaces UserLists with fresh ones. The true pass starts no further pass,
        /// which ends the chain.
        /// </summary>
        public async Task InitAsync(bool forceRefresh)
        {
            using (await _initAsyncLock.LockAsync())
            {
                try
                {
                    IsLoading = true;

                    List<UserList> userLists = null;
                    IsUserListsEmpty = false;
                    IsInError = false;

                    // A failing first fetch is swallowed so the plain query below can still run.
                    // Only a failure there reaches the outer catch and sets IsInError.
                    try
                    {
                        userLists = await new GetUserListsQuery { DisableReadFromCache = forceRefresh }.ExecuteAsync();
                    }
                    catch { }

                    // Retries without DisableReadFromCache, so an empty or failed forced refresh
                    // falls back to what the default query returns instead of leaving no lists.
                    if (userLists == null || !userLists.Any())
                    {
                        userLists = await new GetUserListsQuery().ExecuteAsync();
                    }

                    // The watchlist entry is inserted after both fetch attempts, so the list
                    // always holds at least this one item. Its id is a fixed placeholder, not a
                    // stored list id. A copy takes it: the query's list is its in-memory cache.
                    userLists = userLists.ToList();
                    userLists.Insert(0,
                                     new UserList
                                     {
                                         Id = "FAKE_WATCHLIST_ID",
                                         Name = Translations.Watchlist_Name
                                     });

                    if (!userLists.Any())
                    {
                        IsUserListsEmpty = true;
                    }
                    else
                    {
                        // A new collection replaces the old one instead of being edited in place,
                        // so bindings see one property change per pass.
                        UserLists = new ObservableCollection<UserListViewModel>(userLists.Select(l => new UserListViewModel(l, _mediaItemType, _targetShowId)));
                    }

                    if (!forceRefresh)
                    {
                        // Started while the lock is still held; the refresh pass waits on
                        // _initAsyncLock until this pass leaves the using block.
                        InitAsync(forceRefresh: true).FireAndForgetSafeAsync();
                    }
                }
                catch (Exception ex)
                {
                    IsInError = true;
                    ErrorManagementService.RecordExceptionForAnalytic(ex, "AddToAListViewModel", "InitAsync");
                }
                finally
                {
                    IsLoading = false;
                }
            }
        }

        public async Task<bool> TryToCreateListAsync(string name, string description)
        {
            // Started before the work, so the delay runs alongside the query. A 300 ms create
            // still returns after about 1000 ms, while a 1500 ms one returns after about 1500 ms.
            // Success and failure both wait on it.
            var minWait = Task.Delay(1000);

            try
            {
                IsLoading = true;

                // A null or empty name gets a generated one stamped with the local time in the
                // invariant full date and short time pattern, so the text does not vary with
                // device culture.
                if (string.IsNullOrEmpty(name))
                {
                    name = $"List created in TV Show Tracker {DateTime.Now.ToString("f", CultureInfo.InvariantCulture)}";
                }

                var updatedList = await new CreateAListQuery(name, description).ExecuteAsync();

                // The new list goes at the end, after the watchlist entry and the existing lists.
                // If InitAsync has not yet built UserLists, nothing is added.
                UserLists?.Add(new UserListViewModel(updatedList, _mediaItemType, _targetShowId));

                // Raised before the minimum wait, while the call is still in progress.
                Mediator.RaiseUserListsNeedRefresh();

                await minWait;

                return true;
            }
            catch (Exception ex)
            {
                await minWait;
                ErrorManagementService.RecordExceptionForAnalytic(ex, "AddToAListViewModel", "CreateListAsync");
                ServiceLocatorMirovia.MessageService.DisplayErrorToastAsync(ex).FireAndForgetSafeAsync();
            }
            finally
            {
                IsLoading = false;
            }

            // Reached only through the catch block, after the error has been recorded and the
            // toast started.
            return false;
        }

        public async Task DeleteListAsync(UserListViewModel userListViewModel)
        {
            try
            {
                IsLoading = true;

                // Deletion runs first; if it throws, the entry stays in UserLists and the mediator
                // event is not raised.
                await userListViewModel.DeleteAsync(removeFromUserLists: false);

                if (UserLists.Contains(userListViewModel))
                {
                    UserLists.Remove(userListViewModel);
                }

                Mediator.RaiseUserListsNeedRefresh();
            }
            catch (Exception ex)
            {
                ErrorManagementService.RecordExceptionForAnalytic(ex, "AddToAListViewModel", "DeleteListAsync");
                ServiceLocatorMirovia.MessageService.DisplayErrorToastAsync(ex).FireAndForgetSafeAsync();
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// Follows the same steps as TryToCreateListAsync, with targetId naming the list to change:
        /// the same default name, minimum wait and toast on failure.
        /// </summary>
        public async Task<bool> TryToUpdateListAsync(string targetId, string name, string description)
        {
            var minWait = Task.Delay(1000);

            try
            {
                IsLoading = true;

                if (string.IsNullOrEmpty(name))
                {
                    name = $"List created in TV Show Tracker {DateTime.Now.ToString("f", CultureInfo.InvariantCulture)}";
                }

                var updatedList = await new UpdateAListQuery(targetId, name, description).ExecuteAsync();

                UserLists?.Add(new UserListViewModel(updatedList, _mediaItemType, _targetShowId));

                Mediator.RaiseUserListsNeedRefresh();

                await minWait;

                return true;
            }
            catch (Exception ex)
            {
                await minWait;
                ErrorManagementService.RecordExceptionForAnalytic(ex, "AddToAListViewModel", "CreateListAsync");
                ServiceLocatorMirovia.MessageService.DisplayErrorToastAsync(ex).FireAndForgetSafeAsync();
            }
            finally
            {
                IsLoading = false;
            }

            return false;
        }
    }
}
