/*
 * Rebuilds the grouped home list of shows in Shows from the locally stored home entries, holding
 * an async lock so that reloads run one at a time. Entries are read from the local store, or built
 * when forced or when none exist. Ids in _removedShowInAdvance are then filtered out, and so are
 * hidden entries, depending on settings. View models whose entry is gone are dropped, and entries
 * with no view model yet are wrapped and placed into groups by watched count, next-episode and
 * ended state. Every existing group is then rescanned so that shows whose state changed move to
 * the right group. Groups missing from Shows are built detached and attached only when a show
 * first lands in them. Finally, empty groups are dropped, keys and sort order are refreshed, and
 * the title, empty flag and badges are updated.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Views;
using Newtonsoft.Json;
using Plugin.Settings.Abstractions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MIROVIA.AsyncHelpers;
using MIROVIA.Core.Common;
using MIROVIA.Core.Helpers;
using MIROVIA.Core.Infra;
using MIROVIA.Core.ViewModels.ShowDetails;
using MIROVIA.DataAccess.Models;
using MIROVIA.DataAccess.InfoOnHomeLocal;
using MIROVIA.Domain;
using MIROVIA.Enumerables;
using MIROVIA.Helpers;
using MIROVIA.Helpers.IOC;
using MIROVIA.Common;

namespace MIROVIA.Core.ViewModels.Home
{
	public partial class HomeViewModel : BaseViewModel
    {
		/// <summary>
		/// When forceCreateInfoOnHome is true, entries are rebuilt through CreateInfoOnHomesQuery
		/// even if stored ones exist. Otherwise a rebuild happens only when the local query returns
		/// an empty list.
		/// </summary>
		private async Task ReLoadMyShowsInternalAsync(bool forceCreateInfoOnHome = false)
		{
			try
			{
				// The using block keeps _loadMyShowsAsyncLock for the whole rebuild so two reloads
				// cannot interleave edits to the same groups. Disposing the releaser frees the
				// lock on every exit, including the early returns and thrown exceptions.
				using (AsyncLock.Releaser locker = await _loadMyShowsAsyncLock.LockAsync())
				{

					// With no Shows collection there is nothing to update, so the method stops
					// before touching the store.
					if (Shows == null)
						return;

					List<InfoOnHome> getInfoOnHome = await new GetLocalInfoOnHomeQuery()
						.ExecuteLocalAsync();

					// An empty local result is handled like a forced rebuild: entries are created
					// with the current data language, the date and episode formatters, and the
					// specials setting.
					if (forceCreateInfoOnHome || !getInfoOnHome.Any())
					{
						AvailableLanguages language = LocalSettingsService.Instance.UI_SelectedDataLanguage;

						bool useNextEpisodeWhenWatchedInListShow = LocalSettingsService.Instance.Data_UsesSpecialsEpisodesInEpisodeLeftCount;

						getInfoOnHome = await new CreateInfoOnHomesQuery(language, DateFormatHelper.GetFormattedValueForDate, EpisodeNumberFormatter.FormatEpisodeNumber, useNextEpisodeWhenWatchedInListShow)
							.ExecuteAsync();
					}

					// Unless hidden shows are ignored, hidden entries are split out so they can go
					// into a separate Hidden group.
					bool useGroupUnfollowedShows = !LocalSettingsService.Instance.Data_IgnoreTraktHiddenShows;
					bool useShowToStart = LocalSettingsService.Instance.Display_PutShowToStartInASeparateGroup;
					bool hideHiddenItems = LocalSettingsService.Instance.Display_HideHiddenItems;

					// hiddenShows starts empty so that the later Union and All checks still work
					// when hidden grouping is off.
					List<InfoOnHome> hiddenShows = new List<InfoOnHome>(0);
					// This keeps the list as read, before any filtering. Every view model that
					// survives the pruning below has its entry in it, so the ReInit pass can find
					// the entry by Id.
					List<InfoOnHome> unfilteredInfoOnHome = getInfoOnHome;
					List<InfoOnHome> where = new List<InfoOnHome>(0);

					if (useGroupUnfollowedShows)
					{
						// Ids in _removedShowInAdvance are left out of both lists, so those shows
						// are neither kept nor re-added in this pass.
						hiddenShows = getInfoOnHome.Where(si => si.IsHidden && _removedShowInAdvance.All(sId => sId != si.Id)).ToList();
						getInfoOnHome = getInfoOnHome.Where(info => !info.IsHidden && _removedShowInAdvance.All(sId => sId != info.Id)).ToList();
					}
					else
					{
						getInfoOnHome = getInfoOnHome.Where(info => _removedShowInAdvance.All(sId => sId != info.Id)).ToList();
					}

					// Hiding hidden items wins over grouping them: hidden entries leave the main
					// list and the hidden list is emptied, so the Hidden group receives nothing
					// new.
					if (hideHiddenItems)
					{
						getInfoOnHome = getInfoOnHome.Where(info => !info.IsHidden).ToList();
						hiddenShows = new List<InfoOnHome>(0);
					}

					// The list counts as empty only when there is nothing visible and nothing
					// hidden. In that case the groups are cleared, notifications and tiles are
					// updated with zero counts, and the calendar is refilled, neither awaited.
					IsMyShowEmpty = !getInfoOnHome.Any() && hiddenShows != null && !hiddenShows.Any(); ;

					if (IsMyShowEmpty)
					{
						Shows.Clear();
						RaisePropertyChanged(() => Shows);
						ServiceLocatorMirovia.NotificationsService.ManageNotificationsAndTilesAsync(0, 0, getInfoOnHome).FireAndForgetSafeAsync();
						ServiceLocatorMirovia.CalendarService.FillAsync().FireAndForgetSafeAsync();
						return;
					}

					if (Shows == null)
						return;

					// Each group drops view models whose Id is in neither the kept list nor, when
					// grouping, the hidden list, for example a show listed in
					// _removedShowInAdvance. The matches are first copied to notManaged so the
					// group is not changed while it is being enumerated.
					foreach (ObservableKeyedList<HomeShowGroup, ShowInListViewModel> sg in Shows)
					{
						List<ShowInListViewModel> notManaged;

						if (useGroupUnfollowedShows)
							notManaged = sg.Where(show => hiddenShows.All(si => si.Id != show.BasicInfoOnHome.Id) && getInfoOnHome.All(managedIds => managedIds.Id != show.BasicInfoOnHome.Id)).ToList();
						else
							notManaged = sg.Where(show => getInfoOnHome.All(managedIds => managedIds.Id != show.BasicInfoOnHome.Id)).ToList();

						for (int i = notManaged.Count - 1; i >= 0; i--)
						{
							ShowInListViewModel show = notManaged[i];
							sg.Remove(show);
						}

						// A property change is raised for each group that lost at least one item.
						if (notManaged.Any())
							RaisePropertyChanged(() => Shows);
					}

					bool putShowWithEpToSeeInSameGroup = LocalSettingsService.Instance.Display_PutAllShowWithEpToSeeInSameGroup;

					ObservableKeyedList<HomeShowGroup, ShowInListViewModel> groupWithShowsWithEpisodeToSee;

					// Both branches look up the same CurrentShowWithEpisodeToSee group, so the
					// setting only changes where shows are placed later.
					if (putShowWithEpToSeeInSameGroup)
						groupWithShowsWithEpisodeToSee = Shows.FirstOrDefault(g => g.Key.ShowGroupType == HomeShowGroupType.CurrentShowWithEpisodeToSee);
					else
						groupWithShowsWithEpisodeToSee = Shows.FirstOrDefault(g => g.Key.ShowGroupType == HomeShowGroupType.CurrentShowWithEpisodeToSee);

					// Each needToAdd flag is true when its group already sits in Shows. This one
					// also sets the insert index for new groups: index 1 when the episode-to-see
					// group is present, so a new group lands after it, and index 0 otherwise.
					bool needToAddWatchingToStartEpListShow = groupWithShowsWithEpisodeToSee != null;

					if (groupWithShowsWithEpisodeToSee == null)
					{
						// A missing group gets a detached placeholder keyed "temp". It enters
						// Shows only when its first show is placed, and its key is passed to the
						// Update…Key calls below.
						groupWithShowsWithEpisodeToSee = new ObservableKeyedList<HomeShowGroup, ShowInListViewModel>(
							new HomeShowGroup("temp", HomeShowGroupType.CurrentShowWithEpisodeToSee),
							new List<ShowInListViewModel>(0));
						needToAddWatchingToStartEpListShow = false;
					}

					ObservableKeyedList<HomeShowGroup, ShowInListViewModel> groupWithShowsWithEpisodeToSeeButEnded = Shows.FirstOrDefault(g => g.Key.ShowGroupType == HomeShowGroupType.EndedShowWithEpisodeToSee);
					bool needToAddWatchingEndedEpListShow = true;

					if (groupWithShowsWithEpisodeToSeeButEnded == null)
					{
						groupWithShowsWithEpisodeToSeeButEnded = new ObservableKeyedList<HomeShowGroup, ShowInListViewModel>(
							new HomeShowGroup("temp", HomeShowGroupType.EndedShowWithEpisodeToSee),
							new List<ShowInListViewModel>(0));

						needToAddWatchingEndedEpListShow = false;
					}

					ObservableKeyedList<HomeShowGroup, ShowInListViewModel> groupWithShowToStart = Shows.FirstOrDefault(g => g.Key.ShowGroupType == HomeShowGroupType.ShowToStartWatching);

					bool needToAddShowToStart = true;

					if (groupWithShowToStart == null)
					{
						groupWithShowToStart = new ObservableKeyedList<HomeShowGroup, ShowInListViewModel>(
							new HomeShowGroup("temp", HomeShowGroupType.ShowToStartWatching),
							new List<ShowInListViewModel>(0));
						needToAddShowToStart = false;
					}

					ObservableKeyedList<HomeShowGroup, ShowInListViewModel> groupWithShowsWithNoEpisodeToSee = Shows.FirstOrDefault(g => g.Key.ShowGroupType == HomeShowGroupType.CurrentShowWithNoEpisodeToSee);

					bool needToAddWithoutNextEpListShow = true;

					if (groupWithShowsWithNoEpisodeToSee == null)
					{
						groupWithShowsWithNoEpisodeToSee = new ObservableKeyedList<HomeShowGroup, ShowInListViewModel>(
							new HomeShowGroup("temp", HomeShowGroupType.CurrentShowWithNoEpisodeToSee),
							new List<ShowInListViewModel>(0));

						needToAddWithoutNextEpListShow = false;
					}

					ObservableKeyedList<HomeShowGroup, ShowInListViewModel> groupWithShowsWithNoEpisodeToSeeAndEnded = Shows.FirstOrDefault(g => g.Key.ShowGroupType == HomeShowGroupType.EndedShowWithNoEpisodeToSee);

					bool needToAddWithoutNextEpListShowAndEnded = true;

					if (groupWithShowsWithNoEpisodeToSeeAndEnded == null)
					{
						groupWithShowsWithNoEpisodeToSeeAndEnded = new ObservableKeyedList<HomeShowGroup, ShowInListViewModel>(
							new HomeShowGroup("temp", HomeShowGroupType.EndedShowWithNoEpisodeToSee),
							new List<ShowInListViewModel>(0));

						needToAddWithoutNextEpListShowAndEnded = false;
					}

					// The Hidden group has no flag; whether it is attached is checked later with
					// Shows.Contains.
					ObservableKeyedList<HomeShowGroup, ShowInListViewModel> groupsWithHiddenShows = Shows.FirstOrDefault(g => g.Key.ShowGroupType == HomeShowGroupType.Hidden);

					if (groupsWithHiddenShows == null)
						groupsWithHiddenShows = new ObservableKeyedList<HomeShowGroup, ShowInListViewModel>(
								new HomeShowGroup("temp", HomeShowGroupType.Hidden),
								new List<ShowInListViewModel>(0));

					// These are the entries, hidden or kept, that no view model in Shows
					// represents yet. The query is lazy, so the Shows scan runs at the ToList
					// below, after the Hidden-group removals that follow.
					IEnumerable<InfoOnHome> allInfoOnHome = hiddenShows.Union(getInfoOnHome).Where(managedS => Shows.SelectMany(sg => sg).All(existing => existing.BasicInfoOnHome.Id != managedS.Id));

					// A show that is no longer hidden but still sits in the Hidden group is taken
					// out of that group and added to the new-show set. It then gets a fresh view
					// model and is placed in a regular group.
					if (useGroupUnfollowedShows)
					{
						where = getInfoOnHome.Where(managedS => !managedS.IsHidden && groupsWithHiddenShows.Any(existing => existing.BasicInfoOnHome.Id == managedS.Id))
							.ToList();
						foreach (InfoOnHome item in where)
						{
							ShowInListViewModel showInListViewModel = groupsWithHiddenShows.FirstOrDefault(s => s.BasicInfoOnHome.Id == item.Id);
							if (showInListViewModel != null)
							{
								groupsWithHiddenShows.Remove(showInListViewModel);
							}
						}

						allInfoOnHome = allInfoOnHome.Union(where);
					}

					List<ShowInListViewModel> shows = allInfoOnHome.Select(s => new ShowInListViewModel(s)).ToList();

					// Existing view models are refreshed with their matching entry; FirstOrDefault
					// passes null when no Id matches.
					foreach (ShowInListViewModel showVm in Shows.SelectMany(sg => sg))
					{
						showVm.ReInit(unfilteredInfoOnHome.FirstOrDefault(i => i.Id == showVm?.BasicInfoOnHome?.Id));//normally don't need the null check.
					}

					// New shows are placed by the first rule that fits. A hidden show, when
					// grouping, goes to Hidden. A never-watched show, when show-to-start is on,
					// goes to the start group if it is still running or has episodes left.
					// Otherwise a show with a next episode goes through InsertInGroupWithEpToSee,
					// and a show with no next episode goes to the running or the ended no-episode
					// group. Example: AlreadySeenEpisode 0, IsShowEnded true, EpisodeLeft 0 skips
					// the start group and is placed by HasNextEpisode.
					foreach (ShowInListViewModel show in shows)
					{
						if (useGroupUnfollowedShows && show.BasicInfoOnHome.IsHidden)
						{
							InsertShowInGroup(groupsWithHiddenShows, show);
							continue;
						}

						if (show.BasicInfoOnHome.AlreadySeenEpisode <= 0 && useShowToStart && (!show.BasicInfoOnHome.IsShowEnded || show.BasicInfoOnHome.EpisodeLeft > 0))
						{
							// The first show into a detached group is added directly, the group is
							// inserted into Shows, and the flag is set so later shows go through
							// InsertShowInGroup.
							if (!needToAddShowToStart)
							{
								groupWithShowToStart.Add(show);
								Shows.Insert(needToAddWatchingToStartEpListShow ? 1 : 0, groupWithShowToStart);
								needToAddShowToStart = true;
							}
							else
							{
								InsertShowInGroup(groupWithShowToStart, show);
							}

							UpdateGroupsShowToStartKey(groupWithShowToStart);

							continue;
						}

						if (show.BasicInfoOnHome.HasNextEpisode)
						{
							InsertInGroupWithEpToSee(putShowWithEpToSeeInSameGroup, show, ref needToAddWatchingToStartEpListShow, groupWithShowsWithEpisodeToSee, groupWithShowsWithEpisodeToSeeButEnded, ref needToAddWatchingEndedEpListShow);
							continue;
						}

						if (!show.BasicInfoOnHome.HasNextEpisode && !show.BasicInfoOnHome.IsShowEnded)
						{
							if (!needToAddWithoutNextEpListShow)
							{
								groupWithShowsWithNoEpisodeToSee.Add(show);
								Shows.Insert(needToAddWatchingToStartEpListShow ? 1 : 0, groupWithShowsWithNoEpisodeToSee);
								needToAddWithoutNextEpListShow = true;
							}
							else
							{
								InsertShowInGroup(groupWithShowsWithNoEpisodeToSee, show);
							}

							continue;
						}

						if (!show.BasicInfoOnHome.HasNextEpisode && show.BasicInfoOnHome.IsShowEnded)
						{
							if (!needToAddWithoutNextEpListShowAndEnded)
							{
								groupWithShowsWithNoEpisodeToSeeAndEnded.Add(show);
								// The ended no-episode group is always appended at the end of
								// Shows rather than inserted near the top.
								Shows.Add(groupWithShowsWithNoEpisodeToSeeAndEnded);

								needToAddWithoutNextEpListShowAndEnded = true;
							}
							else
							{
								InsertShowInGroup(groupWithShowsWithNoEpisodeToSeeAndEnded, show);
							}

							UpdateGroupsWithNoEpisodeToSeeAndEndedKey(groupWithShowsWithNoEpisodeToSeeAndEnded);
						}
					}

					// Each existing group is rescanned backwards by index so removals do not shift
					// unvisited items. A show stays here if it has a next episode and either all
					// such shows share one group or the show is not ended.
					for (int i = groupWithShowsWithEpisodeToSee.Count - 1; i >= 0; i--)
					{
						ShowInListViewModel show = groupWithShowsWithEpisodeToSee[i];

						if (useGroupUnfollowedShows && show.BasicInfoOnHome.IsHidden)
						{
							groupWithShowsWithEpisodeToSee.Remove(show);
							InsertShowInGroup(groupsWithHiddenShows, show);
							continue;
						}

						if (putShowWithEpToSeeInSameGroup && show.BasicInfoOnHome.HasNextEpisode
							|| !putShowWithEpToSeeInSameGroup && !show.BasicInfoOnHome.IsShowEnded && show.BasicInfoOnHome.HasNextEpisode)
						{
							continue;
						}

						groupWithShowsWithEpisodeToSee.Remove(show);

						if (show.BasicInfoOnHome.IsShowEnded)
						{
							if (show.BasicInfoOnHome.HasNextEpisode)
							{
								InsertInGroupWithEpToSee(putShowWithEpToSeeInSameGroup, show, ref needToAddWatchingToStartEpListShow, groupWithShowsWithEpisodeToSee, groupWithShowsWithEpisodeToSeeButEnded, ref needToAddWatchingEndedEpListShow);
								continue;
							}

							InsertShowInGroup(groupWithShowsWithNoEpisodeToSeeAndEnded, show);

							if (!needToAddWithoutNextEpListShowAndEnded)
							{
								Shows.Add(groupWithShowsWithNoEpisodeToSeeAndEnded);
								needToAddWithoutNextEpListShowAndEnded = true;
							}
						}
						else
						{
							// A show reaches this branch only when it is not ended and has no next
							// episode, because any running show with a next episode stays in the
							// group above.
							InsertShowInGroup(groupWithShowsWithNoEpisodeToSee, show);

							if (!needToAddWithoutNextEpListShow)
							{
								Shows.Insert(needToAddWatchingToStartEpListShow ? 1 : 0, groupWithShowsWithNoEpisodeToSee);
								needToAddWithoutNextEpListShow = true;
							}
						}
					}

					// A show stays in the start group while it still qualifies. If it leaves and
					// is not ended, it lands in the no-episode group even when it has a next
					// episode. The no-episode loop below then moves it on, so the order of these
					// loops matters.
					for (int i = groupWithShowToStart.Count - 1; i >= 0; i--)
					{
						ShowInListViewModel show = groupWithShowToStart[i];

						if (useGroupUnfollowedShows && show.BasicInfoOnHome.IsHidden)
						{
							groupWithShowToStart.Remove(show);
							InsertShowInGroup(groupsWithHiddenShows, show);
							continue;
						}

						if (show.BasicInfoOnHome.AlreadySeenEpisode <= 0 && useShowToStart &&
							(!show.BasicInfoOnHome.IsShowEnded || show.BasicInfoOnHome.EpisodeLeft > 0))
						{
							continue;
						}
						groupWithShowToStart.Remove(show);

						if (show.BasicInfoOnHome.IsShowEnded)
						{
							if (show.BasicInfoOnHome.HasNextEpisode)
							{
								InsertInGroupWithEpToSee(putShowWithEpToSeeInSameGroup, show, ref needToAddWatchingToStartEpListShow, groupWithShowsWithEpisodeToSee, groupWithShowsWithEpisodeToSeeButEnded, ref needToAddWatchingEndedEpListShow);
								continue;
							}

							InsertShowInGroup(groupWithShowsWithNoEpisodeToSeeAndEnded, show);

							if (!needToAddWithoutNextEpListShowAndEnded)
							{
								Shows.Add(groupWithShowsWithNoEpisodeToSeeAndEnded);
								needToAddWithoutNextEpListShowAndEnded = true;
							}
						}
						else
						{
							InsertShowInGroup(groupWithShowsWithNoEpisodeToSee, show);

							if (!needToAddWithoutNextEpListShow)
							{
								Shows.Insert(needToAddWatchingToStartEpListShow ? 1 : 0, groupWithShowsWithNoEpisodeToSee);
								needToAddWithoutNextEpListShow = true;
							}
						}
					}

					// Ended shows with a next episode stay here only while they are kept apart
					// from running ones. Shows that are no longer ended and have a next episode go
					// back through InsertInGroupWithEpToSee.
					for (int i = groupWithShowsWithEpisodeToSeeButEnded.Count - 1; i >= 0; i--)
					{
						ShowInListViewModel show = groupWithShowsWithEpisodeToSeeButEnded[i];

						if (useGroupUnfollowedShows && show.BasicInfoOnHome.IsHidden)
						{
							groupWithShowsWithEpisodeToSeeButEnded.Remove(show);
							InsertShowInGroup(groupsWithHiddenShows, show);
							continue;
						}

						if (show.BasicInfoOnHome.IsShowEnded && show.BasicInfoOnHome.HasNextEpisode && !putShowWithEpToSeeInSameGroup)
						{
							continue;
						}

						groupWithShowsWithEpisodeToSeeButEnded.Remove(show);

						if (show.BasicInfoOnHome.IsShowEnded)
						{
							InsertShowInGroup(groupWithShowsWithNoEpisodeToSeeAndEnded, show);

							if (!needToAddWithoutNextEpListShowAndEnded)
							{
								Shows.Add(groupWithShowsWithNoEpisodeToSeeAndEnded);
								needToAddWithoutNextEpListShowAndEnded = true;
							}
						}
						else if (show.BasicInfoOnHome.HasNextEpisode)
						{
							InsertInGroupWithEpToSee(putShowWithEpToSeeInSameGroup, show, ref needToAddWatchingToStartEpListShow, groupWithShowsWithEpisodeToSee, groupWithShowsWithEpisodeToSeeButEnded, ref needToAddWatchingEndedEpListShow);
						}
						else
						{
							InsertShowInGroup(groupWithShowsWithNoEpisodeToSee, show);

							if (!needToAddWithoutNextEpListShow)
							{
								Shows.Insert(needToAddWatchingToStartEpListShow ? 1 : 0, groupWithShowsWithNoEpisodeToSee);
								needToAddWithoutNextEpListShow = true;
							}
						}
					}

					// This group keeps only running shows with no next episode. A show with a next
					// episode goes through InsertInGroupWithEpToSee, and an ended one goes to the
					// ended no-episode group.
					for (int i = groupWithShowsWithNoEpisodeToSee.Count - 1; i >= 0; i--)
					{
						ShowInListViewModel show = groupWithShowsWithNoEpisodeToSee[i];

						if (useGroupUnfollowedShows && show.BasicInfoOnHome.IsHidden)
						{
							groupWithShowsWithNoEpisodeToSee.Remove(show);
							InsertShowInGroup(groupsWithHiddenShows, show);
							continue;
						}

						if (!show.BasicInfoOnHome.HasNextEpisode && !show.BasicInfoOnHome.IsShowEnded)
						{
							continue;
						}

						groupWithShowsWithNoEpisodeToSee.Remove(show);

						if (show.BasicInfoOnHome.HasNextEpisode)
						{
							InsertInGroupWithEpToSee(putShowWithEpToSeeInSameGroup, show, ref needToAddWatchingToStartEpListShow, groupWithShowsWithEpisodeToSee, groupWithShowsWithEpisodeToSeeButEnded, ref needToAddWatchingEndedEpListShow);
						}
						else
						{
							InsertShowInGroup(groupWithShowsWithNoEpisodeToSeeAndEnded, show);

							if (!needToAddWithoutNextEpListShowAndEnded)
							{
								Shows.Add(groupWithShowsWithNoEpisodeToSeeAndEnded);
								needToAddWithoutNextEpListShowAndEnded = true;
							}
						}
					}

					// This group keeps only ended shows with no next episode. A show with a next
					// episode goes through InsertInGroupWithEpToSee; any other show is now running
					// and moves to the no-episode group.
					for (int i = groupWithShowsWithNoEpisodeToSeeAndEnded.Count - 1; i >= 0; i--)
					{
						ShowInListViewModel show = groupWithShowsWithNoEpisodeToSeeAndEnded[i];

						if (useGroupUnfollowedShows && show.BasicInfoOnHome.IsHidden)
						{
							groupWithShowsWithNoEpisodeToSeeAndEnded.Remove(show);
							InsertShowInGroup(groupsWithHiddenShows, show);
							continue;
						}

						if (!show.BasicInfoOnHome.HasNextEpisode && show.BasicInfoOnHome.IsShowEnded)
						{
							continue;
						}

						groupWithShowsWithNoEpisodeToSeeAndEnded.Remove(show);

						if (show.BasicInfoOnHome.HasNextEpisode)
						{
							InsertInGroupWithEpToSee(putShowWithEpToSeeInSameGroup, show, ref needToAddWatchingToStartEpListShow, groupWithShowsWithEpisodeToSee, groupWithShowsWithEpisodeToSeeButEnded, ref needToAddWatchingEndedEpListShow);
							continue;
						}

						InsertShowInGroup(groupWithShowsWithNoEpisodeToSee, show);

						if (!needToAddWithoutNextEpListShow)
						{
							Shows.Insert(needToAddWatchingToStartEpListShow ? 1 : 0, groupWithShowsWithNoEpisodeToSee);
							needToAddWithoutNextEpListShow = true;
						}
					}

					// Keys of all six groups are refreshed after the moves, whether or not the
					// group is attached to Shows.
					UpdateGroupsWithEpisodeToSeeKey(groupWithShowsWithEpisodeToSee);
					UpdateGroupsWithEpisodeToSeeButEndedKey(groupWithShowsWithEpisodeToSeeButEnded);
					UpdateGroupsShowToStartKey(groupWithShowToStart);
					UpdateGroupsWithNoEpisodeToSeeAndEndedKey(groupWithShowsWithNoEpisodeToSeeAndEnded);
					UpdateGroupsWithNoEpisodeToSeeKey(groupWithShowsWithNoEpisodeToSee);
					UpdateHiddenShowsGroupKey(groupsWithHiddenShows);

					// Groups that are attached but ended up empty are taken out of Shows; a
					// detached group is never removed.
					if (!groupWithShowsWithEpisodeToSee.Any() && needToAddWatchingToStartEpListShow)
					{
						Shows.Remove(groupWithShowsWithEpisodeToSee);
					}

					if (!groupWithShowsWithEpisodeToSeeButEnded.Any() && needToAddWatchingEndedEpListShow)
					{
						Shows.Remove(groupWithShowsWithEpisodeToSeeButEnded);
					}

					// The ended no-episode group is also removed whenever the setting to hide
					// ended and seen shows is on, even if it still holds shows.
					if (LocalSettingsService.Instance.Display_HideEndedAndSeenShowsFromHome || (!groupWithShowsWithNoEpisodeToSeeAndEnded.Any() && needToAddWithoutNextEpListShowAndEnded))
					{
						Shows.Remove(groupWithShowsWithNoEpisodeToSeeAndEnded);
					}

					if (!groupWithShowsWithNoEpisodeToSee.Any() && needToAddWithoutNextEpListShow)
					{
						Shows.Remove(groupWithShowsWithNoEpisodeToSee);
					}

					if (!groupWithShowToStart.Any() && needToAddShowToStart)
					{
						Shows.Remove(groupWithShowToStart);
					}

					// Without hidden grouping, the Hidden group is detached. With grouping, it is
					// attached only while it holds shows and removed when it becomes empty.
					if (!useGroupUnfollowedShows && Shows.Contains(groupsWithHiddenShows))
					{
						Shows.Remove(groupsWithHiddenShows);
					}
					if (useGroupUnfollowedShows)
					{
						bool containShows = Shows.Contains(groupsWithHiddenShows);

						if (groupsWithHiddenShows.Any())
						{
							if(!containShows)
								Shows.Add(groupsWithHiddenShows);
						}
						else
						{
							if(containShows)
								Shows.Remove(groupsWithHiddenShows);
						}
					}

					// Every view model's ShowGroup is set to the key of the group holding it, and
					// each group is then reordered with BubbleSort.
					foreach (ObservableKeyedList<HomeShowGroup, ShowInListViewModel> showGroup in Shows)
					{
						foreach (ShowInListViewModel show in showGroup)
						{
							show.ShowGroup = showGroup.Key;
						}

						showGroup.BubbleSort();
					}

					// The episode-to-see group is forced to the top. IndexOf returns -1 when the
					// group is absent and 0 when it is already first, so only a value above 0
					// triggers the move.
					int indexWatchingEpisode = Shows.IndexOf(groupWithShowsWithEpisodeToSee);

					if (indexWatchingEpisode > 0)
					{
						Shows.Move(indexWatchingEpisode, 0);
					}

					RaisePropertyChanged(() => Shows);

					// The title uses the total show count across all groups, and IsMyShowEmpty is
					// recomputed from the final groups. The badge update is started without
					// awaiting it.
					ComputeMyShowPanelTitle(Shows.SelectMany(g => g).Count());
					IsMyShowEmpty = !Shows.SelectMany(g => g).Any();
					ServiceLocatorMirovia.NotificationsService.ManageBadgeNotificationsAsync().FireAndForgetSafeAsync();
				}
			}
			catch (Exception exception)
			{
				// Any failure is recorded for analytics and swallowed, so callers awaiting the
				// reload never see the exception. The lock has already been released by the using
				// block.
				ErrorManagementService.RecordExceptionForAnalytic(exception, "HomeViewModel", "ReLoadMyShowsAsync");
			}
		}
    }
}
