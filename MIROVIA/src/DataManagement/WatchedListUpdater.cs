/*
 * Records watched-state changes for episodes and seasons through one shared instance and
 * serializes the writes with _WatchInfoUpdaterAsyncLock. Each change schedules
 * ManageEpisodeWatchedPostProcessingAsync. That method raises EpisodeWatchedInfoChanged at once
 * and, after a four-second quiet period, rebuilds the home entries of every show touched in that
 * period, refreshes notifications, tiles and calendar, and raises ShowWatchedInfoChanged for each
 * show. A separate six-second debounce runs ProcessItemsToBeSetAsSeenQuery. Both debounces work by
 * cancelling the previous call's token source under a monitor lock on the async lock object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MIROVIA.AsyncHelpers;
using MIROVIA.Common;
using MIROVIA.Core.Common;
using MIROVIA.Core.Helpers;
using MIROVIA.Core.Infra;
using MIROVIA.DataAccess;
using MIROVIA.DataAccess.InfoOnHomeLocal;
using MIROVIA.Domain;
using MIROVIA.Helpers.IOC;

namespace MIROVIA.DataManagement
{
    public class WatchedListUpdater
    {
        #region Fields

        /// <summary>
        /// The private constructor keeps all callers on this instance, so the lock, the token
        /// sources and the pending set are shared by every caller.
        /// </summary>
        public static WatchedListUpdater Instance { get; } = new WatchedListUpdater();

        private CancellationTokenSource _processItemsToBeSetAsSeenQueryCancellationTokenSource;
        /// <summary>
        /// Token source of the latest post-processing request; a newer request cancels it, so only
        /// the last request in a four-second window does the work.
        /// </summary>
        private CancellationTokenSource _manageEpisodeWatchedInfoAsyncCancellationTokenSource;
        /// <summary>
        /// Show ids waiting for post-processing. Superseded requests leave their id here and the
        /// surviving request drains them all; duplicates are dropped, so a show changed several
        /// times is rebuilt once.
        /// </summary>
        private readonly HashSet<string> _pendingPostProcessingShowIds = new HashSet<string>();

        private readonly AsyncLock _WatchInfoUpdaterAsyncLock = new AsyncLock();

        #endregion

        #region Constructors
        
        private WatchedListUpdater()
        {
        }
        
        #endregion

        #region Events

        public event EventHandler<ShowWatchedInfoChangedArgs> ShowWatchedInfoChanged;

        /// <summary>
        /// Posted to the main-thread dispatcher with a null sender, like the episode event below.
        /// </summary>
        private void RaiseShowWatchedInfoChanged(string showId)
        {
            ServiceLocatorMirovia.MainThreadDispatcher.RequestMainThreadAction(() =>
            {
                ShowWatchedInfoChanged?.Invoke(null, new ShowWatchedInfoChangedArgs { ShowId = showId });
            });
        }

        public event EventHandler<EpisodeWatchedInfoChangedArgs> EpisodeWatchedInfoChanged;

        private void RaiseEpisodeWatchedInfoChanged(string episodeId, string showId)
        {
            ServiceLocatorMirovia.MainThreadDispatcher.RequestMainThreadAction(() =>
            {
                EpisodeWatchedInfoChanged?.Invoke(null, new EpisodeWatchedInfoChangedArgs { EpisodeId = episodeId, ShowId = showId });
            });
        }

        #endregion

        #region Methods

        /// <summary>
        /// Analytics is sent before the lock is taken; the episode toggle and the optional
        /// home-entry rebuild run under the lock.
        /// </summary>
        public async Task ChangeEpisodeWatchedInfoAsync(string showId, int number, int season, string episodeId, bool newValue, bool longTimeAgo,
                                                        DateTime? when, bool updateInfoOnHome)
        {
            ServiceLocatorMirovia.AnalyticsService.SendAction("action", "ChangeEpisodeWatchedInfo");
            using (await _WatchInfoUpdaterAsyncLock.LockAsync())
            {
                await new PrepareToggleEpisodeWatchedInfoQuery(showId, number, season, episodeId, newValue, longTimeAgo,
                                                               when).ExecuteAsync();

                // Rebuilding here gives the show's home entry the new state right away, without
                // waiting for the four-second post-processing, which rebuilds it again.
                if (updateInfoOnHome)
                {
                    var dataLanguage = LocalSettingsService.Instance.UI_SelectedDataLanguage;
                    var usesSpecialsEpisodesInEpisodeLeftCount = LocalSettingsService.Instance.Data_UsesSpecialsEpisodesInEpisodeLeftCount;

                    await new CreateInfoOnHomeForShowQuery(dataLanguage, DateFormatHelper.GetFormattedValueForDate,
                        EpisodeNumberFormatter.FormatEpisodeNumber, usesSpecialsEpisodesInEpisodeLeftCount).ExecuteAsync(showId);
                }

                // Post-processing is not awaited; it takes the lock only after its delay, so it
                // queues behind this call's release.
                ManageEpisodeWatchedPostProcessingAsync(showId, episodeId).FireAndForgetSafeAsync();
            }
        }

        /// <summary>
        /// A play of the episode was removed from the history: the same follow-up as a change of
        /// its watched state, but not a toggle (other plays may remain), so the episode lists read
        /// the episode's plays again instead.
        /// </summary>
        public void HistoryItemRemovedForEpisode(string episodeId, string showId)
        {
            // No episode id is passed, so EpisodeWatchedInfoChanged carries null for it; the list
            // refresh is raised at once, before the post-processing delay.
            ManageEpisodeWatchedPostProcessingAsync(showId).FireAndForgetSafeAsync();
            Mediator.RaiseEpisodeListNeedRefresh();
        }

        public async Task MarkEpisodesAsNotSeenAsync(string showId, List<Episode> extraEpisodes)
        {
            using (await _WatchInfoUpdaterAsyncLock.LockAsync())
            {
                // The batch long-time-ago setting applies here without the episode-count threshold
                // that MarkSeasonsAsSeenAsync uses.
                var longTimeAgo = LocalSettingsService.Instance.Data_SetAsMarkedALongTimeAgoWhenDoingBatch;

                await new PrepareSetSeasonsSeenStatusQuery(showId, false, extraEpisodes, longTimeAgo).ExecuteAsync().ConfigureAwait(false);

                ManageEpisodeWatchedPostProcessingAsync(showId).FireAndForgetSafeAsync();
            }
        }

        /// <summary>
        /// Same six-second debounce as in ShowManagementService, but with its own token source and
        /// monitor object, so requests from the two classes never cancel each other.
        /// </summary>
        private async Task ProcessItemsToBeSetAsSeenAsync()
        {
            CancellationToken token;
            lock (_WatchInfoUpdaterAsyncLock)
            {
                _processItemsToBeSetAsSeenQueryCancellationTokenSource?.Cancel();

                var cancellationTokenSource = new CancellationTokenSource();
                token = cancellationTokenSource.Token;

                _processItemsToBeSetAsSeenQueryCancellationTokenSource = cancellationTokenSource;
            }

            await Task.Delay(TimeSpan.FromSeconds(6), CancellationToken.None);

            if (token.IsCancellationRequested)
                return;

            try
            {
                await new ProcessItemsToBeSetAsSeenQuery().ExecuteAsync(CancellationToken.None);
            }
            catch (Exception ex)
            {
                ServiceLocatorMirovia.MessageService.DisplayToastAsync(i18n.Translations.ProcessItemsToBeSetAsSeen_CantBeDoneNow).FireAndForgetSafeAsync();
                ErrorManagementService.RecordExceptionForAnalytic(ex, "WatchedListUpdater", "ProcessItemsToBeSetAsSeenAsync");
            }
        }

        /// <summary>
        /// Episode events are raised for every call, while show-level work is coalesced. Example:
        /// show A changes at 0 s and show B at 1 s; A's token is cancelled, and at 5 s B's call
        /// rebuilds the home entries of A and B and raises ShowWatchedInfoChanged for both.
        /// </summary>
        private async Task ManageEpisodeWatchedPostProcessingAsync(string showId, string episodeId = null)
        {
            CancellationToken token;
            lock (_WatchInfoUpdaterAsyncLock)
            {
                _manageEpisodeWatchedInfoAsyncCancellationTokenSource?.Cancel();
                _pendingPostProcessingShowIds.Add(showId);

                var cancellationTokenSource = new CancellationTokenSource();
                token = cancellationTokenSource.Token;

                _manageEpisodeWatchedInfoAsyncCancellationTokenSource = cancellationTokenSource;
            }

            RaiseEpisodeWatchedInfoChanged(episodeId, showId);

            ProcessItemsToBeSetAsSeenAsync().FireAndForgetSafeAsync();

            // The delay runs outside the async lock and cannot be cancelled; the token is checked
            // only once it ends.
            await Task.Delay(TimeSpan.FromSeconds(4), CancellationToken.None);
            if (token.IsCancellationRequested)
                return;

            using (await _WatchInfoUpdaterAsyncLock.LockAsync())
            {
                List<string> showIds;
                // The pending set is copied and cleared under the monitor, so ids added while the
                // rebuild runs wait for the next post-processing round.
                lock (_WatchInfoUpdaterAsyncLock)
                {
                    showIds = _pendingPostProcessingShowIds.ToList();
                    _pendingPostProcessingShowIds.Clear();
                }

                var dataLanguage = LocalSettingsService.Instance.UI_SelectedDataLanguage;
                var usesSpecialsEpisodesInEpisodeLeftCount = LocalSettingsService.Instance.Data_UsesSpecialsEpisodesInEpisodeLeftCount;
                foreach (var pendingShowId in showIds)
                    await new CreateInfoOnHomeForShowQuery(dataLanguage, DateFormatHelper.GetFormattedValueForDate, EpisodeNumberFormatter.FormatEpisodeNumber, usesSpecialsEpisodesInEpisodeLeftCount).ExecuteAsync(pendingShowId);

                // Notifications, tiles and calendar are refreshed without awaiting; here the
                // calendar service is resolved through the base locator.
                ServiceLocatorMirovia.NotificationsService.ManageNotificationsAndTilesAsync().FireAndForgetSafeAsync();

                ServiceLocator.Resolve<ICalendarService>().FillAsync().FireAndForgetSafeAsync();

                // Show events come only after all home entries have been rebuilt.
                foreach (var pendingShowId in showIds)
                    RaiseShowWatchedInfoChanged(pendingShowId);
            }
        }

        public async Task MarkSeasonsAsSeenAsync(string showId, List<Episode> extraEpisodes)
        {
            using (await _WatchInfoUpdaterAsyncLock.LockAsync())
            {
                var longTimeAgo = LocalSettingsService.Instance.Data_SetAsMarkedALongTimeAgoWhenDoingBatch;

                // Batches of fifteen or fewer episodes are never marked as long ago: 10 episodes
                // give false, while 16 take the setting's value.
                if (extraEpisodes.Count <= 15)
                    longTimeAgo = false;

                await new PrepareSetSeasonsSeenStatusQuery(showId, true, extraEpisodes, longTimeAgo).ExecuteAsync().ConfigureAwait(false);

                ManageEpisodeWatchedPostProcessingAsync(showId).FireAndForgetSafeAsync();
            }
        }


        #endregion
    }
}
