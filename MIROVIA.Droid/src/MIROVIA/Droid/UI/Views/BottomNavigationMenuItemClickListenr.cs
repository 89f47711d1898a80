/*
 * Maps a tap on a bottom navigation menu item to the view pager page at the same index, so the
 * menu order must match the page order. A static flag can block all taps. Tapping the item whose
 * page is already shown also asks that page to react to being reselected.
 */
using System;
using Android.Views;
using Google.Android.Material.Navigation;
using Java.Lang;
using MIROVIA.Droid.UI.Views.Home;

namespace MIROVIA.Droid.UI.Views
{
    class BottomNavigationMenuItemClickListenr  : Java.Lang.Object, IMenuItemOnMenuItemClickListener
    {
        private readonly Google.Android.Material.BottomNavigation.BottomNavigationView _bottomNavigationView;
        private readonly ViewPagerWithSwipeManagement _viewPager;

        /// <summary>
        /// Static, so one value covers every instance. While true, each tap is reported as handled
        /// and the page does not change.
        /// </summary>
        internal static bool IsDisabled { get; set; }

        public BottomNavigationMenuItemClickListenr(Google.Android.Material.BottomNavigation.BottomNavigationView bottomNavigationView, ViewPagerWithSwipeManagement viewPager)
        {
            _bottomNavigationView = bottomNavigationView;
            _viewPager = viewPager;
        }

        public bool OnMenuItemClick(IMenuItem item)
        {
            if(IsDisabled){
                return true;   
            }
            for(var i = 0 ; i < _bottomNavigationView.Menu.Size() ; i++)
            {
                if(_bottomNavigationView.Menu.GetItem(i) == item)
                {
                    // Read before SetCurrentItem, because afterwards the pager always reports i
                    // and a reselect could not be detected.
                    var currentItem = _viewPager.CurrentItem == i;
                    _viewPager.SetCurrentItem(i, true);
                    if (currentItem)
                    {
                        ((_viewPager.Adapter as HomeViewPagerAdapter)?.GetItem(i) as IReselected)?.Reselect();
                    }
                    return true;
                }
            }
            // Reports the tap as handled even when no menu item matched.
            return true;
        }
    }
}
