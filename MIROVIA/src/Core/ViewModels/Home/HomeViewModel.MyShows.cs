/*
 * Keeps the home screen's history lists and grouped show list in step with local data.
 * RemoveFromHistoryAsync, under its own async lock, drops the current user's episode from the user
 * and friends history groups. It then deletes it through a query, rebuilds the home info, signals
 * a show refresh and restarts whichever history lists were already loaded. LoadMyShowsAsync, under
 * a separate lock, either defers to a first synchronisation or builds the show groups. It reads
 * cached, local or rebuilt home info, filters removed and hidden shows, and buckets the rest by
 * watch state and display settings. It then orders and sorts the groups, assigns Shows and starts
 * sync, notification, calendar and reload work without awaiting it.
 */
#region

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Plugin.Settings;

using MIROVIA.AsyncHelpers;
using MIROVIA.Common;
using MIROVIA.Core.Common;
using MIROVIA.Core.DataManagement;
using MIROVIA.Core.Helpers;
using MIROVIA.Core.Infra;
using MIROVIA.DataAccess;
using MIROVIA.DataAccess.Infra;
using MIROVIA.DataAccess.InfoOnHomeLocal;
using MIROVIA.Domain;
using MIROVIA.Enumerables;
using MIROVIA.Helpers;
using MIROVIA.Helpers.IOC;

using RemoveHistoryItemQuery = MIROVIA.DataAccess.RemoveHistoryItemQuery;

#endregion

namespace MIROVIA.Core.ViewModels.Home
{
    public partial class HomeViewModel : BaseViewModel
    {
        /// <summary>
        /// Removes one history entry from both in-memory history lists and from storage. It returns
        /// without changing anything when the entry does not belong to the current user.
        /// </summary>
        public async Task RemoveFromHistoryAsync(HistoryItem historyItem)
        {
            // Calls are serialised, so a second removal waits until the first has updated the
            // lists and storage. The history reloads at the end are only started inside the lock,
            // not awaited.
            using (var releaser = await _RemoveFromHistoryAsyncLock.LockAsync())
            {
                try
                {
                    // Returning here leaves the using block, so the lock is released and no reload
                    // is triggered.
                    if (!historyItem.IsCurrentUser)
                        return;

                    // The episode is captured before the lists are edited because its identifiers
                    // are needed for the storage delete below.
                    UserHistoryItem item = historyItem.Episode;
                    bool         found   = false;
                    if (UserEpisodeHistoryItems != null)
                    {
                        // The search stops at the first match in the first group that contains the
                        // episode. Breaking right after Remove keeps the foreach from continuing
                        // over a modified collection, which would throw.
                        foreach (KeyedList<string, HistoryItem> list in UserEpisodeHistoryItems)
                        {
                            foreach (HistoryItem info in list)
                                if (info.Episode == historyItem.Episode)
                                {
                                    list.Remove(info);
                                    found = true;
                                    break;
                                }

                            if (found)
                            {
                                // A group emptied by the removal is dropped so no empty header
                                // remains. The outer loop breaks immediately afterwards, so the
                                // outer collection is not enumerated after being changed.
                                if (!list.Any())
                                    UserEpisodeHistoryItems.Remove(list);

                                // The notification is raised for the whole collection so bindings
                                // re-read it after the in-place edits.
                                RaisePropertyChanged(() => UserEpisodeHistoryItems);
                                break;
                            }
                        }
                    }

                    // The flag is reset so the friends search does not inherit the result of the
                    // user search.
                    found = false;
                    if (FriendsHistoryItems != null)
                    {
                        // This applies the same match, remove, drop-if-empty and break sequence to
                        // the friends groups, which are keyed by FriendHistoryGroup instead of a
                        // string.
                        foreach (KeyedList<FriendHistoryGroup, HistoryItem> list in FriendsHistoryItems)
                        {
                            foreach (HistoryItem info in list)
                                if (info.Episode == historyItem.Episode)
                                {
                                    list.Remove(info);
                                    found = true;
                                    break;
                                }

                            if (found)
                            {
                                if (!list.Any())
                                    FriendsHistoryItems.Remove(list);

                                RaisePropertyChanged(() => FriendsHistoryItems);
                                break;
                            }
                        }
                    }

                    // The delete uses the id, show id, episode number and season of the captured
                    // episode. A null episode throws here and ends in the catch block below.
                    await new RemoveHistoryItemQuery(item.Id, item.ShowId, item.Number, item.Season).ExecuteAsync();

                    // The home info is rebuilt with the current data language and the setting for
                    // counting specials, so the remaining-episode figures reflect the removal.
                    AvailableLanguages language = LocalSettingsService.Instance.UI_SelectedDataLanguage;
                    bool               useSpecialsEpisodesInEpisodeLeftCount = LocalSettingsService.Instance.Data_UsesSpecialsEpisodesInEpisodeLeftCount;
                    // Because of ConfigureAwait(false), the rest of the method, including the
                    // refresh signal and reload starts, may continue on a thread-pool thread
                    // instead of the caller's context.
                    await new CreateInfoOnHomesQuery(language, DateFormatHelper.GetFormattedValueForDate, EpisodeNumberFormatter.FormatEpisodeNumber, useSpecialsEpisodesInEpisodeLeftCount)
                       .ExecuteAsync()
                       .ConfigureAwait(false);

                    // Other listeners are told that show data changed after both the delete and
                    // the rebuild have completed.
                    Mediator.RaiseShowsNeedRefresh();
                }
                catch (Exception ex)
                {
                    // Errors are only recorded, not rethrown or shown, so execution still reaches
                    // the history reloads below.
                    ErrorManagementService.RecordExceptionForAnalytic(ex, nameof(IncomingEpisodeViewModel), nameof(RemoveFromHistoryAsync));
                }


                // Only lists that were already loaded are refreshed, each as a fire-and-forget
                // task. Unloaded lists pick up the change when they are first loaded.
                if (IsFriendsHistoryLoaded)
                    LoadFriendsHistoryAsync(force: true, dueToUserMarkAsSeenAnEpisode: false).FireAndForgetSafeAsync();

                if (IsUserHistoryLoaded)
                    LoadUsersHistoryAsync(reload: true).FireAndForgetSafeAsync();
            }
        }

