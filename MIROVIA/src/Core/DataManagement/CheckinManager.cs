/*
 * Keeps the user's current check-in (an episode or a movie, with its watched_at time) in memory
 * and in persisted settings. Once that time passes, it marks the item as watched in the local
 * cache. Every write goes through the LastCheckin setter, which persists the value as JSON, raises
 * LastCheckinChanged and reschedules a one-shot timer through ManageWatchedInfoForCheckinAsync.
 * Reads lazily reload the value from settings and drop a check-in whose time has passed. Init
 * starts both the rescheduling and a forced refresh through GetActiveCheckinQuery, and awaits
 * neither. The single shared Instance owns the timer.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using MIROVIA.AsyncHelpers;
using MIROVIA.Common;
using MIROVIA.DataAccess;
using MIROVIA.DataAccess.Checkin;
using MIROVIA.DataAccess.Login;
using MIROVIA.Domain.Enums;
using Plugin.Settings;

namespace MIROVIA.Core.DataManagement
{
    public class CheckinManager
    {
        /// <summary>
        /// Static and raised with a null sender after every assignment to LastCheckin, including
        /// assignments that clear it.
        /// </summary>
        public static event EventHandler LastCheckinChanged;

        /// <summary>
        /// One-shot timer for the current check-in; it is replaced each time
        /// ManageWatchedInfoForCheckinAsync finds a check-in.
        /// </summary>
        private Timer _timer;
        private readonly AsyncLock _manageWatchedInfoForCheckinAsyncLock = new AsyncLock();
        private readonly AsyncLock _retrieveAndSetActiveCheckinAsyncLock = new AsyncLock();

        /// <summary>
        /// In-memory copy of the check-in; while it is null, every read of LastCheckin goes back to
        /// settings.
        /// </summary>
        private CheckinEpisodeResponse _checkinLastOne;

        /// <summary>
        /// Private, so Instance is the only object of this class.
        /// </summary>
        private CheckinManager()
        {
        
        }

        private static void RaiseLastCheckinChanged()
        {
            LastCheckinChanged?.Invoke(null, EventArgs.Empty);
        }

        public static CheckinManager Instance { get; } = new CheckinManager();

        public CheckinEpisodeResponse LastCheckin
        {
            get
            {
                if (_checkinLastOne == null)
                {
                    // The same "Checkin_LastOne" key the setter writes; the empty default means
                    // nothing is stored.
                    var checkinString = CrossSettings.Current.GetValueOrDefault("Checkin_LastOne", string.Empty);

                    if (!string.IsNullOrEmpty(checkinString))
                    {
                        var checkin = JsonConvert.DeserializeObject<CheckinEpisodeResponse>(checkinString);

                        _checkinLastOne = checkin;
                    }
                }

                // The lifted comparison is false when there is no check-in, so only one whose
                // watched_at is now or earlier is dropped. Assigning through the setter, not just
                // the field, also erases the stored JSON, raises the event and starts
                // ManageWatchedInfoForCheckinAsync.
                if (_checkinLastOne?.watched_at <= DateTime.UtcNow)
                {
                    _checkinLastOne = LastCheckin = null;
                }

                return _checkinLastOne;
            }

            set
            {
                // Stays null when clearing, so the stored setting is overwritten with null.
                string checkinString = null;

                if (value != null)
                {
                    checkinString = JsonConvert.SerializeObject(value);
                }

                _checkinLastOne = value;

                // The field is set before raising, so handlers that read LastCheckin see the new
                // value.
                RaiseLastCheckinChanged();

                CrossSettings.Current.AddOrUpdateValue("Checkin_LastOne", checkinString);

                // Not awaited, so the setter returns before the timer is rescheduled.
                ManageWatchedInfoForCheckinAsync().FireAndForgetSafeAsync();
            }
        }

        public void Init()
        {
            // Both are started without awaiting. The first schedules from the stored check-in, and
            // the second's result is assigned through the setter, which schedules again.
            ManageWatchedInfoForCheckinAsync().FireAndForgetSafeAsync();
            RetrieveAndSetActiveCheckinAsync(force: true).FireAndForgetSafeAsync();
        }

        private async Task ManageWatchedInfoForCheckinAsync()
        {
            using (await _manageWatchedInfoForCheckinAsyncLock.LockAsync())
            {
                try
                {
                    // Reading through the getter may clear an expired check-in; then neither
                    // branch runs and no new timer is made.
                    var lastCheckin = LastCheckin;

                    // The episode branch needs both number and season; the movie branch is tried
                    // only when that fails.
                    if (lastCheckin?.episode?.number != null && lastCheckin.episode.season != null)
                    {
                        _timer?.Dispose();
                        // Delay until watched_at, e.g. watched_at 30 minutes from now gives a
                        // 30-minute due time.
                        TimeSpan timeSpan = lastCheckin.watched_at - DateTime.UtcNow;

                        _timer?.Dispose();
                        _timer = null;

                        if (timeSpan.TotalMilliseconds <= 0)
                        {
                            // force update because maybe the client wasn't connected on _websocket to get the update 
                            await PrepareToggleEpisodeWatchedInfoQuery.UpdateDbCacheForEpisodeAsync(lastCheckin.show.ids.trakt, lastCheckin.episode.number.Value, lastCheckin.episode.season.Value, isNewValueSeen: true, when: lastCheckin.watched_at).ConfigureAwait(false);
                        }

                        // A period of -1 ms (Timeout.Infinite) makes the timer fire once, and
                        // passing the check-in as state gives the callback this check-in even if
                        // LastCheckin changes later.
                        _timer = new Timer(UpdateAfterEpisodeCheckinIsOutdated, lastCheckin, timeSpan, TimeSpan.FromMilliseconds(-1));
                    }
                    else if (lastCheckin?.movie?.ids?.trakt != null)
                    {
                        _timer?.Dispose();
                        TimeSpan timeSpan = lastCheckin.watched_at - DateTime.UtcNow;

                        _timer?.Dispose();
                        _timer = null;

                        if (timeSpan.TotalMilliseconds <= 0)
                        {
                            // force update because maybe the client wasn't connected on _websocket to get the update 
                            await PrepareToggleMediaItemWatchedInfoQuery.UpdateDbCacheAsync(setAsWatched: true, mediaItemType: MediaItemType.Movie, mediaItemId: lastCheckin.movie?.ids?.trakt, when: lastCheckin.watched_at).ConfigureAwait(false);
                        }

                        // Same one-shot scheduling as the episode branch, with the movie callback.
                        _timer = new Timer(UpdateAfterMovieCheckinIsOutdated, lastCheckin, timeSpan, TimeSpan.FromMilliseconds(-1));
                    }
                }
                catch (Exception e)
                {
                    // Failures are recorded and swallowed, so the fire-and-forget callers never
                    // see them.
                    ErrorManagementService.RecordExceptionForAnalytic(e, nameof(CheckinManager), nameof(ManageWatchedInfoForCheckinAsync));
                }
            }
        }

        /// <summary>
        /// Timer callback, run on a thread-pool thread; it disposes whichever timer _timer holds at
        /// that moment.
        /// </summary>
        private void UpdateAfterMovieCheckinIsOutdated(object state)
        {
            _timer.Dispose();

            var checkinEpisode = state as CheckinEpisodeResponse;

            // The cache update is started without awaiting, so the callback returns at once.
            PrepareToggleMediaItemWatchedInfoQuery.UpdateDbCacheAsync(setAsWatched: true, mediaItemType: MediaItemType.Movie, mediaItemId: checkinEpisode.movie?.ids?.trakt, when: checkinEpisode.watched_at).ConfigureAwait(false);
        }

        private void UpdateAfterEpisodeCheckinIsOutdated(object state)
        {
            _timer.Dispose();

            var checkinEpisode = state as CheckinEpisodeResponse;

            // Marks the episode as seen using the show's trakt id, episode number, season and
            // watched_at.
            PrepareToggleEpisodeWatchedInfoQuery.UpdateDbCacheForEpisodeAsync(checkinEpisode.show.ids.trakt, checkinEpisode.episode.number.Value, checkinEpisode.episode.season.Value, isNewValueSeen: true, when: checkinEpisode.watched_at).ConfigureAwait(false);
        }

        public async Task RetrieveAndSetActiveCheckinAsync(bool force = false)
        {
            using (await _retrieveAndSetActiveCheckinAsyncLock.LockAsync())
            {
                try
                {
                    // Without force, a still-valid check-in is kept and no query runs; the getter
                    // has already dropped an expired one.
                    if (LastCheckin != null && !force)
                    {
                        return;
                    }

                    // Gives up quietly when TryConnectOffline returns false.
                    if (!LoginQuery.TryConnectOffline())
                    {
                        return;
                    }

                    var getActiveCheckinQuery = new GetActiveCheckinQuery();
                    // Assigning through the setter persists the result, raises the event and
                    // reschedules; a null result clears the stored check-in.
                    LastCheckin = await getActiveCheckinQuery.ExecuteAsync();
                }
                catch (Exception e)
                {
                    ErrorManagementService.RecordExceptionForAnalytic(e, nameof(CheckinManager), nameof(RetrieveAndSetActiveCheckinAsync));
                }
            }
        }
    }
}
