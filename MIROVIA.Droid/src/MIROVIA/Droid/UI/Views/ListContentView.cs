/*
 * Shows the items of one user list in an Android activity, using a RecyclerView whose layout
 * switches between a linear list and a grid according to a persisted local setting. OnCreate
 * builds a ListContentViewModel, subscribes to its PropertyChanged event and initialises it from
 * the launching Intent. It then sets up the toolbar, the recycler view and the empty placeholder.
 * From then on, view-model property changes drive the title, the menu, adapter rebinding, the
 * refresh indicator and placeholder visibility, while toolbar actions edit, delete, sort or flip
 * the display-mode setting.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using AndroidX.SwipeRefreshLayout.Widget;
using com.lorvavex.mirovia.Helpers;
using MIROVIA.Core.Common;
using MIROVIA.Core.ViewModels.ListContent;
using MIROVIA.Droid.UI.Infra;
using MIROVIA.Droid.UI.Services;
using MIROVIA.Droid.UI.Views.ListContent;
using MIROVIA.Helpers.IOC;
using MIROVIA.i18n;

namespace MIROVIA.Droid.UI.Views
{
    /// <summary>
    /// Portrait is forced here; rotation preferences are also reapplied on every resume.
    /// </summary>
    [Activity(Label = "MIROVIA", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class ListContentView : AppCompatActivity
    {
        #region Fields

        private RecyclerView _recyclerView;
        private TextView _emptyPlaceholder;
        private IMenu _topMenu;
        /// <summary>
        /// Holds the collection currently subscribed for CollectionChanged, so the handler can be
        /// detached before ViewModel.Items is swapped for a new collection.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<UserListItemViewModel> _displayedList;
        private ListContentRecyclerAdapter _currentAdapter;
        private SwipeRefreshLayout _swipeContainer;

        /// <summary>
        /// Stays null until a layout manager is first applied, then records the list/grid mode in
        /// use, so the manager is only replaced when that mode actually changes.
        /// </summary>
        private bool? _lastSeenDisplayModeInList;
        /// <summary>
        /// Both layout managers are created lazily and reused across mode toggles.
        /// </summary>
        private GridLayoutManager _gridLayoutManager;
        private LinearLayoutManager _linearLayoutManager;

        public ListContentViewModel ViewModel { get; set; }
        #endregion

        #region Base Methods 
        protected override void AttachBaseContext(Context @base)
        {
            // Wraps the context before it is attached, so resources resolve in the language the
            // app has chosen.
            base.AttachBaseContext(AndroidLanguageSetterService.WrapContext(@base));
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // Theme and window flags are applied before base.OnCreate and SetContentView, so the
            // inflated views pick them up.
            SetTheme(ThemeHelper.SelectedTheme);

            if (!LocalSettingsService.Instance.Various_DisplayAppInFullscreen)
            {
                this.Window?.ClearFlags(WindowManagerFlags.Fullscreen);
            }
            else
            {
                this.Window?.AddFlags(WindowManagerFlags.Fullscreen);
            }
            
            // Analytics failures are swallowed so they cannot stop the screen from being created.
            try { ServiceLocatorMirovia.AnalyticsService.SendView(nameof(ListContentView)); } catch { }           

            base.OnCreate(savedInstanceState);
            // RequestWindowFeature has to run before SetContentView.
            RequestWindowFeature(WindowFeatures.NoTitle);
            SetContentView(Resource.Layout.ListContentView);

            ViewModel = new ListContentViewModel();
            ViewModel.PropertyChanged -= OnViewModelPropertyChanged;
            ViewModel.PropertyChanged += OnViewModelPropertyChanged;

            // Navigation parameters travel in the Intent that started this activity.
            var parameters = AndroidNavigationService.GetParameters(Intent);
            ViewModel.Init(parameters);

            _swipeContainer = FindViewById<SwipeRefreshLayout>(Resource.Id.swipeContainer);
            _swipeContainer.SetColorSchemeResources(ThemeHelper.SelectedColor);

            // RefreshAsync is not awaited, so Refreshing is set right after the refresh starts;
            // later IsLoading changes update the indicator through ComputeProgressBarVisibility.
            _swipeContainer.Refresh += (_, __) =>
            {
                try { ServiceLocatorMirovia.AnalyticsService.SendAction(nameof(ListContentView), "swipeRefresh"); }
                catch (Exception ex) { ex.WriteLineIfDebuggerAttached(); }

                ViewModel.RefreshAsync(true);
                _swipeContainer.Refreshing = ViewModel.IsLoading;
                VibrationService.ConfirmPullToRefresh();
            };
            // Three times the progress view's end offset means the user must pull noticeably
            // further than the default before a refresh fires.
            _swipeContainer.SetDistanceToTriggerSync(_swipeContainer.ProgressViewEndOffset * 3);

            // Order matters: InitRecyclerView creates the adapter against the found RecyclerView,
            // and InitEmptyPlaceholder must run before anything calls
            // ComputeEmptyPlaceholderVisibility.
            InitToolBar();
            InitRecyclerView();
            InitEmptyPlaceholder();
        }

        protected override void OnResume()
        {
            RotationHelper.SetRotationPreferences(this);
            base.OnResume();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Detaching the handler stops the view model from keeping the destroyed activity alive
            // or calling into its views.
            ViewModel.PropertyChanged -= OnViewModelPropertyChanged;
        }

        #endregion

        #region Commands
      
        #endregion

        #region Methods

        #region Common

        #region Handle VM PropChange
        /// <summary>
        /// Dispatch is by exact property-name strings, so these must match what the view model
        /// raises; any other name is ignored.
        /// </summary>
        private void OnViewModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {            
                // The title is only set once a list is available, and the menu is refreshed
                // because edit and delete visibility depend on that list.
                case "UserListViewModel":
                    if (SupportActionBar != null)
                    {
                        if (ViewModel.UserListViewModel?.UserList != null)
                        {
                            SupportActionBar.Title = ViewModel.UserListViewModel.UserList.Name;
                        }
                    }
                    ManageMenu();
                    break;
                case "Items":
                    // The old collection is unhooked before replacement, so its changes no longer
                    // reach the adapter; when Items is null, no subscription remains.
                    if (_displayedList != null)
                    {
                        _displayedList.CollectionChanged -= DisplayedList_CollectionChanged;
                    }

                    _displayedList = ViewModel.Items;
                    SetListContentAdapter();

                    if (_displayedList != null)
                    {
                        _displayedList.CollectionChanged += DisplayedList_CollectionChanged;
                    }
                    break;
                case "IsLoading":
                    ComputeProgressBarVisibility();
                    break;
                case "IsEmpty":
                    ComputeEmptyPlaceholderVisibility();
                    break;
            }
        }
        private void DisplayedList_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Every collection change triggers a full rebind instead of a per-item notification.
            _currentAdapter?.NotifyDataSetChanged();
        }

        #endregion
        #region pregressbar
        private void ComputeProgressBarVisibility()
        {
            _swipeContainer.Refreshing = ViewModel.IsLoading;
        }
        #endregion
        #region articles entries
        private void InitEmptyPlaceholder()
        {
            _emptyPlaceholder = FindViewById<TextView>(Resource.Id.emptyListPlaceholder);

            _emptyPlaceholder.Text = Translations.Global_NothingToDisplayHere_Text;

            ComputeEmptyPlaceholderVisibility();
        }

        private void ComputeEmptyPlaceholderVisibility()
        {
            // Gone rather than Invisible, so the placeholder takes no space when the list has
            // content.
            _emptyPlaceholder.Visibility = ViewModel.IsEmpty ? ViewStates.Visible : ViewStates.Gone;
        }
        #endregion
        #region articlesList
        /// <summary>
        /// The first call creates the adapter and applies the layout manager before SetAdapter,
        /// because the grid span lookup is built from this adapter. Later calls reuse the adapter
        /// and only push the mode and the new items.
        /// </summary>
        private void SetListContentAdapter()
        {
            if (_currentAdapter == null)
            {
                _currentAdapter = new ListContentRecyclerAdapter(ViewModel.Items, !LocalSettingsService.Instance.UI_ListContentDisplayedInList);
                UpdateRecyclerViewLayoutManagerIfNecessary();
                _recyclerView.SetAdapter(_currentAdapter);
                return;
            }

            UpdateRecyclerViewLayoutManagerIfNecessary();
            _currentAdapter.DisplayedAsGrid = !LocalSettingsService.Instance.UI_ListContentDisplayedInList;
            _currentAdapter.UpdateData(ViewModel.Items);
        }

        private void UpdateRecyclerViewLayoutManagerIfNecessary()
        {
            // On first run, list mode is chosen when HowMuchColumn is 2 or less (2 columns gives
            // list, 3 gives grid). The set-once flag keeps the user's later choice from being
            // overwritten.
            if (!LocalSettingsService.Instance.UI_ListContentDisplayedInListSettingSetOnce)
            {
                LocalSettingsService.Instance.UI_ListContentDisplayedInList = ListContentViewSpanSizeLookup.HowMuchColumn <= 2;
                LocalSettingsService.Instance.UI_ListContentDisplayedInListSettingSetOnce = true;
            }

            _currentAdapter.DisplayedAsGrid = !LocalSettingsService.Instance.UI_ListContentDisplayedInList;

            // Leaving an unchanged mode alone avoids resetting the layout manager, and with it the
            // scroll position, on every Items change.
            if (_lastSeenDisplayModeInList != null &&
                _lastSeenDisplayModeInList.Value == LocalSettingsService.Instance.UI_ListContentDisplayedInList)
            {
                return;
            }

            if (LocalSettingsService.Instance.UI_ListContentDisplayedInList)
            {
                if (_linearLayoutManager == null)
                {
                    _linearLayoutManager = new LinearLayoutManager(this);
                }

                _recyclerView.SetLayoutManager(_linearLayoutManager);
            }
            else
            {
                if (_gridLayoutManager == null)
                {
                    // The column count is read only when the grid manager is created; the reused
                    // manager keeps that count.
                    _gridLayoutManager = new GridLayoutManager(this, ListContentViewSpanSizeLookup.HowMuchColumn);
                    _gridLayoutManager.SetSpanSizeLookup(new ListContentViewSpanSizeLookup(_currentAdapter, _recyclerView));
                }

                _recyclerView.SetLayoutManager(_gridLayoutManager);
            }

            _lastSeenDisplayModeInList = LocalSettingsService.Instance.UI_ListContentDisplayedInList;
        }
      

        private void InitRecyclerView()
        {
            _recyclerView = FindViewById<RecyclerView>(Resource.Id.recyclerView);
            // Tells the RecyclerView its own size does not depend on the adapter's contents.
            _recyclerView.HasFixedSize = true;
            SetListContentAdapter();
        }
        #endregion
        #region toolbar
        private void InitToolBar()
        {
            var toolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(toolbar);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            // Negative top padding is scaled by density / 3.5. At density 3.5 it is -14 px; at
            // density 2 it is -14 * 2 / 3.5 = -8 px; with no metrics, density defaults to 1 and
            // gives -4 px.
            int dp = (int)(-14f * ((Android.Content.Res.Resources.System?.DisplayMetrics?.Density ?? 1f) / 3.5f));

            // Restyles every TextView child of the toolbar, such as the title, with a bold face, a
            // scaled size and the padding above.
            for (int i = 0; i < toolbar.ChildCount; i++)
            {
                if (toolbar.GetChildAt(i) is TextView tv)
                {
                    tv.Typeface = BoldTypeFacedTextView.BoldTypeface.Value;
                    tv.SetTextSize(Android.Util.ComplexUnitType.Px, tv.TextSize * BoldTypeFacedTextView.FontSizeFactor);
                    tv.SetPadding(0, dp, 0, 0);
                }
            }

            // The title stays blank until a UserListViewModel change supplies the list name.
            SupportActionBar.Title = "";
        }
        #endregion
        #region ActionBar
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.action_menu_on_list, menu);
            // ManageMenu returns early until _topMenu is set, so it is called again here in case
            // the list arrived before the menu was created.
            _topMenu = menu;
            ManageMenu();
            // Started without awaiting; its delay lets the action views be laid out first.
            DisableLongCLickAsync();
            return base.OnCreateOptionsMenu(menu);
        }

        private void ManageMenu()
        {
            if (ViewModel.UserListViewModel == null ||
                _topMenu == null)
            {
                return;
            }

            var menuEdit = _topMenu.FindItem(Resource.Id.actionEdit);
            menuEdit.SetVisible(ViewModel.UserListViewModel.CanEdit);
            menuEdit.SetTitle(Translations.Show_List_Edit_Text);

            var menuDelete = _topMenu.FindItem(Resource.Id.actionDelete);
            menuDelete.SetVisible(ViewModel.UserListViewModel.CanDelete);
            // The shared delete text is lower-cased and then capitalized for this menu.
            menuDelete.SetTitle(Translations.Global_Delete_Text.ToLowerInvariant().Capitalize());

            // Only the toggle that switches to the other mode is visible. In list mode
            // actionListContentList is shown, and tapping it sets the setting to grid.
            if (LocalSettingsService.Instance.UI_ListContentDisplayedInList)
            {
                _topMenu.FindItem(Resource.Id.actionListContentLettric)?.SetVisible(false);
                _topMenu.FindItem(Resource.Id.actionListContentList)?.SetVisible(true);
            }
            else
            {
                _topMenu.FindItem(Resource.Id.actionListContentList)?.SetVisible(false);
                _topMenu.FindItem(Resource.Id.actionListContentLettric)?.SetVisible(true);
            }
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.actionEdit:
                    ServiceLocatorMirovia.NavigationService.NavigateToCreateAListPage(ViewModel.UserListViewModel);
                    break;
                case Resource.Id.actionDelete:
                    {
                        ViewModel?.DeleteAsync();
                        break;
                    }
                case Resource.Id.actionSort:
                    {
                        ViewModel.ChangeSortAsync();
                        break;
                    }
                // The setting is written first, so ManageMenu and any later adapter setup read the
                // new mode. The layout itself is reapplied only when an Items change reaches
                // OnViewModelPropertyChanged.
                case Resource.Id.actionListContentList:
                    LocalSettingsService.Instance.UI_ListContentDisplayedInList = false;
                    ManageMenu();
                    ViewModel.SimulateItemsChange();
                    break;
                case Resource.Id.actionListContentLettric:
                    LocalSettingsService.Instance.UI_ListContentDisplayedInList = true;
                    ManageMenu();
                    ViewModel.SimulateItemsChange();
                    break;
                // Home and any unhandled item id close the activity.
                case Resource.Id.home:
                default:
                    this.Finish();
                    break;
            }
            // The base handler still runs after each case.
            return base.OnOptionsItemSelected(item);
        }

        #endregion
        private async Task DisableLongCLickAsync()
        {
            // The 300 ms delay gives the toolbar time to create its action views. If the sort view
            // is missing or its parent is not a ViewGroup, nothing is changed; otherwise
            // long-click is turned off for every sibling in that parent.
            await Task.Delay(300);
            //remove long press we sometimes use menu button as a switch
            // Find the view by the specified resource ID
            View? toFindView = FindViewById(Resource.Id.actionSort);

            // Get the parent of the found view
            IViewParent? parentOfToFindView = toFindView?.Parent;

            if (parentOfToFindView is not ViewGroup parentViewGroup)
            {
                return;
            }

            // Iterate through all child views of the parentViewGroup
            for (int i = 0; i < parentViewGroup.ChildCount; i++)
            {
                // Get the current child view
                View childView = parentViewGroup.GetChildAt(i);

                // Set LongClickable to false for the current child view
                childView.LongClickable = false;
            }
        }
        #endregion

        #endregion
    }
}
