/*
 * References Android widgets, HTTP classes, Firebase and Google Play types, and several app types
 * and events from plain code. A build-time linker that follows static references therefore keeps
 * their constructors, properties and events. Each Include overload hooks an event or touches a
 * property on the object passed in. IncludeConstructors creates a few objects, and its guarded
 * block names the rest.
 */
namespace MIROVIA.Droid.UI
{
    using System;
    using Android.Graphics;
    using Android.OS;
    using Android.Runtime;
    using Android.Text;
    using Android.Views;
    using Android.Widget;
    using Microsoft.AppCenter.Android.Utils;
    using Square.OkHttp3;
    using Xamarin.Android.Net;
    using static Android.Widget.SeekBar;
    using Android.Runtime;
    using Android.App;
    using Xamarin.Android.Net;
    using System.Net.Http;
    using System.Net;
    using Android.Content;
    using static Android.Media.Image;
    using AndroidX.Transitions;
    using static AndroidX.CardView.Widget.CardView;
    using AndroidX.AppCompat.App;
    using Java.Lang;
    using AndroidX.CardView.Widget;
    using Microsoft.Maui;
    using Core.Infra;
    using Common;
    using MIROVIA.Helpers.IOC;

    public class LinkerPleaseInclude
    {
        public static AppCenterLog appCenterLog;

        /// <summary>
        /// Running this creates the first objects and calls a few of their members; the CardView is
        /// built with default(Context), which is null.
        /// </summary>
        public static void IncludeConstructors()
        {
            appCenterLog = new AppCenterLog();

            var client = new OkHttpClient();

            var explode = new Explode();

            var cardView = new CardView(default(Android.Content.Context));

            var wTest = new AndroidX.AppCompat.Graphics.Drawable.DrawableContainerCompat();

            var feature = new global::Android.Gms.Common.Feature("null", 3);

            var userProperty = new Firebase.Analytics.Connector.AnalyticsConnectorConditionalUserProperty();

            var lazy = new Firebase.Components.Lazy(null);

            client.Cache();
            client.Dispose();

            explode.Wait();

            cardView.Layout(1, 2, 5, 6);

            // Ticks is never negative, so this block never runs, yet its statements still
            // reference the types, constructors and the ItemRated event.
            if (DateTime.UtcNow.Ticks == -17)
            {
                userProperty.Dispose();

                MIROVIA.Core.DataManagement.RatingManagementService.Instance.ItemRated += OnItemRated;

                var e = new MIROVIA.Droid.UI.BroadcastReceivers.BackgroundUpdateService();
                var a = new MIROVIA.Droid.UI.Views.Search.SearchResultsPaneFragment();
                explode.Dispose();

                feature.Dispose();

                var ctx = Microsoft.Maui.ApplicationModel.Platform.AppContext;
                var currentActivity = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity;

                cardView.Dispose();
                lazy.Dispose();
                wTest.Dispose();
            }
        }

        /// <summary>
        /// Empty handler whose only use is to give ItemRated a subscriber of the right signature in
        /// the block above.
        /// </summary>
        private static void OnItemRated(object sender, MIROVIA.Core.DataManagement.RatingManagementService.ItemRatedEventArgs e)
        {
        }

        /// <summary>
        /// Appending an empty string makes the lambda both read and write Text, so the getter and
        /// the setter are both referenced.
        /// </summary>
        public void Include(Android.Widget.Button button)
        {
            button.Click += (s, e) =>
            {
                button.Text = button.Text + "";
            };
        }

        /// <summary>
        /// Private method that only references ServicePointManager, WebRequest, HttpClientHandler
        /// and HttpClient members; the SendAsync result is discarded.
        /// </summary>
        private void IncludeServicePointManager()
        {
            ServicePointManager.EnableDnsRoundRobin = true;
            WebRequest.CreateDefault(new Uri(""));
            new HttpClientHandler();
            var requestHandler = new HttpClient(new HttpClientHandler());
            requestHandler.SendAsync(new HttpRequestMessage());
        }

