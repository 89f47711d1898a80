using System;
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
using Java.Lang;
using MIROVIA.Core.Common;
using MIROVIA.Core.ViewModels.MoviesLists;
using MIROVIA.Domain.Enums;
using MIROVIA.Droid.UI.Infra;
using MIROVIA.Droid.UI.Services;
using MIROVIA.Droid.UI.Views.MoviesLists;
using MIROVIA.Droid.UI.Views.Search;
using MIROVIA.Helpers.IOC;
using MIROVIA.i18n;
using Exception = System.Exception;

namespace MIROVIA.Droid.UI.Views
{
    /// <summary>
    /// The user's movies: a discover tab, then one tab per list (watchlist, collected, watched, to
    /// rate), each a MoviesLists_ListFragment over the lists of the shared view model, and a search
    /// panel for movies.
    /// </summary>
    [Activity(Label = "MIROVIA", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class MoviesListsView : AppCompatActivity
    {
        #region Fields

        private ViewPager _viewPager;
        private MoviesListsPageAdapter _pageAdapter;
        private IMenu _topMenu;

        public MoviesListsViewModel ViewModel { get; set; }

        public SearchShowView SearchView { get; set; }

        #endregion

        #region Base Methods

        protected override void AttachBaseContext(Context @base)
        {
            base.AttachBaseContext(AndroidLanguageSetterService.WrapContext(@base));
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // The theme is set before base.OnCreate and inflation so that the inflated views pick
            // it up.
            ThemeHelper.PrepareScreen(this, nameof(MoviesListsView));

            base.OnCreate(savedInstanceState);
            RequestWindowFeature(WindowFeatures.NoTitle);

            // The view model exists before the layout is set: the pages read it as soon as the
            // pager creates them.
            ViewModel = new MoviesListsViewModel();
            ViewModel.PropertyChanged -= OnViewModelPropertyChanged;
            ViewModel.PropertyChanged += OnViewModelPropertyChanged;

            SetContentView(Resource.Layout.MoviesListsView);

            SearchView = FindViewById<SearchShowView>(Resource.Id.MoviesListsView_SearchView);

            InitToolBar();
            InitViewPager();

            ViewModel.InitAsync().FireAndForgetSafeAsync();
        }

        protected override void OnResume()
        {
            RotationHelper.SetRotationPreferences(this);
            base.OnResume();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            ViewModel.PropertyChanged -= OnViewModelPropertyChanged;
            // Exit detaches the view model from the services that would otherwise keep it alive.
            ViewModel.Exit();
        }

        /// <summary>
        /// The back key closes the search panel first, then the screen.
        /// </summary>
        public override void OnBackPressed()
        {
            if (SearchView != null && SearchView.IsOpen)
            {
                SearchView.Close();
                return;
            }

            base.OnBackPressed();
        }

        #endregion

        #region Methods

        private void OnViewModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(MoviesListsViewModel.PageTitle) && SupportActionBar != null)
            {
                ServiceLocatorMirovia.MainThreadDispatcher.RequestMainThreadAction(() => SupportActionBar.Title = ViewModel.PageTitle);
            }
        }

        private void InitViewPager()
        {
            _viewPager = FindViewById<ViewPager>(Resource.Id.MoviesListsView_ViewPager);
            _pageAdapter = new MoviesListsPageAdapter(SupportFragmentManager);
            _viewPager.Adapter = _pageAdapter;

            // The movie start page setting picks the first tab; any other page opens discover.
            _viewPager.CurrentItem = MoviesListsPageAdapter.PositionOf(LocalSettingsService.Instance.Display_MovieStartupPage);
        }

        private void InitToolBar()
        {
            ThemeHelper.PrepareToolbar(this, Resource.Id.MoviesListsView_Toolbar);
            SupportActionBar.Title = ViewModel.PageTitle;
        }

        #endregion

        #region ActionBar

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.MoviesListsView_MenuItems, menu);
            _topMenu = menu;

            _topMenu.FindItem(Resource.Id.MoviesListsView_MenuItems_Search)?.SetTitle(Translations.Search_PlaceHolder_Content);
            _topMenu.FindItem(Resource.Id.actionSort)?.SetTitle(Translations.MoviesLists_SortChoice_Title);
            ManageMenu();

