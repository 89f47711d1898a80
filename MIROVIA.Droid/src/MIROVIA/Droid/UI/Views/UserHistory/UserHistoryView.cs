using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using AndroidX.SwipeRefreshLayout.Widget;
using com.lorvavex.mirovia.Helpers;
using MIROVIA.Core;
using MIROVIA.Core.Common;
using MIROVIA.Core.ViewModels.Home;
using MIROVIA.Droid.UI.Infra;
using MIROVIA.Droid.UI.Services;
using MIROVIA.Droid.UI.Views.Home.History;
using MIROVIA.Helpers.IOC;
using MIROVIA.i18n;
using PopupMenu = Android.Widget.PopupMenu;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace MIROVIA.Droid.UI.Views.UserHistory
{
    /// <summary>
    /// Friends' History
    /// </summary>
    [Activity(Label = "MIROVIA", ScreenOrientation = ScreenOrientation.Behind)]
    public class UserHistoryView: AppCompatActivity
    {
        /// <summary>
        /// Gets or sets the current ViewModel
        /// </summary>
        public HomeViewModel ViewModel { get; set; }

        /// <summary>
        /// Stores the menu top displayable on the top
        /// </summary>
        private IMenu _topMenu;

        /// <summary>
        /// RecyclerView that displays the list of items
        /// </summary>
        private RecyclerView _recyclerView;

        /// <summary>
        /// Empty placeholder
        /// </summary>
        private View _emptyPlaceholder;

        /// <summary>
        /// Swipe to refresh interaction
        /// </summary>
        private SwipeRefreshLayout _swipeContainer;
        private IMainThreadDispatcher _mainThreadDispatcher;

        protected override void AttachBaseContext(Context @base)
        {
            // Needed to change language at runtime
            base.AttachBaseContext(AndroidLanguageSetterService.WrapContext(@base));
        }

        /// <summary>
        /// Entry point when user arrives on this page
        /// </summary>
        /// <param name="savedInstanceState">Saved intance</param>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            _mainThreadDispatcher = ServiceLocatorMirovia.MainThreadDispatcher;
            #region Theme and fullscreen management

            SetTheme(ThemeHelper.SelectedTheme);

            if(LocalSettingsService.Instance.Various_DisplayAppInFullscreen)
                Window?.AddFlags(WindowManagerFlags.Fullscreen);
            else
                Window?.ClearFlags(WindowManagerFlags.Fullscreen);

            #endregion

            // An analytics failure must not stop the page from opening.
            try
            {
                ServiceLocatorMirovia.AnalyticsService.SendView("UserHistoryView");
            }
            catch(Exception e)
            {
                e.WriteLineIfDebuggerAttached();
            }

            // The theme is set before base.OnCreate so that views inflated below pick it up.
            base.OnCreate(savedInstanceState);

            // Disable Title (overriden at toolbar)
            RequestWindowFeature(WindowFeatures.NoTitle);
            // Views can only be found after the layout is set, and the no-title feature must be
            // requested before it.
            SetContentView(Resource.Layout.view_user_history);

            _swipeContainer = FindViewById<SwipeRefreshLayout>(Resource.Id.swipeContainer);

            _swipeContainer?.SetColorSchemeResources(ThemeHelper.SelectedColor);

            _swipeContainer.Refresh += (_, __) =>
            {
                try
                {
                    ServiceLocatorMirovia.AnalyticsService.SendAction("UserHistoryView", "swipeRefresh");
                }
                catch(Exception e)
                {
                    e.WriteLineIfDebuggerAttached();
                }
                ViewModel.LoadFriendsHistoryAsync(true, true);
                _swipeContainer.Refreshing = ViewModel.IsLoading;
                VibrationService.ConfirmPullToRefresh();
            };

            // Pulling must travel three times the indicator's resting end offset before a refresh
            // fires; an end offset of 64 px gives 192 px.
            _swipeContainer.SetDistanceToTriggerSync(_swipeContainer.ProgressViewEndOffset * 3);

            // The view model must exist before InitRecyclerView, InitEmptyPlaceholder and the
            // subscription below, which all read it.
            ViewModel = new HomeViewModel();

            _filterPart = FindViewById<View>(Resource.Id.phoneBottomPart);
            var title = FindViewById<TextView>(Resource.Id.textFromLargeLayout);

            title.Text = Translations.Global_Filters;
            _filterPart.Clickable = true;
            _filterPart.Click += OnFilterPartClicked;

            InitToolBar();

            InitRecyclerView();

            InitEmptyPlaceholder();

            // Register on ViewModel modifications
            ViewModel.PropertyChanged -= OnViewModelPropertyChanged;
            // Subscribing after the views are initialised and before the load means the load's
            // notifications find every view ready. The removal just above keeps a single
            // subscription.
            ViewModel.PropertyChanged += OnViewModelPropertyChanged;

            // The load only starts here; the list, placeholder and spinner update through
            // OnViewModelPropertyChanged.
            ViewModel.LoadFriendsHistoryAsync(true, true);
        }

        /// <summary>
        /// Manages user press on filter part of the bottom bar
        /// </summary>
        private void OnFilterPartClicked(object sender, EventArgs e)
        {
            ServiceLocatorMirovia.AnalyticsService.SendAction("action", "open filter menu");
            // The wrapper applies the popup style to this menu only.
            Context wrapper = new ContextThemeWrapper(_filterPart.Context, Resource.Style.popupMenuStyleForUserHistory);
            var popup = new PopupMenu(wrapper, _filterPart);
            popup.Inflate(Resource.Menu.filters_for_userhistory);
            var includeFriendsButton = popup.Menu?.FindItem(Resource.Id.filterFriendsHistory_IncludeIFriendsButton);
            includeFriendsButton?.SetVisible(true);
            // The title names the action a tap performs: with friends included it offers showing
            // only the user's own history.
            includeFriendsButton?.SetTitle(LocalSettingsService.Instance.IncludeFriendsHistoryInDisplayedHistory
                ? Translations.Home_UserHistory_Filter_OnlyYours
                : Translations.Home_UserHistory_Filter_IncludeFriends);
            popup.Show();

            // A new popup is built on every click, so each popup gets exactly one handler.
            popup.MenuItemClick += Menu_MenuItemClick;
        }

        /// <summary>
        /// Triggered when user clicks on a menu item, whichever it is: toggles the inclusion of friends' history and reloads it
        /// </summary>
        private void Menu_MenuItemClick(object sender, PopupMenu.MenuItemClickEventArgs e)
        {
            // Any item toggles the setting, since the menu has a single action.
            LocalSettingsService.Instance.IncludeFriendsHistoryInDisplayedHistory = !LocalSettingsService.Instance.IncludeFriendsHistoryInDisplayedHistory;
            // Reload Home one too
            HomeView.ViewModel.LoadFriendsHistoryAsync(true, true);
            // This page reloads with the setting just changed.
            ViewModel.LoadFriendsHistoryAsync(true, true);
        }

        /// <summary>
        /// Resume case where you come back to the app and another app has forcely rotate it otherwise
        /// </summary>
        protected override void OnResume()
        {
            // Rotation preferences are reapplied before resuming, so a rotation forced by another
            // app is overridden.
            RotationHelper.SetRotationPreferences(this);
            base.OnResume();
        }

        /// <summary>
        /// Triggered when user exits this page
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Unsubscribing stops the view model from calling into a destroyed activity.
            ViewModel.PropertyChanged -= OnViewModelPropertyChanged;
        }

        /// <summary>
        /// Called when properties of the <see cref="ViewModel"/> are changed
        /// </summary>
        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch(e.PropertyName)
            {
                case nameof(HomeViewModel.IsUserHistoryEmpty):
                    // Notifications can come from other threads, so the view update is marshalled
                    // to the main thread.
                    _mainThreadDispatcher.RequestMainThreadAction(ComputeEmptyPlaceholderVisibility);
                    break;

                case nameof(HomeViewModel.IsFriendsHistoryInErrorBecauseOfTrakt):
                case nameof(HomeViewModel.IsFriendHistoryInError):
                    // Notifications can come from other threads, so view updates are marshalled to
                    // the main thread.
                    _mainThreadDispatcher.RequestMainThreadAction(ComputeEmptyPlaceholderVisibility);
                    break;

                case nameof(HomeViewModel.IsLoadingFriendsHistory):
                    _mainThreadDispatcher.RequestMainThreadAction(() =>
                    {
                        ComputeProgressBarVisibility();
                        ComputeEmptyPlaceholderVisibility();
                    });
                    break;

                case nameof(HomeViewModel.FriendsHistoryItems):
                    // Every change of the item collection builds a new adapter.
                    _mainThreadDispatcher.RequestMainThreadAction(SetListContentAdapter);
                    break;
            }
        }

        private void ComputeProgressBarVisibility()
        {
            // The spinner follows IsLoadingFriendsHistory, replacing the value set when the pull
            // started.
            _swipeContainer.Refreshing = ViewModel.IsLoadingFriendsHistory;
        }

        /// <summary>
        /// Sets up the placeholder that is displayed when there is no item to display
        /// </summary>
        private void InitEmptyPlaceholder()
        {
            _emptyPlaceholder = this.FindViewById(Resource.Id.placeholder);
            var text = FindViewById<TextView>(Resource.Id.text);

            text.Text = Translations.Global_NothingToDisplayHere_Text;

            // Do it once in order to compute visibility at start
            ComputeEmptyPlaceholderVisibility();
        }

        /// <summary>
        /// Computes visibility of the column placeholder according to current state
        /// </summary>
        private void ComputeEmptyPlaceholderVisibility()
        {
            // Only IsFriendHistoryEmpty decides this, whichever property triggered the recompute,
            // so the placeholder stays visible while loading if the list is empty.
            _emptyPlaceholder.Visibility = ViewModel.IsFriendHistoryEmpty ? ViewStates.Visible : ViewStates.Gone;
        }
        LinearLayoutManager _linearLayoutManager;

        /// <summary>
        /// Populates <see cref="_recyclerView"/> with relevant items and the layout manager needed
        /// </summary>
        private void SetListContentAdapter()
        {
            // Do it only if needed since it results in resetting any scroll made in either case
            if(_currentAdapter == null)
            {
                // We build a fresh Layout manager from scratch instead of resetting a null instance with SetLayoutManager(null) to avoid a leak
                // Indeed, SetLayoutManager(null), when it already exists call setAdapter(null) on the underlying managed arrayadapter, that frees the aggregated item.
                // However this aggregated item has been set on the base adapter as a weak reference.
                // Follow the explanation here : https://stackoverflow.com/questions/36277962/how-to-prevent-sublists-repeating-when-switching-adapters-on-a-recyclerview
                if(_linearLayoutManager == null)
                    _linearLayoutManager = new LinearLayoutManager(this);
                // The same layout manager instance is attached on the first call only.
                _recyclerView.SetLayoutManager(_linearLayoutManager);
            }

            // A new adapter wraps the current collection on every call.
            _currentAdapter = new UserHistoryRecyclerAdapter(ViewModel.FriendsHistoryItems);
            _recyclerView.SetAdapter(_currentAdapter);
        }
        UserHistoryRecyclerAdapter _currentAdapter;

        /// <summary>
        /// Sets up the <see cref="_recyclerView"/>
        /// </summary>
        private void InitRecyclerView()
        {
            _recyclerView = FindViewById<RecyclerView>(Resource.Id.listItemsContent);

            _recyclerView.HasFixedSize = true;
            // This first call attaches the layout manager, since no adapter exists yet.
            SetListContentAdapter();
        }

        /// <summary>
        /// Sets up the custom toolbar
        /// </summary>
        private void InitToolBar()
        {
            var toolbar = FindViewById<Toolbar>(Resource.Id.toolbar_actionbar);
            SetSupportActionBar(toolbar);

            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            float scale = Android.Content.Res.Resources.System.DisplayMetrics.Density;
            // The offset scales with density relative to 3.5 and the cast truncates toward zero:
            // density 3.5 gives -14 px and density 1.75 gives -7 px.
            var pixelOffset = (int) (-14f * (scale / 3.5f));

            for(int i = 0; i < toolbar.ChildCount; i++)
            {
                if(toolbar.GetChildAt(i) is TextView textViewIter)
                {
                    textViewIter.Typeface = BoldTypeFacedTextView.BoldTypeface.Value;
                    // TextSize is already in pixels, so the scaled size is applied in Px to keep
                    // density from being applied twice.
                    textViewIter.SetTextSize(ComplexUnitType.Px, textViewIter.TextSize * BoldTypeFacedTextView.FontSizeFactor);
                    textViewIter.SetPadding(0, pixelOffset, 0, 0);
                }
            }

            SupportActionBar.Title = Translations.Home_UserHistory_PanelTitle_Header;
        }

        /// <summary>
        /// Creates the top menu settings
        /// </summary>
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            _topMenu = menu;
            DisableLongCLickAsync();
            return base.OnCreateOptionsMenu(menu);
        }

        /// <summary>
        /// Handles user touches on one of the displayed menu item on top
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            var id = item.ItemId;
            // Any top menu item, Up included, closes the page.
            Finish();
            return base.OnOptionsItemSelected(item);
        }

        private View _filterPart;

        /// <summary>
        /// For cosmetic issue, disable the long click feature on the toolbar for this page
        /// </summary>
        private async Task DisableLongCLickAsync()
        {
            // Don't know why, otherwise some views are still longclickable
            await Task.Delay(300);

            // If the filter action view or its parent is absent, nothing changes; otherwise every
            // sibling in that parent loses long-click.
            if(!(FindViewById(Resource.Id.action_filter_by_content_type)?.Parent is ViewGroup parent))
                return;

            for(int i = 0; i < parent.ChildCount; i++)
            {
                parent.GetChildAt(i).LongClickable = false;
            }
        }
    }
}
