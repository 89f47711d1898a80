/*
 * Runs the show page: OnCreate builds the view model, sets up the toolbar and a five-tab pager,
 * then calls ViewModel.Init with the navigation parameters. Property changes from the view model
 * are posted to the main thread, where they update the title, load the content of the tab on
 * screen, open an episode the page was asked for, or recompute the toolbar menu. The pager adapter
 * calls back whenever a different tab becomes primary, and that drives the lazy loading of each
 * tab. The episode popup menu and the season chooser remember the episode or season they act on
 * and hand the chosen action to the view model or to the message service, while sharing builds a
 * plain text intent around a show link.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using AndroidX.ViewPager.Widget;
using com.lorvavex.mirovia.Helpers;
using MIROVIA.Common;
using MIROVIA.Core.Common;
using MIROVIA.Core.ViewModels.ShowDetails;
using MIROVIA.Domain.Enums;
using MIROVIA.Droid.UI.Infra;
using MIROVIA.Droid.UI.Services;
using MIROVIA.Droid.UI.Views.ShowDetails;
using MIROVIA.Helpers.IOC;
using MIROVIA.i18n;
using MIROVIA.MVVM.NavigationFramework;
using MIROVIA.Views.Show;
using PopupMenu = Android.Widget.PopupMenu;

namespace MIROVIA.Droid.UI.Views
{
    /// <summary>
    /// Show page: the episode list, infos, news, comments and calendar tabs
    /// (ShowDetailsPageAdapter) over the view model built from the navigation parameters, the show
    /// menu in the toolbar, and the episode and season menus the episode list opens.
    /// </summary>
    [Activity(Label = "MIROVIA", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class ShowDetailsView : AppCompatActivity
    {
        #region Fields

        /// <summary>
        /// Tab positions in the pager; StartPage, OnPageDisplayed and LoadPageContent compare
        /// against these, so the pager's tab order has to match them.
        /// </summary>
        private const int EpisodeListPage = 0;
        private const int InfosPage = 1;
        private const int NewsPage = 2;
        private const int CommentsPage = 3;
        private const int CalendarPage = 4;

        private ViewPager _viewPager;
        private ShowDetailsViewPageAdapter _pageAdapter;
        private View _addCommentButton;
        private IMenu _topMenu;
        /// <summary>
        /// Set in OnPause and read in OnResume, so the OnResume that follows OnCreate does not call
        /// OnNavigatedBack; only a resume after a pause does.
        /// </summary>
        private bool _wasPaused;

        /// <summary>
        /// The episode whose details open once the seasons are loaded (from a link to an episode);
        /// cleared when done.
        /// </summary>
        private string _episodeIdToOpen;

        /// <summary>
        /// The episode the displayed popup menu acts on.
        /// </summary>
        private EpisodeViewModel _episodeForMenu;

        public ShowDetailsViewModel ViewModel { get; set; }

        /// <summary>
        /// The root of the page, redrawn by the tabs once their content has changed size.
        /// </summary>
        public ViewGroup RootCoordinatorLayout { get; set; }

        /// <summary>
        /// The episode menu while it is on screen, null otherwise: the episode list keeps its rows
        /// as they are meanwhile.
        /// </summary>
        public PopupMenu DisplayedPopupMenu { get; set; }

        #endregion

        #region Base Methods

        /// <summary>
        /// The base context is swapped for the one WrapContext returns before anything else runs,
        /// so every resource and string this activity loads resolves against that wrapped context.
        /// </summary>
        protected override void AttachBaseContext(Context @base)
        {
            base.AttachBaseContext(AndroidLanguageSetterService.WrapContext(@base));
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // Runs before base.OnCreate and SetContentView, so whatever it sets on the activity is
            // already in place when the layout is inflated.
            ThemeHelper.PrepareScreen(this, nameof(ShowDetailsView));

            base.OnCreate(savedInstanceState);
            // Android only accepts window features requested before the content view is set, so
            // this has to stay ahead of SetContentView.
            RequestWindowFeature(WindowFeatures.NoTitle);

            // TryGetValue leaves _episodeIdToOpen null when the parameters have no episode id, and
            // OpenEpisodeToOpenIfAny then does nothing.
            var parameters = AndroidNavigationService.GetParameters(Intent);
            parameters.TryGetValue("EpisodeToOpenId", out _episodeIdToOpen);

            // The tabs take the view model from this activity when the pager creates them, so it
            // exists before the layout is set.
            ViewModel = new ShowDetailsViewModel { IncludeAdsInSeasons = true };
            // Removing before adding keeps at most one subscription of this handler; on the
            // freshly created instance the removal does nothing.
            ViewModel.PropertyChanged -= OnViewModelPropertyChanged;
            ViewModel.PropertyChanged += OnViewModelPropertyChanged;

            SetContentView(Resource.Layout.ShowDetailsView);

            RootCoordinatorLayout = FindViewById<ViewGroup>(Resource.Id.ShowDetailsView_RootCoordinatorLayout);
            _addCommentButton = FindViewById(Resource.Id.show_details_comments_floating_action_button);

            InitToolBar();
            // The pager is set up before ViewModel.Init, so if the adapter reports the first tab
            // while ShowId is still empty, LoadPageContent returns early and the IsLoading branch
            // of OnViewModelPropertyChanged loads that tab later.
            InitViewPager(parameters);

            // Init comes last so that every property change it raises reaches a handler that is
            // already subscribed and views that already exist.
            ViewModel.Init(parameters);
        }

        protected override void OnPause()
        {
            _wasPaused = true;
            base.OnPause();
        }

        protected override void OnResume()
        {
            RotationHelper.SetRotationPreferences(this);
            base.OnResume();

            // Coming back from a page opened from here (settings may have changed meanwhile).
            if (_wasPaused)
            {
                _wasPaused = false;
                // Lets the view model catch up with whatever changed on the page that was opened
                // from here.
                ViewModel.OnNavigatedBack();
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Dismissing raises EpisodeMenu_DismissEvent, which clears DisplayedPopupMenu and may
            // refresh the flattened seasons.
            DisplayedPopupMenu?.Dismiss();
            // Unsubscribing before OnNavigatedFromAsync keeps the property changes raised by its
            // cleanup from reaching this destroyed activity.
            ViewModel.PropertyChanged -= OnViewModelPropertyChanged;
            // Leaving the page detaches the view model from the services and cancels its loads.
            ViewModel.OnNavigatedFromAsync(PageNavigationMode.Back).FireAndForgetSafeAsync();
        }

        #endregion

        #region View model

        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Property names not listed here are ignored; each reaction is posted through the
            // main-thread dispatcher so the UI work runs on the main thread whatever thread raised
            // the change.
            switch (e.PropertyName)
            {
                case nameof(ShowDetailsViewModel.ShowInfo):
                    ServiceLocatorMirovia.MainThreadDispatcher.RequestMainThreadAction(ComputeTitle);
                    break;
                case nameof(ShowDetailsViewModel.IsLoading):
                    // The page on screen gets its content once the show is known.
                    if (!ViewModel.IsLoading)
                    {
                        // Falls back to EpisodeListPage when the pager is not there; that position
                        // has no case in LoadPageContent, so nothing extra is loaded for it.
                        ServiceLocatorMirovia.MainThreadDispatcher.RequestMainThreadAction(() => LoadPageContent(_viewPager?.CurrentItem ?? EpisodeListPage));
                    }
                    break;
                case nameof(ShowDetailsViewModel.Seasons):
                    // Checked on every change of Seasons, so an episode that is not found in one
                    // batch of seasons can still be found in a later one.
                    ServiceLocatorMirovia.MainThreadDispatcher.RequestMainThreadAction(OpenEpisodeToOpenIfAny);
                    break;
                // Each of these feeds the visibility rules of ManageMenu, which recomputes the
                // whole menu rather than a single item.
                case nameof(ShowDetailsViewModel.IsShowManaged):
                case nameof(ShowDetailsViewModel.IsShowManagedComputedOnce):
                case nameof(ShowDetailsViewModel.IsShowHidden):
                case nameof(ShowDetailsViewModel.IsShowHiddenComputedOnce):
                case nameof(ShowDetailsViewModel.IsRecommended):
                    ServiceLocatorMirovia.MainThreadDispatcher.RequestMainThreadAction(ManageMenu);
                    break;
            }
        }

        /// <summary>
        /// The add-comment button belongs to the comments tab only. The comments tab shows it
        /// too, but its view may not exist yet when it first comes on screen.
        /// </summary>
        private void OnPageDisplayed(int position)
        {
            // The button is looked up once in OnCreate and may be missing from the layout, hence
            // the null check.
            if (_addCommentButton != null)
            {
                // For example, position 3 (CommentsPage) makes the button Visible, while positions
                // 0, 1, 2 and 4 hide it with Gone, which also frees its space.
                _addCommentButton.Visibility = position == CommentsPage ? ViewStates.Visible : ViewStates.Gone;
            }

            LoadPageContent(position);
        }

        /// <summary>
        /// Each tab loads its content the first time it is shown; the view model keeps what it has
        /// loaded, so showing a tab again costs nothing. Nothing is loaded before the show id is
        /// known.
        /// </summary>
        private void LoadPageContent(int position)
        {
            // Called as soon as the adapter reports a tab, which can happen before the show is
            // known; a null view model or an empty ShowId makes it return.
            if (string.IsNullOrEmpty(ViewModel?.ShowId))
            {
                return;
            }

            // EpisodeListPage and any unknown position have no case, so they load nothing here.
            switch (position)
            {
                case InfosPage:
                    // Both loads start at once without waiting for each other or for the switch to
                    // finish.
                    ViewModel.LoadCastAsync().FireAndForgetSafeAsync();
                    ViewModel.LoadSimilarShowsAsync().FireAndForgetSafeAsync();
                    break;
                case NewsPage:
                    ViewModel.LoadShowNewsAsync().FireAndForgetSafeAsync();
                    break;
                case CommentsPage:
                    // Unlike the other tabs, the comments load is a plain call that returns no
                    // task.
                    ViewModel.LoadShowComments();
                    break;
                case CalendarPage:
                    ViewModel.LoadIncomingEpisodesAsync().FireAndForgetSafeAsync();
                    break;
            }
        }

        /// <summary>
        /// Opens the details of the episode the page was opened for, once its season is loaded.
        /// </summary>
        private void OpenEpisodeToOpenIfAny()
        {
            // Returns until both the episode id and the seasons exist; the id stays set so that a
            // later Seasons change can try again.
            if (string.IsNullOrEmpty(_episodeIdToOpen) || ViewModel.Seasons == null)
            {
                return;
            }

            // Skips the ad groups, flattens the remaining seasons into one sequence of episodes
            // and takes the first whose Episode.Id equals the id; rows without an Episode never
            // match because of the null-conditional access.
            var episode = ViewModel.Seasons
                .Where(s => !s.Key.IsAd)
                .SelectMany(s => s)
                .FirstOrDefault(ep => ep.Episode?.Id == _episodeIdToOpen);

            // The episode may belong to a season not loaded yet; keeping the id lets the next
            // Seasons change find it.
            if (episode == null)
            {
                return;
            }

            // Cleared before displaying, so later Seasons changes do not open the same episode
            // again.
            _episodeIdToOpen = null;
            ServiceLocatorMirovia.MessageService.DisplayEpisodeDetails(new EpisodeWithShowInfo(episode.Episode, ViewModel.ShowInfo), episode.Episode.LastWatchedAt);
        }

        private void ComputeTitle()
        {
            // SupportActionBar stays null until the toolbar has been prepared, and the title is
            // then left alone.
            if (SupportActionBar != null)
            {
                // The title stays empty while ShowInfo is null and is set again when ShowInfo
                // changes.
                SupportActionBar.Title = ViewModel.ShowInfo?.Title ?? string.Empty;
            }
        }

        #endregion

        #region Init

        private void InitToolBar()
        {
            // ComputeTitle follows so the action bar this sets up gets its first title right away.
            ThemeHelper.PrepareToolbar(this, Resource.Id.ShowDetailsView_Toolbar);
            ComputeTitle();
        }

        private void InitViewPager(IDictionary<string, string> parameters)
        {
            _viewPager = FindViewById<ViewPager>(Resource.Id.ShowDetailsView_ViewPager);
            // OnPageDisplayed is handed to the adapter, which calls it whenever a different tab
            // becomes primary.
            _pageAdapter = new ShowDetailsViewPageAdapter(SupportFragmentManager, OnPageDisplayed);
            _viewPager.Adapter = _pageAdapter;
            // Set after the adapter so the pager has pages to select; the adapter then reports
            // this tab through OnPageDisplayed.
            _viewPager.CurrentItem = StartPage(parameters);
        }

        /// <summary>
        /// The tab the page opens on: the one chosen in the settings, or by default the infos when
        /// the caller asked for them and the episode list otherwise.
        /// </summary>
        private static int StartPage(IDictionary<string, string> parameters)
        {
            // The settings value wins; only the default branch looks at the parameters, and no
            // setting leads to CalendarPage.
            switch (LocalSettingsService.Instance.Display_ShowDetailsStartupPage)
            {
                case ShowDetailsStartupPage.EpisodeList:
                    return EpisodeListPage;
                case ShowDetailsStartupPage.Infos:
                    return InfosPage;
                case ShowDetailsStartupPage.News:
                    return NewsPage;
                case ShowDetailsStartupPage.Comments:
                    return CommentsPage;
                default:
                    // For example, "DisplayShowInfo" = "True" parses to true and opens InfosPage;
                    // a missing key, "false" or an unparsable value such as "yes" opens
                    // EpisodeListPage.
                    return parameters.TryGetValue("DisplayShowInfo", out var displayShowInfoRaw)
                           && bool.TryParse(displayShowInfoRaw, out var displayShowInfo) && displayShowInfo
                        ? InfosPage
                        : EpisodeListPage;
            }
        }

        #endregion

        #region ActionBar

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.ShowDetailsView_MenuItems, menu);
            // The menu is kept so that later view model changes can retitle and show or hide its
            // items through ManageMenu.
            _topMenu = menu;
            ManageMenu();
            return base.OnCreateOptionsMenu(menu);
        }

        /// <summary>
        /// Titles the show actions and shows only those that fit the show's state; the state
        /// actions stay hidden until the state is known.
        /// </summary>
        private void ManageMenu()
        {
            // View model changes that arrive before the menu exists are ignored;
            // OnCreateOptionsMenu applies the current state once the menu is created.
            if (_topMenu == null)
            {
                return;
            }

            var vm = ViewModel;

            // While IsShowManagedComputedOnce is false both add and remove stay hidden; once it is
            // true, a managed show shows only remove and an unmanaged one only add.
            SetItem(Resource.Id.ShowDetailsView_MenuItems_AddShow, Translations.ShowDetails_AppBar_Add_Label, vm.IsShowManagedComputedOnce && !vm.IsShowManaged);
            SetItem(Resource.Id.ShowDetailsView_MenuItems_RemoveShow, Translations.ShowDetails_AppBar_Remove_Label, vm.IsShowManagedComputedOnce && vm.IsShowManaged);
            SetItem(Resource.Id.ShowDetailsView_MenuItems_AddToList, Translations.Show_List_AddToAList_Label, true);
            // The text is lower-cased with ToLowerInvariant before Capitalize, so its own casing
            // is dropped before Capitalize runs.
            SetItem(Resource.Id.ShowDetailsView_MenuItems_Rate, Translations.RateAShow_ActionButton_Content.ToLowerInvariant().Capitalize(), true);
            SetItem(Resource.Id.ShowDetailsView_MenuItems_PersonalNote, Translations.MediaItem_PersonalNoteMenuItem, true);
            SetItem(Resource.Id.ShowDetailsView_MenuItems_Recommend, Translations.Show_RecommendThis, vm.IsRecommendedComputed && !vm.IsRecommended);
            SetItem(Resource.Id.ShowDetailsView_MenuItems_Unrecommend, Translations.Show_UnrecommendThis, vm.IsRecommendedComputed && vm.IsRecommended);
            // Hide and unhide depend on the combined flags of the view model, so neither shows
            // until the hidden state has been computed.
            SetItem(Resource.Id.ShowDetailsView_MenuItems_Hide, Translations.ShowDetails_AppBar_Hide_Label, vm.IsShowNotHiddenAndComputed);
            SetItem(Resource.Id.ShowDetailsView_MenuItems_UnHide, Translations.ShowDetails_AppBar_UnHide_Label, vm.IsShowHiddenAndComputed);
            SetItem(Resource.Id.ShowDetailsView_MenuItems_Share, Translations.Global_Share_Label.ToLowerInvariant().Capitalize(), true);
            SetItem(Resource.Id.ShowDetailsView_MenuItems_JustWatch, Translations.EpisodeDetails_WhereToWatch, true);
            SetItem(Resource.Id.ShowDetailsView_MenuItems_ViewFullImage, Translations.MediaItemDetails_DisplayPoster.ToLowerInvariant().Capitalize(), true);
        }

        private void SetItem(int id, string title, bool visible)
        {
            // FindItem returns null for an id the inflated menu does not hold, and the
            // null-conditional calls then skip it.
            var item = _topMenu.FindItem(id);
            item?.SetTitle(title);
            item?.SetVisible(visible);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // ShowInfo can still be null before the show is loaded; the actions below then receive
            // a null title.
            var showInfo = ViewModel?.ShowInfo;

            switch (item.ItemId)
            {
                case Resource.Id.ShowDetailsView_MenuItems_AddShow:
                    ViewModel.ManageShowAsync().FireAndForgetSafeAsync();
                    break;
                case Resource.Id.ShowDetailsView_MenuItems_RemoveShow:
                    ViewModel.RemoveShowFromCollectionAsync().FireAndForgetSafeAsync();
                    break;
                case Resource.Id.ShowDetailsView_MenuItems_AddToList:
                    // Adding to a list is skipped while the show id is still unknown.
                    if (!string.IsNullOrEmpty(ViewModel.ShowId))
                    {
                        ServiceLocatorMirovia.NavigationService.NavigateToAddMediaItemToAListPage(ViewModel.ShowId, MediaItemType.Show, showInfo?.Title);
                    }
                    break;
                case Resource.Id.ShowDetailsView_MenuItems_Rate:
                    ServiceLocatorMirovia.MessageService.DisplayRateShowAsync(ViewModel.ShowId, showInfo?.Title).FireAndForgetSafeAsync();
                    break;
                case Resource.Id.ShowDetailsView_MenuItems_PersonalNote:
                    ViewModel.AskUserPersonalNoteUpdateAsync().FireAndForgetSafeAsync();
                    break;
                case Resource.Id.ShowDetailsView_MenuItems_Recommend:
                    ViewModel.RecommendAsync().FireAndForgetSafeAsync();
                    break;
                case Resource.Id.ShowDetailsView_MenuItems_Unrecommend:
                    ViewModel.UnrecommendAsync().FireAndForgetSafeAsync();
                    break;
                case Resource.Id.ShowDetailsView_MenuItems_Hide:
                    ViewModel.HideShowAsync().FireAndForgetSafeAsync();
                    break;
                case Resource.Id.ShowDetailsView_MenuItems_UnHide:
                    ViewModel.UnHideShowAsync().FireAndForgetSafeAsync();
                    break;
                case Resource.Id.ShowDetailsView_MenuItems_Share:
                    ShareLink(showInfo?.Title, ShowLink(), Translations.ShowDetails_Code_Share_CheckOutThisShowFormat);
                    break;
                case Resource.Id.ShowDetailsView_MenuItems_JustWatch:
                    ServiceLocatorMirovia.MessageService.OpenJustWatchAsync(showInfo?.Title).FireAndForgetSafeAsync();
                    break;
                case Resource.Id.ShowDetailsView_MenuItems_ViewFullImage:
                    // The full-screen image opens only when the background image manager already
                    // has a final URL.
                    var imageUrl = ViewModel.BackgroundImageUrlManager.FinalImageUrl;
                    if (!string.IsNullOrEmpty(imageUrl))
                    {
                        ServiceLocatorMirovia.NavigationService.DisplayImageFullScreen(imageUrl);
                    }
                    break;
                // Any other item, the up button included, closes the page.
                default:
                    Finish();
                    break;
            }

            return base.OnOptionsItemSelected(item);
        }

        #endregion

        #region Episode menu

        /// <summary>
        /// The actions on one episode, under the view it was asked from: seen or not seen (alone,
        /// with the earlier episodes, or at a date) as the episode allows, check-in and rating.
        /// </summary>
        public void DisplayEpisodeMenu(EpisodeViewModel episode, View anchor)
        {
            // A row without an episode, or no view to anchor on, opens no menu.
            if (episode?.Episode == null || anchor == null)
            {
                return;
            }

            ServiceLocatorMirovia.AnalyticsService.SendAction("action", "open episode menu");

            // Only one episode menu exists at a time; the previous one is dismissed before
            // _episodeForMenu is replaced.
            DisplayedPopupMenu?.Dismiss();
            _episodeForMenu = episode;

            // The ContextThemeWrapper applies MyMenuStyle to this popup alone, leaving the
            // anchor's own context unchanged.
            var popup = new PopupMenu(new ContextThemeWrapper(anchor.Context, Resource.Style.MyMenuStyle), anchor);
            popup.Inflate(Resource.Menu.ShowDetailsView_EpisodeMenuItems);

            // For example, a seen episode that can be marked as seen hides mark-as-seen but shows
            // with-previous, at-a-date and both not-seen items; check-in and rating appear only
            // for an aired episode.
            var canBeMarkedAsSeen = episode.CanBeMarkedAsSeen;
            SetPopupItem(popup, Resource.Id.ShowDetailsView_EpisodeMenuItems_MarkAsSeen, Translations.ShowDetails_EpisodeMenu_MarkAsSeen_Content, canBeMarkedAsSeen && !episode.IsSeen);
            SetPopupItem(popup, Resource.Id.ShowDetailsView_EpisodeMenuItems_MarkAsSeenWithPrevious, Translations.ShowDetails_EpisodeMenu_MarkAsSeenWithPrevious_Content, canBeMarkedAsSeen);
            SetPopupItem(popup, Resource.Id.ShowDetailsView_EpisodeMenuItems_MarkAsSeenAtAGivenDate, Translations.ShowDetails_EpisodeMenu_MarkAsSeenAtAGivenDate_Content, canBeMarkedAsSeen);
            SetPopupItem(popup, Resource.Id.ShowDetailsView_EpisodeMenuItems_MarkAsNotSeen, Translations.ShowDetails_EpisodeMenu_MarkAsNotSeen_Content, episode.IsSeen);
            SetPopupItem(popup, Resource.Id.ShowDetailsView_EpisodeMenuItems_MarkAsNotSeenWithPrevious, Translations.ShowDetails_EpisodeMenu_MarkAsNotSeenWithPrevious_Content, episode.IsSeen);
            SetPopupItem(popup, Resource.Id.ShowDetailsView_EpisodeMenuItems_Checkin, Translations.ShowDetails_EpisodeMenu_Checkin_Content, episode.IsAired);
            SetPopupItem(popup, Resource.Id.ShowDetailsView_EpisodeMenuItems_Rate, Translations.ShowDetails_EpisodeMenu_Rate_Content, episode.IsAired);

            // Both handlers are attached before Show so that a click or dismissal is never missed.
            popup.MenuItemClick += EpisodeMenu_MenuItemClick;
            popup.DismissEvent += EpisodeMenu_DismissEvent;

            // Set before Show, so the episode list sees a displayed menu for its whole time on
            // screen.
            DisplayedPopupMenu = popup;
            // Gives the VibrationService feedback as the menu opens.
            VibrationService.ConfirmPullToRefresh();
            popup.Show();
        }

        private static void SetPopupItem(PopupMenu popup, int id, string title, bool visible)
        {
            // A popup without a menu, or a missing item id, is skipped through the
            // null-conditional calls.
            var item = popup.Menu?.FindItem(id);
            item?.SetTitle(title);
            item?.SetVisible(visible);
        }

        private void EpisodeMenu_DismissEvent(object sender, PopupMenu.DismissEventArgs e)
        {
            // A dismissal that arrives after a newer menu has replaced this one would otherwise
            // clear the newer menu; comparing with e.Menu limits the cleanup to the menu that is
            // current.
            if (DisplayedPopupMenu == e.Menu)
            {
                DisplayedPopupMenu = null;
                // The rows kept as they were while the menu was shown catch up now.
                if (ViewModel.Seasons != null)
                {
                    ViewModel.RefreshFlattenedSeasons();
                }
            }
        }

        private void EpisodeMenu_MenuItemClick(object sender, PopupMenu.MenuItemClickEventArgs e)
        {
            // Read once into a local so the whole switch acts on the same episode.
            var episode = _episodeForMenu;
            if (episode == null)
            {
                return;
            }

            switch (e.Item.ItemId)
            {
                case Resource.Id.ShowDetailsView_EpisodeMenuItems_MarkAsSeen:
                    ViewModel.SetEpisodeAsSeenAsync(episode).FireAndForgetSafeAsync();
                    break;
                case Resource.Id.ShowDetailsView_EpisodeMenuItems_MarkAsSeenWithPrevious:
                    // These view model methods take no episode argument, so SelectedEpisode has to
                    // be set before each call.
                    ViewModel.SelectedEpisode = episode;
                    ViewModel.MarkEpisodeAndPreviousAsSeenAsync().FireAndForgetSafeAsync();
                    break;
                case Resource.Id.ShowDetailsView_EpisodeMenuItems_MarkAsSeenAtAGivenDate:
                    ServiceLocatorMirovia.MessageService.DisplaySetEpisodeAsSeenAtAGivenDateAsync(episode).FireAndForgetSafeAsync();
                    break;
                case Resource.Id.ShowDetailsView_EpisodeMenuItems_MarkAsNotSeen:
                    // A toggle; this item is visible only for a seen episode, so toggling marks it
                    // as not seen.
                    episode.ToggleIsSeenAsync().FireAndForgetSafeAsync();
                    break;
                case Resource.Id.ShowDetailsView_EpisodeMenuItems_MarkAsNotSeenWithPrevious:
                    ViewModel.SelectedEpisode = episode;
                    ViewModel.MarkEpisodeAndPreviousAsNotSeenAsync().FireAndForgetSafeAsync();
                    break;
                case Resource.Id.ShowDetailsView_EpisodeMenuItems_Checkin:
                    ServiceLocatorMirovia.MessageService.DisplayCheckinEpisodeAsync(episode).FireAndForgetSafeAsync();
                    break;
                case Resource.Id.ShowDetailsView_EpisodeMenuItems_Rate:
                    ServiceLocatorMirovia.MessageService.DisplayRateAnEpisodeAsync(new EpisodeWithShowInfo(episode.Episode, ViewModel.ShowInfo)).FireAndForgetSafeAsync();
                    break;
            }
        }

        #endregion

        #region Season menu

        /// <summary>
        /// The actions on a whole season, offered as a choice: seen, seen with the earlier seasons,
        /// not seen, hidden or not, rating, sharing, or nothing.
        /// </summary>
        public void DisplayShowSeasonMenu(SeasonGroupViewModel season)
        {
            // Ad groups and groups without a season get no menu.
            if (season?.Season == null || season.IsAd)
            {
                return;
            }

            // The chooser is awaited on a detached task, so this method returns at once.
            DisplayShowSeasonMenuAsync(season).FireAndForgetSafeAsync();
        }

        private async Task DisplayShowSeasonMenuAsync(SeasonGroupViewModel season)
        {
            ServiceLocatorMirovia.AnalyticsService.SendAction("action", "open season menu");

            // Ordered pairs of label and action; the order here is the order of the chooser, and
            // the label is also the key used to find the chosen action.
            var actions = new List<KeyValuePair<string, Func<Task>>>();

            if (!season.IsFullySeen)
            {
                actions.Add(new(Translations.ShowDetails_SeasonMenu_MarkSeasonAsSeen_Content, () =>
                {
                    // SelectedSeason is set inside the action, when the user chooses it, not while
                    // the list is built.
                    ViewModel.SelectedSeason = season;
                    return ViewModel.MarkSeasonAsSeenAsync();
                }));
            }

            // Season 1 (or season 0) has no earlier season, so the with-previous action is offered
            // from season 2 on.
            if (season.Season.Number > 1)
            {
                actions.Add(new(Translations.ShowDetails_SeasonMenu_MarkSeasonAndPreviousAsSeen_Content,
                    () => ViewModel.MarkSeasonAndPreviousAsSeenAsync(season.Season.Number, true)));
            }

            // A null episode list gives null, which fails the == true test, so the not-seen action
            // is then left out.
            if (season.Season.Episodes?.Any(ep => ep.IsSeen) == true)
            {
                actions.Add(new(Translations.ShowDetails_SeasonMenu_MarkSeasonAsNOTsSeen_Content, () =>
                {
                    ViewModel.SelectedSeason = season;
                    return ViewModel.MarkSeasonAsNotSeenAsync();
                }));
            }

            // The label is chosen when the list is built, while the action reads IsHidden again
            // when it runs.
            actions.Add(new(season.IsHidden ? Translations.ShowDetails_UnhideSeason : Translations.ShowDetails_HideSeason, () =>
            {
                ViewModel.SelectedSeason = season;
                return season.IsHidden ? ViewModel.UnHideSeasonAsync() : ViewModel.HideSeasonAsync();
            }));

            if (season.Season.IsRatingAvailable)
            {
                actions.Add(new(Translations.RateASeason_ActionButton_Content.ToLowerInvariant().Capitalize(),
                    () => ServiceLocatorMirovia.MessageService.DisplayRateSeasonAsync(ViewModel.ShowId, season.Season.Number, season.Season.Id, ViewModel.ShowInfo?.Title)));
            }

            actions.Add(new(Translations.ShowDetails_SeasonMenu_Share_Content, () =>
            {
                // For a show link ending in "/shows/abc" and season number 2, the link becomes
                // ".../shows/abc/seasons/2"; a null ShowInfo leaves the subject starting with " -
                // ".
                ShareLink(ViewModel.ShowInfo?.Title + " - " + season.Label, ShowLink() + "/seasons/" + season.Season.Number, Translations.ShowDetails_Code_Share_CheckOutThisShowFormat);
                return Task.CompletedTask;
            }));

            // Gives the chooser an explicit way out that does nothing.
            actions.Add(new(Translations.ShowDetails_SeasonMenu_DoNothing_Content, () => Task.CompletedTask));

            try
            {
                // The chooser answers with the chosen label string; the show title, or an empty
                // string, goes with the season label.
                var answer = await ServiceLocatorMirovia.MessageService.OpenChooserAsync(season.Label, ViewModel.ShowInfo?.Title ?? string.Empty,
                    actions.Select(a => a.Key).ToArray());

                // A dismissed chooser answers null: nothing is done.
                var action = actions.FirstOrDefault(a => a.Key == answer).Value;
                if (action != null)
                {
                    // Awaited inside the try, so a failing action is recorded and shown as an
                    // error toast just like a failing chooser.
                    await action();
                }
            }
            catch (Exception e)
            {
                ErrorManagementService.RecordExceptionForAnalytic(e, nameof(ShowDetailsView), nameof(DisplayShowSeasonMenu));
                ServiceLocatorMirovia.MessageService.DisplayErrorToastAsync(e).FireAndForgetSafeAsync();
            }
        }

        #endregion

        #region Share

        private string ShowLink()
        {
            var showInfo = ViewModel.ShowInfo;
            return "https://trakt.tv/shows/" + (showInfo?.SlugId ?? showInfo?.Id ?? ViewModel.ShowId);
        }

        private void ShareLink(string title, string link, string format)
        {
            // Any failure, a bad format string or a failed chooser start included, is recorded and
            // shown as an error toast instead of being thrown.
            try
            {
                ServiceLocatorMirovia.AnalyticsService.SendAction("action", "OnShareShowClicked");

                var sendIntent = new Intent();
                sendIntent.SetAction(Intent.ActionSend);
                sendIntent.SetType("text/plain");
                // The format receives the title as argument 0 and the link as argument 1; the
                // discovered-with line follows on a new line.
                var shareBodyText = string.Format(format, title, link) + Environment.NewLine + Translations.ShowDetails_Code_Share_DiscoveredWith;
                sendIntent.PutExtra(Intent.ExtraText, shareBodyText);
                sendIntent.PutExtra(Intent.ExtraSubject, "TV Show & Movie Tracker");
                // The chooser's title reuses the body text.
                StartActivity(Intent.CreateChooser(sendIntent, shareBodyText));
            }
            catch (Exception e)
            {
                ErrorManagementService.RecordExceptionForAnalytic(e, nameof(ShowDetailsView), nameof(ShareLink));
                ServiceLocatorMirovia.MessageService.DisplayErrorToastAsync(e).FireAndForgetSafeAsync();
            }
        }

        #endregion

        /// <summary>
        /// The show tabs, telling the page which tab has come on screen so that it loads that
        /// tab's content.
        /// </summary>
        private class ShowDetailsViewPageAdapter : ShowDetailsPageAdapter
        {
            private readonly Action<int> _onPageDisplayed;
            /// <summary>
            /// Starts at -1, which no tab uses, so the first SetPrimaryItem always reports its
            /// position.
            /// </summary>
            private int _displayedPosition = -1;

            public ShowDetailsViewPageAdapter(FragmentManager fm, Action<int> onPageDisplayed) : base(fm)
            {
                _onPageDisplayed = onPageDisplayed;
            }

            /// <summary>
            /// The pager can call this repeatedly for the same tab; only a change of position is
            /// reported, for example 0, 0, 3, 3 reports 0 and then 3.
            /// </summary>
            public override void SetPrimaryItem(ViewGroup container, int position, Java.Lang.Object @object)
            {
                // The base call runs first, so the fragment is primary before the page is told to
                // load its content.
                base.SetPrimaryItem(container, position, @object);

                if (position != _displayedPosition)
                {
                    _displayedPosition = position;
                    _onPageDisplayed?.Invoke(position);
                }
            }
        }
    }
}