            return base.OnCreateOptionsMenu(menu);
        }

        /// <summary>
        /// Only the action that switches to the other display mode is shown.
        /// </summary>
        private void ManageMenu()
        {
            if (_topMenu == null)
            {
                return;
            }

            var displayedInList = LocalSettingsService.Instance.UI_MoviesListsDisplayedInList;
            _topMenu.FindItem(Resource.Id.actionListContentList)?.SetVisible(displayedInList);
            _topMenu.FindItem(Resource.Id.actionListContentLettric)?.SetVisible(!displayedInList);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.MoviesListsView_MenuItems_Search:
                    ServiceLocatorMirovia.AnalyticsService.SendAction("action", "open movie search");
                    SearchView?.Open(MediaItemType.Movie);
                    break;
                case Resource.Id.actionSort:
                    // The sort is chosen for the list of the tab on screen.
                    ViewModel.ChangeSortAsync(MoviesListsPageAdapter.StartupPageOf(_viewPager.CurrentItem)).FireAndForgetSafeAsync();
                    break;
                case Resource.Id.actionListContentList:
                    // The list action is the one shown in list mode, so it switches to the grid;
                    // the other action does the reverse.
                    LocalSettingsService.Instance.UI_MoviesListsDisplayedInList = false;
                    ManageMenu();
                    // Each page rebuilds its layout on the change of its list.
                    ViewModel.SimulateMoviesChange();
                    break;
                case Resource.Id.actionListContentLettric:
                    LocalSettingsService.Instance.UI_MoviesListsDisplayedInList = true;
                    ManageMenu();
                    ViewModel.SimulateMoviesChange();
                    break;
                // Any other item, the up button included, closes the screen.
                default:
                    Finish();
                    break;
            }

            return base.OnOptionsItemSelected(item);
        }

        #endregion

        /// <summary>
        /// The discover tab and the four list tabs; each page is created once per adapter.
        /// </summary>
        private class MoviesListsPageAdapter : FragmentPagerAdapter
        {
            private readonly Fragment[] _fragments =
            {
                new MoviesLists_DiscoverFragment(),
                new MoviesLists_ListFragment { MediaItemStatus = MediaItemStatus.Watchlist },
                new MoviesLists_ListFragment { MediaItemStatus = MediaItemStatus.Collected },
                new MoviesLists_ListFragment { MediaItemStatus = MediaItemStatus.Watched },
                // The movies to rate have no status of their own: None marks their page.
                new MoviesLists_ListFragment { MediaItemStatus = MediaItemStatus.None, IsItemsToRate = true },
            };

            public MoviesListsPageAdapter(FragmentManager fm) : base(fm)
            {
            }

            public override int Count => _fragments.Length;

            public override Fragment GetItem(int position)
            {
                return _fragments[position];
            }

            public override ICharSequence GetPageTitleFormatted(int position)
            {
                switch (position)
                {
                    case 1:
                        return new Java.Lang.String(Translations.MoviesLists_PanelHeader_Watchlist);
                    case 2:
                        return new Java.Lang.String(Translations.MoviesLists_PanelHeader_Collected);
                    case 3:
                        return new Java.Lang.String(Translations.MoviesLists_PanelHeader_Watched);
                    case 4:
                        return new Java.Lang.String(Translations.MoviesLists_PanelHeader_MoviesToRate);
                    default:
                        return new Java.Lang.String(Translations.Global_TabSection_Discover);
                }
            }

            internal static int PositionOf(MovieStartupPage startupPage)
            {
                switch (startupPage)
                {
                    case MovieStartupPage.Watchlist:
                        return 1;
                    case MovieStartupPage.Collected:
                        return 2;
                    case MovieStartupPage.Watched:
                        return 3;
                    case MovieStartupPage.ToRate:
                        return 4;
                    default:
                        return 0;
                }
            }

            internal static MovieStartupPage StartupPageOf(int position)
            {
                switch (position)
                {
                    case 1:
                        return MovieStartupPage.Watchlist;
                    case 2:
                        return MovieStartupPage.Collected;
                    case 3:
                        return MovieStartupPage.Watched;
                    case 4:
                        return MovieStartupPage.ToRate;
                    default:
                        return MovieStartupPage.Discover;
                }
            }
        }
    }
}
