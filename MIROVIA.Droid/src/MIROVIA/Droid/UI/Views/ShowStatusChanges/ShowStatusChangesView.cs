/*
 * Hosts the show status change list screen in an activity. OnCreate sets the theme and window
 * flags, reports the view to analytics, and inflates the layout. It then wires pull-to-refresh,
 * creates the view model, builds the toolbar, list and empty placeholder, and starts the first
 * load. After that the view model's PropertyChanged drives the screen. IsLoading sets the refresh
 * spinner, IsEmpty shows or hides the placeholder, and Items creates or updates the list adapter.
 * Any options item, including home-up, closes the activity.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using AndroidX.AppCompat.App;
using MIROVIA.Core.ViewModels.ShowStatusChanges;
using MIROVIA.i18n;
using R = global::Android.Resource;

using System.Threading.Tasks;
using MIROVIA.Helpers.IOC;
using System;
using MIROVIA.Droid.UI.Services;
using Android.Content;
using Android.Views;
using MIROVIA.Droid.UI.Infra;
using MIROVIA.Core.Common;
using com.lorvavex.mirovia.Helpers;
using AndroidX.RecyclerView.Widget;
using MIROVIA.Helpers.WeakSubscription;
using MIROVIA.Domain;
using Android.Widget;

namespace MIROVIA.Droid.UI.Views.ShowStatusChanges
{
    [Activity(Label = "MIROVIA", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ShowStatusChangesView : AppCompatActivity
    {
        public ShowStatusChangesViewModel ViewModel { get; set; } = null!;
        
        protected override void AttachBaseContext(Context @base)
        {
            // Wraps the base context so the app's language setting applies to this activity's
            // resources.
            base.AttachBaseContext(AndroidLanguageSetterService.WrapContext(@base));
        }

        protected override void OnCreate(Bundle? savedInstanceState)
        {
            // The theme is set before base.OnCreate and SetContentView so the inflated views pick
            // it up.
            this.SetTheme(ThemeHelper.SelectedTheme);

            // Fullscreen depends on a local setting. LayoutNoLimits is added when fullscreen is on
            // and cleared otherwise.
            if (!LocalSettingsService.Instance.Various_DisplayAppInFullscreen)
            {
                Window?.ClearFlags(WindowManagerFlags.LayoutNoLimits);

            }
            else
            {
                Window?.AddFlags(WindowManagerFlags.LayoutNoLimits);
            }

            // An analytics failure is caught and written out so it cannot stop the screen from
            // opening.
            try
            {
                ServiceLocatorMirovia.AnalyticsService.SendView("ShowStatusChangesView");
            }
            catch (Exception e)
            {
                e.WriteLineIfDebuggerAttached();
            }

            base.OnCreate(savedInstanceState);
            
            // Android requires window features to be requested before content is set, so this
            // comes before SetContentView.
            RequestWindowFeature(WindowFeatures.NoTitle);
            SetContentView(Resource.Layout.show_status_changes_view);

       
            
            _swipeContainer = FindViewById<AndroidX.SwipeRefreshLayout.Widget.SwipeRefreshLayout>(Resource.Id.swipe_container)!;
            _swipeContainer.SetColorSchemeResources(ThemeHelper.SelectedColor);
            // The handler uses ViewModel, which is assigned further down. It only runs on a user
            // pull, after OnCreate has finished.
            _swipeContainer.Refresh += (_, __) =>
            {
                
                try
                {
                    ServiceLocatorMirovia.AnalyticsService.SendAction("ShowStatusChangesView", "swipeRefresh");
                }
                catch (Exception E)
                {
                    E.WriteLineIfDebuggerAttached();
                }
                
                // Not awaited. The spinner state is read straight away and corrected later by
                // IsLoading change notifications.
                ViewModel.RefreshAsync(reload: true);
                
                _swipeContainer.Refreshing = ViewModel.IsLoading;
                VibrationService.ConfirmPullToRefresh();
            };
            // The pull needed to trigger a refresh is three times the spinner's end offset.
            _swipeContainer.SetDistanceToTriggerSync(_swipeContainer.ProgressViewEndOffset * 3);
    
          
            // The view model must exist before InitRecyclerView and InitEmptyPlaceholder, which
            // both read from it.
            ViewModel = new ShowStatusChangesViewModel();
            InitToolBar();
            InitRecyclerView();
            InitEmptyPlaceholder();
            
            // Removing before adding ensures the handler is attached only once.
            ViewModel.PropertyChanged -= OnViewModelPropertyChanged;
            ViewModel.PropertyChanged += OnViewModelPropertyChanged;
            
            // The first load uses reload false. Pull-to-refresh uses reload true.
            ViewModel.RefreshAsync(reload: false);
            
        }

        protected override void OnResume()
        {
            // Rotation preferences are applied on every resume, before the base call.
            RotationHelper.SetRotationPreferences(this);
            base.OnResume();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Detaching the handler stops later view model changes from reaching views that are
            // already destroyed.
            ViewModel.PropertyChanged -= OnViewModelPropertyChanged;
        }
        private void OnViewModelPropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Property names not listed here are ignored.
            switch (e.PropertyName)
            {
                case nameof(ViewModel.IsLoading):
                    ComputeProgressBarVisibility();
                    break;
                case nameof(ViewModel.IsEmpty):
                    ComputeEmptyPlaceholderVisibility();
                    break;
                case nameof(ViewModel.Items):
                    SetListContentAdapter();
                    break;
            }
        }

        private void ComputeProgressBarVisibility()
        {
            _swipeContainer.Refreshing = ViewModel.IsLoading;
        }
        
        private void InitEmptyPlaceholder()
        {
            _emptyPlaceholder = FindViewById(Resource.Id.empty_placeholder)!;
            FindViewById<TextView>(Resource.Id.empty_text)!.Text = Translations.Global_NothingToDisplayHere_Text;

            ComputeEmptyPlaceholderVisibility();
        }
        
        private void ComputeEmptyPlaceholderVisibility()
        {
            _emptyPlaceholder.Visibility = ViewModel.IsEmpty ? ViewStates.Visible : ViewStates.Gone;
        }

        private void SetListContentAdapter()
        {
            // The first call creates the adapter and layout manager and attaches them. Later calls
            // only hand the adapter the new Items list.
            if (_currentAdapter  == null)
            {
                _currentAdapter = new ShowStatusChangesRecyclerAdapter(ViewModel.Items);
              
                if (_linearLayoutManager == null)
                {
                    _linearLayoutManager = new LinearLayoutManager(this);
                }
                _recyclerView.SetLayoutManager(_linearLayoutManager);

                _recyclerView.SetAdapter(_currentAdapter);
            }
            else
            {
                _currentAdapter.UpdateData(ViewModel.Items);
            }
        }

        private void InitRecyclerView()
        {
           _recyclerView = FindViewById<RecyclerView>(Resource.Id.recycler_view)!;
            // Tells the RecyclerView its size does not depend on the adapter's contents.
            _recyclerView.HasFixedSize = true;
            
            SetListContentAdapter();
        }

        private void InitToolBar()
        {
            var toolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar)!;
            SetSupportActionBar(toolbar);
            SupportActionBar!.SetDisplayHomeAsUpEnabled(true);
            
            var density = Android.Content.Res.Resources.System!.DisplayMetrics!.Density; 
            // Shifts the title up in proportion to density: 3.5 gives -14 px, 2.0 gives -8 px.
            int offsetY = (int)(-14 * (density / 3.5f));
            
            //Specify the font and size to the toolbar title
            for (int i = 0; i < toolbar.ChildCount; i++)
            {
                View view = toolbar.GetChildAt(i);

                if (view is TextView tv)
                {
                    tv.Typeface = BoldTypeFacedTextView.BoldTypeface.Value;
                    // Scales the current pixel size by FontSizeFactor and applies it in pixels so
                    // no further density scaling happens.
                    tv.SetTextSize(Android.Util.ComplexUnitType.Px, tv.TextSize * BoldTypeFacedTextView.FontSizeFactor);
                    tv.SetPadding(0, offsetY, 0, 0);
                }
            }
            
            SupportActionBar!.Title = Translations.ShowStatusChangesPageTitle;
        }

        /// <summary>
        /// variable storing top menu
        /// </summary>
        private IMenu? _topMenu;

        private RecyclerView _recyclerView = null!;
        private View _emptyPlaceholder = null!;
        private AndroidX.SwipeRefreshLayout.Widget.SwipeRefreshLayout _swipeContainer = null!;
        private ShowStatusChangesRecyclerAdapter _currentAdapter = null!;
        private LinearLayoutManager _linearLayoutManager = null!;

        public override bool OnCreateOptionsMenu(IMenu? menu)
        {
            _topMenu = menu;
            // Not awaited. The menu is returned straight away and the long-click change runs after
            // a short delay.
            DisableLongCLickAsync();
            
            
            return base.OnCreateOptionsMenu(menu);
        }


        /// <summary>
        /// have to do a little hack for longclick, because that evil disabled the droids the option to disable it. 
        /// </summary>
        private async Task DisableLongCLickAsync()
        {
            await Task.Delay(300);
            //We need to wait a little to let the droid do its restoration magic and set the longclick thingy of death.
            //It will only work once though, so have to use a dirty hack here. 

            var topMenuParent = FindViewById(Resource.Id.enable)?.Parent as ViewGroup;

            if (topMenuParent == null)
            {
                return;
            }

            for (int i = 0; i < topMenuParent.ChildCount; i++)
            {
                {
                    topMenuParent.GetChildAt(i)!.LongClickable = false;
                }
            }
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            var id = item.ItemId;

            // Every options item, including home-up, finishes the activity. The item id is not
            // checked.
            Finish();
            
            return base.OnOptionsItemSelected(item);
        }
    }
}
