/*
 * Runs a single seen/unseen change with no page of its own, showing a progress text until it
 * closes. OnCreate starts MarkAsync without awaiting it. MarkAsync resolves the episode either
 * from an explicit episode id or from the show's next unseen episode, then either unmarks it or
 * hands it to MarkAsSeenAsync, which applies the user's date setting. Whatever the outcome, the
 * activity finishes afterwards, so it never stays on screen.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using MIROVIA.Common;
using MIROVIA.Core.Common;
using MIROVIA.Core.ViewModels.Settings;
using MIROVIA.Core.ViewModels.ShowDetails;
using MIROVIA.DataAccess;
using MIROVIA.DataAccess.InfoOnHomeLocal;
using MIROVIA.DataAccess.Season;
using MIROVIA.DataManagement;
using MIROVIA.Domain;
using MIROVIA.Droid.UI.Infra;
using MIROVIA.Droid.UI.Services;
using MIROVIA.Droid.UI.WidgetProviders;
using MIROVIA.Helpers.IOC;
using MIROVIA.i18n;
using MIROVIA.Views.Show;

namespace MIROVIA.Droid.UI.Views.WidgetTarget
{
    /// <summary>
    /// Marks an episode as seen (or not seen) from outside the app's pages, then closes. It is
    /// opened by the next-episode widget (its rows give a show id: the show's next episode is
    /// marked) and by the episode card ("id" and "NewValueToSet").
    /// </summary>
    [Activity(Label = "MIROVIA", NoHistory = true, ScreenOrientation = ScreenOrientation.Unspecified)]
    public class MarkEpisodeAsSeenView : AppCompatActivity
    {
        /// <summary>
        /// Intent extra keys the episode card uses to name the episode and the value to set.
        /// </summary>
        public const string EpisodeIdKey = "id";
        public const string NewValueToSetKey = "NewValueToSet";

        protected override void AttachBaseContext(Context @base)
        {
            // Needed to change language at runtime
            base.AttachBaseContext(AndroidLanguageSetterService.WrapContext(@base));
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            SetTheme(ThemeHelper.SelectedTheme);
            base.OnCreate(savedInstanceState);

            RequestWindowFeature(WindowFeatures.NoTitle);
            SetContentView(Resource.Layout.mark_episode_as_seen_view);
            FindViewById<TextView>(Resource.Id.text).Text = Translations.Global_DoingTheOperation;

            MarkAsync().FireAndForgetSafeAsync();
        }

        private async Task MarkAsync()
        {
            try
            {
                ServiceLocatorMirovia.AnalyticsService.SendAction("action", nameof(MarkEpisodeAsSeenView));

                Episode episode;
                bool newValue;
                // An explicit episode id takes priority. Only without one is the widget's show id
                // used.
                var episodeId = Intent?.GetStringExtra(EpisodeIdKey);
                if (!string.IsNullOrEmpty(episodeId))
                {
                    episode = await new GetEpisodeLocalQuery(episodeId, LocalSettingsService.Instance.UI_SelectedDataLanguage).ExecuteAsync();
                    // A missing extra counts as true, so a caller that gives only an id marks the
                    // episode as seen.
                    newValue = Intent.GetBooleanExtra(NewValueToSetKey, true);
                }
                else
                {
                    episode = await GetNextEpisodeToSeeAsync(Intent?.GetStringExtra(NextEpisodeWidgetProvider.OPEN_INTENT_EPISODE_ID_KEY));
                    // The widget path can only mark as seen, never unmark.
                    newValue = true;
                }

                // An unknown id and a show with nothing left to see both end here with a generic
                // error toast; the finally block still closes the page.
                if (episode == null)
                {
                    await ServiceLocatorMirovia.MessageService.DisplayErrorToastAsync();
                    return;
                }

                if (newValue)
                {
                    // False means the user cancelled, or the dated dialog took over, so the "done"
                    // toast is skipped.
                    if (!await MarkAsSeenAsync(episode))
                        return;
                }
                else
                {
                    await WatchedListUpdater.Instance.ChangeEpisodeWatchedInfoAsync(episode.ShowId, episode.Number, episode.Season, episode.Id, false, false, null, true);
                }

                await ServiceLocatorMirovia.MessageService.DisplayToastAsync(Translations.Global_ItsDone);
            }
            catch (Exception ex)
            {
                ErrorManagementService.RecordExceptionForAnalytic(ex, nameof(MarkEpisodeAsSeenView), nameof(MarkAsync));
                await ServiceLocatorMirovia.MessageService.DisplayErrorToastAsync(ex);
            }
            finally
            {
                // Runs on every path, including the early returns and caught errors. It goes
                // through the main-thread dispatcher because it follows awaits.
                ServiceLocatorMirovia.MainThreadDispatcher.RequestMainThreadAction(Finish);
            }
        }

        /// <summary>
        /// The first episode of the show not seen yet, out of the hidden seasons; null when the show
        /// has none.
        /// </summary>
        private static async Task<Episode> GetNextEpisodeToSeeAsync(string showId)
        {
            // Without a show id there is nothing to look up, and the caller reports an error.
            if (string.IsNullOrEmpty(showId))
                return null;

            var seasons = await GetShowSeasonsQuery.GetAllShowsSeasonsWithoutEpisodesFromCacheForShowAsync(showId);
            var hiddenSeasons = await new GetHiddenSeasonsLocalQuery().ExecuteAsync();
            // Keeps the numbers of seasons whose id matches no hidden season's TraktId. For
            // example, seasons 1 (id a) and 2 (id b) with b hidden give [1]. With no hidden
            // seasons, All is true for every season, so all are kept.
            var allowedSeasons = seasons.Where(s => hiddenSeasons.All(h => h.TraktId != s.Id)).Select(s => s.Number).ToList();

            var nextEpisode = await GetWatchedShowEpisodesQuery.GetNextUnseenEpisodeFromCacheAsync(showId,
                LocalSettingsService.Instance.Data_UsesSpecialsEpisodesInEpisodeLeftCount, allowedSeasons);
            // An unknown next episode, or one without an id, cannot be marked, so it is treated
            // like no episode.
            if (nextEpisode == null || nextEpisode.IsNextEpisodeUnknown || string.IsNullOrEmpty(nextEpisode.Id))
                return null;

            // Only the fields the marking calls need are filled. The air date is carried as
            // FirstAired for the aired-date choice.
            return new Episode
            {
                Id = nextEpisode.Id,
                ShowId = showId,
                Season = nextEpisode.Season,
                Number = nextEpisode.Number,
                AbsoluteNumber = nextEpisode.AbsoluteNumber,
                FirstAired = nextEpisode.NextEpisodeAirDate,
            };
        }

        /// <summary>
        /// Marks at the date the settings ask for (now, the air date, a date the user gives, or the
        /// user's choice each time). False when the user gave up.
        /// </summary>
        private async Task<bool> MarkAsSeenAsync(Episode episode)
        {
            var setAsSeenAction = LocalSettingsService.Instance.Data_SetAsSeenAction;
            // The chooser's result replaces the setting for this one mark only; a dismissed
            // chooser returns null and cancels.
            if (setAsSeenAction == SetAsSeenAction.AskUserEachTime)
            {
                var choice = await ServiceLocatorMirovia.MessageService.OpenSetAsSeenActionChooserAsync();
                if (choice == null)
                    return false;
                setAsSeenAction = choice.Value;
            }

            // Null is passed on for every action other than the aired date, for example marking
            // now.
            DateTime? when = null;
            switch (setAsSeenAction)
            {
                case SetAsSeenAction.SetAsSeenAtAGivenDate:
                    // The dated screen marks the episode itself.
                    var showTitle = (await new GetLocalInfoOnHomeQuery().ExecuteLocalAsync()).FirstOrDefault(i => i.Id == episode.ShowId)?.Title;
                    var episodeViewModel = new EpisodeViewModel(episode, true, episode.ShowId,
                        new ShowDetailsViewModel { ShowInfo = new ShowInfo { Id = episode.ShowId, Title = showTitle }, IsShowManaged = true });
                    await ServiceLocatorMirovia.MessageService.DisplaySetEpisodeAsSeenAtAGivenDateAsync(episodeViewModel);
                    // Returns false so the caller shows no "done" toast over the dialog.
                    return false;

                case SetAsSeenAction.SetAsSeenAtAiredDate:
                    // The air date may itself be null, in which case the call gets no date.
                    when = episode.FirstAired;
                    break;
            }

            await WatchedListUpdater.Instance.ChangeEpisodeWatchedInfoAsync(episode.ShowId, episode.Number, episode.Season, episode.Id, true, false, when, true);
            return true;
        }
    }
}
