/*
 * Shows the user's lists in a pull-to-refresh recycler, driven entirely by the view model's
 * property changes. OnCreate builds the views, subscribes to the view model, syncs the progress
 * and placeholder states once, then starts the first load without awaiting it. Each later property
 * change is marshalled to the main thread: a new UserLists value rebuilds the adapter, and the
 * loading, empty and error flags recompute the spinner and the placeholder. OnDestroy unsubscribes
 * and disposes the view model, so the page stops reacting once closed.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.RecyclerView.Widget;
using AndroidX.SwipeRefreshLayout.Widget;
using com.lorvavex.mirovia.Helpers;
using Square.Picasso;
using MIROVIA.Common;
using MIROVIA.Core.Common;
using MIROVIA.Core.ViewModels.UserLists;
using MIROVIA.Droid.UI.Infra;
using MIROVIA.Droid.UI.Services;
using MIROVIA.Helpers.IOC;
using MIROVIA.i18n;
using Object = Java.Lang.Object;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace MIROVIA.Droid.UI.Views.UserLists
{
    /// <summary>
    /// The user's lists: the recommendations and the watchlist, the own lists, then the liked ones,
    /// with ads between them. A list opens its content; the menu creates a list or changes the
    /// sort.
    /// </summary>
    [Activity(Label = "MIROVIA", ScreenOrientation = ScreenOrientation.Unspecified)]
    public class UserListsView : AppCompatActivity
    {
        public UserListsViewModel ViewModel { get; set; }

        private RecyclerView _recyclerView;
        private SwipeRefreshLayout _swipeContainer;
        private TextView _emptyPlaceholder;

        protected override void AttachBaseContext(Context @base)
        {
            // Needed to change language at runtime
            base.AttachBaseContext(AndroidLanguageSetterService.WrapContext(@base));
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            ThemeHelper.PrepareScreen(this, nameof(UserListsView));

            base.OnCreate(savedInstanceState);

            RequestWindowFeature(WindowFeatures.NoTitle);
            SetContentView(Resource.Layout.user_lists_view);

            ViewModel = new UserListsViewModel();

            var toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(toolbar);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.Title = Translations.Home_UserLists_PanelTitle_Header;

            _swipeContainer = FindViewById<SwipeRefreshLayout>(Resource.Id.swipeContainer);
            _swipeContainer.SetColorSchemeResources(ThemeHelper.SelectedColor);
            // A pull asks for a forced reload and sets the spinner from the loading flag right
            // away; the flag's later change event keeps the spinner in step after that.
            _swipeContainer.Refresh += (_, _) =>
            {
                try
                {
                    ServiceLocatorMirovia.AnalyticsService.SendAction("UserListsView", "swipeRefresh");
                }
                catch (Exception e)
                {
                    e.WriteLineIfDebuggerAttached();
                }

                // The load is not awaited, so the spinner state read on the next line is whatever
                // the view model has set by then.
                ViewModel.LoadUsersListsAsync(true).FireAndForgetSafeAsync();
                _swipeContainer.Refreshing = ViewModel.IsLoadingUserLists;
                VibrationService.ConfirmPullToRefresh();
            };
            // The pull must travel three times the spinner's end offset to start a refresh; for
            // example, a 64 px offset needs a 192 px pull.
            _swipeContainer.SetDistanceToTriggerSync(_swipeContainer.ProgressViewEndOffset * 3);

            _recyclerView = FindViewById<RecyclerView>(Resource.Id.recyclerView);
            _recyclerView.SetLayoutManager(new LinearLayoutManager(this));

            _emptyPlaceholder = FindViewById<TextView>(Resource.Id.emptyListPlaceholder);

            // This subscription comes only after every view field is assigned, since each handler
            // branch uses them.
            ViewModel.PropertyChanged -= OnViewModelPropertyChanged;
            ViewModel.PropertyChanged += OnViewModelPropertyChanged;

            // Initial sync, so the page shows the right state before the first change event
            // arrives.
            ComputeProgressBarVisibility();
            ComputeEmptyPlaceholderVisibility();

            ViewModel.LoadUsersListsAsync().FireAndForgetSafeAsync();
        }

        protected override void OnResume()
        {
            RotationHelper.SetRotationPreferences(this);
            base.OnResume();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Cancels any image loads still pending under this tag, so they do not land on views
            // of a destroyed page.
            Picasso.Get().CancelTag((Object)"HomeView_UserLists");
            ViewModel.PropertyChanged -= OnViewModelPropertyChanged;
            // Stops the refresh requests reaching a closed page.
            ViewModel.Dispose();
        }

        /// <summary>
        /// Every branch defers its UI work to the main thread, because the view model may raise
        /// these events from a background continuation.
        /// </summary>
        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(UserListsViewModel.UserLists):
                    // The whole adapter is replaced, so each new list value redraws every row; the
                    // adapter keeps its own copy of the rows.
                    ServiceLocatorMirovia.MainThreadDispatcher.RequestMainThreadAction(() =>
                        _recyclerView.SetAdapter(new UserListsRecyclerAdapter(ViewModel.UserLists)));
                    break;
                case nameof(UserListsViewModel.IsLoadingUserLists):
                    ServiceLocatorMirovia.MainThreadDispatcher.RequestMainThreadAction(() =>
                    {
                        ComputeProgressBarVisibility();
                        ComputeEmptyPlaceholderVisibility();
                    });
                    break;
                case nameof(UserListsViewModel.IsUserListsEmpty):
                case nameof(UserListsViewModel.IsUserListsInError):
                    ServiceLocatorMirovia.MainThreadDispatcher.RequestMainThreadAction(ComputeEmptyPlaceholderVisibility);
                    break;
            }
        }

        private void ComputeProgressBarVisibility()
        {
            _swipeContainer.Refreshing = ViewModel.IsLoadingUserLists;
        }

        private void ComputeEmptyPlaceholderVisibility()
        {
            _emptyPlaceholder.Text = ViewModel.IsUserListsInError ? Translations.Global_Error_SyncFailureBecauseOfTrakt : Translations.Global_NothingToDisplayHere_Text;
            // The placeholder shows only after loading ends. For example, empty and loading gives
            // Gone; when loading turns false, the IsLoadingUserLists branch recomputes it to
            // Visible. The error text wins over the empty text when both flags are set.
            _emptyPlaceholder.Visibility = (ViewModel.IsUserListsEmpty || ViewModel.IsUserListsInError) && !ViewModel.IsLoadingUserLists
                ? ViewStates.Visible
                : ViewStates.Gone;
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.user_lists_menu, menu);
            // Null-conditional, so a menu layout without these items still inflates without
            // failing.
            menu.FindItem(Resource.Id.userLists_createList)?.SetTitle(Translations.Show_List_CreateAList_Text);
            menu.FindItem(Resource.Id.actionSort)?.SetTitle(Translations.MoviesLists_SortChoice_Title);
            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.userLists_createList:
                    // A new list raises the lists refresh this page listens to.
                    ServiceLocatorMirovia.NavigationService.NavigateToCreateAListPage(null);
                    return true;
                case Resource.Id.actionSort:
                    ViewModel.ChangeSortAsync().FireAndForgetSafeAsync();
                    return true;
                // Every id not handled above lands here, not only Up.
                default:
                    // Up closes the page.
                    Finish();
                    return base.OnOptionsItemSelected(item);
            }
        }

        /// <summary>
        /// Headers, ads and lists, each with its own layout, in the order the view model gives.
        /// </summary>
        private class UserListsRecyclerAdapter : RecyclerView.Adapter
        {
            private const int ViewTypeItem = 0;
            private const int ViewTypeHeader = 1;
            private const int ViewTypeAd = 2;

            /// <summary>
            /// The rows are snapshotted here, so later edits to the view model's collection reach
            /// the screen only through a new adapter.
            /// </summary>
            private readonly UserListViewModel[] _userLists;

            public UserListsRecyclerAdapter(ObservableCollection<UserListViewModel> userLists)
            {
                // A null collection gives an empty array, so ItemCount is zero instead of
                // throwing.
                _userLists = userLists?.ToArray() ?? Array.Empty<UserListViewModel>();
            }

            public override int ItemCount => _userLists.Length;

            public override int GetItemViewType(int position)
            {
                var item = _userLists[position];
                // The header check comes first, so a row flagged as both header and ad is laid out
                // as a header.
                return item.IsHeader ? ViewTypeHeader : item.IsAd ? ViewTypeAd : ViewTypeItem;
            }

            public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
            {
                var inflater = LayoutInflater.From(parent.Context);
                switch (viewType)
                {
                    case ViewTypeHeader:
                        return new UserListViewHolder(inflater.Inflate(Resource.Layout.user_list_header, parent, false), isHeader: true);
                    case ViewTypeAd:
                        // Init runs only when the inflated root really is an AdControl; otherwise
                        // the view is still wrapped as an ad holder, just without Init.
                        var adView = inflater.Inflate(Resource.Layout.control_ad, parent, false);
                        (adView as AdControl)?.Init();
                        return new UserListViewHolder(adView, isHeader: false, isAd: true);
                    default:
                        return new UserListViewHolder(inflater.Inflate(Resource.Layout.user_list_item, parent, false), isHeader: false);
                }
            }

            /// <summary>
            /// Header rows are filled from their Header, list rows from the row itself. Ad rows,
            /// and rows that are neither, keep the state they got in OnCreateViewHolder.
            /// </summary>
            public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
            {
                try
                {
                    var item = _userLists[position];
                    var viewHolder = (UserListViewHolder)holder;
                    if (item.IsHeader)
                        viewHolder.Fill(item.Header);
                    else if (item.IsItem)
                        viewHolder.Fill(item);
                }
                catch (Exception ex)
                {
                    // The failure is recorded and swallowed, so one bad row leaves that cell
                    // unfilled instead of crashing the whole list.
                    ErrorManagementService.RecordExceptionForAnalytic(ex, nameof(UserListsRecyclerAdapter), nameof(OnBindViewHolder));
                }
            }
        }
    }
}