        /// <summary>
        /// Builds the grouped show list for the home screen. force bypasses both the already-loaded
        /// short-circuit and the wait for the first synchronisation.
        /// </summary>
        public async Task LoadMyShowsAsync(bool force = false)
        {
            // The flag is set before waiting on the lock, so the request is recorded even while
            // another load is still running.
            IsMyShowsAskedToLoadOnce = true;
            using (var releaser = await _loadMyShowsAsyncLock.LockAsync())
            {
                // When already loaded and not forced, it returns here. If the first sync has never
                // completed, it first resets Shows to an empty, loading state and starts a silent
                // sync.
                if (IsMyShowsLoaded)
                {
                    if (!LocalSettingsService.Instance.IsFirstSyncEverDone && !force)
                    {
                        Shows            = new ObservableCollection<ObservableKeyedList<HomeShowGroup, ShowInListViewModel>>();
                        IsMyShowEmpty    = true;
                        IsLoadingMyShows = true;
                        SynchronisationService.StartAsync(isSilent: true).FireAndForgetSafeAsync();
                    }

                    if (!force)
                        return;
                }

                // On a first load before any sync has completed, only the loading state and a
                // silent sync are started. Nothing is built. This return, like the one above,
                // comes before the try, so the finally block does not clear IsLoadingMyShows.
                if (!LocalSettingsService.Instance.IsFirstSyncEverDone && !force)
                {
                    IsLoadingMyShows = true;
                    SynchronisationService.StartAsync(isSilent: true).FireAndForgetSafeAsync();
                    return;
                }

                try
                {
                    // Yielding makes the caller's await return before the heavy grouping work
                    // starts.
                    await Task.Yield();

                    // ReSharper disable once UnusedVariable
                    // ReSharper disable once RedundantNameQualifier
                    using (var perfMonitor = new PerfMonitor("WholeLoadMyShow"))
                    {
                        IsLoadingMyShows =  true;
                        // The cached LastSeenList is preferred. The local query runs only when
                        // that cache is null, and an empty result triggers a full rebuild through
                        // CreateInfoOnHomesQuery.
                        List<InfoOnHome> data = GetLocalInfoOnHomeQuery.LastSeenList ?? await new GetLocalInfoOnHomeQuery().ExecuteLocalAsync();
                        perfMonitor.TraceSinceLast("GetLocalInfoOnHomeQuery");
                        if (!data.Any())
                        {
                            AvailableLanguages language = LocalSettingsService.Instance.UI_SelectedDataLanguage;
                            bool               useSpecialsEpisodesInEpisodeLeftCount = LocalSettingsService.Instance.Data_UsesSpecialsEpisodesInEpisodeLeftCount;
                            data = await new CreateInfoOnHomesQuery(language, DateFormatHelper.GetFormattedValueForDate, EpisodeNumberFormatter.FormatEpisodeNumber, useSpecialsEpisodesInEpisodeLeftCount).ExecuteAsync();
                        }

                        // The unfiltered list is kept so the emptiness flag and panel title count
                        // every show. For example, 10 shows with 3 hidden still give a count of
                        // 10.
                        List<InfoOnHome> tmpList           = data;
                        bool             showToBeStarted   = LocalSettingsService.Instance.Display_PutShowToStartInASeparateGroup;
                        // Hidden shows get their own group unless the setting says to ignore
                        // hidden shows.
                        bool             putHiddenShowsApart = !LocalSettingsService.Instance.Data_IgnoreTraktHiddenShows;
                        bool             putAllShowWithEpToSeeInSameGroup = LocalSettingsService.Instance.Display_PutAllShowWithEpToSeeInSameGroup;
                        bool             hideHiddenItems                  = LocalSettingsService.Instance.Display_HideHiddenItems;

                        List<ShowInListViewModel> hiddenShowInListViewModels = null;
                        if (putHiddenShowsApart)
                        {
                            // Shows in _removedShowInAdvance are excluded from both the hidden
                            // list and the visible list.
                            hiddenShowInListViewModels = data.Where(info => info.IsHidden && _removedShowInAdvance.All(sId => sId != info.Id))
                                                             .Select(si => new ShowInListViewModel(si))
                                                             .ToList();

                            data = data.Where(info => !info.IsHidden && _removedShowInAdvance.All(sId => sId != info.Id)).ToList();
                        }
                        else
                            data = data.Where(info => _removedShowInAdvance.All(sId => sId != info.Id)).ToList();

                        // Hiding hidden items overrides the separate group. Hidden shows leave
                        // data, and the hidden list is emptied so the hidden-group step below adds
                        // nothing.
                        if (hideHiddenItems)
                        {
                            data                       = data.Where(info => !info.IsHidden).ToList();
                            hiddenShowInListViewModels = new List<ShowInListViewModel>();
                        }

                        IsMyShowEmpty = !tmpList.Any();
                        ComputeMyShowPanelTitle(tmpList.Count);

                        // The calendar is reloaded only if it was requested at least once before.
                        if (IsCalendarEpisodesAskedToLoadOnce)
                            LoadCalendarEpisodesAsync(reload: true).FireAndForgetSafeAsync();

                        // Each bucket starts with a placeholder group name and its group type and
                        // receives its key through the matching Update call when it is added.
                        var currentShowsWithEpisodesToSee  = new ObservableKeyedList<HomeShowGroup, ShowInListViewModel>(new HomeShowGroup("temp", HomeShowGroupType.CurrentShowWithEpisodeToSee));
                        var showsToStartWatching           = new ObservableKeyedList<HomeShowGroup, ShowInListViewModel>(new HomeShowGroup("temp", HomeShowGroupType.ShowToStartWatching));
                        var currentShowsWithNoEpisodesToSee = new ObservableKeyedList<HomeShowGroup, ShowInListViewModel>(new HomeShowGroup("temp", HomeShowGroupType.CurrentShowWithNoEpisodeToSee));
                        var endedShowsWithNoEpisodesToSee   = new ObservableKeyedList<HomeShowGroup, ShowInListViewModel>(new HomeShowGroup("temp", HomeShowGroupType.EndedShowWithNoEpisodeToSee));
                        var endedShowsWithEpisodesToSee     = new ObservableKeyedList<HomeShowGroup, ShowInListViewModel>(new HomeShowGroup("temp", HomeShowGroupType.EndedShowWithEpisodeToSee));

                        bool hideEndedShow = LocalSettingsService.Instance.Display_HideEndedAndSeenShowsFromHome;
                        foreach (InfoOnHome episodeInfoOnHome in data)
                        {
                            // ReSharper disable once UnusedVariable
                            ShowInListViewModel tmp = new ShowInListViewModel(episodeInfoOnHome);
                            // With the to-start option on, an unstarted show goes to the start
                            // group unless it is ended with nothing left. For example, an ended
                            // show with 0 seen and EpisodeLeft 0 falls through to the
                            // classification below.
                            if (episodeInfoOnHome.AlreadySeenEpisode <= 0 && showToBeStarted)
                            {
                                if (!episodeInfoOnHome.IsShowEnded || episodeInfoOnHome.EpisodeLeft > 0)
                                {
                                    showsToStartWatching.Add(new ShowInListViewModel(episodeInfoOnHome));
                                    continue;
                                }
                            }

                            // Shows with a next episode split into current and ended groups. When
                            // putAllShowWithEpToSeeInSameGroup is set, ended shows join the
                            // current group.
                            if (episodeInfoOnHome.HasNextEpisode)
                            {
                                if (putAllShowWithEpToSeeInSameGroup)
                                    currentShowsWithEpisodesToSee.Add(new ShowInListViewModel(episodeInfoOnHome));
                                else if (episodeInfoOnHome.IsShowEnded)
                                    endedShowsWithEpisodesToSee.Add(new ShowInListViewModel(episodeInfoOnHome));
                                else
                                    currentShowsWithEpisodesToSee.Add(new ShowInListViewModel(episodeInfoOnHome));
                            }
                            else
                            {
                                // Shows with no next episode split only on whether the show has
                                // ended.
                                if (episodeInfoOnHome.IsShowEnded)
                                    endedShowsWithNoEpisodesToSee.Add(new ShowInListViewModel(episodeInfoOnHome));
                                else
                                    currentShowsWithNoEpisodesToSee.Add(new ShowInListViewModel(episodeInfoOnHome));
                            }
                        }

                        perfMonitor.TraceSinceLast("ShowInListViewModel Created");
                        var showGroups = new ObservableCollection<ObservableKeyedList<HomeShowGroup, ShowInListViewModel>>();

                        // The group order is fixed: current with episodes, ended with episodes, to
                        // start, current without episodes, ended without episodes, then hidden. A
                        // group is added only if it is non-empty.
                        if (currentShowsWithEpisodesToSee.Any())
                        {
                            UpdateGroupsWithEpisodeToSeeKey(currentShowsWithEpisodesToSee);
                            showGroups.Add(currentShowsWithEpisodesToSee);
                        }

                        if (endedShowsWithEpisodesToSee.Any())
                        {
                            UpdateGroupsWithEpisodeToSeeButEndedKey(endedShowsWithEpisodesToSee);
                            showGroups.Add(endedShowsWithEpisodesToSee);
                        }

                        if (showsToStartWatching.Any())
                        {
                            UpdateGroupsShowToStartKey(showsToStartWatching);
                            showGroups.Add(showsToStartWatching);
                        }

                        if (currentShowsWithNoEpisodesToSee.Any())
                        {
                            UpdateGroupsWithNoEpisodeToSeeKey(currentShowsWithNoEpisodesToSee);
                            showGroups.Add(currentShowsWithNoEpisodesToSee);
                        }

                        // When ended-and-seen shows are hidden, that group is left out entirely.
                        // Otherwise its key is updated even if it ends up not being added.
                        if (!hideEndedShow)
                        {
                            UpdateGroupsWithNoEpisodeToSeeAndEndedKey(endedShowsWithNoEpisodesToSee);
                            if (endedShowsWithNoEpisodesToSee.Any())
                                showGroups.Add(endedShowsWithNoEpisodesToSee);
                        }

                        // The hidden group is built directly from the prepared list rather than
                        // filled in the loop above.
                        if (putHiddenShowsApart && hiddenShowInListViewModels != null && hiddenShowInListViewModels.Any())
                        {
                            var hiddenShowList = new ObservableKeyedList<HomeShowGroup, ShowInListViewModel>(new HomeShowGroup("temp", HomeShowGroupType.Hidden), hiddenShowInListViewModels);
                            UpdateHiddenShowsGroupKey(hiddenShowList);
                            showGroups.Add(hiddenShowList);
                        }

                        perfMonitor.TraceSinceLast("Shows grouping");
                        // The loading flag is cleared before the final ordering and assignment.
                        // The finally block clears it again if an exception occurs.
                        IsLoadingMyShows = false;

                        // Move the current up, it's nicer
                        int posOfCurrentWatching = showGroups.IndexOf(currentShowsWithEpisodesToSee);
                        if (posOfCurrentWatching > 0)
                            showGroups.Move(posOfCurrentWatching, 0);

                        // Each show is stamped with the key of the group it landed in, then each
                        // group is sorted in place before Shows is replaced in a single
                        // assignment.
                        foreach (ObservableKeyedList<HomeShowGroup, ShowInListViewModel> showInListViewModels in showGroups)
                        {
                            foreach (ShowInListViewModel showInListViewModel in showInListViewModels)
                                showInListViewModel.ShowGroup = showInListViewModels.Key;

                            showInListViewModels.BubbleSort();
                        }

                        // assign to the Showgroup to we see them on home.
                        Shows = showGroups;
                        perfMonitor.TraceSinceLast("Shows assigned");

                        // Background sync, notifications and calendar fill start only after Shows
                        // is assigned. The badge total sums EpisodeLeft over the to-start and
                        // current groups. For example, shows with 3, 5 and 1 left give 9,
                        // alongside the current group's count.
                        SynchronisationService.StartAsync().FireAndForgetSafeAsync();

                        // update any notification/badge (we do it after the data are loaded) its more visible and inline with
                        //  data displayed to the user (in particular episode left to see).
                        ServiceLocatorMirovia.NotificationsService.ManageNotificationsAndTilesAsync(showsToStartWatching.Union(currentShowsWithEpisodesToSee).Sum(s => s.BasicInfoOnHome.EpisodeLeft), currentShowsWithEpisodesToSee.Count, data).FireAndForgetSafeAsync();
                        ServiceLocatorMirovia.CalendarService.FillAsync().FireAndForgetSafeAsync();
                    }
                }
                catch (Exception ex)
                {
                    // Errors are recorded for analytics and shown as a toast, and the load is not
                    // retried.
                    ErrorManagementService.RecordExceptionForAnalytic(ex, nameof(HomeViewModel), nameof(LoadMyShowsAsync));
                    _messageService.DisplayErrorToastAsync(ex).FireAndForgetSafeAsync();

                }
                finally
                {
                    // Whether the build succeeded or failed, the loading flag is cleared and a
                    // reload of episode info is then started without awaiting it.
                    IsLoadingMyShows = false;
                }

                // Reload the episode info, but without waiting.
                ReLoadMyShowsAsync(true).FireAndForgetSafeAsync();
            }
        }
    }
}
