// Stand-in for the Material Components (Google.Android.Material) and FlexboxLayout (Com.Google.Android.Flexbox) bindings: plain containers; the bottom navigation holds the menu named by app:menu.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Google.Android.Material.Navigation
{
    [Register("com/google/android/material/navigation/NavigationBarView", DoNotGenerateAcw = true)]
    public abstract partial class NavigationBarView : FrameLayout
    {
        readonly StandInMenu _menu;

        /// <summary>
        /// Only the menu is kept here. Unlike the Material view, this stub builds no item view for
        /// each entry and has no selection listener.
        /// </summary>
        protected NavigationBarView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            _menu = new StandInMenu(this);
            int menu = (attrs as LayoutAttributes)?.GetResourceId("app:menu") ?? 0;
            if (menu != 0)
            {
                MenuXml.Inflate(menu, _menu);
            }
        }

        public virtual IMenu Menu => _menu;
    }
}

namespace Google.Android.Material.BottomNavigation
{
    [Register("com/google/android/material/bottomnavigation/BottomNavigationView", DoNotGenerateAcw = true)]
    public partial class BottomNavigationView : Google.Android.Material.Navigation.NavigationBarView
    {
        public BottomNavigationView(Context context)
            : base(context, null)
        {
        }

        public BottomNavigationView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }
    }
}

namespace Google.Android.Material.FloatingActionButton
{
    [Register("com/google/android/material/floatingactionbutton/FloatingActionButton", DoNotGenerateAcw = true)]
    public partial class FloatingActionButton : ImageButton
    {
        public FloatingActionButton(Context context)
            : base(context)
        {
        }

        public FloatingActionButton(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }
    }
}

namespace Com.Google.Android.Flexbox
{
    [Register("com/google/android/flexbox/FlexboxLayout", DoNotGenerateAcw = true)]
    public partial class FlexboxLayout : ViewGroup
    {
        public FlexboxLayout(Context context)
            : base(context)
        {
        }

        public FlexboxLayout(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        internal override ViewGroup.LayoutParams StandInGenerateLayoutParams(LayoutAttributes attrs)
        {
            return new LayoutParams(attrs);
        }

        internal override ViewGroup.LayoutParams GenerateDefaultLayoutParams()
        {
            return new LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
        }

        public new partial class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height)
                : base(width, height)
            {
            }

            internal LayoutParams(LayoutAttributes attrs)
                : base(attrs)
            {
            }

            public virtual int MarginLeft => LeftMargin;

            public virtual int MarginRight => RightMargin;
        }
    }
}
