/*
 * Shows one genre's most popular movies or shows in a list, driven by a GenreViewModel that this
 * activity creates for itself. The genre button and the media switch only act on the view model.
 * Its PropertyChanged notifications are moved to the main thread and end either in the toolbar
 * title or in SetAdapter, which puts the data source of the current media kind in the list and
 * starts its first load. The handler is attached before Init so changes raised during Init reach
 * the page, and it is removed on destroy.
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
using MIROVIA.Core.ViewModels.Genres;
using MIROVIA.Domain.Enums;
using MIROVIA.Droid.UI.Infra;
using MIROVIA.Droid.UI.Services;
using MIROVIA.Helpers.IOC;
using MIROVIA.i18n;
using MIROVIA.MVVM.NavigationFramework;

namespace MIROVIA.Droid.UI.Views.Genre
{
    /// <summary>
    /// The most popular shows or movies of a genre, page after page; the genre and the kind of
    /// media can be changed on the page.
    /// </summary>
    [Activity(Label = "MIROVIA", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class GenreView : AppCompatActivity
    {
        private RecyclerView _recyclerView;
        private TextView _switchMediaTypeButton;
        /// <summary>
        /// The data source now in the adapter; SetAdapter compares against it so a repeated
        /// notification for the same list does not build a new adapter.
        /// </summary>
        private ITopGenreItemsDataSource _displayedDatasource;

        public GenreViewModel ViewModel { get; set; }

        protected override void AttachBaseContext(Context @base)
        {
            // Every resource and string this activity reads goes through the wrapped context.
            base.AttachBaseContext(AndroidLanguageSetterService.WrapContext(@base));
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // Runs before base.OnCreate and SetContentView, so what it prepares is in place when
            // the layout is inflated.
            ThemeHelper.PrepareScreen(this, nameof(GenreView));

            base.OnCreate(savedInstanceState);
            // Android requires window features to be requested before SetContentView.
            RequestWindowFeature(WindowFeatures.NoTitle);
            SetContentView(Resource.Layout.GenreView);

            ViewModel = new GenreViewModel();

            // Runs before Init, so the title starts from the new view model's value (empty when
            // null) and is set later by the GenreToDisplay notification.
            InitToolBar();

            var changeGenreButton = FindViewById<TextView>(Resource.Id.GenreView_ChangeGenreButton);
            changeGenreButton.Text = Translations.SearchView_GenreDialog_Title;
            changeGenreButton.Clickable = true;
            // A click handler cannot await, so the genre choice runs as a detached task.
            changeGenreButton.Click += (_, __) => ViewModel.ChangeGenreAsync().FireAndForgetSafeAsync();

            _switchMediaTypeButton = FindViewById<TextView>(Resource.Id.GenreView_SwitchMediaTypeButton);
            _switchMediaTypeButton.Clickable = true;
            // Changing the kind of media builds the list of the other kind for the same genre.
            _switchMediaTypeButton.Click += (_, __) => ViewModel.MediaItemType = ViewModel.MediaItemType == MediaItemType.Movie ? MediaItemType.Show : MediaItemType.Movie;

            _recyclerView = FindViewById<RecyclerView>(Resource.Id.GenreView_RecyclerView);
            _recyclerView.SetLayoutManager(new LinearLayoutManager(this));

            // Removing first keeps the handler attached only once.
            ViewModel.PropertyChanged -= OnViewModelPropertyChanged;
            ViewModel.PropertyChanged += OnViewModelPropertyChanged;

            // The navigation parameters carried by the Intent are handed to the view model.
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

            // Unsubscribing stops the view model from updating views of a destroyed activity.
            ViewModel.PropertyChanged -= OnViewModelPropertyChanged;
            // The view model is told the page was left going back, however it was closed.
            ViewModel.OnNavigatedFromAsync(PageNavigationMode.Back).FireAndForgetSafeAsync();
        }

        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(GenreViewModel.GenreToDisplay):
                    ServiceLocatorMirovia.MainThreadDispatcher.RequestMainThreadAction(() =>
                    {
                        // The action bar can be missing when the dispatched action runs.
                        if (SupportActionBar != null)
                        {
                            SupportActionBar.Title = ViewModel.GenreToDisplay;
                        }
                    });
                    break;
                // All three cases rebuild through SetAdapter, which ignores a list already shown.
                case nameof(GenreViewModel.MediaItemType):
                case nameof(GenreViewModel.ShowsDatasource):
                case nameof(GenreViewModel.MoviesDatasource):
                    ServiceLocatorMirovia.MainThreadDispatcher.RequestMainThreadAction(SetAdapter);
                    break;
            }
        }

        /// <summary>
        /// Shows the list of the current kind of media; a list without a genre starts loading here,
        /// as it does not load by itself.
        /// </summary>
        private void SetAdapter()
        {
            // The button names the other kind: while movies are shown it offers shows.
            _switchMediaTypeButton.Text = ViewModel.MediaItemType == MediaItemType.Movie
                ? Translations.Recommendations_SwitchToShows
                : Translations.Recommendations_SwitchToMovies;

            // With MediaItemType Movie and a ShowsDatasource notification, this picks
            // MoviesDatasource, equal to _displayedDatasource, so only the button text changes.
            ITopGenreItemsDataSource datasource = ViewModel.MediaItemType == MediaItemType.Movie
                ? ViewModel.MoviesDatasource
                : ViewModel.ShowsDatasource;

            if (datasource == null || datasource == _displayedDatasource)
            {
                return;
            }

            _displayedDatasource = datasource;
            _recyclerView.SetAdapter(new GenreResultsRecyclerAdapter(datasource));

            // An empty list not already loading asks for its first page.
            if (datasource.Count == 0 && !datasource.IsLoading)
            {
                datasource.LoadMoreItemsAsync().FireAndForgetSafeAsync();
            }
        }

        private void InitToolBar()
        {
            ThemeHelper.PrepareToolbar(this, Resource.Id.GenreView_Toolbar);
            SupportActionBar.Title = ViewModel.GenreToDisplay ?? string.Empty;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // The only item is the up button, which closes the page.
            Finish();
            // The page is already closing when the base handler runs.
            return base.OnOptionsItemSelected(item);
        }
    }
}
