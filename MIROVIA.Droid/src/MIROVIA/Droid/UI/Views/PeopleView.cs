/*
 * Creates a PeopleViewModel and a RecyclerView adapter over it, subscribes to the view model's
 * changes, and only then starts the load with the parameters carried by the intent. A change of
 * FullInfo sets the toolbar title and redraws the header row, while a change of AllCredits reloads
 * the whole list; both run on the main thread through the dispatcher. On destroy the handler is
 * removed and the view model is told of a back navigation without awaiting it.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.RecyclerView.Widget;
using com.lorvavex.mirovia.Helpers;
using MIROVIA.Core.Common;
using MIROVIA.Core.ViewModels.People;
using MIROVIA.Droid.UI.Infra;
using MIROVIA.Droid.UI.Services;
using MIROVIA.Droid.UI.Views.ListContent;
using MIROVIA.Helpers.IOC;
using MIROVIA.MVVM.NavigationFramework;

namespace MIROVIA.Droid.UI.Views
{
    /// <summary>
    /// A person of a cast or crew: the person's header (picture, age, birth place, biography) and
    /// the credits grouped as shows and movies, each opening its page.
    /// </summary>
    [Activity(Label = "MIROVIA", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class PeopleView : AppCompatActivity
    {
        private RecyclerView _recyclerView;
        private PeopleRecyclerAdapter _adapter;

        /// <summary>
        /// Set in OnCreate; the adapter is given this same instance, so the list and this page read
        /// one state.
        /// </summary>
        public PeopleViewModel ViewModel { get; set; }

        protected override void AttachBaseContext(Context @base)
        {
            base.AttachBaseContext(AndroidLanguageSetterService.WrapContext(@base));
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            ThemeHelper.PrepareScreen(this, nameof(PeopleView));

            base.OnCreate(savedInstanceState);
            RequestWindowFeature(WindowFeatures.NoTitle);
            SetContentView(Resource.Layout.PeopleView);

            // Created before the adapter, which is built over it.
            ViewModel = new PeopleViewModel();

            InitToolBar();

            _recyclerView = FindViewById<RecyclerView>(Resource.Id.PeopleView_RecyclerView);
            _recyclerView.SetLayoutManager(new LinearLayoutManager(this));
            _adapter = new PeopleRecyclerAdapter(ViewModel);
            _recyclerView.SetAdapter(_adapter);

            // Subscribing before the load starts means every change of the load reaches the list.
            ViewModel.PropertyChanged -= OnViewModelPropertyChanged;
            ViewModel.PropertyChanged += OnViewModelPropertyChanged;

            // The person's data arrives later through property changes, not through the return of
            // this call.
            ViewModel.Init(AndroidNavigationService.GetParameters(Intent));
        }

        protected override void OnResume()
        {
            RotationHelper.SetRotationPreferences(this);
            base.OnResume();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            ViewModel.PropertyChanged -= OnViewModelPropertyChanged;
            // Started without awaiting, since OnDestroy cannot wait; failures are left to
            // FireAndForgetSafeAsync.
            ViewModel.OnNavigatedFromAsync(PageNavigationMode.Back).FireAndForgetSafeAsync();
        }

        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Other property names are ignored.
            switch (e.PropertyName)
            {
                case nameof(PeopleViewModel.FullInfo):
                    ServiceLocatorMirovia.MainThreadDispatcher.RequestMainThreadAction(() =>
                    {
                        if (SupportActionBar != null)
                        {
                            // Before the details load, FullInfo or its name may be null, and the
                            // title stays empty instead.
                            SupportActionBar.Title = ViewModel.FullInfo?.name ?? string.Empty;
                        }

                        // The person's header is the first row.
                        _adapter.NotifyItemChanged(0);
                    });
                    break;
                case nameof(PeopleViewModel.AllCredits):
                    // Reload is passed as a method group, so it runs on the main thread as the
                    // adapter requires.
                    ServiceLocatorMirovia.MainThreadDispatcher.RequestMainThreadAction(_adapter.Reload);
                    break;
            }
        }

        private void InitToolBar()
        {
            ThemeHelper.PrepareToolbar(this, Resource.Id.PeopleView_Toolbar);
            // Empty until FullInfo arrives.
            SupportActionBar.Title = string.Empty;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // The only item is the up button, which closes the page.
            Finish();
            return base.OnOptionsItemSelected(item);
        }
    }
}
