/*
 * Adds shows to the user's tracked lists and removes them, runs the data queries, then refreshes
 * notifications, tiles and the calendar. Progress is announced through static events, each handed
 * to the main-thread dispatcher with a null sender. The add, remove and watchlist-removal
 * operations each hold the shared _InfoUpdaterAsyncLock for their whole run, so they never
 * interleave with one another. Adding and full removal also start ProcessItemsToBeSetAsSeenAsync,
 * a debounced background step that runs only the latest request made within a six-second window.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MIROVIA.AsyncHelpers;
using MIROVIA.Common;
using MIROVIA.Core.Common;
using MIROVIA.Core.Helpers;
using MIROVIA.Core.ViewModels.Settings;
using MIROVIA.DataAccess;
using MIROVIA.DataAccess.InfoOnHomeLocal;
using MIROVIA.DataAccess.Season;
using MIROVIA.Domain;
using MIROVIA.Domain.Enums;
using MIROVIA.Helpers.IOC;
using MIROVIA.i18n;

namespace MIROVIA.DataManagement
{
    public static class ShowManagementService
    {
        #region Fields

        /// <summary>
        /// Serializes the add, remove and watchlist-removal operations across awaits; the same
        /// object also serves as a monitor for the token swap in ProcessItemsToBeSetAsSeenAsync.
        /// </summary>
        private static readonly AsyncLock _InfoUpdaterAsyncLock = new AsyncLock();
        /// <summary>
        /// Token source of the most recent ProcessItemsToBeSetAsSeenAsync request; replacing it
        /// cancels the pending earlier request.
        /// </summary>
        private static CancellationTokenSource _processItemsToBeSetAsSeenQueryCancellationTokenSource;

        #endregion

        #region Events and their raising method

        /// <summary>
        /// Raised with the new home entry and true after a successful add, or with null and false
        /// when adding fails.
        /// </summary>
        public static event EventHandler<TryToManageShowResult> ShowManaged;

        /// <summary>
        /// Raised with the show id once a removal has finished, including when removing from the
        /// watchlist leaves the show with no home entry.
        /// </summary>
        public static event EventHandler<string> ShowRemoved;

        /// <summary>
        /// Raised with the show id before any removal data changes are made.
        /// </summary>
        public static event EventHandler<string> RemovingShow;

        public static event EventHandler<EventArgs> ManagingShow;

        /// <summary>
        /// Each raiser copies the delegate first, so the subscribers present at raise time are the
        /// ones invoked, and posts the call to the main-thread dispatcher with a null sender.
        /// </summary>
        private static void RaiseManagingShow()
        {
            EventHandler<EventArgs> handler = ManagingShow;

            if (handler != null)
                ServiceLocatorMirovia.MainThreadDispatcher.RequestMainThreadAction(() => handler(null, EventArgs.Empty));
        }

        private static void RaiseShowManaged(InfoOnHome e, bool s)
        {
            EventHandler<TryToManageShowResult> handler = ShowManaged;

            if (handler != null)
                ServiceLocatorMirovia.MainThreadDispatcher.RequestMainThreadAction(
                                                                           () =>
                                                                           handler(null, new TryToManageShowResult(e, s)));
        }

        private static void RaiseShowRemoved(string e)
        {
            EventHandler<string> handler = ShowRemoved;

            if (handler != null) ServiceLocatorMirovia.MainThreadDispatcher.RequestMainThreadAction(() => handler(null, e));
        }

        private static void RaiseRemovingShow(string e)
        {
            EventHandler<string> handler = RemovingShow;

            if (handler != null) ServiceLocatorMirovia.MainThreadDispatcher.RequestMainThreadAction(() => handler(null, e));
        }

        #endregion

        #region EventArgs class

        /// <summary>
        /// Payload of ShowManaged: the created home entry (null on failure) and whether the add
        /// succeeded.
        /// </summary>
        public class TryToManageShowResult : EventArgs
        {
            #region Constructors

            public TryToManageShowResult(InfoOnHome r, bool s)
            {
                TargetShowInfoOnHome = r;
                Success = s;
            }

            #endregion

            #region Properties

            public InfoOnHome TargetShowInfoOnHome { get; }

            public bool Success { get; }

            #endregion
        }

        #endregion

        #region Methods

        /// <summary>
        /// Takes the tracking target from local settings, so the add lands in the collection, the
        /// watchlist or both, as configured.
        /// </summary>
        public static Task<bool> TryToManageShowAsync(MediaSearchResult data, bool displayErrorToast)
        {
            return TryToManageShowAsync(data, displayErrorToast, LocalSettingsService.Instance.Data_TrackingTarget);
        }

        /// <summary>
        /// Returns whether the show could be added
        /// </summary>
        public static async Task<bool> TryToManageShowAsync(MediaSearchResult data, bool displayErrorToast, TrackingTarget trackingTarget)
        {
            // Any exception, including one from the final home-entry query or the notifications
            // refresh, lands in the outer catch and turns the result into false.
            try
            {
                using (await _InfoUpdaterAsyncLock.LockAsync())
                {
                    // The progress toast and ManagingShow are issued before any query runs;
                    // neither is awaited.
                    ServiceLocatorMirovia.MessageService.DisplayToastAsync(Translations.Search_AddingMediaItem_Text).FireAndForgetSafeAsync();

                    RaiseManagingShow();

                    // Capacity two covers the Both case; for a target outside the three cases the
                    // list stays empty and WhenAll completes at once.
                    var taskList = new System.Collections.Generic.List<System.Threading.Tasks.Task>(2);

                    switch (trackingTarget)
                    {
                        case TrackingTarget.Collection:
                            taskList.Add(new ToggleMediaItemCollectedInfoQuery(data.Id, true, MediaItemType.Show).ExecuteAsync());
                            break;
                        case TrackingTarget.Watchlist:
                            taskList.Add(new ToggleMediaItemWatchlistInfoQuery(data.Id, true, MediaItemType.Show).ExecuteAsync());
                            break;
                        case TrackingTarget.Both:
                            taskList.Add(new ToggleMediaItemCollectedInfoQuery(data.Id, true, MediaItemType.Show).ExecuteAsync());
                            taskList.Add(new ToggleMediaItemWatchlistInfoQuery(data.Id, true, MediaItemType.Show).ExecuteAsync());
                            break;
                    }
            
                    // Settings are read once here, so the queries below that use these locals see
                    // one consistent set of values.
                    var ignoreTranslations = LocalSettingsService.Instance.Data_UseEnglishDataTranslations;
                    var dataLanguage = LocalSettingsService.Instance.UI_SelectedDataLanguage;
                    var usesSpecialsEpisodesInEpisodeLeftCount = LocalSettingsService.Instance.Data_UsesSpecialsEpisodesInEpisodeLeftCount;

                    // The show translation is fetched in the background for any non-English data
                    // language, whatever ignoreTranslations says.
                    if (dataLanguage != AvailableLanguages.English)
                        new GetTranslationForShowQuery(data.Id, dataLanguage).ExecuteAsync(CancellationToken.None).FireAndForgetSafeAsync();

                    // Only the list changes are awaited before the debounced seen-processing is
                    // scheduled; that step then waits six seconds before running.
                    await Task.WhenAll(taskList);
                    ProcessItemsToBeSetAsSeenAsync().FireAndForgetSafeAsync();

                    // A failure while fetching seasons, images or translations is logged but does
                    // not abort the add: the method still builds the home entry and can return
                    // true.
                    try
                    {
                        // Seasons are the only awaited query in this block; the logo and
                        // episode-translation fetches continue in the background.
                        await new GetShowSeasonsQuery(data.Id, LocalSettingsService.Instance.UI_SelectedDataLanguage, true).ExecuteAsync();

                        // We always want to have an English version of the show's clear logo 
                        new GetShowImagesFromTheTvDbQuery(data.TvdbId, ShowImageType.Logo, false).ExecuteAsync("en");

                        // Episode translations are fetched only when English data translations are
                        // not forced.
                        if (!ignoreTranslations)
                            new GetEpisodesTranslationForShowFromTmdbQuery(dataLanguage, data.Id, data.TmdbId)
                                .ExecuteAsync(CancellationToken.None)
                                .FireAndForgetSafeAsync();

                        ServiceLocatorMirovia.MessageService.DisplayToastAsync(Translations.Global_ItsDone).FireAndForgetSafeAsync();
                    }
                    catch (Exception e)
                    {
                        ErrorManagementService.RecordExceptionForAnalytic(e, "TryToManageShowAsync", "GetEpisodesTranslationForShowFromTmdbQuery");
                    }

                    // Builds the show's home entry from the stored data; the result becomes the
                    // payload of ShowManaged.
                    var r = await new CreateInfoOnHomeForShowQuery(dataLanguage, DateFormatHelper.GetFormattedValueForDate, EpisodeNumberFormatter.FormatEpisodeNumber, usesSpecialsEpisodesInEpisodeLeftCount).ExecuteAsync(data.Id);

                    // Notifications and tiles are awaited, so they are refreshed before
                    // ShowManaged is raised; the calendar refill is not awaited.
                    await ServiceLocatorMirovia.NotificationsService.ManageNotificationsAndTilesAsync();

                    ServiceLocatorMirovia.CalendarService.FillAsync().FireAndForgetSafeAsync();

                    RaiseShowManaged(r, true);
                }

                // Reached only when every awaited step inside the lock has completed.
                return true;
            }
            catch (Exception e)
            {
                // Every failure is logged; the error toast appears only when the caller asked for
                // it.
                ErrorManagementService.RecordExceptionForAnalytic(e, "ManagedShowUpdater", "TryToManageShowAsync");

                if (displayErrorToast)
                    ServiceLocatorMirovia.MessageService.DisplayErrorToastAsync(e, "Cannot add this show to MIROVIA at this time. Please check your internet connection and try again.").FireAndForgetSafeAsync();
            }

            // Failure is reported as ShowManaged with a null entry and false, after the lock has
            // been released.
            RaiseShowManaged(null, false);

            return false;
        }

        /// <summary>
        /// Removes a show entirely once the user confirms: its notifications, watched state,
        /// watchlist and collection flags, hidden state and home entry, followed by refreshes of
        /// notifications, tiles and calendar.
        /// </summary>
        public static async Task RemoveShowAsync(string showId)
        {
            using (await _InfoUpdaterAsyncLock.LockAsync())
            {
                // The confirmation dialog is awaited while the lock is held, so other show
                // operations wait for the answer; declining returns without raising any event.
                if (!await ServiceLocatorMirovia.MessageService.AskQuestionAsync(Translations.ShowDetails_Code_AskRemovingTitle, Translations.ShowDetails_Code_AskRemovingContent))
                    return;

                RaiseRemovingShow(showId);

                await ServiceLocatorMirovia.NotificationsService.ClearIncomingEpisodeToastNotificationsForShowAsync(showId);

                // The watched-state query runs first, and the debounced seen-processing is
                // scheduled right after it.
                await new PrepareToggleMediaItemWatchedInfoQuery(showId, false, MediaItemType.Show, null).ExecuteAsync();
                ProcessItemsToBeSetAsSeenAsync().FireAndForgetSafeAsync();
                await new ToggleMediaItemWatchlistInfoQuery(showId, false, MediaItemType.Show).ExecuteAsync();
                await new ToggleMediaItemCollectedInfoQuery(showId, false, MediaItemType.Show).ExecuteAsync();

                var showFromDb = await new GetLocalInfoOnHomeQuery().ExecuteLocalAsync();
                
                // A show missing from the local home entries counts as not hidden; a hidden show
                // gets a hidden-state query before its home entry is removed.
                if (showFromDb.FirstOrDefault(i => i.Id == showId)?.IsHidden ?? false)
                    await new PrepareToggleShowOrSeasonIsHiddenQuery(showId, null, true).ExecuteAsync();

                await new RemoveInfoOnHomeForShowQuery(showId).ExecuteAsync();

                ServiceLocatorMirovia.MessageService.DisplayToastAsync(Translations.Global_ItsDone).FireAndForgetSafeAsync();

                await ServiceLocatorMirovia.NotificationsService.ManageNotificationsAndTilesAsync();
      
                ServiceLocatorMirovia.CalendarService.FillAsync().FireAndForgetSafeAsync();

                // ShowRemoved comes last, after notifications and tiles have been refreshed.
                RaiseShowRemoved(showId);
            }
        }

        /// <summary>
        /// Takes the show off the watchlist, and treats it as removed only when rebuilding the home
        /// entries no longer yields one for it.
        /// </summary>
        public static async Task RemoveShowFromWatchlistAsync(string showId)
        {
            using (await _InfoUpdaterAsyncLock.LockAsync())
            {
                await new ToggleMediaItemWatchlistInfoQuery(showId, false, MediaItemType.Show).ExecuteAsync();

                var usesSpecialsEpisodesInEpisodeLeftCount = LocalSettingsService.Instance.Data_UsesSpecialsEpisodesInEpisodeLeftCount;

                // Rebuilds every home entry, not only this show's, and searches the result for
                // this show id.
                var item = (await new CreateInfoOnHomesQuery(LocalSettingsService.Instance.UI_SelectedDataLanguage, DateFormatHelper.GetFormattedValueForDate, EpisodeNumberFormatter.FormatEpisodeNumber, usesSpecialsEpisodesInEpisodeLeftCount).ExecuteAsync().ConfigureAwait(false)).FirstOrDefault(i => i.Id == showId);

                // With no entry left, the same events and refreshes as a full removal follow;
                // otherwise the show stays and only the toast is shown.
                if (item == null)
                {
                    RaiseRemovingShow(showId);

                    await ServiceLocatorMirovia.NotificationsService.ManageNotificationsAndTilesAsync();

                    ServiceLocatorMirovia.CalendarService.FillAsync().FireAndForgetSafeAsync();

                    RaiseShowRemoved(showId);
                }

                ServiceLocatorMirovia.MessageService.DisplayToastAsync(Translations.Global_ItsDone).FireAndForgetSafeAsync();
            }
        }

        /// <summary>
        /// Debounces ProcessItemsToBeSetAsSeenQuery: each call cancels the previous call's token,
        /// installs its own, waits six seconds and runs the query only if no newer call arrived.
        /// Example: calls at 0 s and 2 s; the first wakes at 6 s with a cancelled token and
        /// returns, and the second runs the query once at 8 s.
        /// </summary>
        private static async Task ProcessItemsToBeSetAsSeenAsync()
        {
            CancellationToken token;
            lock (_InfoUpdaterAsyncLock)
            {
                _processItemsToBeSetAsSeenQueryCancellationTokenSource?.Cancel();

                var cancellationTokenSource = new CancellationTokenSource();
                token = cancellationTokenSource.Token;

                _processItemsToBeSetAsSeenQueryCancellationTokenSource = cancellationTokenSource;
            }

            // The delay itself cannot be cancelled, so every call waits the full six seconds and
            // checks its token only afterwards.
            await Task.Delay(TimeSpan.FromSeconds(6), CancellationToken.None);

            if (token.IsCancellationRequested)
                return;

            try
            {
                // A failure shows a localized toast and is logged; it is never rethrown, so
                // fire-and-forget callers see no error.
                await new ProcessItemsToBeSetAsSeenQuery().ExecuteAsync(CancellationToken.None);
            }
            catch (Exception ex)
            {
                ServiceLocatorMirovia.MessageService.DisplayToastAsync(Translations.ProcessItemsToBeSetAsSeen_CantBeDoneNow).FireAndForgetSafeAsync();
                ErrorManagementService.RecordExceptionForAnalytic(ex, "WatchedListUpdater", "ProcessItemsToBeSetAsSeenAsync");
            }
        }

        #endregion
    }
}
