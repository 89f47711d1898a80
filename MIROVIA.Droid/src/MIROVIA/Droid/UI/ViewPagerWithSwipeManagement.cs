/*
 * A ViewPager whose user paging can be switched off with DisableSwipe. While it is true, touch
 * events are neither intercepted nor handled, key paging is refused and the pager reports that it
 * cannot scroll horizontally. Page changes made through methods not overridden here still work.
 */
using System;

using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using AndroidX.ViewPager.Widget;

namespace MIROVIA.Droid.UI
{
    public class ViewPagerWithSwipeManagement : ViewPager
    {
        public bool DisableSwipe { get;set;}

        public ViewPagerWithSwipeManagement(Context context) : base(context)
        {
        }

        public ViewPagerWithSwipeManagement(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected ViewPagerWithSwipeManagement(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }


        /// <summary>
        /// Returning false leaves the touch unconsumed, so it goes back to the parent.
        /// </summary>
        public override bool OnTouchEvent(MotionEvent e)
        {
            if (DisableSwipe)
                return false;

            return base.OnTouchEvent(e);
        }

        public override bool ExecuteKeyEvent(KeyEvent @event)
        {
            if (DisableSwipe)
                return false;

            return base.ExecuteKeyEvent(@event);
        }

        /// <summary>
        /// Reporting no horizontal scroll lets enclosing scrollable views take horizontal gestures.
        /// </summary>
        public override bool CanScrollHorizontally(int direction)
        {
            if (DisableSwipe)
                return false;

            return base.CanScrollHorizontally(direction);
        }

        /// <summary>
        /// Not intercepting lets child views keep receiving touches while swiping is off.
        /// </summary>
        public override bool OnInterceptTouchEvent(MotionEvent ev)
        {
            if (DisableSwipe)
                return false;

            return base.OnInterceptTouchEvent(ev);
        }
    }
}
