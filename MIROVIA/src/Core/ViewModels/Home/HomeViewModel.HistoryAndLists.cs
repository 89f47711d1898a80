/*
 * Loads the home screen's watch history and user lists, handles creating and deleting lists, and
 * holds the bindable status flags for history, lists and stats. History and lists load the same
 * way. Each call records that it was requested, waits if the first sync has not completed, and
 * returns early if data is already present unless reload is set. It then takes its own async lock
 * and checks again before fetching. When ShouldRemoveAds is false, empty placeholder entries are
 * spaced through both result collections. Loading, empty and error flags are reset before each
 * fetch and set afterwards so the view can pick which state to show.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.ObjectModel;

using Plugin.Settings;
using Plugin.Settings.Abstractions;

using MIROVIA.Domain;
using MIROVIA.Domain.Enums;
using MIROVIA.DataAccess;
using MIROVIA.Core.ViewModels.Home;
using MIROVIA.Core.ViewModels.UserLists;
using MIROVIA.Core.Common;
using MIROVIA.DataAccess.Infra;
using MIROVIA.Helpers.IOC;
using MIROVIA.Common;
using MIROVIA.Helpers;
using MIROVIA.AsyncHelpers;
using MIROVIA.i18n;
using MIROVIA.Enumerables;
using MIROVIA.Core.Infra;

namespace MIROVIA.Core.ViewModels.Home
{
    public partial class HomeViewModel : BaseViewModel
    {
        #region User History
        public bool IsUserHistoryEmpty
        {
            get
            {
                return _isUserHistoryEmpty;
            }
            set
            {
                SetProperty(ref _isUserHistoryEmpty, value);
            }
        }

        public List<KeyedList<string, HistoryItem>> UserEpisodeHistoryItems
        {
            get
            {
                return _userEpisodeHistoryItems;
            }
            set
            {
                SetProperty(ref _userEpisodeHistoryItems, value);
            }


        }

        public bool IsUserHistoryInError
        {
            get
            {
                return _isUserHistoryInError;
            }
            set
            {
                SetProperty(ref _isUserHistoryInError, value);
            }
        }

        public bool IsUserHistoryInErrorBecauseOfTrakt
        {
            get
            {
                return _isUserHistoryInErrorBecauseOfTrakt;
            }
            set
            {
                SetProperty(ref _isUserHistoryInErrorBecauseOfTrakt, value);
            }
        }

        public bool IsUserHistoryLoaded
        {
            get
            {
                return _isUserHistoryLoaded;
            }
            set
            {
                SetProperty(ref _isUserHistoryLoaded, value);
            }
        }

        public bool IsLoadingUserHistory
        {
            get
            {
                return _isLoadingUserHistory;
            }
            set
            {
                SetProperty(ref _isLoadingUserHistory, value);
            }


        }

        /// <summary>
        /// Plain auto-property with no change notification; LoadUsersHistoryAsync sets it on every
        /// call, including calls that return early because the first sync is not done.
        /// </summary>
        public bool IsUserHistoryAskedToLoadOnce
        {
            get;
            set;
        }

        /// <summary>
        /// Fetches page 1 of episode history in the selected data language, grouped into day
        /// sections. Concurrent callers are serialized by _loadUserHistoryAsyncLock, and only a run
        /// that succeeds sets IsUserHistoryLoaded, so a failed or empty run is retried on the next
        /// call.
        /// </summary>
        public async Task LoadUsersHistoryAsync(bool reload = false)
        {
            IsUserHistoryAskedToLoadOnce = true;

            // Before the first sync the loading flag is left true and nothing is fetched; it stays
            // true until a later call reaches the finally block below.
            if (!LocalSettingsService.Instance.IsFirstSyncEverDone)
            {
                IsLoadingUserHistory = true;
                return;
            }
            
            if(IsUserHistoryLoaded && reload == false)
            {
                return;
            }

            using (await _loadUserHistoryAsyncLock.LockAsync())
            {
                // Checked again inside the lock because another caller may have finished loading
                // while this one waited.
                if (IsUserHistoryLoaded && reload == false)
                {
                    return;
                }

                try
                {
                    IsLoadingUserHistory = true;
                    // The stats error flag is cleared here because it is recomputed below from
                    // "history is empty and the remote fetch failed".
                    IsUserStatsInError = false;
                    IsUserHistoryEmpty = false;
                    IsUserHistoryInErrorBecauseOfTrakt = false;
                    var error = false;

                    UserEpisodeHistoryResultPage userEpisodeHistoryResultPage = null;

                    try
                    {
                        // The first attempt skips the cache read so fresh data is requested.
                        userEpisodeHistoryResultPage = await new GetUserEpisodeHistoryQuery(LocalSettingsService.Instance.UI_SelectedDataLanguage, 1) { DisableReadFromCache = true }.ExecuteAsync();
                    }
                    catch (TraktNotAvailableException)
                    {
                        // Trakt being unavailable sets both the general error marker and the
                        // Trakt-specific flag; any other exception sets only the marker.
                        error = IsUserHistoryInErrorBecauseOfTrakt = true;
                    }
                    catch (Exception)
                    {
                        error = true;
                    }
                    
                    if(error)
                    {
                        // After a failure, the query is repeated with remote reading disabled so
                        // locally held history can still be shown. If that is empty too, the empty
                        // and stats error flags are both set and the method returns; the finally
                        // block still clears the loading flag. An exception from this query goes
                        // to the outer catch blocks.
                        userEpisodeHistoryResultPage = await new GetUserEpisodeHistoryQuery(LocalSettingsService.Instance.UI_SelectedDataLanguage, 1) { DisableRemoteReading = true }.ExecuteAsync();

                        if (!userEpisodeHistoryResultPage.Results.Any())
                        {
                            IsUserHistoryEmpty = true;
                            IsUserStatsInError = IsUserHistoryEmpty && error;
                            return;
                        }
                    }

                    // Distinct with this comparer keeps the first entry for each EpisodeId, so an
                    // episode watched several times appears once.
                    var comparer = new BasicItemEqualityComparer<UserHistoryItem>(uH => uH.EpisodeId);

                    foreach(var eph in userEpisodeHistoryResultPage.Results)
                    {
                        if(String.IsNullOrEmpty(eph.Title)) //Bug in trakt [https://trakt.tv/shows/139124], show has been created without title. Never appears on trakt web app.
                        {
                            eph.Title = Translations.Episode_UnknowTitle;
                        }
                    }
                    
                    // Entries without a WatchedAt are dropped, then the rest are deduplicated,
                    // wrapped and grouped by day label. Each key gets its count appended, so three
                    // episodes watched today give the today label followed by " (3)". GroupBy
                    // keeps groups in the order their first item appears in the results.
                    var newUserEpisodeHistoryItems = userEpisodeHistoryResultPage
                                                                           .Results
                                                                           .Where(e => e.WatchedAt.HasValue)
                                                                           .Distinct(comparer)
                                                                           .Select(i => new HistoryItem(i))
                                                                           .GroupBy(r => userHistoryKeySelector(r.Episode),r=>r,(k,g)=> new KeyedList<string, HistoryItem>(k + " (" + g.Count().ToString() + ")", g))
                                                                           .ToList();



                    if (!ServiceLocatorMirovia.InAppPurchaseManager.ShouldRemoveAds && newUserEpisodeHistoryItems.Any())
                    {
                        var hasAdd = false;
                        // Indices count inserted placeholders, so with groups A,B,C,D the result
                        // is A,_,B,C,_,D: one placeholder after the first group, then one after
                        // every two groups. With a single group the loop does not run, and the
                        // placeholder is appended after it.
                        for(var i=1;i<newUserEpisodeHistoryItems.Count;i+=3)
                        {
                            newUserEpisodeHistoryItems.Insert(i, new KeyedList<string, HistoryItem>(string.Empty));
                            hasAdd = true;
                        }

                        if(!hasAdd)
                        {
                            newUserEpisodeHistoryItems.Add(new KeyedList<string, HistoryItem>(string.Empty));
                        }
                    }

                    // The whole list is replaced rather than edited so the binding gets a single
                    // change notification.
                    UserEpisodeHistoryItems = newUserEpisodeHistoryItems;
                    IsUserHistoryLoaded = true;

                    // Placeholders are only added when at least one group exists, so this is true
                    // only when no real groups remain.
                    IsUserHistoryEmpty = !newUserEpisodeHistoryItems.Any();
                    // The stats error flag is true only when nothing could be shown and the remote
                    // fetch had failed.
                    IsUserStatsInError = IsUserHistoryEmpty && error;
                }
                catch (TraktNotAvailableException ex)
                {

                    ErrorManagementService.RecordExceptionForAnalytic(ex,"HomeViewModel","LoadUsersHistoryAsync");
                    // Reached when the fallback query or later processing throws this exception;
                    // the first query's own Trakt failure is handled in the inner catch.
                    IsUserHistoryInErrorBecauseOfTrakt = IsUserStatsInError = true;
                }
                catch (Exception ex)
                {
                    ErrorManagementService.RecordExceptionForAnalytic(ex,"HomeViewModel","LoadUsersHistoryAsync");
                    IsUserHistoryInError = true;
                }
                finally
                {
                    IsLoadingUserHistory = false;
                }
            }
        }

        /// <summary>
        /// Turns a watch time into a section label. WatchedAt is converted to a local calendar day,
        /// and a null value counts as today. Today and yesterday use translated labels. Two to five
        /// days ago use the uppercased weekday name, so on a Friday, Tuesday's entries get
        /// "TUESDAY". Anything older uses the uppercased long date pattern. Both patterns follow
        /// the current culture.
        /// </summary>
        string userHistoryKeySelector(UserHistoryItem arg)
        {
            var watchedDay = (arg.WatchedAt??DateTime.UtcNow).ToLocalTime().Date;

            if(watchedDay == DateTime.Now.Date)
            {
                return Translations.Home_UserHistory_Code_Today;
            }

            if (watchedDay == DateTime.Now.AddDays(-1).Date)
            {
                return Translations.Home_UserHistory_Code_Yesterday;
            }

            if (watchedDay == DateTime.Now.AddDays(-2).Date || watchedDay == DateTime.Now.AddDays(-3).Date || watchedDay == DateTime.Now.AddDays(-4).Date || watchedDay == DateTime.Now.AddDays(-5).Date)
            {
                var day = watchedDay.ToString("dddd").ToUpperInvariant();
                return day;
            }

            var date = watchedDay.ToString("D").ToUpperInvariant();
            return date;
        }
        #endregion

        #region List
        /// <summary>
        /// Computed from the collection with no backing field or change notification. Placeholder
        /// entries count, and a null or empty collection gives false, so the next load call fetches
        /// again.
        /// </summary>
        public bool IsUserListsLoaded
        {
            get { return this.UserLists?.Any() == true; }
        }

        public bool IsUserListsAskedToLoadOnce
        {
            get;
            set;
        }
        public bool IsLoadingUserLists
        {
            get
            {
                return _isLoadingUserLists;
            }
            set
            {
                SetProperty(ref _isLoadingUserLists, value);
            }
        }

        public bool IsUserListsEmpty
        {
            get
            {
                return _isUserListsEmpty;
            }
            set
            {
                SetProperty(ref _isUserListsEmpty, value);
            }
        }

        public bool IsUserListsInError
        {
            get
            {
                return _isUserListsInError;
            }
            set
            {
                SetProperty(ref _isUserListsInError, value);
            }
        }

        public ObservableCollection<UserListViewModel> UserLists
        {
            get
            {
                return _userLists;
            }
            set
            {
                SetProperty(ref _userLists, value);
            }
        }


        /// <summary>
        /// Loads lists in two phases. Local data (remote reading disabled) is shown first and the
        /// loading flag is cleared straight away. A remote fetch that bypasses every cache layer
        /// then replaces it. Calls are serialized by _loadUserListsAsyncLock.
        /// </summary>
        public async Task LoadUsersListsAsync(bool reload = false)
        {
            IsUserListsAskedToLoadOnce = true;
            if (!LocalSettingsService.Instance.IsFirstSyncEverDone)
            {
                IsLoadingUserLists = true;
                return;
            }

            if (IsUserListsLoaded && reload == false)
            {
                return;
            }

            using (await _loadUserListsAsyncLock.LockAsync())
            {
                if (IsUserListsLoaded && reload == false)
                {
                    return;
                }

                try
                {
                    IsLoadingUserLists = true;
                    IsUserListsEmpty = false;
                    IsUserListsInError = false;

                    var userLists = await new MIROVIA.DataAccess.GetUserListsQuery() { DisableRemoteReading = true }.ExecuteAsync();

                    if (userLists.Any())
                    {
                        GenerateUserList(userLists);
                        IsLoadingUserLists = false;
                    }

                    // Remote failures are swallowed, so userLists keeps the local result and the
                    // lists already generated stay visible.
                    try
                    {
                        userLists = await new MIROVIA.DataAccess.GetUserListsQuery() { DisableReadFromCache = true,DisableReadFromPersistentCache=true,DisableMemoryCache=true }.ExecuteAsync();
                    }
                    catch
                    {

                    }

                    // If the final result is empty, the method returns without regenerating.
                    // UserLists keeps whatever the first phase produced, and the empty flag is
                    // set.
                    if (!userLists.Any())
                    {
                        IsUserListsEmpty = userLists?.Any() == false;
                        return;
                    }

                    GenerateUserList(userLists);

                    IsUserListsEmpty = false;
                }
                catch (Exception ex)
                {
                    IsUserListsInError = true;
                    ErrorManagementService.RecordExceptionForAnalytic(ex, "HomeViewModel", "LoadUsersListsAsync");
                }
                finally
                {
                    IsLoadingUserLists = false;
                }
            }
        }

        /// <summary>
        /// Wraps each list in a view model and builds a new collection. When ShouldRemoveAds is
        /// false, placeholders are inserted starting at index 4 and then every four slots, counting
        /// inserted ones. Their displayImage argument alternates, starting with true. With nine
        /// lists the order is L0–L3, P(true), L4–L6, P(false), L7–L8. With four or fewer lists the
        /// loop does not run, and one placeholder with true is appended.
        /// </summary>
        void GenerateUserList(List<UserList> userLists)
        {
            var newUserLists = new ObservableCollection<UserListViewModel>(userLists.Select(l => new UserListViewModel(l)));

            if (!ServiceLocatorMirovia.InAppPurchaseManager.ShouldRemoveAds && userLists.Any())
            {
                var count = 0;
                var hasAdd = false;
                for(var i=4;i<newUserLists.Count;i+=4)
                {
                    var displayImage = count++ % 2 == 0; 
                    newUserLists.Insert(i, new UserListViewModel(displayImage));
                    hasAdd = true;
                }

                if(!hasAdd)
                {
                    newUserLists.Add(new UserListViewModel(true));
                }
            }

            // Assigning a new collection raises a single change notification instead of one per
            // insert.
            UserLists = newUserLists; 
        }

        /// <summary>
        /// Removes the list from the collection only after DeleteAsync succeeds, so on failure the
        /// collection is unchanged and an error toast is shown without being awaited. The Contains
        /// check allows for the item having been removed already, for example by a refresh during
        /// the await.
        /// </summary>
        public async Task DeleteListAsync(UserListViewModel userListViewModel)
        {
            try
            {
                IsLoadingUserLists = true;
                await userListViewModel.DeleteAsync(false);

                if (UserLists.Contains(userListViewModel))
                {
                    UserLists.Remove(userListViewModel);
                }
                // Notifies other subscribers that the set of user lists has changed.
                MIROVIA.Common.Mediator.RaiseUserListsNeedRefresh();
            }
            catch (Exception ex)
            {
                ErrorManagementService.RecordExceptionForAnalytic(ex, "HomeViewModel", "DeleteListAsync");
                TaskUtilities.FireAndForgetSafeAsync(ServiceLocatorMirovia.MessageService.DisplayErrorToastAsync(ex));
            }
            finally
            {
                IsLoadingUserLists = false;
            }
        }

        public async Task CreateListAsync(string name, string description)
        {
            try
            {
                IsLoadingUserLists = true;

                // A null or empty name is replaced with a generated one built from the current
                // local time in the culture's full date and short time pattern.
                if(string.IsNullOrEmpty(name))
                {
                    name = "List created in TV Show Tracker " + DateTime.Now.ToString("f");
                }

                var newList = await new MIROVIA.DataAccess.CreateAListQuery(name, description).ExecuteAsync();
                // The new list is appended at the end, after any placeholders; the placeholder
                // spacing is not recomputed until GenerateUserList runs again.
                this.UserLists.Add(new UserListViewModel(newList));
                MIROVIA.Common.Mediator.RaiseUserListsNeedRefresh();
            }
            catch (Exception ex)
            {
                ErrorManagementService.RecordExceptionForAnalytic(ex, "AddToAListViewModel", "CreateListAsync");
                TaskUtilities.FireAndForgetSafeAsync(ServiceLocatorMirovia.MessageService.DisplayErrorToastAsync(ex));
            }
            finally
            {
                IsLoadingUserLists = false;
            }
        }
        #endregion
        
        #region Stats

        public bool IsUserStatsEmpty
        {
            get
            {
                return _isUserStatsEmpty;
            }
            set
            {
                SetProperty(ref _isUserStatsEmpty, value);
            }
        }

        public bool IsLoadingUserStats
        {
            get
            {
                return _isLoadingUserStats;
            }
            set
            {
                SetProperty(ref _isLoadingUserStats, value);
            }


        }
        
        public UserStatsViewModel UserStats
        {
            get
            {
                return _userStats;
            }
            set
            {
                SetProperty(ref _userStats, value);
            }
        }

        /// <summary>
        /// Also written by LoadUsersHistoryAsync, which sets it when history comes back empty after
        /// a failed remote fetch, or when Trakt is unavailable.
        /// </summary>
        public bool IsUserStatsInError
        {
            get
            {
                return _isUserStatsInError;
            }
            set
            {
                SetProperty(ref _isUserStatsInError, value);
            }
        }

        public bool IsUserStatsLoaded
        {
            get
            {
                return _isUserStatsLoaded;
            }
            set
            {
                SetProperty(ref _isUserStatsLoaded, value);
            }
        }

        /// <summary>
        /// Backed by _isLastMonthInfoLoaded and raises change notification through SetProperty.
        /// </summary>
        public bool IsLastMonthStatsLoaded
        {
            get
            {
                return _isLastMonthInfoLoaded;
            }
            set
            {
                SetProperty(ref _isLastMonthInfoLoaded, value);
            }
        }

        /// <summary>
        /// Plain auto-property with no change notification, unlike the stats flags above.
        /// </summary>
        public bool IsUserStatsAskedToLoadOnce
        {
            get;
            set;
        }

        #endregion
        
    }
}
