// Stand-in for AndroidX AppCompat, Activity, Core, CardView, SwipeRefreshLayout and Transitions: plain activities, widgets and an AlertDialog whose buttons the device can tap.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace AndroidX.Core.App
{
    [Register("androidx/core/app/ComponentActivity", DoNotGenerateAcw = true)]
    public partial class ComponentActivity : Android.App.Activity
    {
        public ComponentActivity()
        {
        }
    }

    public partial class NotificationCompat : Java.Lang.Object
    {
        NotificationCompat()
        {
        }

        public partial class Builder : Java.Lang.Object
        {
            readonly string _channelId;
            string _title;
            string _text;
            PendingIntent _contentIntent;

            public Builder(Context context)
            {
            }

            public Builder(Context context, string channelId)
            {
                _channelId = channelId;
            }

            public Builder SetContentTitle(string title)
            {
                _title = title;
                return this;
            }

            public Builder SetContentText(string text)
            {
                _text = text;
                return this;
            }

            /// <summary>
            /// The icon id is ignored, so the built notification carries no small icon, unlike
            /// AndroidX, which sets it on the notification.
            /// </summary>
            public virtual Builder SetSmallIcon(int icon)
            {
                return this;
            }

            public virtual Builder SetContentIntent(PendingIntent intent)
            {
                _contentIntent = intent;
                return this;
            }

            public virtual Notification Build()
            {
                return new Notification(_channelId, _title, _text, _contentIntent);
            }
        }
    }
}

namespace AndroidX.Activity
{
    [Register("androidx/activity/ComponentActivity", DoNotGenerateAcw = true)]
    public partial class ComponentActivity : AndroidX.Core.App.ComponentActivity
    {
        public ComponentActivity()
        {
        }
    }
}

namespace AndroidX.AppCompat.App
{
    [Register("androidx/appcompat/app/AppCompatActivity", DoNotGenerateAcw = true)]
    public partial class AppCompatActivity : AndroidX.Fragment.App.FragmentActivity
    {
        ActionBar _actionBar;

        public AppCompatActivity()
        {
        }

        public virtual ActionBar SupportActionBar => _actionBar;

        internal AndroidX.AppCompat.Widget.Toolbar StandInToolbar { get; private set; }

        /// <summary>The toolbar's menu becomes the options menu.</summary>
        public virtual void SetSupportActionBar(AndroidX.AppCompat.Widget.Toolbar toolbar)
        {
            StandInToolbar = toolbar;
            _actionBar = toolbar == null ? null : new ToolbarActionBar();
        }

        sealed class ToolbarActionBar : ActionBar
        {
            /// <summary>
            /// Empty here, so no up arrow is shown, unlike AppCompat, which shows or hides the
            /// home-as-up indicator.
            /// </summary>
            public override void SetDisplayHomeAsUpEnabled(bool showHomeAsUp)
            {
            }
        }
    }

    public abstract partial class ActionBar : Java.Lang.Object
    {
        public virtual string Title { get; set; }

        public abstract void SetDisplayHomeAsUpEnabled(bool showHomeAsUp);
    }

    /// <summary>
    /// Shown, it lays out title, message, custom view, list items and buttons as views under
    /// Window.DecorView; buttons carry the framework ids button1 (positive), button2 (negative) and
    /// button3 (neutral). A tapped button or item calls its handler, then dismisses the dialog.
    /// </summary>
    public partial class AlertDialog : Dialog
    {
        readonly string[] _buttonTexts = new string[3];
        readonly EventHandler<DialogClickEventArgs>[] _buttonHandlers = new EventHandler<DialogClickEventArgs>[3];
        readonly Button[] _buttons = new Button[3];
        string _title;
        string _message;
        View _view;
        string[] _items;
        EventHandler<DialogClickEventArgs> _itemsHandler;
        bool _built;

        protected AlertDialog(Context context)
            : base(context)
        {
        }

