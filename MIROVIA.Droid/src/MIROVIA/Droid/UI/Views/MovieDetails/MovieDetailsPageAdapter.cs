/*
 * Supplies the two pages of the movie details pager: position 0 shows the info fragment and
 * position 1 the comments fragment, each with a localized tab title. Both fragments are built once
 * with the adapter and the same instances are returned by every GetItem call.
 */
using System;
using System.Collections.Generic;

using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using AndroidX.ViewPager.Widget;
using Google.Android.Material.Tabs;
using Java.Lang;

using MIROVIA.i18n;

namespace MIROVIA.Droid.UI.Views.MovieDetails
{
    public class MovieDetailsPageAdapter: AndroidX.Fragment.App.FragmentPagerAdapter
    {
        /// <summary>
        /// Count (2) must match these keys; a position other than 0 or 1 makes the dictionary
        /// indexer throw KeyNotFoundException.
        /// </summary>
        readonly Dictionary<int, Fragment> _fragments = new Dictionary<int, Fragment>
        {
            {  0, new MovieDetails_1_Infos() },
            { 1, new MovieDetails_CommentsFragment() }
        };

        public MovieDetailsPageAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public MovieDetailsPageAdapter(FragmentManager fm) : base(fm)
        {
        }

        public override int Count => 2;

        public override Fragment GetItem(int position)
        {
            return _fragments[position];
        }

        public override ICharSequence GetPageTitleFormatted(int position)
        {
            switch (position)
            {
                case 0:
                    return new Java.Lang.String(Translations.MovieDetails_Info_PanelHeader_Header);
                // Every position other than 0 gets the comments title.
                default:
                    return new Java.Lang.String(Translations.MovieDetails_Comments_PanelTitle_Header);
            }
        }
    }
}
