/*
 * Binds one episode, with its show, into the views of an episode-details pop-up and wires up its
 * action buttons. The constructor finds the views, sets the fixed labels, records each action
 * button's natural width and hooks the clicks. Fill then stores the episode in Item and starts the
 * loaders for rating, details, watch history, seen-state buttons, screenshot and cast, mostly as
 * fire-and-forget tasks. Watched-at rows come from _watchedAt, which LoadWatchedAtAsync replaces
 * and SetWatchedAt renders. SetMarkAsSeenButtonAsync subscribes to the shared WatchedListUpdater
 * events so that watch changes re-run it and reload history; Dispose drops those subscriptions and
 * sets _disposed, which the screenshot loader checks after several of its awaits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Text;
using Android.Text.Method;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Plugin.CurrentActivity;
using Square.Picasso;
using MIROVIA;
using MIROVIA.Common;
using MIROVIA.Core.Common;
using MIROVIA.Core.Helpers;
using MIROVIA.Core.Infra;
using MIROVIA.Core.ViewModels.ShowDetails;
using MIROVIA.DataAccess;
using MIROVIA.DataAccess.Infra;
using MIROVIA.DataAccess.InfoOnHomeLocal;
using MIROVIA.DataAccess.Ratings;
using MIROVIA.DataManagement;
using MIROVIA.Domain;
using MIROVIA.Droid.UI.Infra;
using MIROVIA.Droid.UI.Views.WidgetTarget;
using MIROVIA.Helpers.IOC;
using MIROVIA.i18n;
using MIROVIA.Views.Show;
using static MIROVIA.Droid.UI.ToastNotificationService;

namespace com.lorvavex.mirovia.Services.MessageService.EpisodeDetails
{
    /// <summary>
    /// Item stays null until Fill runs. The click handlers that read Item read it when they run, so
    /// after a second Fill they act on the new episode.
    /// </summary>
    public class EpisodeDetailsViewHolder : RecyclerView.ViewHolder
    {
        /// <summary>
        /// Holds the natural width of each action button, measured with its label and keyed by the
        /// view. SetButtonSizes reads it to give all buttons the same minimum width.
        /// </summary>
        private readonly Dictionary<TextView, int> _widthAtStart;
        /// <summary>
        /// Watch entries shown as rows, newest first once history has loaded. An entry that carries
        /// a HistoryItemId makes its row removable.
        /// </summary>
        private List<MIROVIA.DataAccess.EpisodeWatchedAtInfo> _watchedAt;
        /// <summary>
        /// Set by Dispose. The screenshot loader checks it after several awaits and stops rather
        /// than load into the image view.
        /// </summary>
        private bool _disposed;
        /// <summary>
        /// These fields keep the current click handlers so that a later registration can
        /// unsubscribe exactly the delegate it added; a freshly built lambda would not match for
        /// removal.
        /// </summary>
        private EventHandler _setAsSeenClick;
        private EventHandler _setAsSeenAgainClick;
        private EventHandler _setAsSeenAtAGivenDateClick;

        public EpisodeWithShowInfo Item { get; private set; }

        public MIROVIA.Core.Infra.IMessageService MessageService { get; }

        public TextView ShowTitle { get; }

        public TextView YourRating { get; }

        public TextView RateButton { get; }


        public TextView EpisodeTitle { get; }

        public LinearLayout EpisodWatchedAtContainer { get; }

        public TextView EpisodeRuntime { get; }

        public TextView EpisodeOverview { get; }

        public TextView EpisodeRating { get; }

        public View EpisodeRatingImage { get; }

        public TextView EpisodeAirInfo { get; }

        public View CastLoader { get; }

        public TextView CastError { get; }

        public RecyclerView CastContainer { get; }

        public ImageView Image { get; }

        public TextView SetAsSeenButton { get; }

        public TextView SetAsSeenAtAGivenDateButton { get; }

        public TextView SetAsSeenAgainButton { get; }

        public EpisodeDetailsViewHolder(View popUpView, DateTime? watchedAt) : base(popUpView)
        {
            // Seeds the list with one entry from the caller's date. With a null date the entry
            // still exists but has no WatchedAt, so SetWatchedAt clears the rows and adds none for
            // it.
            _watchedAt = new List<MIROVIA.DataAccess.EpisodeWatchedAtInfo>() { new MIROVIA.DataAccess.EpisodeWatchedAtInfo() { WatchedAt = watchedAt } };
            _widthAtStart = new Dictionary<TextView, int>();

            MessageService = ServiceLocatorMirovia.MessageService;

            ShowTitle = popUpView.FindViewById<TextView>(Resource.Id.episodeDetails_card_episode_show_name);
            // Being clickable, together with the underline set in Fill, presents the show name as
            // a link to the show page.
            ShowTitle.Clickable = true;
            ShowTitle.Click += ShowTitleClicked;

            EpisodeTitle = popUpView.FindViewById<TextView>(Resource.Id.episodeDetails_card_episode_name);

            YourRating = popUpView.FindViewById<TextView>(Resource.Id.episodeDetails_card_episode_name_your_rating);

            RateButton = popUpView.FindViewById<TextView>(Resource.Id.episodeDetails_card_episode_rateAction);
            RateButton.Text = MIROVIA.i18n.Translations.Episodedetails_RateThisEpisode_Content;
            RateButton.Click += RateButtonClicked;
            // Measure(0, 0) passes an unspecified spec of zero size, so the button reports the
            // width its label needs rather than a width imposed by the parent.
            RateButton.Measure(0, 0);
            _widthAtStart[RateButton] = RateButton.MeasuredWidth;

            var checkinButton = popUpView.FindViewById<TextView>(Resource.Id.episodeDetails_card_episode_checkinAction);
            checkinButton.Text = MIROVIA.i18n.Translations.CheckinEpisodeView_CheckinAction_Content;
            checkinButton.Click += OnCheckinClicked;
            checkinButton.Measure(0, 0);
            _widthAtStart[checkinButton] = checkinButton.MeasuredWidth;

            var shareButton = popUpView.FindViewById<TextView>(Resource.Id.episodeDetails_card_episode_shareAction);
            shareButton.Text = MIROVIA.i18n.Translations.Global_Share_Label.ToUpper();
            shareButton.Click += OnShareClickedAsync;
            shareButton.Measure(0, 0);
            _widthAtStart[shareButton] = shareButton.MeasuredWidth;


            var whereToWatchButton = popUpView.FindViewById<TextView>(Resource.Id.episodeDetails_card_episode_whereToWatchAction);
            whereToWatchButton.Text = MIROVIA.i18n.Translations.EpisodeDetails_WhereToWatch.ToUpper();
            whereToWatchButton.Click += OnWhereToWatchClickedAsync;
            whereToWatchButton.Measure(0, 0);
            _widthAtStart[whereToWatchButton] = whereToWatchButton.MeasuredWidth;


            // Its label is set later by SetMarkAsSeenButtonAsync, which measures it again; this
            // first measurement uses the layout's own text.
            SetAsSeenButton = popUpView.FindViewById<TextView>(Resource.Id.episodeDetails_card_episode_markAsSeen);
            SetAsSeenButton.Measure(0, 0);
            _widthAtStart[SetAsSeenButton] = SetAsSeenButton.MeasuredWidth;

            SetAsSeenAtAGivenDateButton = popUpView.FindViewById<TextView>(Resource.Id.episodeDetails_card_episode_setAsSeenAtAGivenDateAction);
            SetAsSeenAtAGivenDateButton.Text = MIROVIA.i18n.Translations.ShowDetails_EpisodeMenu_MarkAsSeenAtAGivenDate_Content.ToUpperInvariant();
            SetAsSeenAtAGivenDateButton.Measure(0, 0);
            _widthAtStart[SetAsSeenAtAGivenDateButton] = SetAsSeenAtAGivenDateButton.MeasuredWidth;

            SetAsSeenAgainButton = popUpView.FindViewById<TextView>(Resource.Id.episodeDetails_card_episode_setAsSeenAgain);
            SetAsSeenAgainButton.Text = MIROVIA.i18n.Translations.MovieDetails_Menu_SetAsSeenAgain.ToUpperInvariant();
            SetAsSeenAgainButton.Measure(0, 0);
            _widthAtStart[SetAsSeenAgainButton] = SetAsSeenAgainButton.MeasuredWidth;

            EpisodWatchedAtContainer = popUpView.FindViewById<LinearLayout>(Resource.Id.episodeDetails_card_episode_watchedAt);
            EpisodeRuntime = popUpView.FindViewById<TextView>(Resource.Id.episodeDetails_card_episode_runtime);
            EpisodeOverview = popUpView.FindViewById<TextView>(Resource.Id.episodeDetails_card_episode_overview);
            EpisodeRating = popUpView.FindViewById<TextView>(Resource.Id.episodeDetails_card_episode_rating_value);
            EpisodeRatingImage = popUpView.FindViewById(Resource.Id.episodeDetails_card_episode_rating_image);
            EpisodeAirInfo = popUpView.FindViewById<TextView>(Resource.Id.episodeDetails_card_episode_airinfo);
            CastLoader = popUpView.FindViewById(Resource.Id.episodeDetails_card_cast_loading);
            CastError = popUpView.FindViewById<TextView>(Resource.Id.episodeDetails_card_cast_error);
            CastError.Text = MIROVIA.i18n.Translations.Error_GenericText_Part1_Text;
            var castHeader = popUpView.FindViewById<TextView>(Resource.Id.episodeDetails_card_cast_row_header);
            castHeader.Text = MIROVIA.i18n.Translations.ShowDetails_ShowInfo_CastGroupHeader_Text;
            CastContainer = popUpView.FindViewById<RecyclerView>(Resource.Id.episodeDetails_card_cast_container);
            // Cast scrolls horizontally in a single row, not reversed.
            var castLayoutManager = new LinearLayoutManager(Android.App.Application.Context, LinearLayoutManager.Horizontal, false);
            CastContainer.SetLayoutManager(castLayoutManager);

            Image = popUpView.FindViewById<ImageView>(Resource.Id.episodeDetails_card_episode_image);

            var socialHeader = popUpView.FindViewById<TextView>(Resource.Id.episodeDetails_card_social_row_header);
            socialHeader.Text = MIROVIA.i18n.Translations.ShowDetails_ShowComments_PanelHeader_Header;

            // Runs before any episode is bound so the buttons start at equal width. Fill calls
            // both SetButtonSizes and SetWatchedAt again.
            SetButtonSizes();
            SetWatchedAt();
        }

        private void SetButtonSizes()
        {
            // Example: visible buttons of 180 and 240 pixels and a hidden one of 300 give 240, and
            // all three get a minimum width of 240, the hidden one included. Max throws on an
            // empty sequence, so at least one tracked button must be visible when this runs.
            var maxWidth = _widthAtStart.Where(k => k.Key.Visibility == ViewStates.Visible).Max(v => v.Value);
            foreach (var tb in _widthAtStart.Keys)
            {
                // Only a minimum is set, so a button whose label needs more room can still grow
                // past it.
                tb.SetMinimumWidth(maxWidth);
            }
        }

        private void OnWhereToWatchClickedAsync(object sender, EventArgs e)
        {
            // Passes only the show title, not the episode, and relies on Fill having set Item.
            ServiceLocatorMirovia.MessageService.OpenJustWatchAsync(Item.ShowInfo.Title);
        }

        internal void Fill(EpisodeWithShowInfo episodeWithShowInfo)
        {
            // Item is stored first because the rating, details, seen-button and cast loaders
            // started below read Item instead of taking the episode as an argument.
            Item = episodeWithShowInfo;
            // Wraps the title in an underline tag and parses it as HTML. API 24 and later use the
            // flags overload in legacy mode, and older versions use the single-argument overload.
            var linkedTitle = $"<u>{episodeWithShowInfo.ShowInfo.Title}</u>";
            var title = Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.N ? Html.FromHtml(linkedTitle, FromHtmlOptions.ModeLegacy) : Html.FromHtml(linkedTitle);

            ShowTitle.TextFormatted = title;
            EpisodeTitle.Text = $"{EpisodeNumberFormatter.FormatEpisodeNumber(episodeWithShowInfo.Episode)} - {episodeWithShowInfo.EpisodeTitle}";
            // Fire-and-forget: the rating lookup runs on its own and may finish after the calls
            // below.
            TaskUtilities.FireAndForgetSafeAsync(ManageYourRatingDisplayAsync());

            // The last-watched date replaces the list only when the list is empty; a list seeded
            // by the constructor is kept, even one whose entry has a null date.
            if (!_watchedAt.Any() && episodeWithShowInfo.Episode?.LastWatchedAt != null)
            {
                _watchedAt = new List<MIROVIA.DataAccess.EpisodeWatchedAtInfo>() { new MIROVIA.DataAccess.EpisodeWatchedAtInfo() {  WatchedAt = episodeWithShowInfo.Episode?.LastWatchedAt } };
            }

            SetWatchedAt();
            // Not awaited. The rows shown now come from SetWatchedAt above and are replaced once
            // the history loads.
            LoadWatchedAtAsync(episodeWithShowInfo.Episode);


            // These four tasks start together and may finish in any order; each one sets its own
            // views.
            TaskUtilities.FireAndForgetSafeAsync(SetInfoSpecificToEpisodeAsync());
            TaskUtilities.FireAndForgetSafeAsync(SetMarkAsSeenButtonAsync(true));
            TaskUtilities.FireAndForgetSafeAsync(LoadEpisodeScreenshotAsync(episodeWithShowInfo.Episode.Id, episodeWithShowInfo.ShowInfo.Id));

            TaskUtilities.FireAndForgetSafeAsync(LoadEpisodeCastAsync());

            // Sizes the buttons with the labels set so far. SetMarkAsSeenButtonAsync sizes them
            // once more after it changes the seen button's label and the buttons' visibility.
            SetButtonSizes();
        }

        /// <summary>
        /// Refreshes _watchedAt in two steps. When the list is null it first tries the local
        /// watched record for the show, season and number. It then always loads the full history by
        /// episode id and, if any entries come back, replaces the list sorted newest first and
        /// re-renders. A null or empty history keeps the current list, and a failing step is
        /// recorded for analytics and leaves the list as it was.
        /// </summary>
        private async Task LoadWatchedAtAsync(Episode episode)
        {
            if (_watchedAt == null)
            {
                try
                {
                    var watchedEpisode = await new GetIsEpisodeWatchedLocalQuery(episode.ShowId, episode.Season, episode.Number).ExecuteAsync();
                    if (watchedEpisode != null)
                    {
                        _watchedAt = new List<MIROVIA.DataAccess.EpisodeWatchedAtInfo>() { new MIROVIA.DataAccess.EpisodeWatchedAtInfo { WatchedAt = watchedEpisode.LastWatchedAt } };
                        SetWatchedAt();
                    }
                }
                catch (Exception e)
                {
                    e.RecordExceptionForAnalytic(category: "AndroidMessageService", action: "LoadWatchedAtAsync:Date");
                }

            }

            try
            {
                var watchHistory = await new GetEpisodeWatchHistoryQuery(episode.Id).ExecuteAsync();
                if (watchHistory != null && watchHistory.Any())
                {
                    // Example: entries dated the 3rd, 10th and 5th are stored as 10th, 5th and
                    // 3rd, so the most recent watch becomes the top row.
                    _watchedAt = watchHistory.OrderByDescending(w => w.WatchedAt).ToList();
                    SetWatchedAt();
                }
            }
            catch (Exception e)
            {
                e.RecordExceptionForAnalytic(category: "AndroidMessageService", action: "LoadWatchedAtAsync:Date");
            }
        }

        /// <summary>
        /// Rebuilds the rows from _watchedAt. The container is emptied, then one inflated row is
        /// added for each entry that has a date, formatted in local time. A null or empty list
        /// hides the container instead.
        /// </summary>
        private void SetWatchedAt()
        {
            if (_watchedAt != null && _watchedAt.Any())
            {
                EpisodWatchedAtContainer.RemoveAllViews();
                for (int w = 0; w < _watchedAt.Count; w++)
                {
                    string seenAtText;


                    var episodeWatchedAtInfo = _watchedAt[w];
                    if (episodeWatchedAtInfo?.WatchedAt != null)
                    {
                        // The null case is excluded just above, so GetValueOrDefault yields the
                        // stored value, which ToLocalTime converts for display.
                        var locTs = episodeWatchedAtInfo.WatchedAt.GetValueOrDefault().ToLocalTime();
                        seenAtText = string.Format(MIROVIA.i18n.Translations.Episodedetails_WatchedAtFormat, DateFormatHelper.GetFormattedValueForDate(locTs), DateFormatHelper.GetFormattedValueForHour(locTs));

                        if (!string.IsNullOrWhiteSpace(seenAtText))
                        {
                            // Inflated with attachToRoot false so the row itself is returned
                            // rather than the container, then added explicitly. A row layout whose
                            // root is not a TextView is skipped.
                            if (CrossCurrentActivity.Current.Activity.LayoutInflater.Inflate(Resource.Layout.EpisodeDetails_WatchedAt_Row, EpisodWatchedAtContainer, false) is TextView txt)
                            {
                                txt.Text = seenAtText;
                                EpisodWatchedAtContainer.AddView(txt);
                                // Only entries that carry a history item id can be removed. The
                                // handler captures this iteration's entry and text, so each row
                                // removes its own item.
                                if (!string.IsNullOrEmpty(episodeWatchedAtInfo.HistoryItemId))
                                {
                                    txt.Clickable = true;
                                    txt.Click += async (object _, EventArgs __) =>
                                    {
                                        // Reads Item when clicked, so the removal uses the episode
                                        // bound at that moment.
                                        var item = Item;
                                        if (item == null)
                                        {
                                            return;
                                        }
                                        // The row's own text is the question, so the user confirms
                                        // which watch date is being removed.
                                        var confirmed = await ServiceLocatorMirovia.MessageService.AskQuestionAsync(seenAtText, MIROVIA.i18n.Translations.HistoryItem_Remove);
                                        if (!confirmed)
                                        {
                                            return;
                                        }
                                        await new RemoveHistoryItemQuery(episodeWatchedAtInfo.HistoryItemId, item.Episode.ShowId, item.Episode.Number, item.Episode.Season).ExecuteAsync();
                                        // Notifies the shared updater of the removal, then reloads
                                        // this card's history without awaiting it.
                                        WatchedListUpdater.Instance.HistoryItemRemovedForEpisode(item.Episode.Id, item.Episode.ShowId);
                                        LoadWatchedAtAsync(item.Episode);

                                        var selectedDataLanguage = LocalSettingsService.Instance.UI_SelectedDataLanguage;
                                        var usesEpisode0InEpisodesLeftCount = LocalSettingsService.Instance.Data_UsesSpecialsEpisodesInEpisodeLeftCount;
                                        // Rebuilds the home-screen data with the current data
                                        // language and the specials setting. ConfigureAwait(false)
                                        // means the refresh notification below may run off the UI
                                        // thread.
                                        await new CreateInfoOnHomesQuery(selectedDataLanguage, DateFormatHelper.GetFormattedValueForDate, EpisodeNumberFormatter.FormatEpisodeNumber, usesEpisode0InEpisodesLeftCount).ExecuteAsync().ConfigureAwait(false);
                                        Mediator.RaiseShowsNeedRefresh();
                                    };
                                }

                            }

                        }
                    }
                }
                // Removing before adding keeps exactly one ShowTitleClicked subscription, even
                // though the constructor already added one and this runs on every rebuild.
                ShowTitle.Clickable = true;
                ShowTitle.Click -= ShowTitleClicked;
                ShowTitle.Click += ShowTitleClicked;
            }
            else
            {
                EpisodWatchedAtContainer.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Shows the loader, fetches the cast by the show's ids and the episode's season and
        /// number, then fills the horizontal list or shows a message. The query and a 1.2-second
        /// delay run together and both are awaited, so the loader stays up at least that long: a
        /// 300 ms query still waits 1200 ms, while a 2000 ms query waits about 2000 ms.
        /// </summary>
        private async Task LoadEpisodeCastAsync()
        {
            try
            {
                var episode = Item;
                if (episode == null)
                {
                    return;
                }
                CastError.Visibility = ViewStates.Invisible;
                CastLoader.Visibility = ViewStates.Visible;
                var minDelay = Task.Delay(1200);
                var castAndCrew = await new MIROVIA.DataAccess.GetEpisodeCastQuery(episode.ShowInfo.Id, episode.ShowInfo.TmdbId, episode.Episode.Season, episode.Episode.Number).ExecuteAsync();
                await minDelay;
                // A null or empty result is not treated as an error; the error view shows the
                // nothing-to-display text instead.
                if (castAndCrew == null || !castAndCrew.Any())
                {
                    CastLoader.Visibility = ViewStates.Invisible;
                    CastError.Text = MIROVIA.i18n.Translations.Global_NothingToDisplayHere_Text;
                    CastError.Visibility = ViewStates.Visible;
                    return;
                }

                CastContainer.SetAdapter(new EpisodeCastRecyclerAdapter(castAndCrew));
                CastLoader.Visibility = ViewStates.Gone;

            }
            catch (TraktNotAvailableException tnae)
            {
                tnae.RecordExceptionForAnalytic(category: nameof(EpisodeDetailsViewHolder), action: nameof(LoadEpisodeCastAsync));
                // Trakt being unavailable gets its own message. Any other failure falls through to
                // the catch below.
                CastError.Text = MIROVIA.i18n.Translations.Global_Error_SyncFailureBecauseOfTrakt;
                CastError.Visibility = ViewStates.Visible;
                CastLoader.Visibility = ViewStates.Invisible;
            }
            catch (Exception e)
            {
                e.RecordExceptionForAnalytic(category: nameof(EpisodeDetailsViewHolder), action: nameof(LoadEpisodeCastAsync));

                // Restores the generic text that the constructor set, since an earlier empty
                // result may have replaced it.
                CastError.Text = MIROVIA.i18n.Translations.Error_GenericText_Part1_Text;
                CastError.Visibility = ViewStates.Visible;
                CastLoader.Visibility = ViewStates.Invisible;
            }


        }

        /// <summary>
        /// Tries sources in turn until one gives a URL: the stored screenshot, then the same after
        /// fetching TMDB screenshots for the whole show, then a show background or banner through
        /// ImageUrlManager. The wide placeholder is shown first and stays if every source fails.
        /// </summary>
        private async Task LoadEpisodeScreenshotAsync(string episodeId, string showId)
        {
            try
            {
                Picasso.Get().Load(ThemeHelper.WidePlaceholder).Into(Image);
                var screenshotResult = await new GetEpisodeScreenShotQuery(episodeId).ExecuteAsync();
                if (_disposed)
                {
                    return;
                }
                var imageFinalUrl = screenshotResult?.ScreenshotFullUrl;
                if (string.IsNullOrEmpty(imageFinalUrl))
                {
                    // The show lookup supplies the ids that the TMDB screenshot fetch needs;
                    // afterwards the local screenshot query runs again.
                    var showInfo = await new GetShowInfoQuery(showId, LocalSettingsService.Instance.UI_SelectedDataLanguage).ExecuteAsync();
                    if (_disposed)
                    {
                        return;
                    }
                    if (showInfo != null)
                    {
                        await new GetEpisodesScreenshotsForShowFromTmdbQuery(showInfo.Id, showInfo.TmdbId).ExecuteAsync();
                        screenshotResult = await new GetEpisodeScreenShotQuery(episodeId).ExecuteAsync();

                        imageFinalUrl = screenshotResult?.ScreenshotFullUrl;
                    }
                }

                if (string.IsNullOrEmpty(imageFinalUrl))
                {
                    try
                    {
                        var im = await new GetShowInfoQuery(showId, LocalSettingsService.Instance.UI_SelectedDataLanguage).ExecuteAsync();
                        if (_disposed)
                        {
                            return;
                        }
                        if (im != null)
                        {

                            var tvdb = im?.TvdbId;
                            var imageUrlMgr =
                                new ImageUrlManager(false)
                                {
                                    UseQueryCache = true

                                };

                            // Started without await; WaitFinalUrlAsync below is what waits for the
                            // resolved URL.
                            imageUrlMgr.InitImageUrlAsync(tvdb, ShowImageType.ShowBackground, ShowImageType.TvBanner, im.TmdbId);

                            imageFinalUrl = await imageUrlMgr.WaitFinalUrlAsync();

                        }


                    }
                    catch (Exception redirE)
                    {
                        // Failures in this fallback are only written out when a debugger is
                        // attached, whereas the outer catch records them for analytics.
                        redirE.WriteLineIfDebuggerAttached();
                    }
                }

                // With no URL from any source, the placeholder loaded at the start remains.
                if (string.IsNullOrEmpty(imageFinalUrl))
                {
                    return;
                }
                Picasso.Get().Load(imageFinalUrl).Placeholder(ThemeHelper.WidePlaceholder).Into(Image);
            }
            catch (Exception ex)
            {
                ex.RecordExceptionForAnalytic(category: "AndroidMessageService", action: "DisplayEpisodeDetails - Image loading");
            }
        }

        /// <summary>
        /// Unsubscribes from the shared WatchedListUpdater singleton, which would otherwise keep
        /// invoking this holder's handlers, and sets _disposed for loaders that are still running.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                WatchedListUpdater.Instance.EpisodeWatchedInfoChanged -= OnEpisodeWatchedInfoChanged;
                WatchedListUpdater.Instance.ShowWatchedInfoChanged -= OnShowWatchedInfoChanged;
                _disposed = true;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets the mark-as-seen buttons from the episode's current seen state. Pass
        /// registerHandler true once per binding: each true call replaces the previous click
        /// handlers and event subscriptions. Refreshes after a watched-state change pass false.
        /// Unaired episodes are skipped unless the user setting allows marking them.
        /// </summary>
        private async Task SetMarkAsSeenButtonAsync(bool registerHandler)
        {
            // Views and Item are copied to locals. The click lambdas below capture these locals,
            // so they act on the episode that was bound when they were registered.
            var setAsSeenButton = SetAsSeenButton;
            var setAsSeenAtAGivenDateButton = SetAsSeenAtAGivenDateButton;
            var setAsSeenAgainButton = SetAsSeenAgainButton;
            var episodeWithShowInfo = Item;

            // A null Item also fails the IsAired test, so the method returns here unless the
            // unaired setting is on; the next check then returns when the episode id is missing.
            if (episodeWithShowInfo?.Episode.IsAired != true && !LocalSettingsService.Instance.Display_LetMeMarkNotAiredEpisodeAsSeen)
            {
                return;
            }
            if (string.IsNullOrEmpty(episodeWithShowInfo?.Episode?.Id))
            {
                return;
            }
            if (registerHandler)
            {
                // Removing before adding keeps a single subscription to each event, however many
                // true calls are made.
                WatchedListUpdater.Instance.EpisodeWatchedInfoChanged -= OnEpisodeWatchedInfoChanged;
                WatchedListUpdater.Instance.ShowWatchedInfoChanged -= OnShowWatchedInfoChanged;
                WatchedListUpdater.Instance.EpisodeWatchedInfoChanged += OnEpisodeWatchedInfoChanged;
                WatchedListUpdater.Instance.ShowWatchedInfoChanged += OnShowWatchedInfoChanged;
            }
            try
            {
                // The stored setting decides which buttons show below. The click handler later
                // overwrites this captured local with the user's choice, which does not change the
                // stored setting.
                var setAsSeenAction = LocalSettingsService.Instance.Data_SetAsSeenAction;
                if (registerHandler)
                {
                    // The previous delegate is removed before the new one is built, so a rebind
                    // leaves only one handler on the button.
                    setAsSeenAgainButton.Click -= _setAsSeenAgainClick;
                    _setAsSeenAgainClick = async (object _, EventArgs __) =>
                    {
                        // The show counts as managed when its id is among the locally stored home
                        // entries; the view model needs this flag.
                        var onHomes = await new GetLocalInfoOnHomeQuery().ExecuteLocalAsync();
                        var episodeViewModel =
                            new EpisodeViewModel(
                                episode: episodeWithShowInfo.Episode,
                                isAired: episodeWithShowInfo.Episode.IsAired,
                                showId: episodeWithShowInfo.ShowInfo.Id,
                                showViewModel: new MIROVIA.Core.ViewModels.ShowDetails.ShowDetailsViewModel() { ShowInfo = new MIROVIA.Domain.ShowInfo() { Id = episodeWithShowInfo.ShowInfo.Id, TvdbId = episodeWithShowInfo.ShowInfo.TvdbId, Title = episodeWithShowInfo.ShowInfo.Title }, IsShowManaged = onHomes.Any(s => s.Id == episodeWithShowInfo.ShowInfo.Id) },
                            seasonGroupViewModel: null);
                        episodeViewModel.SetAsSeenAgainAsync();
                    };
                    setAsSeenAgainButton.Click += _setAsSeenAgainClick;

                    setAsSeenAtAGivenDateButton.Click -= _setAsSeenAtAGivenDateClick;
                    _setAsSeenAtAGivenDateClick = async (object _, EventArgs __) =>
                    {
                        var onHomes = await new GetLocalInfoOnHomeQuery().ExecuteLocalAsync();
                        MessageService.DisplaySetEpisodeAsSeenAtAGivenDateAsync(new EpisodeViewModel(
                               episode: episodeWithShowInfo.Episode,
                               isAired: episodeWithShowInfo.Episode.IsAired,
                               showId: episodeWithShowInfo.ShowInfo.Id,
                               showViewModel: new MIROVIA.Core.ViewModels.ShowDetails.ShowDetailsViewModel() { ShowInfo = new MIROVIA.Domain.ShowInfo() { Id = episodeWithShowInfo.ShowInfo.Id, TvdbId = episodeWithShowInfo.ShowInfo.TvdbId, Title = episodeWithShowInfo.ShowInfo.Title }, IsShowManaged = onHomes.Any(s => s.Id == episodeWithShowInfo.ShowInfo.Id) },
                           seasonGroupViewModel: null));
                    };
                    setAsSeenAtAGivenDateButton.Click += _setAsSeenAtAGivenDateClick;
                }
                // Seen state is looked up by show id, season and number. It drives the visibility
                // of the seen-again button and the main button's label.
                var seen = await MIROVIA.DataAccess.GetWatchedShowEpisodesQuery.IsEpisodeSeenAsync(episodeWithShowInfo?.Episode.ShowId, episodeWithShowInfo.Episode.Season, episodeWithShowInfo.Episode.Number);
                setAsSeenAgainButton.Visibility = seen ? ViewStates.Visible : ViewStates.Gone;
                setAsSeenButton.Text = seen ? MIROVIA.i18n.Translations.Episodedetails_SetAsNotSeen_Content : MIROVIA.i18n.Translations.Episodedetails_SetAsSeen_Content;


                // Measured again because the label just changed; SetButtonSizes uses the new width
                // at the end.
                SetAsSeenButton.Measure(0, 0);
                _widthAtStart[SetAsSeenButton] = SetAsSeenButton.MeasuredWidth;

                setAsSeenButton.Clickable = setAsSeenAtAGivenDateButton.Clickable = true;

                if (registerHandler)
                {
                    setAsSeenButton.Click -= _setAsSeenClick;
                    _setAsSeenClick = async (object _, EventArgs __) =>
                    {
                        // Seen state is read again at click time because it may have changed since
                        // the label was set; this reassigns the captured local.
                        seen = await MIROVIA.DataAccess.GetWatchedShowEpisodesQuery.IsEpisodeSeenAsync(episodeWithShowInfo?.Episode.ShowId, episodeWithShowInfo.Episode.Season, episodeWithShowInfo.Episode.Number);
                        if (seen)
                        {
                            // When the episode is already seen, this opens MarkEpisodeAsSeenView
                            // with NewValueToSet false, so un-marking never shows the action
                            // chooser.
                            var notSeenIntent = new Intent(CrossCurrentActivity.Current.Activity, typeof(MarkEpisodeAsSeenView));
                            notSeenIntent.PutExtra("id", episodeWithShowInfo.Episode.Id);
                            notSeenIntent.PutExtra("NewValueToSet", !seen);
                            CrossCurrentActivity.Current.Activity.StartActivity(notSeenIntent);
                            return;
                        }
                        var onHomes = await new GetLocalInfoOnHomeQuery().ExecuteLocalAsync();
                        var isShowManaged = onHomes.Any(s => s.Id == episodeWithShowInfo.ShowInfo.Id);
                        var episodeViewModel =
                            new EpisodeViewModel(
                                episode: episodeWithShowInfo?.Episode,
                                isAired: episodeWithShowInfo?.Episode?.IsAired == true,
                                showId: episodeWithShowInfo?.ShowInfo?.Id,
                                showViewModel: new MIROVIA.Core.ViewModels.ShowDetails.ShowDetailsViewModel() { ShowInfo = new ShowInfo() { Id = episodeWithShowInfo?.ShowInfo?.Id, TvdbId = episodeWithShowInfo?.ShowInfo?.TvdbId, Title = episodeWithShowInfo?.ShowInfo?.Title }, IsShowManaged = isShowManaged },
                            seasonGroupViewModel: null);
                        // A null choice means the user dismissed the chooser, and nothing changes.
                        var choice = await MessageService.OpenSetAsSeenActionChooserAsync();
                        if (!choice.HasValue)
                        {
                            return;
                        }
                        setAsSeenAction = choice.Value;
                        switch (setAsSeenAction)
                        {
                            case MIROVIA.Core.ViewModels.Settings.SetAsSeenAction.SetAsSeenAtAGivenDate:
                                await MessageService.DisplaySetEpisodeAsSeenAtAGivenDateAsync(episodeViewModel);
                                break;
                            case MIROVIA.Core.ViewModels.Settings.SetAsSeenAction.SetAsSeenAtAiredDate:
                                // For managed shows, the aired-date choice marks the episode seen on its
                                // first-air date when known. Without an air date it falls back to
                                // the MarkEpisodeAsSeenView screen. Shows not on the home list
                                // just toggle seen.
                                if (isShowManaged)
                                {
                                    var directIntent = new Intent(CrossCurrentActivity.Current.Activity, typeof(MarkEpisodeAsSeenView));
                                    directIntent.PutExtra("id", episodeWithShowInfo.Episode.Id);
                                    // NewValueToSet is !seen, which is true here because the seen
                                    // case returned earlier.
                                    directIntent.PutExtra("NewValueToSet", !seen);
                                    if (episodeViewModel.Episode.FirstAired != null)
                                    {
                                        episodeViewModel.SetAsSeenAtADateAsync(episodeViewModel.Episode.FirstAired.Value);
                                    }
                                    else
                                    {
                                        CrossCurrentActivity.Current.Activity.StartActivity(directIntent);

                                    }
                                }
                                else
                                {
                                    await episodeViewModel.ToggleIsSeenAsync();
                                }
                                break;
                            case MIROVIA.Core.ViewModels.Settings.SetAsSeenAction.SetAsSeenAtCurrentDate:
                            default:
                                // For a managed show the MarkEpisodeAsSeenView screen opens. For
                                // other shows the view model toggles the state directly, which
                                // here marks the episode seen because seen was false.
                                if (isShowManaged)
                                {
                                    var intent = new Intent(CrossCurrentActivity.Current.Activity, typeof(MarkEpisodeAsSeenView));
                                    intent.PutExtra("id", episodeWithShowInfo.Episode.Id);
                                    intent.PutExtra("NewValueToSet", !seen);
                                    CrossCurrentActivity.Current.Activity.StartActivity(intent);
                                }
                                else
                                {
                                    await episodeViewModel.ToggleIsSeenAsync();
                                }
                                break;
                        }
                    };
                    setAsSeenButton.Click += _setAsSeenClick;
                }
                setAsSeenButton.Visibility = ViewStates.Visible;
                // The "seen at a given date" button shows only for the aired-date and current-date
                // actions. With the given-date action, the main button already asks for a date.
                if (setAsSeenAction == MIROVIA.Core.ViewModels.Settings.SetAsSeenAction.SetAsSeenAtAiredDate || setAsSeenAction == MIROVIA.Core.ViewModels.Settings.SetAsSeenAction.SetAsSeenAtCurrentDate)
                {
                    setAsSeenAtAGivenDateButton.Visibility = ViewStates.Visible;
                }
                else
                {
                    setAsSeenAtAGivenDateButton.Visibility = ViewStates.Gone;
                }
                // Called once visibilities are final, so a hidden seen-again or given-date button
                // is left out of the maximum.
                SetButtonSizes();
            }
            catch (Exception e)
            {
                e.RecordExceptionForAnalytic(category: "HomeView", action: "DisplayEpisodeDetailsAsync");
            }
        }

        /// <summary>
        /// Reacts only to events for this card's show, matching the event's show id against either
        /// the episode's show id or the show info id. The button refresh is not awaited, and
        /// history reloads after a two-second wait.
        /// </summary>
        private async void OnShowWatchedInfoChanged(object sender, ShowWatchedInfoChangedArgs e)
        {
            var onStartSelectedEpisode = Item;
            if (onStartSelectedEpisode == null)
            {
                return;
            }
            if (e.ShowId != onStartSelectedEpisode.Episode.ShowId && e.ShowId != onStartSelectedEpisode.ShowInfo?.Id)
            {
                return;
            }
            SetMarkAsSeenButtonAsync(false);
            var episode = Item?.Episode;
            if (episode != null)
            {
                await Task.Delay(2000);
                LoadWatchedAtAsync(episode);

            }
        }

        /// <summary>
        /// Unlike the show handler, this does not compare the event with Item: any episode change
        /// refreshes the buttons and reloads this card's history.
        /// </summary>
        private void OnEpisodeWatchedInfoChanged(object sender, EpisodeWatchedInfoChangedArgs e)
        {
            SetMarkAsSeenButtonAsync(false);
            var episode = Item?.Episode;
            if (episode != null)
            {
                LoadWatchedAtAsync(episode);
            }
        }

        /// <summary>
        /// Fills runtime, overview, community rating and air info from Item's episode. The first
        /// pass (loadFromDb false) uses the in-memory episode; if the overview or runtime is
        /// missing, it starts one more pass that first replaces Item's episode with the local
        /// database copy. The second pass cannot start another, so there are at most two passes.
        /// </summary>
        private async Task SetInfoSpecificToEpisodeAsync(bool loadFromDb = false)
        {
            var episodeWithShowInfo = Item;
            var episodOverview = EpisodeOverview;
            var episodRating = EpisodeRating;
            var episodAirInfo = EpisodeAirInfo;
            var episode = episodeWithShowInfo.Episode;

            if (loadFromDb)
            {
                try
                {
                    var selectedLanguage = LocalSettingsService.Instance.UI_SelectedDataLanguage;
                    var episodeFromDb = await new GetEpisodeLocalQuery(episode.Id, selectedLanguage).ExecuteAsync();
                    if (episodeFromDb != null)
                    {
                        // Writes the database copy back into Item so that later readers see the
                        // fuller episode.
                        episode = episodeWithShowInfo.Episode = episodeFromDb;
                    }
                }
                catch (Exception e)
                {
                    e.RecordExceptionForAnalytic(category: "AndroidMessageService", action: nameof(SetInfoSpecificToEpisodeAsync));
                }
            }
            // Runtime falls back from the episode to the show. Example: an episode runtime of 0
            // with a show runtime of 42 shows 42 minutes, and both at 0 leave the text empty
            // unless the database pass reloads the show.
            if (0 < episode.Runtime)
            {
                EpisodeRuntime.Text = string.Format(MIROVIA.i18n.Translations.EpisodeDetails_Runtime, TimeSpan.FromMinutes(episode.Runtime).ToHumanReadableTimeSpanString(false));
            }
            else if (episodeWithShowInfo.ShowInfo.Runtime > 0)
            {
                EpisodeRuntime.Text = string.Format(MIROVIA.i18n.Translations.EpisodeDetails_Runtime, TimeSpan.FromMinutes(episodeWithShowInfo.ShowInfo.Runtime).ToHumanReadableTimeSpanString(false));
            }
            else
            {
                EpisodeRuntime.Text = string.Empty;
                if (loadFromDb)
                {
                    var show = await new GetShowInfoQuery(episodeWithShowInfo.ShowInfo.Id, LocalSettingsService.Instance.UI_SelectedDataLanguage).ExecuteAsync();
                    episodeWithShowInfo.ShowInfo = show;
                    EpisodeRuntime.Text = string.Format(MIROVIA.i18n.Translations.EpisodeDetails_Runtime, TimeSpan.FromMinutes(episodeWithShowInfo.ShowInfo.Runtime).ToHumanReadableTimeSpanString(false));

                }
            }

            // An empty overview shows placeholder text instead of a blank area.
            episodOverview.Text = string.IsNullOrEmpty(episode.Overview) ? MIROVIA.i18n.Translations.ShowDetails_ShowInfo_CastOrCrewEmpty_Text : episode.Overview;


            // Passes false, but SetEpisodeRating still treats a visible personal rating as rated.
            SetEpisodeRating(episode, episodRating, false);


            string ai;
            if (episode.FirstAired != null)
            {
                // FirstAired is converted using the show's air time zone before it is formatted as
                // a date and an hour.
                var cvt = ServiceLocatorMirovia.DateConverterService.ComputeLocalDateTime(episode.FirstAired.Value, episodeWithShowInfo.ShowInfo.Airtimezone);
                ai = string.Format(MIROVIA.i18n.Translations.Episodedetails_AiredAtFormat, DateFormatHelper.GetFormattedValueForDate(cvt), DateFormatHelper.GetFormattedValueForHour(cvt));
            }
            else
            {
                // Without an air date, the show's regular air-time text is used instead.
                ai = episodeWithShowInfo.ShowInfo.AirtimeLocalCulture;
            }
            if (!string.IsNullOrEmpty(episodeWithShowInfo.ShowInfo.Network))
            {
                // Example: the air text, then the channel link word, then the network name,
                // separated by spaces.
                ai = $"{ai} {MIROVIA.i18n.Translations.Home_Incoming_OnChannelLink_Text} {episodeWithShowInfo.ShowInfo.Network}";
            }
            episodAirInfo.Text = ai;

            if (string.IsNullOrEmpty(episode.Overview) || episode.Runtime <= 0)
            {
                if (!loadFromDb)
                {
                    // Not awaited; the second pass runs on its own.
                    SetInfoSpecificToEpisodeAsync(true);
                }
            }
        }

        /// <summary>
        /// Shows the community rating or a hidden-rating text. The rating is shown when the hide
        /// setting is off or the user rated the episode, and a visible personal rating counts as
        /// rated whatever the argument says.
        /// </summary>
        private void SetEpisodeRating(Episode episode, TextView episodRating, bool userRatedThisEpisode)
        {
            if (YourRating.Visibility == ViewStates.Visible)
            {
                userRatedThisEpisode = true;
            }
            var canShowRating = !LocalSettingsService.Instance.HideRatingsOfNotYetRatedItems || userRatedThisEpisode;
            EpisodeRatingImage.Visibility = canShowRating ? ViewStates.Visible : ViewStates.Gone;
            // Plural only above one vote, so 0 and 1 both use the singular label. Example: one
            // vote gives the vote count, the singular label, a dash, then the percent.
            var voteStr = episode.Votes > 1 ? MIROVIA.i18n.Translations.Global_VotePlural : MIROVIA.i18n.Translations.Global_VoteSingle;
            var rating = canShowRating ? episode.RatingPercent : MIROVIA.i18n.Translations.Global_RatingHidedBecauseNotRatedYourself;
            episodRating.Text = $"{episode.Votes} {voteStr} - {rating}";
        }

        /// <summary>
        /// Builds a share message from the show title, the episode number, the episode title and a
        /// Trakt episode link made from the show slug, season and number. A missing slug is first
        /// fetched with the show info query and stored on Item's show; if that query returns null,
        /// the slug segment of the link is empty.
        /// </summary>
        private async void OnShareClickedAsync(object sender, EventArgs e)
        {
            ServiceLocatorMirovia.AnalyticsService.SendAction("action", "OnShareEpisodeClicked");

            var episode = Item;
            if (episode.ShowInfo == null)
            {
                return;
            }
            if (episode.ShowInfo != null && (episode.ShowInfo != null && string.IsNullOrEmpty(episode.ShowInfo.SlugId)))
            {
                var s = await new MIROVIA.DataAccess.GetShowInfoQuery(episode.ShowInfo?.Id, LocalSettingsService.Instance.UI_SelectedDataLanguage).ExecuteAsync();
                episode.ShowInfo.SlugId = s?.SlugId;
            }
            var epUrl = $"https://trakt.tv/shows/{episode.ShowInfo?.SlugId}/seasons/{episode.Episode.Season}/episodes/{episode.Episode.Number}";
            var msg = $"{episode.ShowInfo.Title} - {EpisodeNumberFormatter.FormatEpisodeNumber(episode.Episode)} - {episode.EpisodeTitle} : {epUrl}";
            MessageService.ShareLinkAsync(msg, string.Empty);
        }

        private void OnCheckinClicked(object sender, EventArgs e)
        {
            var episode = Item;

            // Builds a minimal view model for the check-in dialog: isAired is always true, and the
            // show view model carries only the title.
            var epVm = new MIROVIA.Views.Show.EpisodeViewModel(episode: episode.Episode, isAired: true, showId: episode.ShowInfo.Id, showViewModel: new MIROVIA.Core.ViewModels.ShowDetails.ShowDetailsViewModel() { ShowInfo = new ShowInfo() { Title = episode.ShowInfo.Title } }, seasonGroupViewModel: null);
            TaskUtilities.FireAndForgetSafeAsync(MessageService.DisplayCheckinEpisodeAsync(epVm));
        }

        /// <summary>
        /// Hides the personal rating first, then shows it only for a stored rating above zero; in
        /// that case it also refreshes the community rating so that a hidden rating is revealed. An
        /// ObjectDisposedException during the lookup is ignored without being recorded.
        /// </summary>
        private async Task ManageYourRatingDisplayAsync()
        {
            var episodeWithShowInfo = Item;
            try
            {
                YourRating.Visibility = ViewStates.Invisible;

                var rate = await new GetRatingLocalQuery(episodeWithShowInfo.Episode.Id).ExecuteAsync();
                if (rate != null && rate.Value > 0)
                {
                    YourRating.Text = StringHelpers.GetYourRatingTextForRating((int)rate.Value);
                    YourRating.Visibility = ViewStates.Visible;
                    SetEpisodeRating(episodeWithShowInfo.Episode, EpisodeRating, true);
                }

            }
            catch (ObjectDisposedException) { }
            catch (Exception e)
            {
                e.RecordExceptionForAnalytic(category: nameof(AndroidMessageService), action: nameof(ManageYourRatingDisplayAsync));
            }

        }

        /// <summary>
        /// Waits for the rating dialog to finish, then re-reads the stored rating so the card shows
        /// the new value.
        /// </summary>
        private async void RateButtonClicked(object sender, EventArgs e)
        {
            await MessageService.DisplayRateAnEpisodeAsync(Item);
            ManageYourRatingDisplayAsync();
        }

        /// <summary>
        /// Navigates to the bound show's page, and does nothing before Fill has run.
        /// </summary>
        private void ShowTitleClicked(object sender, EventArgs e)
        {
            var item = Item;
            if (item == null)
            {
                return;
            }
            ServiceLocatorMirovia.NavigationService.NavigateToShowPage(item.ShowInfo.Id, item.ShowInfo?.Title, overview: item.ShowInfo?.Overview, year: item.ShowInfo?.Year);
            ServiceLocatorMirovia.MessageService.HandleBackKey();
        }
    }
}