        /// <summary>DialogButtonType.Positive, Negative or Neutral; null when the dialog has no such button.</summary>
        public Button GetButton(int whichButton)
        {
            // The views are built on demand, so buttons are returned even before the dialog is
            // shown or created, unlike AppCompat, which gives null until the dialog has been
            // created.
            Build();
            int index = -1 - whichButton;
            return index >= 0 && index < 3 ? _buttons[index] : null;
        }

        internal override void StandInBeforeShow()
        {
            Build();
        }

        void Build()
        {
            if (_built)
            {
                return;
            }
            _built = true;
            var root = new LinearLayout(Context) { Orientation = Orientation.Vertical };
            if (_title != null)
            {
                root.AddView(new TextView(Context) { Id = FrameworkIds.Title, Text = _title });
            }
            if (_message != null)
            {
                root.AddView(new TextView(Context) { Id = FrameworkIds.Message, Text = _message });
            }
            if (_view != null)
            {
                root.AddView(_view);
            }
            if (_items != null)
            {
                var list = new LinearLayout(Context) { Id = FrameworkIds.List, Orientation = Orientation.Vertical };
                for (int i = 0; i < _items.Length; i++)
                {
                    int which = i;
                    var item = new TextView(Context) { Id = ResourceRegistry.GetOrAddId("android:text1"), Text = _items[i] };
                    item.Click += (s, e) =>
                    {
                        _itemsHandler?.Invoke(this, new DialogClickEventArgs(which));
                        Dismiss();
                    };
                    list.AddView(item);
                }
                root.AddView(list);
            }
            int[] ids = { FrameworkIds.Button1, FrameworkIds.Button2, FrameworkIds.Button3 };
            for (int i = 0; i < 3; i++)
            {
                if (_buttonTexts[i] == null)
                {
                    continue;
                }
                int which = -1 - i;
                var handler = _buttonHandlers[i];
                var button = new Button(Context) { Id = ids[i], Text = _buttonTexts[i] };
                button.Click += (s, e) =>
                {
                    handler?.Invoke(this, new DialogClickEventArgs(which));
                    Dismiss();
                };
                _buttons[i] = button;
                root.AddView(button);
            }
            SetContentView(root);
        }

        public partial class Builder : Java.Lang.Object
        {
            readonly AlertDialog _dialog;

            public Builder(Context context)
            {
                _dialog = new AlertDialog(context);
            }

            public virtual Builder SetTitle(string title)
            {
                _dialog._title = title;
                return this;
            }

            public virtual Builder SetMessage(string message)
            {
                _dialog._message = message;
                return this;
            }

            public virtual Builder SetView(View view)
            {
                _dialog._view = view;
                return this;
            }

            public virtual Builder SetCancelable(bool cancelable)
            {
                _dialog.SetCancelable(cancelable);
                return this;
            }

            public virtual Builder SetItems(string[] items, EventHandler<DialogClickEventArgs> handler)
            {
                _dialog._items = items;
                _dialog._itemsHandler = handler;
                return this;
            }

            public virtual Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                return SetButton(0, text, handler);
            }

            public virtual Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                return SetButton(1, text, handler);
            }

            public virtual Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                return SetButton(2, text, handler);
            }

            /// <summary>
            /// Each call returns the same dialog instance that the Builder made in its constructor,
            /// unlike AppCompat, which creates a new dialog on each call.
            /// </summary>
            public virtual AlertDialog Create()
            {
                return _dialog;
            }

            public virtual AlertDialog Show()
            {
                _dialog.Show();
                return _dialog;
            }

            Builder SetButton(int index, string text, EventHandler<DialogClickEventArgs> handler)
            {
                // A null text still produces a visible button with empty text, unlike AppCompat,
                // which hides a button whose text is empty and which has no icon.
                _dialog._buttonTexts[index] = text ?? string.Empty;
                _dialog._buttonHandlers[index] = handler;
                return this;
            }
        }
    }
}

namespace AndroidX.AppCompat.Widget
{
    /// <summary>Holds the menu named by app:menu (and, as support action bar, the options menu).</summary>
    [Register("androidx/appcompat/widget/Toolbar", DoNotGenerateAcw = true)]
    public partial class Toolbar : ViewGroup
    {
        readonly StandInMenu _menu;

