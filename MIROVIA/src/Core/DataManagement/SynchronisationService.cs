/*
 * Runs a sync of the local cache with trakt and the movie database. Every public entry point goes
 * through RunExclusiveAsync, which keeps a single shared task under a lock, so runs never overlap.
 * SynchroniseAsync works in a fixed order: it sends local changes, reads the user's lists,
 * refreshes show infos, seasons, images and translations, rebuilds the home, then handles movies
 * and scheduling. Progress goes into two static properties and events that are posted to the main
 * thread. The sync dates in the settings are read at the start and written only after every step
 * succeeds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using MIROVIA.Common;
using MIROVIA.Core.Common;
using MIROVIA.Core.Helpers;
using MIROVIA.DataAccess;
using MIROVIA.DataAccess.Infra;
using MIROVIA.DataAccess.InfoOnHomeLocal;
using MIROVIA.DataAccess.MovieInfoOnHomes;
using MIROVIA.DataAccess.Ratings;
using MIROVIA.DataAccess.Season;
using MIROVIA.DataAccessS.LastActivities;
using MIROVIA.Domain;
using MIROVIA.Helpers;
using MIROVIA.Helpers.IOC;
using MIROVIA.i18n;

namespace MIROVIA.Core.DataManagement
{
    /// <summary>
    /// Brings the local cache in line with trakt: sends the pending local changes, reads the user's
    /// shows and movies, refreshes their infos, seasons, images and translations, then rebuilds the
    /// home data. Only one run at a time; a start while a run is going joins it.
    /// </summary>
    public static class SynchronisationService
    {
        #region Fields

        /// <summary>
        /// Guards every read and write of _CurrentSyncTask, so two callers cannot both find no run
        /// going and each start one.
        /// </summary>
        private static readonly object _SyncLock = new object();
        /// <summary>
        /// The last run started. It stays set after the run ends, and RunExclusiveAsync treats a
        /// completed task as no run going.
        /// </summary>
        private static Task _CurrentSyncTask;

        /// <summary>
        /// Set once a full refresh has run in this process, for the "every launch" trigger.
        /// </summary>
        private static bool _FullRefreshDoneThisLaunch;

        #endregion

        #region Enums

        /// <summary>
        /// The values are not in the order they are reported. SynchroniseAsync reports SyncStart,
        /// TvShowsAndTasks, TvShowsAndTasksCloud, HiddenItems, StarRatings, ExtraInfos, ShowInfos,
        /// SeasonsAndEpisodesInfos, Images, Translations, then MovieInfos, MovieImages and
        /// Schedule. The two error values come only from ManageSyncFailure.
        /// </summary>
        public enum SyncProgress
        {
            None,
            SyncStart,
            TvShowsAndTasks,
            TvShowsAndTasksCloud,
            ShowInfos,
            SeasonsAndEpisodesInfos,
            Images,
            MovieInfos,
            MovieImages,
            HiddenItems,
            StarRatings,
            Translations,
            ExtraInfos,
            Schedule,
            ErrorNetworkFailure,
            ErrorTraktAutentification
        }

        #endregion

        #region Properties

        /// <summary>
        /// Written by ReportProgress on the sync's thread without going through the dispatcher.
        /// Because the finally block reports None, a read after a run ends sees None even when an
        /// error step was reported.
        /// </summary>
        public static SyncProgress CurrentSyncProgress { get; private set; }

        /// <summary>
        /// A percentage within the step, computed as i * 100 / count before each item. With 4 shows
        /// it reads 0, 25, 50 and 75, and reaches 100 only where it is reported explicitly.
        /// </summary>
        public static int CurrentProgressInCurrentStep { get; private set; }

        #endregion

        #region Events and their raising method

        /// <summary>
        /// Raised at the start of full runs and movies-only runs alike, before any step is
        /// reported.
        /// </summary>
        public static event EventHandler SynchronisationStarted;

        /// <summary>
        /// The event argument type has the same name as the property; each argument carries a copy
        /// of the step and its percentage.
        /// </summary>
        public static event EventHandler<CurrentSyncProgress> SynchronisationProgressing;

        /// <summary>
        /// The argument tells whether the run succeeded.
        /// </summary>
        public static event EventHandler<bool> SynchronisationEnded;

        /// <summary>
        /// Raised after the home's movies are rebuilt. The array is null when the rebuild query
        /// returned null.
        /// </summary>
        public static event EventHandler<MovieInfoOnHome[]> MovieImageSynchronized;

        /// <summary>
        /// Views listen to these events, so they are raised on the main thread when a dispatcher is
        /// registered.
        /// </summary>
        private static void RunOnMainThread(Action action)
        {
            // With no dispatcher registered, the handler runs inline on the sync's background
            // thread.
            var dispatcher = ServiceLocatorMirovia.MainThreadDispatcher;

            if (dispatcher != null)
                dispatcher.RequestMainThreadAction(action);
            else
                action();
        }

        private static void RaiseSynchronisationStarted()
        {
            // The handler is copied to a local, so an unsubscribe between the null check and the
            // call cannot leave a null delegate to invoke.
            EventHandler handler = SynchronisationStarted;

            if (handler != null)
                RunOnMainThread(() => handler(null, EventArgs.Empty));
        }

        private static void RaiseSynchronisationEnded(bool success)
        {
            EventHandler<bool> handler = SynchronisationEnded;

            if (handler != null)
                RunOnMainThread(() => handler(null, success));
        }

        private static void RaiseMovieImageSynchronized(MovieInfoOnHome[] movies)
        {
            EventHandler<MovieInfoOnHome[]> handler = MovieImageSynchronized;

            if (handler != null)
                RunOnMainThread(() => handler(null, movies));
        }

        /// <summary>
        /// The properties change at once, but the event may be posted to the main thread. The
        /// lambda captures this call's step and percentage, so each handler sees the values of its
        /// own report even if later reports have already updated the properties.
        /// </summary>
        private static void ReportProgress(SyncProgress step, int progressInStep = 0)
        {
            CurrentSyncProgress = step;
            CurrentProgressInCurrentStep = progressInStep;

            EventHandler<CurrentSyncProgress> handler = SynchronisationProgressing;

            if (handler != null)
                RunOnMainThread(() => handler(null, new CurrentSyncProgress { CurrentStep = step, ProgressIncurrentStep = progressInStep }));
        }

        #endregion

        #region Methods

        /// <summary>
        /// Starts a sync, or joins the one running. A silent run reports no failure to the user.
        /// </summary>
        public static Task StartAsync(bool isSilent = false)
        {
            // Joins any running run, including a movies-only one. In that case this isSilent is
            // not used and the caller shares that run's outcome.
            return RunExclusiveAsync(() => SynchroniseAsync(isSilent, overrideTranslations: false, CancellationToken.None), joinRunningSync: true);
        }

        /// <summary>
        /// Full sync after a change of the data language: every show's infos and translations are
        /// read again. A running sync is waited for first.
        /// </summary>
        public static Task StartAndOverrideTranslationsAsync(CancellationToken token)
        {
            // Waits for any running run to end, then starts a silent full run. The token reaches
            // the queries only; Task.Run gets no token.
            return RunExclusiveAsync(() => SynchroniseAsync(isSilent: true, overrideTranslations: true, token), joinRunningSync: false);
        }

        /// <summary>
        /// Syncs the movies only; a user request reads the movie lists from trakt again instead of
        /// the cache.
        /// </summary>
        public static Task SyncMoviesInfosAsync(bool userRequested)
        {
            // Because it joins, a movies-only request made during a full sync is served by that
            // full sync, which also handles movies.
            return RunExclusiveAsync(() => SynchroniseMoviesOnlyAsync(userRequested, CancellationToken.None), joinRunningSync: true);
        }

        /// <summary>
        /// With joinRunningSync the running task is returned; without it the run waits for the
        /// running one and then starts its own.
        /// </summary>
        private static async Task RunExclusiveAsync(Func<Task> run, bool joinRunningSync)
        {
            // Loops so that a caller which must not join waits for each run it finds, including
            // one another caller starts before the lock is taken again, until it can start its
            // own.
            while (true)
            {
                Task running;
                lock (_SyncLock)
                {
                    running = _CurrentSyncTask;

                    // A faulted or cancelled task also counts as completed, so a failed run never
                    // blocks the next one.
                    if (running == null || running.IsCompleted)
                    {
                        // The task is created and stored inside the lock, so the next caller to
                        // take the lock already sees it.
                        running = Task.Run(run);
                        _CurrentSyncTask = running;
                        // Once this caller has started its own run, it takes the joining path: it
                        // awaits that run and returns, and any exception from the run reaches this
                        // caller.
                        joinRunningSync = true;
                    }
                }

                if (joinRunningSync)
                {
                    await running.ConfigureAwait(false);
                    return;
                }

                // The run's failures are its own: this caller only waits for it to end.
                try
                {
                    // This awaits another caller's run only to know when it ends. Afterwards the
                    // loop goes back to try to start this caller's own run.
                    await running.ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    ex.WriteLineIfDebuggerAttached();
                }
            }
        }

        private static async Task SynchroniseAsync(bool isSilent, bool overrideTranslations, CancellationToken token)
        {
            // Stays false unless every step completes; the finally block passes it to the ended
            // event.
            var success = false;

            RaiseSynchronisationStarted();
            ReportProgress(SyncProgress.SyncStart);

            try
            {
                // Disposed when the block ends. Each TraceSinceLast call marks the time taken by
                // the step just done.
                using (var perfMonitor = new PerfMonitor(nameof(SynchronisationService)))
                {
                    var settings = LocalSettingsService.Instance;
                    var dataLanguage = settings.UI_SelectedDataLanguage;
                    // The flag becomes true only once the home has been built, so a run that fails
                    // before that point leaves the next run still counted as a first sync.
                    var isFirstSync = !settings.IsFirstSyncEverDone;
                    // Any one condition is enough. For example, with the 24-hour trigger and a
                    // last full refresh 30 hours ago, IsFullRefreshDue makes this true.
                    var isFullRefresh = isFirstSync || overrideTranslations || IsFullRefreshDue();
                    // Taken before any request and saved as the last sync date only at the end, so
                    // changes made on the remote side while the run is going are caught by the
                    // next run.
                    var syncStartedAt = DateTime.UtcNow;

                    #region Pending local changes

                    // Sent first, so that the lists read back from trakt already hold them.
                    ReportProgress(SyncProgress.TvShowsAndTasks);
                    // Items set as seen are sent before items set as hidden; each query is awaited
                    // before the next starts.
                    await new ProcessItemsToBeSetAsSeenQuery().ExecuteAsync(token).ConfigureAwait(false);
                    ReportProgress(SyncProgress.TvShowsAndTasks, 50);
                    await new ProcessItemsToBeSetAsHiddenQuery().ExecuteAsync(token).ConfigureAwait(false);
                    ReportProgress(SyncProgress.TvShowsAndTasks, 100);
                    perfMonitor.TraceSinceLast("pending local changes");

                    #endregion

                    #region User's shows

                    ReportProgress(SyncProgress.TvShowsAndTasksCloud);

                    // Demo mode has no account to ask, the lists then come from the demo cache.
                    UserLastActivitiesDto lastActivities = null;
                    // lastActivities stays null in demo mode. With null, HasChanged returns true
                    // for every list.
                    if (!StandardQueryBase.IsDemoMode)
                        lastActivities = await new GetLastActivitiesQuery().ExecuteRemoteAsync(token).ConfigureAwait(false);

                    // The activities date saved by the last successful run. Each list's own
                    // activity is compared to it: with a stored 10:00, an episodes watched_at of
                    // 11:00 re-reads that list, while a collected_at of 09:00 keeps the cache.
                    var lastActivitiesDate = settings.Sync_LastActivitiesDate;
                    // A list is read from trakt again only when its activity is newer than the
                    // last sync; otherwise its cache is used, or trakt when the cache is empty.
                    bool HasChanged(Func<UserLastActivitiesDto, DateTime> activity) => isFullRefresh || lastActivities == null || activity(lastActivities) > lastActivitiesDate;

                    // Snapshot taken before the show infos are refreshed, so status changes can be
                    // found. Grouping by Id and keeping the first entry stops ToDictionary from
                    // throwing on duplicate ids.
                    var statusesBefore = (await GetShowInfoQuery.GetShowStatusesAndLastUpdatedAtAsync().ConfigureAwait(false))
                        .GroupBy(s => s.Id).ToDictionary(g => g.Key, g => g.First());
                    // Taken before the seasons are refreshed; the Home region compares it with the
                    // seasons after the refresh.
                    var lastReleasedSeasonsBefore = await GetShowSeasonsQuery.GetShowsLastReleaseSeasons().ConfigureAwait(false);

                    // The collected and watch list queries take
                    // GetWatchedShowEpisodesQuery.UserId, which is read only after this query has
                    // run, so the order is kept.
                    var watchedEpisodes = await new GetWatchedShowEpisodesQuery { DisableReadFromCache = HasChanged(a => a.episodes.watched_at) }.ExecuteAsync(token).ConfigureAwait(false);
                    ReportProgress(SyncProgress.TvShowsAndTasksCloud, 33);
                    var collectedShows = await new GetCollectedShowsQuery(GetWatchedShowEpisodesQuery.UserId) { DisableReadFromCache = HasChanged(a => a.episodes.collected_at) }.ExecuteAsync(token).ConfigureAwait(false);
                    ReportProgress(SyncProgress.TvShowsAndTasksCloud, 66);
                    var watchListShows = await new GetWatchListShowsQuery(GetWatchedShowEpisodesQuery.UserId) { DisableReadFromCache = HasChanged(a => a.shows.watchlisted_at) }.ExecuteAsync(token).ConfigureAwait(false);
                    ReportProgress(SyncProgress.TvShowsAndTasksCloud, 100);

                    // A null list counts as empty. Union removes exact duplicates, and Distinct
                    // then merges ids that differ only in case, keeping the first one seen.
                    var showIds = (watchedEpisodes ?? new List<WatchedShowEpisodeInfo>()).Select(w => w.ShowId)
                        .Union((collectedShows ?? new List<CollectedShowAssociation>()).Select(c => c.ShowId))
                        .Union((watchListShows ?? new List<WatchListShowAssociation>()).Select(w => w.ShowId))
                        .Where(id => !string.IsNullOrEmpty(id))
                        .Distinct(StringComparer.OrdinalIgnoreCase)
                        .ToList();
                    perfMonitor.TraceSinceLast("user's shows");

                    #endregion

                    #region Hidden items, ratings and recommendations

                    ReportProgress(SyncProgress.HiddenItems);
                    // Both kinds of hidden items use the overall "all" activity, computed once for
                    // the two queries.
                    var hiddenItemsChanged = HasChanged(a => a.all);
                    await new GetHiddenItemsQuery(HiddenItemType.ProgressWatched) { DisableReadFromCache = hiddenItemsChanged }.ExecuteAsync(token).ConfigureAwait(false);
                    ReportProgress(SyncProgress.HiddenItems, 50);
                    await new GetHiddenItemsQuery(HiddenItemType.ProgressCollected) { DisableReadFromCache = hiddenItemsChanged }.ExecuteAsync(token).ConfigureAwait(false);

                    ReportProgress(SyncProgress.StarRatings);
                    // A single ratings query covers all four kinds, so it reads from trakt again
                    // when any one of the four rating activities is newer.
                    var ratingsChanged = HasChanged(a => a.episodes.rated_at) || HasChanged(a => a.shows.rated_at) || HasChanged(a => a.seasons.rated_at) || HasChanged(a => a.movies.rated_at);
                    await new GetRatingsQuery { DisableReadFromCache = ratingsChanged }.ExecuteAsync(token).ConfigureAwait(false);

                    ReportProgress(SyncProgress.ExtraInfos);
                    await new GetPersonalRecommendationsQuery { DisableReadFromCache = HasChanged(a => a.all) }.ExecuteAsync(token).ConfigureAwait(false);
                    perfMonitor.TraceSinceLast("hidden items, ratings and recommendations");

                    #endregion

                    #region Show infos

                    ReportProgress(SyncProgress.ShowInfos);
                    // The cache as it was before this run's refresh. It is used to spot shows that
                    // are not cached yet and to compare UpdatedAt after each show is read again.
                    var cachedShowInfos = (await GetShowInfoQuery.GetAllShowInfosFromCacheAsync(AvailableLanguages.none).ConfigureAwait(false))
                        .GroupBy(s => s.Id).ToDictionary(g => g.Key, g => g.First());

                    // Besides the new shows, the ones the movie database reports as changed since the
                    // last sync are read again; a full refresh reads them all.
                    var modifiedTmdbIds = new List<string>();
                    // Skipped on a full refresh, which reads every show anyway, and when no sync
                    // date has been stored yet.
                    if (!isFullRefresh && settings.Sync_LastSyncDate > DateTime.MinValue)
                    {
                        // If the change check fails, the error is recorded and modifiedTmdbIds
                        // stays empty, so only uncached shows are read again. A cancellation is
                        // not caught and still stops the run.
                        try
                        {
                            var showInfosToCheck = showIds.Where(cachedShowInfos.ContainsKey).Select(id => cachedShowInfos[id]).ToList();
                            modifiedTmdbIds = await new GetLastModifiedShowsFromTmdbQuery(settings.Sync_LastSyncDate, showInfosToCheck).ExecuteAsync(token).ConfigureAwait(false);
                        }
                        catch (Exception ex) when (!(ex is OperationCanceledException))
                        {
                            ErrorManagementService.RecordExceptionForAnalytic(ex, nameof(SynchronisationService), nameof(GetLastModifiedShowsFromTmdbQuery));
                        }
                    }

                    // For example, with showIds a, b and c, a cached with TmdbId 1, b cached with
                    // TmdbId 2, and modified ids [2], the result is b and c.
                    var showIdsToRefresh = showIds.Where(id => isFullRefresh
                                                               || !cachedShowInfos.TryGetValue(id, out var cached)
                                                               || !string.IsNullOrEmpty(cached.TmdbId) && modifiedTmdbIds.Contains(cached.TmdbId))
                                                  .ToList();

                    var showIdsForSeasons = new List<string>();
                    for (var i = 0; i < showIdsToRefresh.Count; i++)
                    {
                        var showId = showIdsToRefresh[i];
                        ReportProgress(SyncProgress.ShowInfos, i * 100 / showIdsToRefresh.Count);

                        // A null result, whether from a recorded failure or an empty answer, skips
                        // the show: it gets no season refresh here and no status check.
                        var showInfo = await RunForOneItemAsync(() => new GetShowInfoQuery(showId, dataLanguage) { DisableReadFromCache = true }.ExecuteAsync(token), nameof(GetShowInfoQuery)).ConfigureAwait(false);
                        if (showInfo == null)
                            continue;

                        cachedShowInfos.TryGetValue(showId, out var showInfoBefore);
                        statusesBefore.TryGetValue(showId, out var statusBefore);

                        // Seasons are read again when the show is new, on a full refresh, when
                        // UpdatedAt moved, or when its TmdbId is in the modified list.
                        if (showInfoBefore == null || isFullRefresh || showInfoBefore.UpdatedAt != showInfo.UpdatedAt || modifiedTmdbIds.Contains(showInfo.TmdbId ?? string.Empty))
                            showIdsForSeasons.Add(showId);

                        // A change of status of a show already on the home is kept for the status
                        // changes page and notified.
                        if (!string.IsNullOrEmpty(statusBefore?.Status) && !string.IsNullOrEmpty(showInfo.Status)
                            && !string.Equals(statusBefore.Status, showInfo.Status, StringComparison.OrdinalIgnoreCase))
                        {
                            // A status change is recorded only when both the old and the new
                            // status are set and they differ ignoring case. A show missing from
                            // the snapshot is never reported. A null UpdatedAt falls back to the
                            // current time.
                            await new AddShowStatusChangeQuery(showId, showInfo.Title, showInfo.Status, statusBefore.Status, showInfo.TvdbId, showInfo.TmdbId, showInfo.UpdatedAt ?? DateTime.UtcNow)
                                .ExecuteAsync(token).ConfigureAwait(false);
                            // The notification is not awaited, and nothing is shown when no
                            // notifications service is registered.
                            ServiceLocatorMirovia.NotificationsService?.DisplayChangeOfStatusForShowAsync(statusBefore.Status, showInfo.Status, showInfo).FireAndForgetSafeAsync();
                        }
                    }

                    // A show with no season in the cache yet gets its seasons too.
                    foreach (var showId in showIds.Except(showIdsForSeasons).ToList())
                    {
                        // For each show not already queued, the cache is read once to check for
                        // seasons.
                        if (!(await GetShowSeasonsQuery.GetAllShowsSeasonsWithoutEpisodesFromCacheForShowAsync(showId).ConfigureAwait(false)).Any())
                            showIdsForSeasons.Add(showId);
                    }
                    perfMonitor.TraceSinceLast("show infos");

                    #endregion

                    #region Seasons and episodes

                    // Each show's failure is recorded by RunForOneItemAsync and the loop goes on
                    // to the next show.
                    for (var i = 0; i < showIdsForSeasons.Count; i++)
                    {
                        var showId = showIdsForSeasons[i];
                        ReportProgress(SyncProgress.SeasonsAndEpisodesInfos, i * 100 / showIdsForSeasons.Count);

                        await RunForOneItemAsync(() => new GetShowSeasonsQuery(showId, dataLanguage, true) { DisableReadFromCache = true }.ExecuteAsync(token), nameof(GetShowSeasonsQuery)).ConfigureAwait(false);
                    }
                    perfMonitor.TraceSinceLast("seasons and episodes");

                    #endregion

                    #region Images

                    // Read again from the cache after the refresh, limited to the user's shows and
                    // keeping one entry per Id. A show whose refresh failed but that was cached
                    // earlier is still included.
                    var showInfos = (await GetShowInfoQuery.GetAllShowInfosFromCacheAsync(AvailableLanguages.none).ConfigureAwait(false))
                        .Where(s => showIds.Contains(s.Id))
                        .GroupBy(s => s.Id).Select(g => g.First())
                        .ToList();

                    // The images already stored are kept; only the shows without any are asked for.
                    var showInfosWithTmdbId = showInfos.Where(s => !string.IsNullOrEmpty(s.TmdbId)).ToList();
                    // Unlike the info and season loops, a failure in this loop is not caught per
                    // show and ends the run in ManageSyncFailure.
                    for (var i = 0; i < showInfosWithTmdbId.Count; i++)
                    {
                        var showInfo = showInfosWithTmdbId[i];
                        ReportProgress(SyncProgress.Images, i * 100 / showInfosWithTmdbId.Count);

                        await new GetShowDetailsFromTmdbQuery(showInfo.TmdbId, showInfo.TvdbId, false).ExecuteAsync(token).ConfigureAwait(false);
                    }
                    perfMonitor.TraceSinceLast("images");

                    #endregion

                    #region Translations

                    // The shows read again get their translations read again too.
                    var showInfosToTranslate = overrideTranslations ? showInfos : showInfos.Where(s => showIdsForSeasons.Contains(s.Id)).ToList();
                    // When this setting is on, episode translations are skipped entirely. Show
                    // translations still depend only on the data language.
                    var ignoreEpisodeTranslations = settings.Data_UseEnglishDataTranslations;
                    for (var i = 0; i < showInfosToTranslate.Count; i++)
                    {
                        var showInfo = showInfosToTranslate[i];
                        ReportProgress(SyncProgress.Translations, i * 100 / showInfosToTranslate.Count);

                        // With English as the data language the show translation is not requested.
                        // Episode translations can still be read.
                        if (dataLanguage != AvailableLanguages.English)
                            await RunForOneItemAsync(() => new GetTranslationForShowQuery(showInfo.Id, dataLanguage) { DisableReadFromCache = true }.ExecuteAsync(token), nameof(GetTranslationForShowQuery)).ConfigureAwait(false);

                        if (!ignoreEpisodeTranslations && !string.IsNullOrEmpty(showInfo.TmdbId))
                            await RunForOneItemAsync(() => new GetEpisodesTranslationForShowFromTmdbQuery(dataLanguage, showInfo.Id, showInfo.TmdbId).ExecuteAsync(token), nameof(GetEpisodesTranslationForShowFromTmdbQuery)).ConfigureAwait(false);
                    }
                    perfMonitor.TraceSinceLast("translations");

                    #endregion

                    #region Home

                    // The home is built from the cache. Its formatters are passed as delegates,
                    // and the query gets no token, so this step cannot be cancelled.
                    await new CreateInfoOnHomesQuery(dataLanguage, DateFormatHelper.GetFormattedValueForDate, EpisodeNumberFormatter.FormatEpisodeNumber, settings.Data_UsesSpecialsEpisodesInEpisodeLeftCount)
                        .ExecuteAsync().ConfigureAwait(false);
                    // Set before the movies and scheduling steps, so a failure in those steps
                    // still leaves the first sync marked as done, while the sync dates below stay
                    // unwritten.
                    settings.IsFirstSyncEverDone = true;

                    // A show already on the home that now has a later season with an air date gets
                    // its announcement notified.
                    if (!isFirstSync)
                    {
                        // For example, a season 3 before and a season 4 after triggers an
                        // announcement. A show with no earlier entry, or one outside showInfos,
                        // gets no announcement.
                        var lastReleasedSeasonsAfter = await GetShowSeasonsQuery.GetShowsLastReleaseSeasons().ConfigureAwait(false);
                        foreach (var after in lastReleasedSeasonsAfter)
                        {
                            var before = lastReleasedSeasonsBefore.FirstOrDefault(b => b.ShowId == after.ShowId);
                            var showInfo = showInfos.FirstOrDefault(s => s.Id == after.ShowId);
                            if (before != null && showInfo != null && after.Season > before.Season)
                                ServiceLocatorMirovia.NotificationsService?.DisplayReleaseDateAnnouncedForSeasonOfShowAsync(after.Season, showInfo).FireAndForgetSafeAsync();
                        }
                    }
                    perfMonitor.TraceSinceLast("home");

                    #endregion

                    // A full refresh forces the movie infos to be read again. Each movie list uses
                    // its own activity, as the show lists do.
                    await SynchroniseMoviesAsync(dataLanguage, forceRefresh: isFullRefresh, HasChanged(a => a.movies.watched_at), HasChanged(a => a.movies.collected_at), HasChanged(a => a.movies.watchlisted_at), token).ConfigureAwait(false);
                    perfMonitor.TraceSinceLast("movies");

                    // ScheduleAsync records its own failures and does not rethrow them, so it
                    // cannot fail the run.
                    await ScheduleAsync().ConfigureAwait(false);

                    // Reached only when every step succeeded. A failed run keeps the older dates,
                    // so the next run compares against them and reads the changed lists again.
                    settings.Sync_LastSyncDate = syncStartedAt;
                    // A date trakt left out reads as DateTime.MaxValue and is not kept.
                    if (lastActivities != null && lastActivities.all != DateTime.MaxValue)
                        settings.Sync_LastActivitiesDate = lastActivities.all;

                    // Both values feed IsFullRefreshDue: the date for the timed triggers, and the
                    // flag for the every-launch trigger.
                    if (isFullRefresh)
                    {
                        settings.Sync_LastFullSyncDate = syncStartedAt;
                        _FullRefreshDoneThisLaunch = true;
                    }

                    success = true;
                }
            }
            catch (Exception ex)
            {
                // Every exception that ends the run arrives here, including the stopping ones that
                // RunForOneItemAsync lets through.
                ManageSyncFailure(ex, isSilent, token);
            }
            finally
            {
                // Reported even after an error step, so the last progress a handler sees is always
                // None, followed by the ended event.
                ReportProgress(SyncProgress.None);
                RaiseSynchronisationEnded(success);
            }
        }

        private static async Task SynchroniseMoviesOnlyAsync(bool userRequested, CancellationToken token)
        {
            var success = false;

            RaiseSynchronisationStarted();
            ReportProgress(SyncProgress.SyncStart);

            try
            {
                // One flag drives both the forced info refresh and all three list reads. With
                // false, everything comes from the cache and a failure is not shown to the user.
                await SynchroniseMoviesAsync(LocalSettingsService.Instance.UI_SelectedDataLanguage, userRequested, userRequested, userRequested, userRequested, token).ConfigureAwait(false);
                success = true;
            }
            catch (Exception ex)
            {
                ManageSyncFailure(ex, !userRequested, token);
            }
            finally
            {
                ReportProgress(SyncProgress.None);
                RaiseSynchronisationEnded(success);
            }
        }

        /// <summary>
        /// Reads the user's movies and their infos and images, then rebuilds the movies of the home.
        /// </summary>
        private static async Task SynchroniseMoviesAsync(AvailableLanguages dataLanguage, bool forceRefresh, bool watchedChanged, bool collectedChanged, bool watchListChanged, CancellationToken token)
        {
            // This step is also reported while the three movie lists are read, before any
            // percentage.
            ReportProgress(SyncProgress.MovieInfos);

            var watchedMovies = await new GetWatchedMoviesQuery { DisableReadFromCache = watchedChanged }.ExecuteAsync(token).ConfigureAwait(false);
            // These queries use the user id that GetWatchedShowEpisodesQuery holds, as the show
            // lists do.
            var collectedMovies = await new GetCollectedMoviesQuery(GetWatchedShowEpisodesQuery.UserId) { DisableReadFromCache = collectedChanged }.ExecuteAsync(token).ConfigureAwait(false);
            var watchListMovies = await new GetWatchListMoviesQuery(GetWatchedShowEpisodesQuery.UserId) { DisableReadFromCache = watchListChanged }.ExecuteAsync(token).ConfigureAwait(false);

            // Movie ids are merged with the default ordinal comparer, so ids that differ only in
            // case stay apart, unlike the show ids.
            var movieIds = (watchedMovies ?? new List<WatchedMovieAssociation>()).Select(m => m.Id)
                .Union((collectedMovies ?? new List<CollectedMovieAssociation>()).Select(m => m.Id))
                .Union((watchListMovies ?? new List<WatchListMovieAssociation>()).Select(m => m.Id))
                .Where(id => !string.IsNullOrEmpty(id))
                .Distinct()
                .ToList();

            // The cached infos are used unless a refresh is asked for.
            var movieInfos = new List<MovieInfo>(movieIds.Count);
            for (var i = 0; i < movieIds.Count; i++)
            {
                var movieId = movieIds[i];
                ReportProgress(SyncProgress.MovieInfos, i * 100 / movieIds.Count);

                // With forceRefresh false the cached info is used when there is one. A failed
                // movie is recorded and left out.
                var movieInfo = await RunForOneItemAsync(() => new GetMovieInfoQuery(movieId, dataLanguage) { DisableReadFromCache = forceRefresh }.ExecuteAsync(token), nameof(GetMovieInfoQuery)).ConfigureAwait(false);
                if (movieInfo != null)
                    movieInfos.Add(movieInfo);
            }

            // Every movie that has a TmdbId gets a details request. A failure here is not caught
            // per movie and ends the run.
            var movieInfosWithTmdbId = movieInfos.Where(m => !string.IsNullOrEmpty(m.TmdbId)).ToList();
            for (var i = 0; i < movieInfosWithTmdbId.Count; i++)
            {
                var movieInfo = movieInfosWithTmdbId[i];
                ReportProgress(SyncProgress.MovieImages, i * 100 / movieInfosWithTmdbId.Count);

                await new GetMovieDetailsFromTmdbQuery(movieInfo.TmdbId, movieInfo.ImdbId, false).ExecuteAsync(token).ConfigureAwait(false);
            }

            // The home's movies are rebuilt from the cache after the infos and images are stored,
            // then handed to listeners.
            var movieInfoOnHomes = await new CreateMovieInfoOnHomesLocalQuery(dataLanguage).ExecuteAsync().ConfigureAwait(false);
            RaiseMovieImageSynchronized(movieInfoOnHomes?.ToArray());
        }

        /// <summary>
        /// Notifications, tiles and the device calendar follow the new local data.
        /// </summary>
        private static async Task ScheduleAsync()
        {
            ReportProgress(SyncProgress.Schedule);

            try
            {
                // The notifications and tiles update is awaited, so any failure in it is caught
                // below.
                if (ServiceLocatorMirovia.NotificationsService != null)
                    await ServiceLocatorMirovia.NotificationsService.ManageNotificationsAndTilesAsync().ConfigureAwait(false);

                // The calendar fill is not awaited, and nothing happens when no calendar service
                // is registered.
                ServiceLocatorMirovia.CalendarService?.FillAsync().FireAndForgetSafeAsync();
            }
            catch (Exception ex)
            {
                // Any failure is recorded and not rethrown, so the run can still end successfully.
                ErrorManagementService.RecordExceptionForAnalytic(ex, nameof(SynchronisationService), nameof(ScheduleAsync));
            }
        }

        /// <summary>
        /// A failure for one show or movie is recorded and the sync goes on without it; a lost
        /// connection or authorisation stops the whole sync.
        /// </summary>
        private static async Task<T> RunForOneItemAsync<T>(Func<Task<T>> query, string queryName) where T : class
        {
            // The exception filter lets stopping exceptions pass through untouched to
            // ManageSyncFailure. Every other exception is recorded and the item is skipped.
            try
            {
                // The await is inside the try, so exceptions thrown by the asynchronous work are
                // also caught, not only those thrown when the query starts.
                return await query().ConfigureAwait(false);
            }
            catch (Exception ex) when (!IsStoppingTheSync(ex))
            {
                ErrorManagementService.RecordExceptionForAnalytic(ex, nameof(SynchronisationService), queryName);
                // The caller reads null as "skip this item"; the class constraint on T is what
                // allows returning null.
                return null;
            }
        }

        private static bool IsStoppingTheSync(Exception ex)
        {
            // Cancellation, HttpRequestException and the three trakt exceptions each end the whole
            // run. ManageSyncFailure sorts the trakt exceptions apart from the rest.
            return ex is OperationCanceledException
                   || ex is HttpRequestException
                   || ex is TraktNotAvailableException
                   || ex is NotAuthorizedByTraktException
                   || ex is AccountLockedException;
        }

        private static void ManageSyncFailure(Exception ex, bool isSilent, CancellationToken token)
        {
            // A cancelled run is not a failure to report.
            if (ex is OperationCanceledException && token.IsCancellationRequested)
                return;

            ErrorManagementService.RecordExceptionForAnalytic(ex, nameof(SynchronisationService), nameof(SynchroniseAsync));

            var isTraktFailure = ex is TraktNotAvailableException || ex is NotAuthorizedByTraktException || ex is AccountLockedException;
            // The three trakt exceptions map to the trakt error step. Anything else,
            // HttpRequestException included, maps to the network error step.
            ReportProgress(isTraktFailure ? SyncProgress.ErrorTraktAutentification : SyncProgress.ErrorNetworkFailure);

            // StartAndOverrideTranslationsAsync always runs silently, so it never shows a toast.
            if (!isSilent)
                ServiceLocatorMirovia.MessageService?.DisplayToastAsync(isTraktFailure ? Translations.Global_Error_SyncFailureBecauseOfTrakt : Translations.StatusDisplay_SyncFailure).FireAndForgetSafeAsync();
        }

        /// <summary>
        /// The sync trigger of the settings tells how often every show is read again, beyond the
        /// ones that changed.
        /// </summary>
        private static bool IsFullRefreshDue()
        {
            TimeSpan delay;

            // The trigger here only decides the periodic full refresh; a first sync or a
            // translation override forces one whatever the trigger.
            switch (LocalSettingsService.Instance.Sync_SyncTrigger)
            {
                case SyncTrigger.EveryLaunch:
                    // True until a full refresh has succeeded in this process, then false until
                    // the process restarts.
                    return !_FullRefreshDoneThisLaunch;
                // Never due on its own, though a first sync or a translation override still forces
                // a full refresh.
                case SyncTrigger._Manually:
                    return false;
                case SyncTrigger._24Hours:
                    delay = TimeSpan.FromHours(24);
                    break;
                case SyncTrigger._48Hours:
                    delay = TimeSpan.FromHours(48);
                    break;
                case SyncTrigger._7Days:
                    delay = TimeSpan.FromDays(7);
                    break;
                // The 12-hour value and any value not listed here use a 12-hour delay.
                case SyncTrigger._12Hours:
                default:
                    delay = TimeSpan.FromHours(12);
                    break;
            }

            // For example, with the 48-hour trigger and a last full refresh 47 hours ago, the
            // result is false. With no full refresh stored, the difference is large enough that
            // the result is true.
            return DateTime.UtcNow - LocalSettingsService.Instance.Sync_LastFullSyncDate >= delay;
        }

        #endregion
    }
}
