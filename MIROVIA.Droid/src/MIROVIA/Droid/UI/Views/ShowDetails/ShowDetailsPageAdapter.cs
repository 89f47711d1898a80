/*
 * Supplies the five tabs of the show details pager: a fixed table maps positions 0 to 4 to
 * fragment instances, and a switch maps the same positions to translated tab titles.
 */
using Android.OS;
using AndroidX.Fragment.App;
using Java.Lang;
using System.Collections.Generic;

namespace MIROVIA.Droid.UI.Views.ShowDetails
{
	public class ShowDetailsPageAdapter : FragmentPagerAdapter
	{
		/// <summary>
		/// Built once per adapter instance by either constructor, so GetItem returns the same
		/// fragment object for a position every time. A position outside 0–4 throws
		/// KeyNotFoundException. Lookups are by key, so insertion order does not matter.
		/// </summary>
		readonly Dictionary<int, Fragment> _fragments = new Dictionary<int, Fragment>
		{
			{ 4, new ShowDetails_4_CalendarFragment() },
			{ 3, new ShowDetails_3_CommentsFragment() },
			{ 2, new ShowDetails_2_NewsFragment()},
			{ 1, new ShowDetails_1_Infos() },
			{ 0, new ShowDetails_0_EpisodeListFragment()}
		};

		public ShowDetailsPageAdapter(System.IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}
		public ShowDetailsPageAdapter(FragmentManager fm) : base(fm)
		{
		}

		public override int Count => 5;

		public override Fragment GetItem(int position)
		{
			return _fragments[position];
		}

		public override ICharSequence GetPageTitleFormatted(int position)
		{
			switch (position)
			{
				case 4:
					return new Java.Lang.String(MIROVIA.i18n.Translations.ShowDetails_Calendar_PanelHeader_Header);

				case 3:
					return new Java.Lang.String(MIROVIA.i18n.Translations.ShowDetails_ShowComments_PanelHeader_Header);

				case 2:
					return new Java.Lang.String(MIROVIA.i18n.Translations.ShowDetails_ShowNews_PanelHeader_Header);

				case 1:
					return new Java.Lang.String(MIROVIA.i18n.Translations.ShowDetails_ShowInfo_PanelHeader_Header);

				case 0:
				// Any position other than 1–4 falls back to the episode list title, so a bad
				// position never makes this method fail the way it makes GetItem fail.
				default:
					return new Java.Lang.String(MIROVIA.i18n.Translations.ShowDetails_Episode_PanelTitle_Header);

			}
		}
	}
}
