/*
 * Changes a movie's state in the user's library (collected, watchlisted, watched or removed) and
 * tells the app about it. Every public Try method except TryToAddAsync runs under one shared async
 * lock, so changes happen one at a time. Inside the lock they broadly follow the same order: run
 * the toggle query, rebuild the home movie data, show a short toast, then raise the matching
 * static event on the main thread. Watched changes are only prepared, and a debounced background
 * pass later processes the pending items. Failures are recorded for analytics and shown as an
 * error toast, and the method returns false instead of throwing.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using System.Threading.Tasks;
using MIROVIA.Domain;
using MIROVIA.DataAccess;
using MIROVIA.Helpers.IOC;
using MIROVIA.Core.Infra;
using MIROVIA.Core.Common;
using MIROVIA.Common;

using System.Threading;

namespace MIROVIA.Core.DataManagement
{
    public static class MovieManagementService
    {
        /// <summary>
        /// Shared by every state-changing method, so one change finishes (including any awaited
        /// image download and the home rebuild) before the next starts. It is also the monitor
        /// object that guards the token-source swap in ProcessItemsToBeSetAsSeenAsync.
        /// </summary>
        private static readonly AsyncHelpers.AsyncLock _InfoUpdaterAsyncLock = new AsyncHelpers.AsyncLock();
        /// <summary>
        /// Token source of the most recently scheduled ProcessItemsToBeSetAsSeenAsync run. It is
        /// null until the first run is scheduled and is replaced by each new call.
        /// </summary>
        private static CancellationTokenSource _processItemsToBeSetAsSeenQueryCancellationTokenSource = null;
        /// <summary>
        /// Marks the movie as collected and returns the toggle query's own result. The image
        /// download is awaited while the lock is held, so other changes also wait through its
        /// timeouts, which can add up to about 4.6 s.
        /// </summary>
        public static async Task<bool> TryToCollectAsync(string movieId)
        {
            try
            {
                using (await _InfoUpdaterAsyncLock.LockAsync())
                {
                    var result = await new ToggleMediaItemCollectedInfoQuery(movieId, true, Domain.Enums.MediaItemType.Movie).ExecuteAsync();
                    await DownloadImagesForMovieAsync(movieId);
                    await CreateMovieInfosOnHomeAsync();
                    // The toast is not awaited, so the result comes back without waiting for the
                    // toast to be shown.
                    ServiceLocatorMirovia.MessageService.DisplayToastAsync(i18n.Translations.Global_ItsDone, isLonger: false).FireAndForgetSafeAsync();
                    // The event is raised only after the awaited home rebuild, so a handler that
                    // reloads home data reads the rebuilt state.
                    RaiseMovieCollected(movieId);
                    return result.Result;
                }
            }
            catch (Exception e)
            {
                // Any failure lands here, including one from the image download or home rebuild
                // after the toggle succeeded. In that case the method returns false even though
                // the toggle was applied and no event was raised.
                ErrorManagementService.RecordExceptionForAnalytic(e, nameof(MovieManagementService), nameof(TryToCollectAsync));
                ServiceLocatorMirovia.MessageService.DisplayErrorToastAsync(e).FireAndForgetSafeAsync();
            }
            return false;
        }

        /// <summary>
        /// Loads the stored movie for its TMDb and IMDb ids, then starts the TMDb and FanArt image
        /// queries one after the other, each with a bounded wait. The returned lists are used only
        /// for the FanArt retry check. Each wait ends at whichever finishes first, the query or the
        /// delay, so after the lookup the method takes at most about 2.6 + 1 + 1 = 4.6 s. A query
        /// that outlasts its delay keeps running unobserved.
        /// </summary>
        private static async Task DownloadImagesForMovieAsync(string movieId)
        {
            var movie = await new GetMovieInfoQuery(movieId, LocalSettingsService.Instance.UI_SelectedDataLanguage).ExecuteAsync();
            Task<List<ShowImage>> TMDBImagesTask = new GetMovieDetailsFromTmdbQuery(movie.TmdbId, movie.ImdbId, true).ExecuteAsync(CancellationToken.None);
            // TMDb gets up to 2.6 s before FanArt is started, and running past that limit does not
            // stop the method.
            var task = Task.Delay(2600);
            await Task.WhenAny(new[] { TMDBImagesTask, task});
            var fanArtImagesTask = new GetMovieImagesFromFanArtQuery(movie.TmdbId, movie.ImdbId, true).ExecuteAsync(CancellationToken.None);
            task = Task.Delay(1000);
            await Task.WhenAny(new[] { fanArtImagesTask, task});

            // The result is read only if FanArt finished within the 1 s wait; a query still
            // running is left to run on its own.
            var list = fanArtImagesTask.Status == TaskStatus.RanToCompletion ? fanArtImagesTask.Result : null;
            // Example: a query that faulted within the second has IsCompleted true and list null,
            // so it is retried. One still running after the second has IsCompleted false, and no
            // retry is made.
            if (fanArtImagesTask.IsCompleted && (list == null || !list.Any()))
            {
                // Retries FanArt with the IMDb id in the first slot and no second id when the
                // first query failed or gave an empty or null list.
                fanArtImagesTask = new GetMovieImagesFromFanArtQuery(movie.ImdbId, null, true).ExecuteAsync(CancellationToken.None);
                task = Task.Delay(1000);
                await Task.WhenAny(new[] { fanArtImagesTask, task });
            }
        }

        /// <summary>
        /// Removes the movie from the collection. No images are fetched, so only the toggle and the
        /// home rebuild run under the lock.
        /// </summary>
        public static async Task<bool> TryToUnCollectAsync(string movieId)
        {
            try
            {
                using (await _InfoUpdaterAsyncLock.LockAsync())
                {
                    var result = await new ToggleMediaItemCollectedInfoQuery(movieId, false, Domain.Enums.MediaItemType.Movie).ExecuteAsync();
                    await CreateMovieInfosOnHomeAsync();
                    ServiceLocatorMirovia.MessageService.DisplayToastAsync(i18n.Translations.Global_ItsDone, isLonger: false).FireAndForgetSafeAsync();
                    RaiseMovieUnCollected(movieId);
                    return result.Result;
                }
            }
            catch (Exception e)
            {
                ErrorManagementService.RecordExceptionForAnalytic(e, nameof(MovieManagementService), nameof(TryToUnCollectAsync));
                ServiceLocatorMirovia.MessageService.DisplayErrorToastAsync(e).FireAndForgetSafeAsync();
            }
            return false;
        }

        /// <summary>
        /// Adds the movie to the watchlist with the same steps as TryToCollectAsync, including the
        /// awaited image download.
        /// </summary>
        public static async Task<bool> TryToWatchlistAsync(string movieId)
        {
            try
            {
                using (await _InfoUpdaterAsyncLock.LockAsync())
                {
                    var result = await new ToggleMediaItemWatchlistInfoQuery(movieId, true, Domain.Enums.MediaItemType.Movie).ExecuteAsync();
                    await DownloadImagesForMovieAsync(movieId);
                    await CreateMovieInfosOnHomeAsync();
                    ServiceLocatorMirovia.MessageService.DisplayToastAsync(i18n.Translations.Global_ItsDone, isLonger: false).FireAndForgetSafeAsync();
                    RaiseMovieWatchlisted(movieId);
                    return result.Result;
                }
            }
            catch (Exception e)
            {
                ErrorManagementService.RecordExceptionForAnalytic(e, nameof(MovieManagementService), nameof(TryToWatchlistAsync));
                ServiceLocatorMirovia.MessageService.DisplayErrorToastAsync(e).FireAndForgetSafeAsync();
            }
            return false;
        }

        /// <summary>
        /// Removes the movie from the watchlist and, like TryToUnCollectAsync, skips the image
        /// download.
        /// </summary>
        public static async Task<bool> TryToUnWatchlistAsync(string movieId)
        {
            try
            {
                using (await _InfoUpdaterAsyncLock.LockAsync())
                {
                    var result = await new ToggleMediaItemWatchlistInfoQuery(movieId, false, Domain.Enums.MediaItemType.Movie).ExecuteAsync();
                    await CreateMovieInfosOnHomeAsync();
                    ServiceLocatorMirovia.MessageService.DisplayToastAsync(i18n.Translations.Global_ItsDone, isLonger: false).FireAndForgetSafeAsync();
                    RaiseMovieUnWatchlisted(movieId);
                    return result.Result;
                }
            }
            catch (Exception e)
            {
                ErrorManagementService.RecordExceptionForAnalytic(e, nameof(MovieManagementService), nameof(TryToUnWatchlistAsync));
                ServiceLocatorMirovia.MessageService.DisplayErrorToastAsync(e).FireAndForgetSafeAsync();
            }
            return false;
        }

        /// <summary>
        /// Marks the movie as watched at either the current UTC time or a date the user picks,
        /// depending on a setting. Title and subtitle are used only for that date dialog and the
        /// rating prompt.
        /// </summary>
        public static async Task<bool> TryToSetAsWatchedAsync(string movieId, string title, string subtitle)
        {
            try
            {
                using (await _InfoUpdaterAsyncLock.LockAsync())
                {
                    var messageService = ServiceLocatorMirovia.MessageService;

                    DateTime? date;
                    if (LocalSettingsService.Instance.Movies_SetAsWatchedAtCurrentDate)
                        date = DateTime.UtcNow;
                    else
                        date = await messageService.AskForMovieSetAsSeenDateAsync(title: title, subtitle: subtitle);

                    // A null date from the dialog means no change is made and false is returned;
                    // the using block still releases the lock.
                    if (date == null)
                    {
                        return false;
                    }
                    messageService.DisplayToastAsync(i18n.Translations.Search_AddingMediaItem_Text, isLonger: false).FireAndForgetSafeAsync();
                    // The query only prepares the watched state with the chosen date.
                    // ProcessItemsToBeSetAsSeenAsync, scheduled next without waiting, processes
                    // the pending items after its 6 s delay.
                    var result = await new PrepareToggleMediaItemWatchedInfoQuery(movieId, true, Domain.Enums.MediaItemType.Movie, date.Value).ExecuteAsync();
                    ProcessItemsToBeSetAsSeenAsync().FireAndForgetSafeAsync();
                    // Unlike collect and watchlist, the image download is not awaited here, so the
                    // lock is released without waiting for the image timeouts.
                    DownloadImagesForMovieAsync(movieId).FireAndForgetSafeAsync();
                    await CreateMovieInfosOnHomeAsync();
                    ServiceLocatorMirovia.MessageService.DisplayToastAsync(i18n.Translations.Global_ItsDone, isLonger: false).FireAndForgetSafeAsync();
                    RaiseMovieWatched(movieId);
                    if (LocalSettingsService.Instance.AskToRateAfterEpisodeWatched) // we'll just use the same setting here, it's enough
                        ServiceLocatorMirovia.MessageService.DisplayRateMovieAsync(movieId, title).FireAndForgetSafeAsync();

                    return result.Result;
                }
            }
            catch (Exception e)
            {
                ErrorManagementService.RecordExceptionForAnalytic(e, nameof(MovieManagementService), nameof(TryToSetAsWatchedAsync));
                ServiceLocatorMirovia.MessageService.DisplayErrorToastAsync(e).FireAndForgetSafeAsync();
            }
            return false;
        }

        /// <summary>
        /// Clears the watched state with no date. Here the event is raised before the pending-items
        /// pass is scheduled.
        /// </summary>
        public static async Task<bool> TryToSetAsNotWatchedAsync(string movieId)
        {
            try
            {
                using (await _InfoUpdaterAsyncLock.LockAsync())
                {
                    var result = await new PrepareToggleMediaItemWatchedInfoQuery(movieId, false,
                        Domain.Enums.MediaItemType.Movie, when: null).ExecuteAsync();
                    await CreateMovieInfosOnHomeAsync();
                    ServiceLocatorMirovia.MessageService.DisplayToastAsync(i18n.Translations.Global_ItsDone, isLonger: false).FireAndForgetSafeAsync();
                    RaiseMovieUnWatched(movieId);
                    ProcessItemsToBeSetAsSeenAsync().FireAndForgetSafeAsync();
                    return result.Result;
                }
            }
            catch (Exception e)
            {
                ErrorManagementService.RecordExceptionForAnalytic(e, nameof(MovieManagementService), nameof(TryToSetAsNotWatchedAsync));
                ServiceLocatorMirovia.MessageService.DisplayErrorToastAsync(e).FireAndForgetSafeAsync();
            }
            return false;
        }

        /// <summary>
        /// Debounces the processing of pending watched changes. Each call cancels the previous
        /// call's token, keeps its own, waits 6 s, and goes on only if no newer call came in
        /// meanwhile. Example: with calls at 0 s and 4 s, the first wakes at 6 s, finds its token
        /// cancelled and returns; the second wakes at 10 s and runs the query once.
        /// </summary>
        private static async Task ProcessItemsToBeSetAsSeenAsync()
        {
            CancellationToken token;
            // The monitor lock makes cancel-and-replace a single step, so two concurrent callers
            // cannot both end up holding a live token.
            lock (_InfoUpdaterAsyncLock)
            {
                _processItemsToBeSetAsSeenQueryCancellationTokenSource?.Cancel();
                var tmpCts = new CancellationTokenSource();
                token = tmpCts.Token;
                _processItemsToBeSetAsSeenQueryCancellationTokenSource = tmpCts;
            }
            // The delay itself cannot be cancelled, so every call waits the full 6 s and checks
            // its token only afterwards.
            await Task.Delay(TimeSpan.FromSeconds(6), CancellationToken.None);
            if (token.IsCancellationRequested)
            {
                return;
            }
            try
            {
                // Runs outside the async lock. A failure here shows the
                // ProcessItemsToBeSetAsSeen_CantBeDoneNow toast instead of the generic error
                // toast, and nothing is rethrown.
                await new ProcessItemsToBeSetAsSeenQuery().ExecuteAsync(CancellationToken.None);
            }
            catch (Exception e)
            {
                ServiceLocatorMirovia.MessageService.DisplayToastAsync(i18n.Translations.ProcessItemsToBeSetAsSeen_CantBeDoneNow, isLonger: false).FireAndForgetSafeAsync();
                ErrorManagementService.RecordExceptionForAnalytic(e, nameof(MovieManagementService), nameof(ProcessItemsToBeSetAsSeenAsync));
            }
        }

        /// <summary>
        /// Clears the watched, collected and watchlist state after a confirmation question. The
        /// question is asked while the lock is held, so other changes wait on the user's answer.
        /// Declining returns false with nothing changed.
        /// </summary>
        public static async Task<bool> TryToRemoveAsync(string movieId)
        {
            try
            {
                using (await _InfoUpdaterAsyncLock.LockAsync())
                {
					if (!await ServiceLocatorMirovia.MessageService.AskQuestionAsync(i18n.Translations.MovieDetails_AskRemovingTitle, i18n.Translations.MovieDetails_AskRemovingContent))
						return false;

					// The three queries run in sequence. If one throws, the earlier ones stay
					// applied, no event is raised and false is returned.
					var resultSeen = await new PrepareToggleMediaItemWatchedInfoQuery(movieId, false,
                        Domain.Enums.MediaItemType.Movie, when: null).ExecuteAsync();
                    var resultCollected = await new ToggleMediaItemCollectedInfoQuery(movieId, false, Domain.Enums.MediaItemType.Movie).ExecuteAsync();
                    var resultWatchlist = await new ToggleMediaItemWatchlistInfoQuery(movieId, false, Domain.Enums.MediaItemType.Movie).ExecuteAsync();

                    await CreateMovieInfosOnHomeAsync();
                    ServiceLocatorMirovia.MessageService.DisplayToastAsync(i18n.Translations.Global_ItsDone, isLonger: false).FireAndForgetSafeAsync();
                    RaiseMovieUnWatchlisted(movieId);
                    RaiseMovieUnCollected(movieId);
                    RaiseMovieUnWatched(movieId);
                    ProcessItemsToBeSetAsSeenAsync().FireAndForgetSafeAsync();
                    // True only when all three queries report success. For example, true, true,
                    // false gives false even though two of the changes were applied.
                    return resultSeen.Result && resultCollected.Result && resultWatchlist.Result;
                }
            }
            catch (Exception e)
            {
                ErrorManagementService.RecordExceptionForAnalytic(e, nameof(MovieManagementService), nameof(TryToRemoveAsync));
                ServiceLocatorMirovia.MessageService.DisplayErrorToastAsync(e).FireAndForgetSafeAsync();
            }
            return false;
        }

        /// <summary>
        /// Asks where to add the movie and hands off to the matching method by comparing the
        /// chooser's returned string with the translated labels. This method takes no lock itself,
        /// so each delegated method acquires it on its own. Any other returned value falls through
        /// to false.
        /// </summary>
        public static async Task<bool> TryToAddAsync(string movieId, string title, string subtitle)
        {
            try
            {
                var choice = await ServiceLocatorMirovia.MessageService.OpenChooserAsync(i18n.Translations.MovieDetails_Add_Where_Title, i18n.Translations.MovieDetails_Menu_AddToMIROVIA,
                    i18n.Translations.MovieDetails_Add_Where_Watchlist, i18n.Translations.MovieDetails_Add_Where_Watched, i18n.Translations.MovieDetails_Add_Where_Collected);
                if (choice == i18n.Translations.MovieDetails_Add_Where_Watchlist)
                {
                    return await TryToWatchlistAsync(movieId);
                }
                else if (choice == i18n.Translations.MovieDetails_Add_Where_Watched)
                {
                    return await TryToSetAsWatchedAsync(movieId, title, subtitle);
                }
                else if (choice == i18n.Translations.MovieDetails_Add_Where_Collected)
                {
                    return await TryToCollectAsync(movieId);
                }
            }
            catch (Exception e)
            {
                ErrorManagementService.RecordExceptionForAnalytic(e, nameof(MovieManagementService), nameof(TryToAddAsync));
                ServiceLocatorMirovia.MessageService.DisplayErrorToastAsync(e).FireAndForgetSafeAsync();
            }
            return false;
        }

        /// <summary>
        /// Rebuilds the home movie data locally for the selected data language. Callers await it
        /// before raising their event.
        /// </summary>
        private static Task CreateMovieInfosOnHomeAsync()
        {
            return new DataAccess.MovieInfoOnHomes.CreateMovieInfoOnHomesLocalQuery(LocalSettingsService.Instance.UI_SelectedDataLanguage).ExecuteAsync();
        }

        #region event 

        /// <summary>
        /// These static events have a null sender, and their args carry the movie id. Handlers run
        /// on the main thread through the dispatcher, not on the caller's thread.
        /// </summary>
        public static event EventHandler<MovieManagementEventArgs> MovieCollected;
        public static event EventHandler<MovieManagementEventArgs> MovieUnCollected;
        public static event EventHandler<MovieManagementEventArgs> MovieWatchlisted;
        public static event EventHandler<MovieManagementEventArgs> MovieUnWatchlisted;
        public static event EventHandler<MovieManagementEventArgs> MovieWatched;
        public static event EventHandler<MovieManagementEventArgs> MovieUnWatched;

        private static void RaiseMovieCollected(string movieId)
        {
            // Copying the delegate first means an unsubscribe between the check and the queued
            // call cannot leave it null. Handlers added after this copy are not called for this
            // change.
            var handler = MovieCollected;
            if (handler != null)
                ServiceLocatorMirovia.MainThreadDispatcher.RequestMainThreadAction(() => handler(null, new MovieManagementEventArgs(movieId)));
        }

        private static void RaiseMovieUnCollected(string movieId)
        {
            var handler = MovieUnCollected;
            if (handler != null)
                ServiceLocatorMirovia.MainThreadDispatcher.RequestMainThreadAction(() => handler(null, new MovieManagementEventArgs(movieId)));
        }

        private static void RaiseMovieWatchlisted(string movieId)
        {
            var handler = MovieWatchlisted;
            if (handler != null)
                ServiceLocatorMirovia.MainThreadDispatcher.RequestMainThreadAction(() => handler(null, new MovieManagementEventArgs(movieId)));
        }

        private static void RaiseMovieUnWatchlisted(string movieId)
        {
            var handler = MovieUnWatchlisted;
            if (handler != null)
                ServiceLocatorMirovia.MainThreadDispatcher.RequestMainThreadAction(() => handler(null, new MovieManagementEventArgs(movieId)));
        }

        private static void RaiseMovieWatched(string movieId)
        {
            var handler = MovieWatched;
            if (handler != null)
                ServiceLocatorMirovia.MainThreadDispatcher.RequestMainThreadAction(() => handler(null, new MovieManagementEventArgs(movieId)));
        }

        private static void RaiseMovieUnWatched(string movieId)
        {
            var handler = MovieUnWatched;
            if (handler != null)
                ServiceLocatorMirovia.MainThreadDispatcher.RequestMainThreadAction(() => handler(null, new MovieManagementEventArgs(movieId)));
        }

        #endregion event
    }
}