        /// <summary>
        /// Toggling Checked inside the handler references the CheckedChange event and both sides of
        /// the Checked property; the Switch and CompoundButton overloads follow the same pattern.
        /// </summary>
        public void Include(Android.Widget.CheckBox checkBox)
        {
            checkBox.CheckedChange += (object sender, CheckBox.CheckedChangeEventArgs args) =>
            {
                checkBox.Checked = !checkBox.Checked;
            };
        }

        public void Include(Android.Widget.Switch @switch)
        {
            @switch.CheckedChange += (object sender, Switch.CheckedChangeEventArgs args) =>
            {
                @switch.Checked = !@switch.Checked;
            };
        }

        public void Include(Android.Views.View view)
        {
            view.Click += (s, e) =>
            {
                view.ContentDescription = view.ContentDescription + "";
            };
        }

        /// <summary>
        /// Covers TextChanged, Text and Hint; the CheckedTextView overload below repeats this for
        /// that subclass.
        /// </summary>
        public void Include(Android.Widget.TextView text)
        {
            text.TextChanged += (object sender, Android.Text.TextChangedEventArgs args) =>
            {
                text.Text = text.Text + "";
            };

            text.Hint = text.Hint + "";
        }

        public void Include(Android.Widget.CheckedTextView text)
        {
            text.TextChanged += (object sender, Android.Text.TextChangedEventArgs args) =>
            {
                text.Text = text.Text + "";
            };

            text.Hint = text.Hint + "";
        }

        public void Include(Android.Widget.CompoundButton cb)
        {
            cb.CheckedChange += (object sender, Android.Widget.CompoundButton.CheckedChangeEventArgs args) =>
            {
                cb.Checked = !cb.Checked;
            };
        }


        /// <summary>
        /// Incrementing Progress here, and Visibility in the next overload, references getter and
        /// setter in one expression.
        /// </summary>
        public void Include(Android.Widget.SeekBar sb)
        {
            sb.ProgressChanged += (object sender, ProgressChangedEventArgs args) =>
            {
                sb.Progress = sb.Progress + 1;
            };
        }

        public void Include(Android.Widget.ProgressBar sb)
        {
            sb.Click += (object sender, System.EventArgs args) =>
            {
                sb.Visibility = sb.Visibility + 1;
            };
        }

        /// <summary>
        /// Sets Text and Typeface and subscribes to TextChanged and Click, covering both EditText
        /// properties and both events.
        /// </summary>
        public void Include(Android.Widget.EditText text)
        {
            text.Text = " 42";

            text.TextChanged += (object sender, Android.Text.TextChangedEventArgs args) =>
            {
                text.Text = "dd";
                text.Typeface = null;
            };

            text.Click += (sender, args) =>
            {
                text.Text = " 42";
            };
        }

        /// <summary>
        /// Calls LaunchSearchForAsync only to reference it.
        /// </summary>
        public void Include(MIROVIA.Core.ViewModels.Search.SearchViewModel text)
        {
            text.LaunchSearchForAsync("ki");
        }

        public void Include(MIROVIA.Droid.UI.Views.Search.SearchShowView text)
        {
            text.CallOnClick();
        }

        /// <summary>
        /// Reads and writes Title on the activity.
        /// </summary>
        public void Include(Android.App.Activity act)
        {
            act.Title = act.Title + "";
        }

        /// <summary>
        /// Interpolating every field of the event args references each property getter of
        /// NotifyCollectionChangedEventArgs.
        /// </summary>
        public void Include(System.Collections.Specialized.INotifyCollectionChanged changed)
        {
            changed.CollectionChanged += (s, e) =>
            {
                var description = $"{e.Action}{e.NewItems}{e.NewStartingIndex}{e.OldItems}{e.OldStartingIndex}";
            };
        }

        /// <summary>
        /// References CanExecuteChanged, CanExecute and Execute together, each with a null
        /// parameter.
        /// </summary>
        public void Include(System.Windows.Input.ICommand command)
        {
            command.CanExecuteChanged += (s, e) =>
            {
                if (command.CanExecute(null))
                {
                    command.Execute(null);
                }
            };
        }

        /// <summary>
        /// Reading PropertyName references its getter; the local is never used.
        /// </summary>
        public void Include(System.ComponentModel.INotifyPropertyChanged changed)
        {
            changed.PropertyChanged += (sender, e) =>
            {
                var propertyName = e.PropertyName;
            };
        }
    }
}