        public Toolbar(Context context)
            : base(context)
        {
            _menu = new StandInMenu(this);
        }

        public Toolbar(Context context, IAttributeSet attrs)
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

    [Register("androidx/appcompat/widget/AppCompatSpinner", DoNotGenerateAcw = true)]
    public partial class AppCompatSpinner : Spinner
    {
        public AppCompatSpinner(Context context)
            : base(context)
        {
        }

        public AppCompatSpinner(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }
    }

    [Register("androidx/appcompat/widget/SwitchCompat", DoNotGenerateAcw = true)]
    public partial class SwitchCompat : CompoundButton
    {
        public SwitchCompat(Context context)
            : base(context)
        {
        }

        public SwitchCompat(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }
    }

    [Register("androidx/appcompat/widget/AppCompatCheckBox", DoNotGenerateAcw = true)]
    public partial class AppCompatCheckBox : CheckBox
    {
        public AppCompatCheckBox(Context context)
            : base(context)
        {
        }

        public AppCompatCheckBox(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }
    }
}

namespace AndroidX.AppCompat.Graphics.Drawable
{
    public partial class DrawableContainerCompat : Android.Graphics.Drawables.Drawable
    {
        public DrawableContainerCompat()
        {
        }
    }
}

namespace AndroidX.Core.Content
{
    public partial class ContextCompat : Java.Lang.Object
    {
        ContextCompat()
        {
        }

        /// <summary>The ARGB value from the app's values/*.xml (opaque black when unknown).</summary>
        public static int GetColor(Context context, int id)
        {
            return ResourceRegistry.GetColor(id);
        }
    }
}

namespace AndroidX.Core.Widget
{
    [Register("androidx/core/widget/NestedScrollView", DoNotGenerateAcw = true)]
    public partial class NestedScrollView : FrameLayout
    {
        public NestedScrollView(Context context)
            : base(context)
        {
        }

        public NestedScrollView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        /// <summary>
        /// Empty here, so the view does not move, unlike AndroidX, which animates the scroll to the
        /// given position.
        /// </summary>
        public virtual void SmoothScrollTo(int x, int y)
        {
        }
    }
}

namespace AndroidX.CardView.Widget
{
    [Register("androidx/cardview/widget/CardView", DoNotGenerateAcw = true)]
    public partial class CardView : FrameLayout
    {
        public CardView(Context context)
            : base(context)
        {
        }

        public CardView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }
    }
}

namespace AndroidX.SwipeRefreshLayout.Widget
{
    [Register("androidx/swiperefreshlayout/widget/SwipeRefreshLayout", DoNotGenerateAcw = true)]
    public partial class SwipeRefreshLayout : ViewGroup
    {
        public SwipeRefreshLayout(Context context)
            : base(context)
        {
        }

        public SwipeRefreshLayout(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public event EventHandler Refresh;

        public virtual bool Refreshing { get; set; }

        public virtual int ProgressViewEndOffset => (int)(64 * Resources.DisplayMetrics.Density);

        /// <summary>
        /// Ignored here, unlike AndroidX, which applies these colors to the progress spinner.
        /// </summary>
        public virtual void SetColorSchemeResources(params int[] colorResIds)
        {
        }

        /// <summary>
        /// Ignored here, unlike AndroidX, which changes how far the user must pull before Refresh
        /// is raised.
        /// </summary>
        public virtual void SetDistanceToTriggerSync(int distance)
        {
        }

        /// <summary>Stand-in only: the user pulls the list down: Refreshing turns on and Refresh is raised.</summary>
        public void StandInPullToRefresh()
        {
            Refreshing = true;
            Refresh?.Invoke(this, EventArgs.Empty);
        }
    }
}

namespace AndroidX.Transitions
{
    public abstract partial class Transition : Java.Lang.Object
    {
    }

    public abstract partial class Visibility : Transition
    {
    }

    public partial class Explode : Visibility
    {
        public Explode()
        {
        }
    }
}
