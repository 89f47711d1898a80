/*
 * Handles the home screen's startup, its reaction to data-change events, the grouping of the
 * user's shows and the combined watch history of the user and followed users. InitAsync hooks the
 * sync, show-management, watched-list and mediator events on each display, then loads the shows;
 * the handlers start reloads without awaiting them, each section load guarding itself with its own
 * lock. The grouping helpers insert a show into a sorted group, place a new group near the top of
 * Shows and refresh its counted label. LoadFriendsHistoryAsync merges histories, groups them by
 * day with userHistoryKeySelector and mixes in empty ad groups, the same way the user's history
 * does.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using MIROVIA.Common;
using MIROVIA.Core.Common;
using MIROVIA.Core.DataManagement;
using MIROVIA.Core.Infra;
using MIROVIA.DataAccess;
using MIROVIA.DataAccess.Infra;
using MIROVIA.DataAccess.Show;
using MIROVIA.DataManagement;
using MIROVIA.Domain;
using MIROVIA.Enumerables;
using MIROVIA.Helpers.IOC;
using MIROVIA.i18n;

namespace MIROVIA.Core.ViewModels.Home
{
    public partial class HomeViewModel : BaseViewModel
    {
        #region Init

        /// <summary>
        /// Runs each time the home is displayed: listens to the data changes (once) and loads the
        /// user's shows.
        /// </summary>
        public async Task InitAsync()
        {
            IsUserOnPage = true;

            // Each handler is removed before it is added, so displaying the home again never
            // subscribes twice.
            SynchronisationService.SynchronisationEnded -= SynchronisationService_SynchronisationEnded;
            SynchronisationService.SynchronisationEnded += SynchronisationService_SynchronisationEnded;
            ShowManagementService.ShowManaged -= ManagedShowUpdater_ShowManaged;
            ShowManagementService.ShowManaged += ManagedShowUpdater_ShowManaged;
            ShowManagementService.RemovingShow -= ManagedShowUpdater_RemovingShow;
            ShowManagementService.RemovingShow += ManagedShowUpdater_RemovingShow;
            WatchedListUpdater.Instance.ShowWatchedInfoChanged -= WatchedListUpdater_ShowWatchedInfoChanged;
            WatchedListUpdater.Instance.ShowWatchedInfoChanged += WatchedListUpdater_ShowWatchedInfoChanged;
            WatchedListUpdater.Instance.EpisodeWatchedInfoChanged -= WatchedListUpdater_EpisodeWatchedInfoChanged;
            WatchedListUpdater.Instance.EpisodeWatchedInfoChanged += WatchedListUpdater_EpisodeWatchedInfoChanged;
            Mediator.ShowHidedFromRecommendations -= Mediator_ShowHidedFromRecommendations;
            Mediator.ShowHidedFromRecommendations += Mediator_ShowHidedFromRecommendations;
            Mediator.ShowsNeedRefresh -= Mediator_ShowsNeedRefresh;
            Mediator.ShowsNeedRefresh += Mediator_ShowsNeedRefresh;

            // A change made while the home was not displayed is applied now.
            if (ReloadShowWhenUserComeBack && IsMyShowsLoaded)
            {
                // The flag is cleared before the await, so if a change sets it again during this
                // reload it survives for the next display instead of being overwritten afterwards.
                ReloadShowWhenUserComeBack = false;
                await ReLoadMyShowsAsync(false);
            }

            // The regular load runs on every display, after the optional reload above.
            await LoadMyShowsAsync();
        }

        /// <summary>
        /// The sync rebuilt the local data: every list already asked for is read again.
        /// </summary>
        void SynchronisationService_SynchronisationEnded(object sender, bool success)
        {
            // This handler returns void, so each load is started without waiting; they run side by
            // side, each section serialised only by its own lock. Shows are always regrouped,
            // while the other sections run only if the screen asked for them, with reload true to
            // bypass their loaded check.
            ReLoadMyShowsAsync(false).FireAndForgetSafeAsync();

            // The asked flags are set even when a load returned early because the first sync was
            // not done, so the end of that sync is what performs the real first load.
            if (IsUserHistoryAskedToLoadOnce)
                LoadUsersHistoryAsync(true).FireAndForgetSafeAsync();

            if (IsCalendarEpisodesAskedToLoadOnce)
                LoadCalendarEpisodesAsync(true).FireAndForgetSafeAsync();

            if (IsUserStatsAskedToLoadOnce)
                LoadUsersStatsAsync(true).FireAndForgetSafeAsync();

            if (IsUserListsAskedToLoadOnce)
                LoadUsersListsAsync(true).FireAndForgetSafeAsync();

            // Friends history has no asked flag; its loading flag serves instead, since a call
            // made before the first sync leaves it true and waiting.
            if (IsFriendsHistoryLoaded || IsLoadingFriendsHistory)
                LoadFriendsHistoryAsync(true, false).FireAndForgetSafeAsync();
        }

        /// <summary>
        /// The show leaves the home at once, before its removal reaches the local data.
        /// </summary>
        void ManagedShowUpdater_RemovingShow(object sender, string showId)
        {
            // The id is recorded only once, even when the removal event is raised again for the
            // same show.
            if (!_removedShowInAdvance.Contains(showId))
                _removedShowInAdvance.Add(showId);

            ReLoadMyShowsAsync(false).FireAndForgetSafeAsync();
        }

        void Mediator_ShowsNeedRefresh(object sender, EventArgs e)
        {
            ReLoadMyShowsAsync(false).FireAndForgetSafeAsync();
        }

        #endregion

        #region My shows

        /// <summary>
        /// Regroups the displayed shows from the local data; force rebuilds that data first. When
        /// the shows were asked for but never grouped (first sync), the groups are built from none.
        /// </summary>
        public async Task ReLoadMyShowsAsync(bool force)
        {
            // A null Shows means the groups were never built; if nobody asked for them yet there
            // is nothing to regroup.
            if (Shows == null)
            {
                if (!IsMyShowsAskedToLoadOnce)
                    return;

                // An empty collection is created so the internal reload has something to insert
                // groups into.
                Shows = new ObservableCollection<ObservableKeyedList<HomeShowGroup, ShowInListViewModel>>();
            }

            await ReLoadMyShowsInternalAsync(force);

            IsLoadingMyShows = false;
        }

        public async Task AddShowToMineAsync(InfoOnHome infoOnHome)
        {
            // A show removed earlier and managed again must not stay hidden.
            _removedShowInAdvance.Remove(infoOnHome.Id);

            await ReLoadMyShowsAsync(false);
        }

        public void ComputeMyShowPanelTitle(int count)
        {
            // Zero or a negative count both fall back to the default header; for example 3 gives
            // the plural format filled with 3.
            if (count <= 0)
                MyShowPanelTitle = Translations.Home_Code_MyShowPanelHeader_Default;
            else if (count == 1)
                MyShowPanelTitle = Translations.Home_Code_MyShowPanelHeader_OneShowOnly;
            else
                MyShowPanelTitle = string.Format(Translations.Home_Code_MyShowPanelHeader_MultipleShowFormat, count);
        }

        /// <summary>
        /// Inserts the show before the first one it sorts ahead of, with the group's sort.
        /// </summary>
        void InsertShowInGroup(ObservableKeyedList<HomeShowGroup, ShowInListViewModel> group, ShowInListViewModel show)
        {
            // The key is set first, so the show carries its group even when it ends up appended at
            // the end.
            show.ShowGroup = group.Key;

            // The group is kept sorted by a linear scan; only a strictly smaller comparison
            // inserts, so a show ranking equal to existing ones goes after them. Example: ranks
            // 1,3,5 and a new 3 gives 1,3,3,5.
            for (var i = 0; i < group.Count; i++)
            {
                if (show.CompareTo(group[i]) < 0)
                {
                    group.Insert(i, show);
                    return;
                }
            }

            group.Add(show);
        }

        /// <summary>
        /// A show with episodes to see goes to the group of running shows, or to the group of ended
        /// ones when they are kept apart. A group not in Shows yet is added (its flag tells).
        /// </summary>
        void InsertInGroupWithEpToSee(bool putShowWithEpToSeeInSameGroup,
                                      ShowInListViewModel show,
                                      ref bool needToAddWatchingToStartEpListShow,
                                      ObservableKeyedList<HomeShowGroup, ShowInListViewModel> groupWithShowsWithEpisodeToSee,
                                      ObservableKeyedList<HomeShowGroup, ShowInListViewModel> groupWithShowsWithEpisodeToSeeButEnded,
                                      ref bool needToAddWatchingEndedEpListShow)
        {
            // Ended shows join the running group when the setting merges them; otherwise only
            // running shows do.
            if (putShowWithEpToSeeInSameGroup || !show.BasicInfoOnHome.IsShowEnded)
            {
                InsertShowInGroup(groupWithShowsWithEpisodeToSee, show);

                // When the ref flag is still false, this group is not yet in Shows, so the first
                // show placed in it puts the group at the top and sets the flag for later calls.
                if (!needToAddWatchingToStartEpListShow)
                {
                    Shows.Insert(0, groupWithShowsWithEpisodeToSee);
                    needToAddWatchingToStartEpListShow = true;
                }

                // The label is recomputed after every insert so its count follows the group size.
                UpdateGroupsWithEpisodeToSeeKey(groupWithShowsWithEpisodeToSee);
                return;
            }

            InsertShowInGroup(groupWithShowsWithEpisodeToSeeButEnded, show);

            if (!needToAddWatchingEndedEpListShow)
            {
                // The ended group goes at 1 when the running group already holds 0, else at 0; a
                // running group added later is inserted at 0 and pushes it to 1, so the order
                // stays running then ended.
                Shows.Insert(needToAddWatchingToStartEpListShow ? 1 : 0, groupWithShowsWithEpisodeToSeeButEnded);
                needToAddWatchingEndedEpListShow = true;
            }

            UpdateGroupsWithEpisodeToSeeButEndedKey(groupWithShowsWithEpisodeToSeeButEnded);
        }

        void UpdateGroupsWithEpisodeToSeeKey(ObservableKeyedList<HomeShowGroup, ShowInListViewModel> group)
        {
            // Ended shows share this group only when the setting puts them together.
            if (LocalSettingsService.Instance.Display_PutAllShowWithEpToSeeInSameGroup)
                UpdateGroupKey(group, Translations.Home_Code_MyShowWithEpisodeToSeeGroupHeader_Single, Translations.Home_Code_MyShowWithEpisodeToSeeGroupHeader_Plural);
            else
                UpdateGroupKey(group, Translations.Home_Code_MyShowWithEpisodeToSeeNotEndedGroupHeader_Single, Translations.Home_Code_MyShowWithEpisodeToSeeNotEndedGroupHeader_Plural);
        }

        void UpdateGroupsWithEpisodeToSeeButEndedKey(ObservableKeyedList<HomeShowGroup, ShowInListViewModel> group)
        {
            UpdateGroupKey(group, Translations.Home_Code_MyShowWithEpisodeToSeeButEndedGroupHeader_Single, Translations.Home_Code_MyShowWithEpisodeToSeeButEndedGroupHeader_Plural);
        }

        void UpdateGroupsShowToStartKey(ObservableKeyedList<HomeShowGroup, ShowInListViewModel> group)
        {
            UpdateGroupKey(group, Translations.Home_Code_MyShowToStartGroupHeaderSingular, Translations.Home_Code_MyShowToStartGroupHeaderPlural);
        }

        void UpdateGroupsWithNoEpisodeToSeeKey(ObservableKeyedList<HomeShowGroup, ShowInListViewModel> group)
        {
            UpdateGroupKey(group, Translations.Home_Code_MyShowWithNoEpisodeToSeeGroupHeader_Single, Translations.Home_Code_MyShowWithNoEpisodeToSeeGroupHeader_Plural);
        }

        void UpdateGroupsWithNoEpisodeToSeeAndEndedKey(ObservableKeyedList<HomeShowGroup, ShowInListViewModel> group)
        {
            UpdateGroupKey(group, Translations.Home_Code_MyShowWithNoEpisodeToSeeEndedGroupHeader_Single, Translations.Home_Code_MyShowWithNoEpisodeToSeeEndedGroupHeader_Plural);
        }

        void UpdateHiddenShowsGroupKey(ObservableKeyedList<HomeShowGroup, ShowInListViewModel> group)
        {
            UpdateGroupKey(group, Translations.Home_Code_MyShowsHiddenGroupHeader_Single, Translations.Home_Code_MyShowsHiddenGroupHeader_Plural);
        }

        /// <summary>
        /// The plural label carries the count, e.g. "Show to start (3 shows)".
        /// </summary>
        static void UpdateGroupKey(ObservableKeyedList<HomeShowGroup, ShowInListViewModel> group, string singleLabel, string pluralLabelFormat)
        {
            // Counts of 0 or 1 both use the single label; a group of 3 uses the plural format
            // filled with 3.
            group.Key.Label = group.Count > 1 ? string.Format(pluralLabelFormat, group.Count) : singleLabel;
        }

        #endregion

        #region Friends History

        public bool IsFriendHistoryEmpty
        {
            get => _isFriendHistoryEmpty;
            set => SetProperty(ref _isFriendHistoryEmpty, value);
        }

        public List<KeyedList<FriendHistoryGroup, HistoryItem>> FriendsHistoryItems
        {
            get => _friendEpisodeHistoryItems;
            set => SetProperty(ref _friendEpisodeHistoryItems, value);
        }

        public bool IsFriendHistoryInError
        {
            get => _isFriendHistoryInError;
            set => SetProperty(ref _isFriendHistoryInError, value);
        }

        public bool IsFriendsHistoryInErrorBecauseOfTrakt
        {
            get => _isFriendsHistoryInErrorBecauseOfTrakt;
            set => SetProperty(ref _isFriendsHistoryInErrorBecauseOfTrakt, value);
        }

        public bool IsFriendsHistoryLoaded
        {
            get => _isFriendHistoryLoaded;
            set => SetProperty(ref _isFriendHistoryLoaded, value);
        }

        public bool IsLoadingFriendsHistory
        {
            get => _isLoadingFriendsHistory;
            set => SetProperty(ref _isLoadingFriendsHistory, value);
        }

        /// <summary>
        /// The user's history, with the history of the people followed when the setting includes
        /// them, grouped by day. Once loaded, it is read again only when forced (the friends' history
        /// then comes from trakt, not the cache) or when the user just marked an episode.
        /// </summary>
        public async Task LoadFriendsHistoryAsync(bool force, bool dueToUserMarkAsSeenAnEpisode)
        {
            // Before the first sync nothing is read and the spinner stays on.
            if (!LocalSettingsService.Instance.IsFirstSyncEverDone)
            {
                IsLoadingFriendsHistory = true;
                return;
            }

            // Either flag bypasses the loaded check; unlike the user's history there is no second
            // check inside the lock, so each queued caller reloads in turn.
            if (IsFriendsHistoryLoaded && !force && !dueToUserMarkAsSeenAnEpisode)
                return;

            // Concurrent calls wait here and run one after another.
            using (await _loadFriendHistoryAsyncLock.LockAsync())
            {
                try
                {
                    // The error and empty flags are reset before any read so a previous failure
                    // does not linger during a successful reload.
                    IsLoadingFriendsHistory = true;
                    IsFriendHistoryInError = false;
                    IsFriendsHistoryInErrorBecauseOfTrakt = false;
                    IsFriendHistoryEmpty = false;

                    var dataLanguage = LocalSettingsService.Instance.UI_SelectedDataLanguage;

                    // The user's first page is read without the cache; a null page or null results
                    // yield an empty list rather than an exception.
                    var myHistory = await new GetUserEpisodeHistoryQuery(dataLanguage, 1) { DisableReadFromCache = true }.ExecuteAsync();
                    // De-duplication by EpisodeId covers only the user's own items; friends' items
                    // appended later are kept even when they repeat an episode.
                    var historyItems = (myHistory?.Results ?? new List<UserHistoryItem>())
                                       .Distinct(new BasicItemEqualityComparer<UserHistoryItem>(uH => uH.EpisodeId))
                                       .Select(h => new HistoryItem(h))
                                       .ToList();

                    if (LocalSettingsService.Instance.IncludeFriendsHistoryInDisplayedHistory)
                    {
                        // Forcing also skips the cache for the followed users themselves, not only
                        // their histories.
                        var friends = await new GetFollowedUsersQuery() { DisableReadFromCache = force }.ExecuteAsync();

                        // All requests start together; a friend whose history fails is left out.
                        var friendsHistoryTasks = friends.Select(f => new GetFriendHistoryQuery(f.Username, false, dataLanguage) { DisableReadFromCache = force }.ExecuteAsync()).ToArray();
                        // Tasks are awaited in list order, and index i pairs each task with
                        // friends[i] because ToArray keeps the Select order; a failing await is
                        // caught for that friend alone.
                        for (var i = 0; i < friendsHistoryTasks.Length; i++)
                        {
                            try
                            {
                                var friend = friends[i];
                                var friendHistory = await friendsHistoryTasks[i];
                                // A friend whose page or results are null adds nothing.
                                if (friendHistory?.Results != null)
                                    historyItems.AddRange(friendHistory.Results.Select(h => new HistoryItem(h, friend)));
                            }
                            catch (Exception e)
                            {
                                ErrorManagementService.RecordExceptionForAnalytic(e, nameof(HomeViewModel), nameof(LoadFriendsHistoryAsync) + "::Inner");
                            }
                        }
                    }

                    // Placeholders are set after merging so friends' untitled episodes are covered
                    // too.
                    foreach (var item in historyItems.Where(h => string.IsNullOrEmpty(h.Episode.Title)))
                    {
                        item.Episode.Title = Translations.Episode_UnknowTitle;
                    }

                    // Newest first, one group a day, its size in the label, e.g. "YESTERDAY (3)".
                    var newFriendsHistoryItems = historyItems
                                                 .Where(h => h.Episode.WatchedAt.HasValue)
                                                 .OrderByDescending(h => h.Episode.WatchedAt)
                                                 .GroupBy(h => userHistoryKeySelector(h.Episode), h => h, (k, g) => new KeyedList<FriendHistoryGroup, HistoryItem>(new FriendHistoryGroup(k + " (" + g.Count().ToString() + ")"), g))
                                                 .ToList();

                    // Emptiness is measured before ad groups are added, so ads never count as
                    // content.
                    IsFriendHistoryEmpty = !newFriendsHistoryItems.Any();

                    // The same ad slots as the user's history: after the first group, then every
                    // two groups, alternating the two kinds of slot.
                    if (!ServiceLocatorMirovia.InAppPurchaseManager.ShouldRemoveAds && newFriendsHistoryItems.Any())
                    {
                        var count = 0;
                        var hasAdd = false;
                        // Example: groups A,B,C,D become A,ad(pair),B,C,ad(odd),D; the count
                        // alternates the slot kind, starting with pair.
                        for (var i = 1; i < newFriendsHistoryItems.Count; i += 3)
                        {
                            var isPair = count++ % 2 == 0;
                            newFriendsHistoryItems.Insert(i, new KeyedList<FriendHistoryGroup, HistoryItem>(new FriendHistoryGroup(string.Empty) { IsAdPair = isPair, IsAdOdd = !isPair }));
                            hasAdd = true;
                        }

                        // With a single group the loop never runs, so one pair slot is appended
                        // after it.
                        if (!hasAdd)
                        {
                            newFriendsHistoryItems.Add(new KeyedList<FriendHistoryGroup, HistoryItem>(new FriendHistoryGroup(string.Empty) { IsAdPair = true }));
                        }
                    }

                    // The list is assigned only once fully built, so the bound view sees one
                    // change.
                    FriendsHistoryItems = newFriendsHistoryItems;
                    IsFriendsHistoryLoaded = true;
                }
                catch (TraktNotAvailableException ex)
                {
                    ErrorManagementService.RecordExceptionForAnalytic(ex, nameof(HomeViewModel), nameof(LoadFriendsHistoryAsync));
                    // Trakt being unavailable raises both error flags, while any other failure
                    // raises only the general one; the previously shown items and the loaded flag
                    // stay as they were.
                    IsFriendsHistoryInErrorBecauseOfTrakt = IsFriendHistoryInError = true;
                }
                catch (Exception ex)
                {
                    ErrorManagementService.RecordExceptionForAnalytic(ex, nameof(HomeViewModel), nameof(LoadFriendsHistoryAsync));
                    IsFriendHistoryInError = true;
                }
                finally
                {
                    // Cleared on success and failure alike; only the early return before the first
                    // sync leaves the spinner on.
                    IsLoadingFriendsHistory = false;
                }
            }
        }

        #endregion
    }
}
