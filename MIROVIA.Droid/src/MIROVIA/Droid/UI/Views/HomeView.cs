using System;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using AndroidX.AppCompat.App;
using com.lorvavex.mirovia.Helpers;
using Google.Android.Material.BottomNavigation;
using MIROVIA.Common;
using MIROVIA.Core.Common;
using MIROVIA.Core.DataManagement;
using MIROVIA.Core.Infra;
using MIROVIA.Core.ViewModels.Home;
using MIROVIA.DataAccess.InfoOnHomeLocal;
using MIROVIA.DataAccess.Infra;
using MIROVIA.DataAccess.Login;
using MIROVIA.Domain.Enums;
using MIROVIA.Droid.UI.Infra;
using MIROVIA.Droid.UI.Services;
using MIROVIA.Droid.UI.Views.Search;
using MIROVIA.Droid.UI.WidgetProviders;
using MIROVIA.Helpers.IOC;
using MIROVIA.i18n;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace MIROVIA.Droid.UI.Views
{
    /// <summary>
    /// The main screen: the home tabs in a pager driven by the bottom navigation, the search panel
    /// over them, and the menu to the other pages. The home view model is shared by all the tabs.
    /// </summary>
    [Activity(Label = "MIROVIA", ScreenOrientation = ScreenOrientation.Unspecified)]
    public class HomeView : AppCompatActivity
    {
        /// <summary>
        /// The view model of the home shown last; the tabs and the history page read it.
        /// </summary>
        public static HomeViewModel ViewModel { get; set; }

        /// <summary>
        /// The search panel; the tabs open it from their empty placeholders.
        /// </summary>
        public SearchShowView SearchView { get; set; }

        private HomeViewModel _viewModel;
        private Toolbar _toolbar;
        private ViewPagerWithSwipeManagement _viewPager;
        private HomeViewPagerAdapter _pagerAdapter;
        private BottomNavigationView _bottomNavigationView;
        private AdControl _adControl;

        protected override void AttachBaseContext(Context @base)
        {
            // Needed to change language at runtime
            base.AttachBaseContext(AndroidLanguageSetterService.WrapContext(@base));
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // The theme is set before base.OnCreate so that the inflated views use it.
            ThemeHelper.PrepareScreen(this, nameof(HomeView));

            base.OnCreate(savedInstanceState);

            RequestWindowFeature(WindowFeatures.NoTitle);
            SetContentView(Resource.Layout.home_view);

            // Created before the pager, whose tabs read it when they build their views.
            ViewModel = _viewModel = new HomeViewModel();
            _viewModel.PropertyChanged += ViewModel_PropertyChanged;

            InitToolBar();

            SearchView = FindViewById<SearchShowView>(Resource.Id.home_searchShowView);

            _viewPager = FindViewById<ViewPagerWithSwipeManagement>(Resource.Id.home_viewPager);
            _pagerAdapter = new HomeViewPagerAdapter(SupportFragmentManager) { ViewModelToSet = _viewModel };
            _viewPager.Adapter = _pagerAdapter;

            InitBottomNavigation();

            // A start tab turned off in the settings gives -1: the first tab stays.
            var startPage = _pagerAdapter.GetPageToSelectAtStartPosition();
            if (startPage > 0)
                _viewPager.SetCurrentItem(startPage, false);

            _adControl = FindViewById<AdControl>(Resource.Id.AdControl);
            _adControl?.Init();

            // Loads the user's shows; before the first sync this starts that sync.
            _viewModel.Init();
            if (LocalSettingsService.Instance.IsFirstSyncEverDone)
                SynchronisationService.StartAsync(isSilent: true).FireAndForgetSafeAsync();

            HandleOpeningIntentAsync().FireAndForgetSafeAsync();

            // The purchases and their prices as the store has them now; until then the flags
            // stored before are read.
            ServiceLocatorMirovia.InAppPurchaseManager.EnsureInitAsync().FireAndForgetSafeAsync();

            // After an update, what's new in this version; then the rate-the-app prompt when it is
            // due, and its reminder notification.
            ServiceLocatorMirovia.MessageService.DisplayNewVersionScreenIfNecessaryAsync().FireAndForgetSafeAsync();
            try
            {
                ServiceLocatorMirovia.Resolve<IRateMeManagementService>()?.ManageRateMe();
            }
            catch (Exception e)
            {
                ErrorManagementService.RecordExceptionForAnalytic(e, nameof(HomeView), nameof(IRateMeManagementService.ManageRateMe));
            }
        }

        protected override void OnResume()
        {
            RotationHelper.SetRotationPreferences(this);
            base.OnResume();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // This page's own view model: a newer home may have replaced the shared one.
            _viewModel.PropertyChanged -= ViewModel_PropertyChanged;
        }

        /// <summary>
        /// The back key closes the search panel or an open popup before it leaves the app.
        /// </summary>
        public override void OnBackPressed()
        {
            if (SearchView?.IsOpen == true)
            {
                SearchView.Close();
                return;
            }

            if ((ServiceLocatorMirovia.MessageService as AndroidMessageService)?.HandleBackKey() == true)
                return;

            base.OnBackPressed();
        }

        private void ViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // The shows tab title carries the number of shows.
                case nameof(HomeViewModel.MyShowPanelTitle):
                    ServiceLocatorMirovia.MainThreadDispatcher.RequestMainThreadAction(UpdateTabTitles);
                    break;
            }
        }

        private void InitToolBar()
        {
            _toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(_toolbar);
            SupportActionBar.Title = Translations.Home_AppBar_Home_Label;
        }

        /// <summary>
        /// One item per home tab, in the pager's order: the items of the tabs turned off in the
        /// settings are removed, since an item's position is its page.
        /// </summary>
        private void InitBottomNavigation()
        {
            _bottomNavigationView = FindViewById<BottomNavigationView>(Resource.Id.home_bottomNavigation);
            var menu = _bottomNavigationView.Menu;
            MenuInflater.Inflate(Resource.Menu.home_bottom_navigation, menu);

            if (!LocalSettingsService.Instance.IsMoviesDisplayedOnHomeScreen)
                menu.RemoveItem(Resource.Id.home_navigation_movies);
            if (!LocalSettingsService.Instance.IsCalendarDisplayed)
                menu.RemoveItem(Resource.Id.home_navigation_calendar);
            if (!LocalSettingsService.Instance.IsPopularShowsDisplayed)
                menu.RemoveItem(Resource.Id.home_navigation_popular);
            if (!LocalSettingsService.Instance.IsUserHistoryDisplayed)
                menu.RemoveItem(Resource.Id.home_navigation_history);

            var listener = new BottomNavigationMenuItemClickListenr(_bottomNavigationView, _viewPager);
            for (var i = 0; i < menu.Size(); i++)
            {
                menu.GetItem(i).SetOnMenuItemClickListener(listener);
            }

            UpdateTabTitles();
        }

        private void UpdateTabTitles()
        {
            var menu = _bottomNavigationView?.Menu;
            if (menu == null)
                return;

            for (var i = 0; i < menu.Size() && i < _pagerAdapter.Count; i++)
            {
                menu.GetItem(i).SetTitle(_pagerAdapter.GetPageTitleFormatted(i));
            }
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.home_view_menu, menu);

            menu.FindItem(Resource.Id.home_menu_search)?.SetTitle(Translations.Home_SearchBoxLauncherText_Text);
            menu.FindItem(Resource.Id.home_menu_movies)?.SetTitle(Translations.Home_MoviesListsPageTitlePlural);
            menu.FindItem(Resource.Id.home_menu_userLists)?.SetTitle(Translations.Home_UserLists_PanelTitle_Header);
            menu.FindItem(Resource.Id.home_menu_recommendations)?.SetTitle(Translations.Home_Code_Popular_Recommandations);
            menu.FindItem(Resource.Id.home_menu_userHistory)?.SetTitle(Translations.Home_UserHistory_PanelTitle_Header);
            menu.FindItem(Resource.Id.home_menu_settings)?.SetTitle(Translations.Home_UserMenu_AppSetting_Content);
            menu.FindItem(Resource.Id.home_menu_donation)?.SetTitle(Translations.Home_UserMenu_SayThankYou_Content);
            menu.FindItem(Resource.Id.home_menu_rateTheApp)?.SetTitle(Translations.Home_Menu_RateTheApp_Text);
            menu.FindItem(Resource.Id.home_menu_contactMe)?.SetTitle(Translations.Home_Menu_ContactMe_Text);
            menu.FindItem(Resource.Id.home_menu_followOnFacebook)?.SetTitle(Translations.Home_Menu_FollowOnFacebook_Text);
            menu.FindItem(Resource.Id.home_menu_changeLog)?.SetTitle(Translations.Home_UserMenu_ChangeLog_Content);
            menu.FindItem(Resource.Id.home_menu_about)?.SetTitle(Translations.Home_UserMenu_About_Content);
            // In demo mode there is no account to sign out from: the item leaves the demo.
            menu.FindItem(Resource.Id.home_menu_signout)?.SetTitle(StandardQueryBase.IsDemoMode ? Translations.Global_ExitDemo : Translations.Home_UserMenu_Signout_Content);

            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            var navigationService = ServiceLocatorMirovia.NavigationService;
            switch (item.ItemId)
            {
                case Resource.Id.home_menu_search:
                    SearchView.Open(MediaItemType.Show);
                    return true;
                case Resource.Id.home_menu_movies:
                    navigationService.NavigateToMoviesListsPage();
                    return true;
                case Resource.Id.home_menu_userLists:
                    navigationService.NavigateToUserListsPage();
                    return true;
                case Resource.Id.home_menu_recommendations:
                    navigationService.NavigateToPersonalRecommendationsPage(MediaItemType.Show);
                    return true;
                case Resource.Id.home_menu_userHistory:
                    (navigationService as AndroidNavigationService)?.NavigateToUserHistoryPage();
                    return true;
                case Resource.Id.home_menu_settings:
                    navigationService.NavigateToSettingsPage();
                    return true;
                case Resource.Id.home_menu_donation:
                    navigationService.NavigateToDonationPage();
                    return true;
                case Resource.Id.home_menu_rateTheApp:
                    (ServiceLocatorMirovia.Resolve<IRateMeManagementService>() as AndroidRateMeManagementService)?.OpenStoreReview();
                    return true;
                case Resource.Id.home_menu_contactMe:
                    ServiceLocatorMirovia.MessageService.OpenContactMeReasonChooserAsync().FireAndForgetSafeAsync();
                    return true;
                case Resource.Id.home_menu_followOnFacebook:
                    ServiceLocatorMirovia.MessageService.OpenFacebookPage();
                    return true;
                case Resource.Id.home_menu_changeLog:
                    ServiceLocatorMirovia.MessageService.DisplayChangeLogAsync().FireAndForgetSafeAsync();
                    return true;
                case Resource.Id.home_menu_about:
                    ServiceLocatorMirovia.MessageService.DisplayAboutAsync().FireAndForgetSafeAsync();
                    return true;
                case Resource.Id.home_menu_signout:
                    SignOutAsync().FireAndForgetSafeAsync();
                    return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// After the user's confirmation, the account's token and every cached data are dropped (or
        /// the demo left) and the sign-in page is shown.
        /// </summary>
        private async Task SignOutAsync()
        {
            try
            {
                var isDemoMode = StandardQueryBase.IsDemoMode;
                if (!isDemoMode && !await ServiceLocatorMirovia.MessageService.AskQuestionAsync(Translations.Home_UserMenu_Signout_Content, Translations.Home_UserMenu_Signout_Content + " ?"))
                    return;

                ServiceLocatorMirovia.AnalyticsService.SendAction("action", isDemoMode ? "ExitDemoMode" : "SignOut");
                if (isDemoMode)
                {
                    await StandardQueryBase.ExitDemoModeAsync();
                }
                else
                {
                    LoginQuery.Disconnect();
                    await StandardQueryBase.ClearAllLocalCacheAsync();
                }

                ServiceLocatorMirovia.NavigationService.NavigateToStartupPage(false);
                Finish();
            }
            catch (Exception ex)
            {
                ErrorManagementService.RecordExceptionForAnalytic(ex, nameof(HomeView), nameof(SignOutAsync));
                await ServiceLocatorMirovia.MessageService.DisplayErrorToastAsync(ex);
            }
        }

        /// <summary>
        /// What opened the app: a trakt.tv link (kept by the splash screen), a notification (the
        /// splash screen's extras) or a widget (this page's extras) asks for a page to be shown
        /// over the home.
        /// </summary>
        private async Task HandleOpeningIntentAsync()
        {
            var openingIntent = SplashScreen._openingIntent;
            // Read once: the next home does not open the same page again.
            SplashScreen._openingIntent = null;

            foreach (var intent in new[] { openingIntent, Intent })
            {
                if (intent == null)
                    continue;

                if (OpenTraktLink(intent.Data?.ToString()))
                    return;

                if (!string.IsNullOrEmpty(intent.GetStringExtra(NextEpisodeWidgetProvider.OPEN_INTENT_SHOW_STATUS_CHANGE)))
                {
                    (ServiceLocatorMirovia.NavigationService as AndroidNavigationService)?.NavigateToShowStatusChangesPage();
                    return;
                }

                var movieId = intent.GetStringExtra(NextEpisodeWidgetProvider.OPEN_INTENT_MOVIE_ID_KEY);
                if (!string.IsNullOrEmpty(movieId))
                {
                    ServiceLocatorMirovia.NavigationService.NavigateToMoviePage(movieId, string.Empty);
                    return;
                }

                // The key carries an episode id (incoming episodes) or a show id (season news).
                var id = intent.GetStringExtra(NextEpisodeWidgetProvider.OPEN_INTENT_EPISODE_ID_KEY);
                if (!string.IsNullOrEmpty(id))
                {
                    var episode = await new GetEpisodeLocalQuery(id, LocalSettingsService.Instance.UI_SelectedDataLanguage).ExecuteAsync();
                    if (episode != null)
                        ServiceLocatorMirovia.NavigationService.NavigateToShowPage(episode.ShowId, string.Empty, episode.Id);
                    else
                        ServiceLocatorMirovia.NavigationService.NavigateToShowPage(id, string.Empty);
                    return;
                }
            }
        }

        /// <summary>
        /// https://trakt.tv/shows/SLUG... opens that show, https://trakt.tv/movies/SLUG... that
        /// movie; other links are left to the home.
        /// </summary>
        private static bool OpenTraktLink(string url)
        {
            if (string.IsNullOrEmpty(url) || !Uri.TryCreate(url, UriKind.Absolute, out var uri))
                return false;

            var segments = uri.AbsolutePath.Split('/', StringSplitOptions.RemoveEmptyEntries);
            if (segments.Length < 2)
                return false;

            switch (segments[0])
            {
                case "shows":
                    ServiceLocatorMirovia.NavigationService.NavigateToShowPage(segments[1], string.Empty);
                    return true;
                case "movies":
                    ServiceLocatorMirovia.NavigationService.NavigateToMoviePage(segments[1], string.Empty);
                    return true;
                default:
                    return false;
            }
        }
    }
}
