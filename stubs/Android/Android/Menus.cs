// Stand-in for Mono.Android's menus (Android.Views.IMenu, IMenuItem, MenuInflater and Android.Widget.PopupMenu): menus keep their items; the device taps one with IMenu.PerformIdentifierAction.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Java.Lang;

namespace Android.Views
{
    public enum MenuPerformFlags
    {
        /// <summary>
        /// Only None exists here, and PerformIdentifierAction ignores its flags argument, whereas
        /// Android's Menu also defines flags that decide whether the menu closes after the action.
        /// </summary>
        None = 0,
    }

    public partial interface IMenu : IJavaObject
    {
        IMenuItem FindItem(int id);

        IMenuItem GetItem(int index);

        int Size();

        /// <summary>Taps the item: its own click listener first, then the menu's owner (activity, popup, toolbar).</summary>
        bool PerformIdentifierAction(int id, MenuPerformFlags flags);
    }

    public partial interface IMenuItem : IJavaObject
    {
        int ItemId { get; }

        bool IsVisible { get; }

        ICharSequence TitleFormatted { get; }

        IMenuItem SetVisible(bool visible);

        IMenuItem SetTitle(ICharSequence title);

        IMenuItem SetOnMenuItemClickListener(IMenuItemOnMenuItemClickListener menuItemClickListener);
    }

    public partial interface IMenuItemOnMenuItemClickListener : IJavaObject
    {
        bool OnMenuItemClick(IMenuItem item);
    }

    public static partial class IMenuItemExtensions
    {
        public static IMenuItem SetTitle(this IMenuItem self, string title)
        {
            return self.SetTitle(title == null ? null : new Java.Lang.String(title));
        }
    }

    public partial class MenuInflater : Java.Lang.Object
    {
        public MenuInflater(Context context)
        {
        }

        public virtual void Inflate(int menuRes, IMenu menu)
        {
            // Only this stub's own menus can be filled: any other IMenu fails the cast with
            // InvalidCastException, while Android's MenuInflater inflates into any Menu.
            MenuXml.Inflate(menuRes, (StandInMenu)menu);
        }
    }

    /// <summary>The stand-in's menu: items in order; a tapped item goes to ItemSelected when its own listener does not take it.</summary>
    internal sealed partial class StandInMenu : Java.Lang.Object, IMenu
    {
        readonly List<StandInMenuItem> _items = new List<StandInMenuItem>();

        public StandInMenu(object owner)
        {
            Owner = owner;
        }

        public object Owner { get; }

        public Func<IMenuItem, bool> ItemSelected { get; set; }

        public IReadOnlyList<StandInMenuItem> Items => _items;

        public StandInMenuItem StandInAdd(int id, string title)
        {
            var item = new StandInMenuItem(this, id, title);
            _items.Add(item);
            return item;
        }

        public IMenuItem FindItem(int id)
        {
            foreach (var item in _items)
            {
                if (item.ItemId == id)
                {
                    return item;
                }
                var inner = item.StandInSubMenu.FindItem(id);
                if (inner != null)
                {
                    return inner;
                }
            }
            return null;
        }

        public IMenuItem GetItem(int index) => _items[index];

        public int Size() => _items.Count;

        public bool PerformIdentifierAction(int id, MenuPerformFlags flags)
        {
            var item = (StandInMenuItem)FindItem(id);
            if (item == null || !item.IsVisible || !item.StandInEnabled)
            {
                return false;
            }
            if (item.StandInClickListener?.OnMenuItemClick(item) == true)
            {
                return true;
            }
            var menu = item.StandInMenu;
            while (menu.ItemSelected == null && menu.Owner is StandInMenuItem parent)
            {
                menu = parent.StandInMenu;
            }
            return menu.ItemSelected?.Invoke(item) ?? false;
        }

        public override string ToString() => string.Join(", ", _items.Where(i => i.IsVisible).Select(i => i.ToString()));
    }

    internal sealed partial class StandInMenuItem : Java.Lang.Object, IMenuItem
    {
        StandInMenu _subMenu;

        public StandInMenuItem(StandInMenu menu, int id, string title)
        {
            StandInMenu = menu;
            ItemId = id;
            TitleFormatted = title == null ? null : new Java.Lang.String(title);
        }

        public StandInMenu StandInMenu { get; }

        public StandInMenu StandInSubMenu => _subMenu ??= new StandInMenu(this);

        public IMenuItemOnMenuItemClickListener StandInClickListener { get; private set; }

        public bool StandInEnabled { get; private set; } = true;

        public int ItemId { get; }

        public bool IsVisible { get; private set; } = true;

        public ICharSequence TitleFormatted { get; private set; }

        public IMenuItem SetVisible(bool visible)
        {
            IsVisible = visible;
            return this;
        }

        public IMenuItem SetEnabled(bool enabled)
        {
            StandInEnabled = enabled;
            return this;
        }

        public IMenuItem SetTitle(ICharSequence title)
        {
            TitleFormatted = title;
            return this;
        }

        public IMenuItem SetOnMenuItemClickListener(IMenuItemOnMenuItemClickListener menuItemClickListener)
        {
            StandInClickListener = menuItemClickListener;
            return this;
        }

        public override string ToString() => (Android.Content.Res.ResourceRegistry.GetName(ItemId) ?? ItemId.ToString()) + " \"" + TitleFormatted + "\"";
    }
}

namespace Android.Widget
{
    /// <summary>
    /// Show puts the popup in StandInScreen.OpenPopups and StandInLog ("popup-menu"); the device
    /// taps an item with Menu.PerformIdentifierAction, which raises MenuItemClick and closes the popup.
    /// </summary>
    public partial class PopupMenu : Java.Lang.Object
    {
        readonly StandInMenu _menu;
        bool _showing;

        /// <summary>
        /// The context and anchor are ignored, so the popup has no position, whereas Android's
        /// PopupMenu shows it next to the anchor view.
        /// </summary>
        public PopupMenu(Context context, View anchor)
        {
            _menu = new StandInMenu(this);
            _menu.ItemSelected = OnItemSelected;
        }

        public event EventHandler<MenuItemClickEventArgs> MenuItemClick;

        public event EventHandler<DismissEventArgs> DismissEvent;

        public virtual IMenu Menu => _menu;

        public virtual void Inflate(int menuRes)
        {
            MenuXml.Inflate(menuRes, _menu);
        }

        public virtual void Show()
        {
            _showing = true;
            StandInScreen.AddPopup(this);
            StandInLog.Add("popup-menu", _menu.ToString(), this);
        }

        public virtual void Dismiss()
        {
            if (!_showing)
            {
                return;
            }
            _showing = false;
            StandInScreen.RemovePopup(this);
            DismissEvent?.Invoke(this, new DismissEventArgs(this));
        }

        bool OnItemSelected(IMenuItem item)
        {
            var args = new MenuItemClickEventArgs(true, item);
            MenuItemClick?.Invoke(this, args);
            Dismiss();
            return args.Handled;
        }

        public partial class MenuItemClickEventArgs : EventArgs
        {
            public MenuItemClickEventArgs(bool handled, IMenuItem item)
            {
                Handled = handled;
                Item = item;
            }

            public bool Handled { get; set; }

            public IMenuItem Item { get; }
        }

        public partial class DismissEventArgs : EventArgs
        {
            public DismissEventArgs(PopupMenu menu)
            {
                Menu = menu;
            }

            public PopupMenu Menu { get; }
        }
    }
}
