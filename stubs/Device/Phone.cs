// Stands in for the phone: it creates the app's Application and runs OnCreate, starts the MainLauncher activity,
// pumps the main-thread queue, and plays the user from stdin, one command a line, printing what the screen shows.
// Nothing of the app is done here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Android.App;
using Android.Appwidget;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace MIROVIA.Device
{
    public sealed class Phone
    {
        private static readonly TimeSpan Quiet = TimeSpan.FromMilliseconds(300), Patience = TimeSpan.FromSeconds(20);
        private readonly TextWriter _out;
        private readonly Assembly _app;
        private long _lastLogShown, _lastBrowsed;
        private readonly List<View> _widgetRows = new List<View>();

        /// <summary>Switches the phone on: the app's Application is created and started, then its launcher activity.</summary>
        public Phone(string servicesUrl, TextWriter output)
        {
            _out = output;
            Environment.SetEnvironmentVariable("MIROVIA_SERVICES_URL", servicesUrl);
            var callersContext = System.Threading.SynchronizationContext.Current;
            MainThread.Install();
            // The screens, dialogs and popups of an earlier run in this process are closed first, as a phone starts with none.
            MainThread.RunUntilIdle(Quiet, Patience);
            foreach (var popup in StandInScreen.OpenPopups)
            {
                (popup as Dialog)?.Dismiss();
                (popup as PopupWindow)?.Dismiss();
            }
            foreach (var left in StandInScreen.Activities)
                left.Finish();
            MainThread.RunUntilIdle(Quiet, Patience);
            _lastLogShown = _lastBrowsed = StandInLog.LastSequence;
            _app = typeof(MIROVIA.Droid.Resource).Assembly;
            ResourceRegistry.Register(typeof(_Microsoft.Android.Resource.Designer.ResourceConstant), Path.Combine(AppContext.BaseDirectory, "Resources"));
            var applicationType = _app.GetTypes().Single(t => typeof(Application).IsAssignableFrom(t) && !t.IsAbstract);
            // A phone's data folder is there before any app starts.
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create);
            var application = (Application)Activator.CreateInstance(applicationType, IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
            application.OnCreate();
            Application.Context.StartActivity(Application.Context.PackageManager.GetLaunchIntentForPackage(null));
            Settle();
            System.Threading.SynchronizationContext.SetSynchronizationContext(callersContext);
        }

        public static int Main(string[] args)
        {
            var phone = new Phone(args.FirstOrDefault() ?? Environment.GetEnvironmentVariable("MIROVIA_SERVICES_URL") ?? "http://127.0.0.1:5080", Console.Out);
            phone.PrintScreen();
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line.Trim() == "quit")
                    break;
                phone.Do(line);
            }
            return 0;
        }

        /// <summary>
        /// Runs one command: screen, tap ID (tap ID long: a long press; tap "TEXT": the view showing that text; tap widget ROW:
        /// a row of the last widget shown; tap notification N), type ID TEXT, pick ID [ROW], choose PATH|URI|cancel, back,
        /// menu [ID], swipe ID DIRECTION, open URL, widget NAME, notifications, alarms, alarm N, jobs.
        /// </summary>
        public void Do(string line)
        {
            var words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                return;
            var rest = line.Trim().Substring(words[0].Length).Trim();
            // The user's touch reaches the app on its main thread.
            var callersContext = System.Threading.SynchronizationContext.Current;
            MainThread.Install();
            try
            {
                switch (words[0])
                {
                    case "screen":
                        break;
                    case "tap" when Arg(words, 1) == "widget":
                        TapWidgetRow(Arg(words, 2));
                        break;
                    case "tap" when Arg(words, 1) == "notification":
                        Notifications.StandInTap(Number(Arg(words, 2)) - 1);
                        break;
                    case "tap" when rest.StartsWith('"') && rest.IndexOf('"', 1) > 0:
                        var text = rest.Substring(1, rest.IndexOf('"', 1) - 1);
                        Tap(FindWhere<View>(v => v is TextView t && t.Text == text, 0, "nothing shows \"" + text + "\""), rest.EndsWith("\" long"));
                        break;
                    case "tap":
                        Tap(Arg(words, 1), words.Length > 2 && words[2] == "long");
                        break;
                    case "type":
                        Find<TextView>(Arg(words, 1)).Text = words.Length > 2 ? words[2] : string.Empty;
                        break;
                    case "pick" when words.Length > 2:
                        // The user's choice in the spinner's drop-down: the item-selected event fires.
                        Find<AbsSpinner>(Arg(words, 1)).SetSelection(Number(words[2]) - 1);
                        break;
                    case "pick":
                        PrintRows(Arg(words, 1));
                        break;
                    case "choose":
                        // The file chooser the app waits on closes with the user's file, or with nothing on cancel.
                        if (Arg(words, 1) == "cancel")
                            StandInScreen.AnswerForResult(Result.Canceled, null);
                        else
                            StandInScreen.AnswerForResult(Result.Ok, new Intent().SetData(Android.Net.Uri.Parse(rest.Contains("://") ? rest : Path.GetFullPath(rest))));
                        break;
                    case "notifications":
                        PrintList("notifications", Notifications.StandInPosted);
                        break;
                    case "alarms":
                        PrintList("alarms", Alarms.StandInAlarms);
                        break;
                    case "alarm":
                        Alarms.StandInDeliver(Number(Arg(words, 1)) - 1);
                        break;
                    case "jobs":
                        // The time of each scheduled job has come: the system starts it.
                        if (Android.App.Job.JobScheduler.StandInRunAll().Count == 0)
                            _out.WriteLine("no job is scheduled");
                        break;
                    case "back":
                        StandInScreen.Back();
                        break;
                    case "menu":
                        var menu = StandInScreen.GetOptionsMenu(StandInScreen.TopActivity) ?? throw new InvalidOperationException("this screen has no menu");
                        if (words.Length == 1)
                            _out.WriteLine("== menu " + menu);
                        else if (menu.FindItem(Id(words[1])) is IMenuItem item && item.IsVisible)
                            menu.PerformIdentifierAction(item.ItemId, MenuPerformFlags.None);
                        else
                            throw new ArgumentException("#" + words[1] + " is not on the menu");
                        break;
                    case "swipe":
                        Swipe(Arg(words, 1), Arg(words, 2));
                        break;
                    case "open":
                        Open(Arg(words, 1));
                        break;
                    case "widget":
                        Widget(Arg(words, 1));
                        break;
                    default:
                        _out.WriteLine("? commands: screen, tap ID, tap \"TEXT\", tap widget ROW, tap notification N, type ID TEXT, pick ID [ROW], choose PATH|cancel, back, menu [ID], swipe ID DIRECTION, open URL, widget NAME, notifications, alarms, alarm N, jobs, quit");
                        return;
                }
            }
            catch (Exception ex) when (ex is InvalidOperationException || ex is ArgumentException)
            {
                _out.WriteLine("! " + ex.Message);
            }
            Settle();
            System.Threading.SynchronizationContext.SetSynchronizationContext(callersContext);
            PrintScreen();
        }

        private static string Arg(string[] words, int index) => words.Length > index ? words[index] : throw new ArgumentException("missing argument");

        private static int Number(string word) => int.TryParse(word, out var n) ? n : throw new ArgumentException("not a number: " + word);

        private static NotificationManager Notifications => (NotificationManager)Application.Context.GetSystemService(Context.NotificationService);

        private static AlarmManager Alarms => (AlarmManager)Application.Context.GetSystemService(Context.AlarmService);

        /// <summary>
        /// Lets the app work until nothing more happens for a moment (its network answers, timers, the queue); a web page
        /// the app asked to view is loaded by the phone's browser, as the user would follow it.
        /// </summary>
        public void Settle()
        {
            // The thread that plays the user is the phone's main thread (a test may come back on another one after an await).
            var callersContext = System.Threading.SynchronizationContext.Current;
            MainThread.Install();
            System.Threading.SynchronizationContext.SetSynchronizationContext(callersContext);
            MainThread.RunUntilIdle(Quiet, Patience);
            foreach (var entry in StandInLog.Since(_lastBrowsed).Where(e => e.Kind == "intent"))
            {
                _lastBrowsed = entry.Sequence;
                if (entry.Source is Intent intent && intent.Action == Intent.ActionView && intent.Data?.ToString() is string url && url.StartsWith("http"))
                    Browse(url);
            }
        }

        /// <summary>
        /// The phone's browser: it loads the page through the phone's network; when the page sends the browser on to a link
        /// one of the app's screens takes (a sign-in callback), that screen is opened.
        /// </summary>
        private void Browse(string url)
        {
            using var browser = new System.Net.Http.HttpClient(new Xamarin.Android.Net.AndroidMessageHandler { AllowAutoRedirect = false });
            using var page = browser.GetAsync(url).GetAwaiter().GetResult();
            var next = page.Headers.Location;
            if (next != null && next.IsAbsoluteUri && TakerOf(next) != null)
            {
                Open(next.ToString());
                Settle();
            }
        }

        #region Reading the screen
        public void PrintScreen() => _out.Write(DescribeScreen());

        public string DescribeScreen()
        {
            var text = new StringBuilder();
            var activity = StandInScreen.TopActivity;
            text.AppendLine("== " + (activity?.GetType().Name ?? "(no activity)"));
            if (activity != null)
                Describe(activity.Window.DecorView, 1, text);
            foreach (var popup in StandInScreen.OpenPopups)
            {
                text.AppendLine("== popup " + popup.GetType().Name);
                switch (popup)
                {
                    case Dialog dialog:
                        Describe(dialog.Window.DecorView, 1, text);
                        break;
                    case PopupWindow window:
                        Describe(window.ContentView, 1, text);
                        break;
                    case PopupMenu menu:
                        text.AppendLine("  menu " + menu.Menu);
                        break;
                }
            }
            foreach (var entry in StandInLog.Since(_lastLogShown).Where(e => e.Kind != "layout" && e.Kind != "log" && e.Kind != "analytics"))
                text.AppendLine("-- " + entry);
            _lastLogShown = StandInLog.LastSequence;
            return text.ToString();
        }

        private void PrintList(string title, IReadOnlyList<string> items)
        {
            _out.WriteLine("== " + title + (items.Count == 0 ? ": none" : string.Empty));
            for (var i = 0; i < items.Count; i++)
                _out.WriteLine("  " + (i + 1) + " " + items[i].Replace("\n\n", "\n").Replace("\n", " / "));
        }

        /// <summary>The rows of a spinner's drop-down, as the user sees them when it opens; the chosen one is marked.</summary>
        private void PrintRows(string name)
        {
            var spinner = Find<AbsSpinner>(name);
            var text = new StringBuilder("== rows of #" + name + Environment.NewLine);
            for (var i = 0; i < (spinner.Adapter?.Count ?? 0); i++)
            {
                text.AppendLine("  row " + (i + 1) + (i == spinner.SelectedItemPosition ? " (chosen)" : string.Empty));
                Describe(spinner.Adapter.GetView(i, null, spinner), 2, text);
            }
            _out.Write(text);
        }

        private static void Describe(View view, int depth, StringBuilder text)
        {
            if (view == null || view.Visibility != ViewStates.Visible)
                return;
            var line = new StringBuilder();
            var name = view.Id > 0 ? ResourceRegistry.GetName(view.Id) : null;
            if (name != null)
                line.Append('#').Append(name).Append(' ');
            switch (view)
            {
                case CompoundButton button:
                    line.Append(button.Checked ? "[x] " : "[ ] ").Append(button.Text);
                    break;
                case TextView textView when !string.IsNullOrEmpty(textView.Text):
                    line.Append('"').Append(textView.Text.Replace("\n", " / ")).Append('"');
                    break;
                case ImageView image when image.StandInImageUrl != null:
                    line.Append("image ").Append(image.StandInImageUrl);
                    break;
            }
            if (line.Length > 0)
                text.Append(' ', depth * 2).AppendLine(line.ToString().TrimEnd());
            if (view is ViewGroup group)
                for (var i = 0; i < group.ChildCount; i++)
                    Describe(group.GetChildAt(i), depth + 1, text);
        }
        #endregion

        #region Acting on it
        private static int Id(string name)
        {
            var id = ResourceRegistry.GetId("id", name);
            return id != 0 ? id : throw new ArgumentException("no id " + name);
        }

        /// <summary>The view with that id on the top popup, else on the top activity; "#N" picks the Nth (from 1) of several.</summary>
        private static T Find<T>(string name) where T : View
        {
            var parts = name.Split('#');
            var id = Id(parts[0]);
            return FindWhere<T>(v => v.Id == id, parts.Length > 1 ? int.Parse(parts[1]) - 1 : 0, "nothing #" + name + " on the screen");
        }

        /// <summary>The Nth (from 0) visible view that matches, on the top popup, else on the top activity.</summary>
        private static T FindWhere<T>(Func<View, bool> match, int index, string notFound) where T : View
        {
            var roots = StandInScreen.OpenPopups.Reverse().Select(p => p switch
            {
                Dialog dialog => dialog.Window.DecorView,
                PopupWindow window => window.ContentView,
                _ => null,
            }).Append(StandInScreen.TopActivity?.Window.DecorView);
            foreach (var root in roots.Where(r => r != null))
            {
                var found = All(root).Where(v => match(v) && v.Visibility == ViewStates.Visible).OfType<T>().ToList();
                if (found.Count > index)
                    return found[index];
            }
            throw new ArgumentException(notFound);
        }

        private static IEnumerable<View> All(View view)
        {
            yield return view;
            if (view is ViewGroup group)
                for (var i = 0; i < group.ChildCount; i++)
                    foreach (var child in All(group.GetChildAt(i)))
                        yield return child;
        }

        private static void Tap(string name, bool longPress)
        {
            if (StandInScreen.OpenPopups.LastOrDefault() is PopupMenu menu)
            {
                menu.Menu.PerformIdentifierAction(Id(name), MenuPerformFlags.None);
                menu.Dismiss();
                return;
            }
            Tap(Find<View>(name), longPress);
        }

        private static void Tap(View touched, bool longPress)
        {
            // A touch on a view that takes no click goes to the nearest ancestor that does (a list item's row).
            for (var view = touched; view != null && !(longPress ? view.PerformLongClick() : view.PerformClick()); view = view.Parent as View) { }
        }

        /// <summary>A swipe on a list item (left/right) or a pull to refresh (down) or a page change (left/right) on a pager.</summary>
        private static void Swipe(string name, string direction)
        {
            var view = Find<View>(name);
            switch (view)
            {
                case AndroidX.SwipeRefreshLayout.Widget.SwipeRefreshLayout refresh when direction == "down":
                    refresh.StandInPullToRefresh();
                    break;
                case AndroidX.ViewPager.Widget.ViewPager pager:
                    pager.CurrentItem += direction == "left" ? 1 : -1;
                    break;
                case AndroidX.RecyclerView.Widget.RecyclerView cards when cards.StandInSwipeCard(direction):
                    // A card stack: the finger swipes its top card away.
                    break;
                default:
                    // A list item swiped aside: the list's ItemTouchHelper takes the swipe of the row holding the view.
                    for (var row = view; row?.Parent is View parent; row = parent)
                        if (parent is AndroidX.RecyclerView.Widget.RecyclerView list && (direction == "left" || direction == "right"))
                            if (list.StandInSwipe(row, direction == "left" ? AndroidX.RecyclerView.Widget.ItemTouchHelper.Left : AndroidX.RecyclerView.Widget.ItemTouchHelper.Right))
                                return;
                    throw new ArgumentException("can't swipe " + direction + " on #" + name);
            }
        }

        /// <summary>A link opened from elsewhere (a browser, a message): the activity whose intent filter takes it is started.</summary>
        private void Open(string url)
        {
            var activity = TakerOf(new Uri(url)) ?? throw new ArgumentException("no screen opens " + url);
            var intent = new Intent(Application.Context, activity).SetAction(Intent.ActionView).SetData(Android.Net.Uri.Parse(url));
            Application.Context.StartActivity(intent);
        }

        private Type TakerOf(Uri uri)
            => _app.GetTypes().FirstOrDefault(t => typeof(Activity).IsAssignableFrom(t) && t.GetCustomAttributes<IntentFilterAttribute>().Any(f => Takes(f, uri)));

        private static bool Takes(IntentFilterAttribute filter, Uri uri)
            => filter.Actions.Contains(Intent.ActionView)
               && (filter.DataSchemes?.Contains(uri.Scheme) ?? true)
               && (filter.DataHosts ?? new[] { filter.DataHost }).Contains(uri.Host)
               && (filter.DataPathPrefixes?.Any(p => uri.AbsolutePath.StartsWith(p)) ?? true);

        /// <summary>
        /// Places the widget whose provider is named so on the home screen and has it update, then prints it; a list the
        /// provider gave a remote adapter is filled as the launcher does: it binds the RemoteViewsService the adapter intent
        /// names, asks its factory for the rows off the main thread, and prints them ("row N", for tap widget N).
        /// </summary>
        private void Widget(string name)
        {
            var provider = _app.GetTypes().FirstOrDefault(t => typeof(AppWidgetProvider).IsAssignableFrom(t) && t.Name.StartsWith(name, StringComparison.OrdinalIgnoreCase))
                ?? throw new ArgumentException("no widget " + name);
            var manager = AppWidgetManager.GetInstance(Application.Context);
            var id = manager.StandInAddWidget(provider);
            ((AppWidgetProvider)Activator.CreateInstance(provider)).OnReceive(Application.Context, new Intent(AppWidgetManager.ActionAppwidgetUpdate));
            Settle();
            var views = manager.StandInWidgets[id];
            var text = new StringBuilder("== widget " + provider.Name + Environment.NewLine);
            Describe(views.StandInApply(Application.Context), 1, text);
            _widgetRows.Clear();
            foreach (var adapter in views.StandInRemoteAdapters)
            {
                var factory = RemoteViewsService.StandInBind(adapter.Value);
                var rows = OffTheMainThread(() =>
                {
                    factory.OnDataSetChanged();
                    return Enumerable.Range(0, factory.Count).Select(factory.GetViewAt).ToList();
                });
                views.StandInPendingIntentTemplates.TryGetValue(adapter.Key, out var template);
                foreach (var row in rows)
                {
                    _widgetRows.Add(row.StandInApply(Application.Context, listItem: true, template));
                    text.AppendLine("  row " + _widgetRows.Count + " of #" + ResourceRegistry.GetName(adapter.Key));
                    Describe(_widgetRows.Last(), 2, text);
                }
            }
            _out.Write(text);
        }

        /// <summary>A tap on a row of the last widget shown (from 1): the outermost view of the row that takes a click gets it.</summary>
        private void TapWidgetRow(string row)
        {
            var view = int.TryParse(row, out var n) && n >= 1 && n <= _widgetRows.Count ? _widgetRows[n - 1] : throw new ArgumentException("no widget row " + row);
            if (!All(view).Any(v => v.PerformClick()))
                throw new ArgumentException("widget row " + row + " takes no tap");
        }

        /// <summary>Runs work on another thread (as the binder threads a widget's factory answers on) while the main thread goes on.</summary>
        private static T OffTheMainThread<T>(Func<T> work)
        {
            var task = System.Threading.Tasks.Task.Run(work);
            while (!task.Wait(10))
                MainThread.RunPending();
            return task.GetAwaiter().GetResult();
        }
        #endregion
    }
}
