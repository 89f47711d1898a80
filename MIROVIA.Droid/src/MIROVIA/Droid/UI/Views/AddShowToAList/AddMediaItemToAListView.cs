/*
 * Shows the user's lists as check boxes so a tap adds the navigated show or movie to a list or
 * takes it off. OnCreate reads the item id and type from the intent, builds the view model, and
 * subscribes to its property changes and to the mediator's refresh event. Each UserLists change
 * rebuilds the adapter and starts reading, list by list, whether the item is in it. The answers
 * land in the shared _isListed map, which rows read when they bind and which a successful toggle
 * updates. View updates that come from view model events go through the main thread dispatcher.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.RecyclerView.Widget;
using com.lorvavex.mirovia.Helpers;
using MIROVIA.Common;
using MIROVIA.Core.Common;
using MIROVIA.Core.ViewModels.AddShowToAList;
using MIROVIA.Core.ViewModels.UserLists;
using MIROVIA.DataAccess;
using MIROVIA.Domain.Enums;
using MIROVIA.Droid.UI.Infra;
using MIROVIA.Droid.UI.Services;
using MIROVIA.Helpers.IOC;
using MIROVIA.i18n;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace MIROVIA.Droid.UI.Views.AddShowToAList
{
    /// <summary>
    /// The user's lists (the watchlist first) with a check on those that hold the show or movie
    /// given by the navigation; a tap adds the item to the list or removes it.
    /// </summary>
    [Activity(Label = "MIROVIA", ScreenOrientation = ScreenOrientation.Unspecified)]
    public class AddMediaItemToAListView : AppCompatActivity
    {
        /// <summary>
        /// Created in OnCreate; most view updates below follow its property changes.
        /// </summary>
        public AddToAListViewModel ViewModel { get; set; }

        private RecyclerView _recyclerView;
        private View _loader;
        private TextView _emptyPlaceholder;
        /// <summary>
        /// From the "sId" navigation parameter; it stays null when absent, and then no list state
        /// is ever read.
        /// </summary>
        private string _mediaItemId;
        /// <summary>
        /// From "MediaItemType"; when that is missing or does not parse, it keeps the enum's
        /// default value.
        /// </summary>
        private MediaItemType _mediaItemType;

        /// <summary>
        /// Whether each list (by id) holds the item; a list missing here is still being read.
        /// </summary>
        private readonly ConcurrentDictionary<string, bool> _isListed = new ConcurrentDictionary<string, bool>();

        protected override void AttachBaseContext(Context @base)
        {
            // Needed to change language at runtime
            base.AttachBaseContext(AndroidLanguageSetterService.WrapContext(@base));
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // Set before base.OnCreate and SetContentView so the inflated views use the chosen
            // theme.
            SetTheme(ThemeHelper.SelectedTheme);

            // A failure to send the page view is caught so it cannot stop the page from opening.
            try
            {
                ServiceLocatorMirovia.AnalyticsService.SendView("AddMediaItemToAListView");
            }
            catch (Exception e)
            {
                e.WriteLineIfDebuggerAttached();
            }

            base.OnCreate(savedInstanceState);

            // Android requires window features to be requested before SetContentView.
            RequestWindowFeature(WindowFeatures.NoTitle);
            SetContentView(Resource.Layout.add_media_item_to_a_list_view);

            // The same parameter map is handed to the view model at the end of OnCreate.
            var parameters = AndroidNavigationService.GetParameters(Intent);
            parameters.TryGetValue("sId", out _mediaItemId);
            if (parameters.TryGetValue("MediaItemType", out var mediaItemType))
                Enum.TryParse(mediaItemType, out _mediaItemType);

            ViewModel = new AddToAListViewModel();

            var toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(toolbar);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.Title = Translations.Show_List_AddToAList_Label;

            FindViewById<TextView>(Resource.Id.description).Text = Translations.Show_List_AddToListExplanation_Text;

            var createListButton = FindViewById<Button>(Resource.Id.addMediaItemToAList_createList);
            createListButton.Text = Translations.Show_List_CreateAList_Text;
            createListButton.Click += (_, _) => ServiceLocatorMirovia.NavigationService.NavigateToCreateAListPage(null);

            _loader = FindViewById(Resource.Id.loader);
            _emptyPlaceholder = FindViewById<TextView>(Resource.Id.emptyListPlaceholder);
            _emptyPlaceholder.Text = Translations.Global_NothingToDisplayHere_Text;

            _recyclerView = FindViewById<RecyclerView>(Resource.Id.recyclerView);
            _recyclerView.SetLayoutManager(new LinearLayoutManager(this));

            // Removing the handler first keeps a single subscription even if this runs twice on
            // the same instances.
            ViewModel.PropertyChanged -= OnViewModelPropertyChanged;
            ViewModel.PropertyChanged += OnViewModelPropertyChanged;
            Mediator.UserListsNeedRefresh -= OnUserListsNeedRefresh;
            Mediator.UserListsNeedRefresh += OnUserListsNeedRefresh;

            // Draws the loader and placeholder from the new view model's state before Init starts
            // raising changes.
            ComputeLoaderVisibility();
            ComputeEmptyPlaceholderVisibility();

            // Reads "sId", "MediaItemType" and "dpt"; without the first two it goes back.
            ViewModel.Init(parameters);
        }

        protected override void OnResume()
        {
            // Runs on every resume, not only at creation, and before base.OnResume.
            RotationHelper.SetRotationPreferences(this);
            base.OnResume();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            ViewModel.PropertyChanged -= OnViewModelPropertyChanged;
            // The mediator event is static, so without this it would keep the closed activity
            // reachable and keep calling into it.
            Mediator.UserListsNeedRefresh -= OnUserListsNeedRefresh;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Up is the only item: it closes the page.
            Finish();
            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// A list was created or renamed: the lists are read again.
        /// </summary>
        private void OnUserListsNeedRefresh(object sender, EventArgs e)
        {
            // The UserLists change that follows rebuilds the adapter and reads states only for
            // lists not yet in _isListed.
            ViewModel.InitAsync(forceRefresh: true).FireAndForgetSafeAsync();
        }

        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(AddToAListViewModel.ShowName):
                    ServiceLocatorMirovia.MainThreadDispatcher.RequestMainThreadAction(() =>
                    {
                        // A null or empty name keeps the title set in OnCreate.
                        if (!string.IsNullOrEmpty(ViewModel.ShowName))
                            SupportActionBar.Title = ViewModel.ShowName;
                    });
                    break;
                case nameof(AddToAListViewModel.UserLists):
                    // The adapter is rebuilt on the UI thread while the states load separately, so
                    // rows may first bind before their state is known.
                    ServiceLocatorMirovia.MainThreadDispatcher.RequestMainThreadAction(SetAdapter);
                    LoadListedStatesAsync(ViewModel.UserLists).FireAndForgetSafeAsync();
                    break;
                case nameof(AddToAListViewModel.IsLoading):
                    ServiceLocatorMirovia.MainThreadDispatcher.RequestMainThreadAction(ComputeLoaderVisibility);
                    break;
                // Either flag can change the placeholder, so both recompute the same visibility.
                case nameof(AddToAListViewModel.IsUserListsEmpty):
                case nameof(AddToAListViewModel.IsInError):
                    ServiceLocatorMirovia.MainThreadDispatcher.RequestMainThreadAction(ComputeEmptyPlaceholderVisibility);
                    break;
            }
        }

        private void SetAdapter()
        {
            _recyclerView.SetAdapter(new UserListsToggleRecyclerAdapter(this, ViewModel.UserLists));
            ComputeEmptyPlaceholderVisibility();
        }

        private void ComputeLoaderVisibility()
        {
            _loader.Visibility = ViewModel.IsLoading ? ViewStates.Visible : ViewStates.Gone;
        }

        private void ComputeEmptyPlaceholderVisibility()
        {
            // Example: lists read fine but there are none, so IsUserListsEmpty is true and the
            // placeholder shows. An error shows it too, even though the adapter built earlier is
            // not cleared.
            var nothingToShow = ViewModel.IsInError || ViewModel.IsUserListsEmpty;
            _emptyPlaceholder.Visibility = nothingToShow ? ViewStates.Visible : ViewStates.Gone;
        }

        /// <summary>
        /// Reads the items of the lists not known yet to check the ones that hold the item; the
        /// checks are drawn again once known. A list changed here keeps the state set by the
        /// change, which a cached read could contradict.
        /// </summary>
        private async Task LoadListedStatesAsync(ObservableCollection<UserListViewModel> userLists)
        {
            // Without an item id there is nothing to match, so every row stays unchecked.
            if (userLists == null || string.IsNullOrEmpty(_mediaItemId))
                return;

            // ToList snapshots the filter so the collection can change during the awaits. Lists
            // already in _isListed, including those just toggled, are skipped.
            foreach (var userList in userLists.Where(l => l.IsItem && !_isListed.ContainsKey(l.UserList.Id)).ToList())
            {
                try
                {
                    // Read from trakt: the cached items may predate a change made elsewhere.
                    var items = await new GetListItemsQuery(userList.UserList.Id, "me") { DisableReadFromCache = true }.ExecuteAsync();
                    // TryAdd leaves in place a value that ToggleAsync set meanwhile; a null result
                    // counts as not listed.
                    _isListed.TryAdd(userList.UserList.Id, items?.Any(i => i.ShowId == _mediaItemId) == true);
                }
                catch (Exception ex)
                {
                    // A failed list stays out of the map, so it binds unchecked and is read again
                    // on the next UserLists change.
                    ex.WriteLineIfDebuggerAttached();
                }
            }

            // One redraw after all lists rather than one per list; GetAdapter is null if no
            // adapter was set yet.
            ServiceLocatorMirovia.MainThreadDispatcher.RequestMainThreadAction(() => _recyclerView.GetAdapter()?.NotifyDataSetChanged());
        }

        /// <summary>
        /// Adds the item to the list, or removes it when it is there; the check goes back when the
        /// change fails.
        /// </summary>
        private async Task ToggleAsync(UserListViewModel userList, CheckBox checkBox)
        {
            var listId = userList.UserList.Id;
            // The tap has already flipped the box, so checked means add and unchecked means
            // remove.
            var add = checkBox.Checked;
            try
            {
                ServiceLocatorMirovia.AnalyticsService.SendAction("action", add ? "AddMediaItemToAList" : "RemoveMediaItemFromAList");
                // The watchlist goes through its own query without the list id; other lists pass
                // the id, and adds also pass the "me" user.
                if (userList.IsWatchlist)
                {
                    await new ToggleMediaItemWatchlistInfoQuery(_mediaItemId, add, _mediaItemType).ExecuteAsync();
                }
                else if (add)
                {
                    await new AddMediaItemToAListQuery(listId, _mediaItemId, "me", _mediaItemType).ExecuteAsync();
                }
                else
                {
                    await new RemoveMediaItemFromAListQuery(listId, _mediaItemId, _mediaItemType).ExecuteAsync();
                }

                // Set before raising the refresh, so the reload it triggers skips this list in
                // LoadListedStatesAsync.
                _isListed[listId] = add;
                Mediator.RaiseUserListsNeedRefresh();
                await ServiceLocatorMirovia.MessageService.DisplayToastAsync(Translations.Global_ItsDone);
            }
            catch (Exception ex)
            {
                ErrorManagementService.RecordExceptionForAnalytic(ex, nameof(AddMediaItemToAListView), nameof(ToggleAsync));
                // Puts the box back to its state before the tap; _isListed is not changed on
                // failure.
                ServiceLocatorMirovia.MainThreadDispatcher.RequestMainThreadAction(() => checkBox.Checked = !add);
                await ServiceLocatorMirovia.MessageService.DisplayErrorToastAsync(ex);
            }
        }

        /// <summary>
        /// One check box per list, named after the list.
        /// </summary>
        private class UserListsToggleRecyclerAdapter : RecyclerView.Adapter
        {
            private readonly AddMediaItemToAListView _view;
            /// <summary>
            /// Entries with IsItem as they were at construction; a later change needs a new
            /// adapter, which SetAdapter makes on each UserLists change.
            /// </summary>
            private readonly UserListViewModel[] _userLists;

            public UserListsToggleRecyclerAdapter(AddMediaItemToAListView view, ObservableCollection<UserListViewModel> userLists)
            {
                _view = view;
                // A null collection gives an empty array, so the list shows zero rows.
                _userLists = userLists?.Where(l => l.IsItem).ToArray() ?? Array.Empty<UserListViewModel>();
            }

            public override int ItemCount => _userLists.Length;

            public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
            {
                var itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.add_media_item_to_a_list_item, parent, false);
                return new UserListToggleViewHolder(itemView, _view);
            }

            public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
            {
                // A list with no known state binds unchecked until LoadListedStatesAsync redraws
                // the rows.
                var userList = _userLists[position];
                ((UserListToggleViewHolder)holder).Fill(userList, _view._isListed.TryGetValue(userList.UserList.Id, out var isListed) && isListed);
            }
        }

        private class UserListToggleViewHolder : RecyclerView.ViewHolder
        {
            private readonly CheckBox _checkBox;
            private UserListViewModel _item;

            public UserListToggleViewHolder(View itemView, AddMediaItemToAListView view) : base(itemView)
            {
                _checkBox = itemView.FindViewById<CheckBox>(Resource.Id.enable);
                // The box is already toggled when the click arrives: its state is the wanted one.
                _checkBox.Click += (_, _) =>
                {
                    // _item is null only before the first Fill, so a click before then does
                    // nothing.
                    if (_item != null)
                        view.ToggleAsync(_item, _checkBox).FireAndForgetSafeAsync();
                };
            }

            internal void Fill(UserListViewModel item, bool isListed)
            {
                _item = item;
                _checkBox.Text = item.UserList.Name;
                // Setting Checked in code raises no Click, so binding a row never starts a toggle.
                _checkBox.Checked = isListed;
            }
        }
    }
}
