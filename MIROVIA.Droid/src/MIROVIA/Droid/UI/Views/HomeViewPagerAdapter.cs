/*
 * Supplies the home screen pager's pages in a fixed order: shows, movies, calendar, popular, stats
 * and history. Movies, calendar, popular and history appear only when their LocalSettingsService
 * flag is on. Count, GetItem, GetPageTitleFormatted and GetPageToSelectAtStartPosition each work
 * from those settings, so positions, titles and the startup index agree only while all four keep
 * the same order and conditions. The count is cached in _max on first read and changes only when
 * ComputeMax is called again.
 */
using System;
using System.Collections.Generic;
using Android.OS;
using AndroidX.Fragment.App;
using AndroidX.ViewPager.Widget;
using MIROVIA.Core.Common;
using MIROVIA.Core.ViewModels.Home;
using MIROVIA.Droid.UI.Views.Home;
using MIROVIA.Droid.UI.Views.Home.History;
using MIROVIA.Droid.UI.Views.Home.Incoming;
using MIROVIA.Droid.UI.Views.Home.Stats;
using MIROVIA.i18n;
using MIROVIA.Views.Settings;
using Object = Java.Lang.Object;

namespace MIROVIA.Droid.UI.Views
{
    public class HomeViewPagerAdapter : FragmentStatePagerAdapter
    {
        private int? _max;

        public HomeViewModel ViewModelToSet { get; set; }

        /// <summary>
        /// Constructor used by the Xamarin runtime when it wraps an existing Java instance.
        /// </summary>
        public HomeViewPagerAdapter(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(
            javaReference, transfer)
        {
        }

        public HomeViewPagerAdapter(FragmentManager fm) : base(fm)
        {
        }

        /// <summary>
        /// Overridden with an empty body, so saved fragment state is not restored and pages are
        /// rebuilt fresh.
        /// </summary>
        public override void RestoreState(IParcelable state, Java.Lang.ClassLoader loader)
        {
        }

        internal void ComputeMax()
        {
            // Six possible pages, minus one for each optional page that is hidden. For example,
            // with calendar and history off the count is 4.
            _max = 6;

            if (!LocalSettingsService.Instance.IsCalendarDisplayed)

                _max = _max - 1;

            if (!LocalSettingsService.Instance.IsPopularShowsDisplayed)
                _max = _max - 1;
            if (!LocalSettingsService.Instance.IsMoviesDisplayedOnHomeScreen)
                _max = _max - 1;

            if (!LocalSettingsService.Instance.IsUserHistoryDisplayed)
                _max = _max - 1;
        }

        public override int Count
        {
            get
            {
                if (!_max.HasValue)
                    ComputeMax();

                return _max ?? 0;
            }
        }

        public override Fragment GetItem(int position)
        {
            var pages = new List<Func<Fragment>>
            {
                () => new HomeView_ShowsFragment(),
            };

            if (LocalSettingsService.Instance.IsMoviesDisplayedOnHomeScreen)
                pages.Add(() => new HomeView_MoviesFragment());

            if (LocalSettingsService.Instance.IsCalendarDisplayed)
                pages.Add(() => new HomeView_IncomingEpFragment());

            if (LocalSettingsService.Instance.IsPopularShowsDisplayed)
                pages.Add(() => new HomeView_Popular());

            pages.Add(() => new HomeView_UserStats());

            if (LocalSettingsService.Instance.IsUserHistoryDisplayed)
                pages.Add(() => new HomeView_UserHistoryFragment());

            // A position past the end of the list yields null.
            if (pages.Count > position)
                return pages[position]();

            return null;
        }

        /// <summary>
        /// PositionNone makes the pager recreate every page on a data set change, so toggled
        /// settings take effect.
        /// </summary>
        public override int GetItemPosition(Object @object)
        {
            return PositionNone;
        }

        public override Java.Lang.ICharSequence GetPageTitleFormatted(int position)
        {
            var pageTitles = new List<Func<string>>
            {
                () => ViewModelToSet.MyShowPanelTitle,
            };

            if (LocalSettingsService.Instance.IsMoviesDisplayedOnHomeScreen)
                pageTitles.Add(() => Translations.Global_Movies);

            if (LocalSettingsService.Instance.IsCalendarDisplayed)
                pageTitles.Add(() => Translations.Global_TabSection_Calendar);

            if (LocalSettingsService.Instance.IsPopularShowsDisplayed)
                pageTitles.Add(() => Translations.Home_Suggestions_PanelTitle_Header);

            pageTitles.Add(() => Translations.Home_UserStats_PanelTitle_Header);

            if (LocalSettingsService.Instance.IsUserHistoryDisplayed)
                pageTitles.Add(() => Translations.Home_UserHistory_PanelTitle_Header);

            // Positions past the title list get an empty title.
            if (position >= pageTitles.Count)
                return new Java.Lang.String(string.Empty);

            // Titles are upper-cased; a null title becomes empty.
            return new Java.Lang.String(pageTitles[position]()?.ToUpperInvariant() ?? string.Empty);
        }

        internal int GetPageToSelectAtStartPosition()
        {
            // Shows is always position 0, so no list is needed.
            if (LocalSettingsService.Instance.Display_StartupPage == StartupPage.Shows)
                return 0;

            var pages = new List<Type>
            {
                typeof(HomeView_ShowsFragment),
            };

            if (LocalSettingsService.Instance.IsMoviesDisplayedOnHomeScreen)
                pages.Add(typeof(HomeView_MoviesFragment));

            if (LocalSettingsService.Instance.IsCalendarDisplayed)
                pages.Add(typeof(HomeView_IncomingEpFragment));

            if (LocalSettingsService.Instance.IsPopularShowsDisplayed)
                pages.Add(typeof(HomeView_Popular));

            pages.Add(typeof(HomeView_UserStats));

            if (LocalSettingsService.Instance.IsUserHistoryDisplayed)
                pages.Add(typeof(HomeView_UserHistoryFragment));

            switch (LocalSettingsService.Instance.Display_StartupPage)
            {
                case StartupPage.Calendar:
                    // IndexOf returns -1 when the chosen page is hidden by its setting.
                    return pages.IndexOf(typeof(HomeView_IncomingEpFragment));

                case StartupPage.Discover:
                    return pages.IndexOf(typeof(HomeView_Popular));

                case StartupPage.History:
                    return pages.IndexOf(typeof(HomeView_UserHistoryFragment));

                case StartupPage.Stats:
                    return pages.IndexOf(typeof(HomeView_UserStats));

                default:
                    // Any other startup page opens movies when the movie-world option is set,
                    // giving -1 if movies are hidden; otherwise it opens the first page.
                    if (LocalSettingsService.Instance.Display_OpenMovieWorldOnStartup)
                        return pages.IndexOf(typeof(HomeView_MoviesFragment));
                    else
                        return 0;
            }
        }
    }
}
