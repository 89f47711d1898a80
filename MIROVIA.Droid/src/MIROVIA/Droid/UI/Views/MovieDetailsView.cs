/*
 * Hosts the movie page and keeps its toolbar in step with the movie. The activity creates the view
 * model, subscribes to its changes and sets up the pager, and only after that starts the view
 * model from the navigation parameters. Later changes to the movie reach the toolbar title or the
 * menu through the main-thread dispatcher. Menu taps hand the movie's id and title to the services
 * and do not wait for them to finish. The static menu and share helpers take their activity, menu
 * and movie as arguments, so the movie lists can call them as well.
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
using AndroidX.ViewPager.Widget;
using com.lorvavex.mirovia.Helpers;
using MIROVIA.Common;
using MIROVIA.Core.Common;
using MIROVIA.Core.DataManagement;
using MIROVIA.Core.ViewModels.MovieDetails;
using MIROVIA.Domain.Enums;
using MIROVIA.Droid.UI.Infra;
using MIROVIA.Droid.UI.Services;
using MIROVIA.Droid.UI.Views.MovieDetails;
using MIROVIA.Helpers.IOC;
using MIROVIA.i18n;
using MIROVIA.MVVM.NavigationFramework;

namespace MIROVIA.Droid.UI.Views
{
    /// <summary>
    /// Movie page: the info and comments tabs (MovieDetailsPageAdapter) over the view model built
    /// from the navigation parameters, and the movie menu in the toolbar.
    /// </summary>
    [Activity(Label = "MIROVIA", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class MovieDetailsView : AppCompatActivity
    {
        #region Fields

        /// <summary>
        /// Created in OnCreate, with its tab adapter, and not read again afterwards.
        /// </summary>
        private ViewPager _viewPager;
        /// <summary>
        /// Null until OnCreateOptionsMenu runs, so a state change that comes in earlier is dropped
        /// by ManageMenu; the inflated menu then picks up the current state when it is created.
        /// </summary>
        private IMenu _topMenu;
        /// <summary>
        /// Set by every pause and cleared by the next resume, so only a resume that follows a pause
        /// calls OnNavigatedBack; the first resume after OnCreate does not.
        /// </summary>
        private bool _wasPaused;

        public MovieDetailsViewModel ViewModel { get; set; }

        /// <summary>
        /// The root of the page, redrawn by the tabs once their content has changed size.
        /// </summary>
        public ViewGroup RootCoordinatorLayout { get; set; }

        #endregion

        #region Base Methods

        protected override void AttachBaseContext(Context @base)
        {
            // Every resource lookup the activity makes goes through the wrapped context, because
            // it replaces the base context before anything is inflated.
            base.AttachBaseContext(AndroidLanguageSetterService.WrapContext(@base));
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // Runs before base.OnCreate and before the layout is set, so whatever it applies to
            // the activity is already in place when the views are inflated.
            ThemeHelper.PrepareScreen(this, nameof(MovieDetailsView));

            base.OnCreate(savedInstanceState);
            // Android accepts window features only before SetContentView, which is why this call
            // comes first.
            RequestWindowFeature(WindowFeatures.NoTitle);

            // The tabs take the view model from this activity when the pager creates them, so it
            // exists before the layout is set.
            ViewModel = new MovieDetailsViewModel();
            ViewModel.PropertyChanged -= OnViewModelPropertyChanged;
            ViewModel.PropertyChanged += OnViewModelPropertyChanged;

            SetContentView(Resource.Layout.MovieDetailsView);

            RootCoordinatorLayout = FindViewById<ViewGroup>(Resource.Id.MovieDetailsView_RootCoordinatorLayout);

            InitToolBar();

            _viewPager = FindViewById<ViewPager>(Resource.Id.MovieDetailsView_ViewPager);
            _viewPager.Adapter = new MovieDetailsPageAdapter(SupportFragmentManager);

            // Runs last, so the property changes that Init raises find the handler and the pager
            // already in place.
            ViewModel.Init(AndroidNavigationService.GetParameters(Intent));
        }

        protected override void OnPause()
        {
            _wasPaused = true;
            base.OnPause();
        }

        protected override void OnResume()
        {
            RotationHelper.SetRotationPreferences(this);
            base.OnResume();

            // Coming back from a page opened from here.
            if (_wasPaused)
            {
                _wasPaused = false;
                // This call is made on any resume that follows a pause, not only on a return from
                // a page opened here.
                ViewModel.OnNavigatedBack();
            }
        }

        protected override void OnDestroy()
        {
            // The handler is removed before the view model is told it was left, so changes raised
            // while it detaches no longer reach this destroyed activity.
            base.OnDestroy();

            ViewModel.PropertyChanged -= OnViewModelPropertyChanged;
            // Leaving the page detaches the view model from the services and cancels its loads.
            ViewModel.OnNavigatedFromAsync(PageNavigationMode.Back).FireAndForgetSafeAsync();
        }

        #endregion

        #region Methods

        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The toolbar and the menu are touched only through the dispatcher's main-thread
            // action, whatever thread raised the change; any other property is ignored.
            switch (e.PropertyName)
            {
                case nameof(MovieDetailsViewModel.MovieInfo):
                    ServiceLocatorMirovia.MainThreadDispatcher.RequestMainThreadAction(ComputeTitle);
                    break;
                // The flag that the state is known and the four list and recommendation states all
                // feed into the menu visibility, so any of them redraws the whole menu.
                case nameof(MovieDetailsViewModel.IsMovieManagedComputedOnce):
                case nameof(MovieDetailsViewModel.IsWatched):
                case nameof(MovieDetailsViewModel.IsCollected):
                case nameof(MovieDetailsViewModel.IsWatchlisted):
                case nameof(MovieDetailsViewModel.IsRecommended):
                    ServiceLocatorMirovia.MainThreadDispatcher.RequestMainThreadAction(ManageMenu);
                    break;
            }
        }

        private void ComputeTitle()
        {
            if (SupportActionBar != null)
            {
                // A movie that is not loaded yet, or has no title, leaves an empty title rather
                // than the activity label.
                SupportActionBar.Title = ViewModel.MovieInfo?.Title ?? string.Empty;
            }
        }

        private void InitToolBar()
        {
            ThemeHelper.PrepareToolbar(this, Resource.Id.MovieDetailsView_Toolbar);
            // Gives the toolbar its first title right after it is set up; MovieInfo changes update
            // it afterwards.
            ComputeTitle();
        }

        #endregion

        #region ActionBar

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.MovieDetailsView_MenuItems, menu);
            _topMenu = menu;
            // Applies the state known at creation time, because changes raised before this point
            // were dropped while _topMenu was null.
            ManageMenu();
            return base.OnCreateOptionsMenu(menu);
        }

        private void ManageMenu()
        {
            if (_topMenu == null)
            {
                return;
            }

            // false marks the call as coming from the movie page: the personal note is shown and
            // the full image is not.
            ManageMovieManagementMenuItems(_topMenu, ViewModel, false);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // A null view model or a movie without an id sends every item other than the up button
            // to the base handler.
            var movie = ViewModel?.MovieInfo;

            // Until the movie is known only the up button does something.
            if (movie == null || string.IsNullOrEmpty(movie.Id))
            {
                if (item.ItemId != Resource.Id.home)
                {
                    return base.OnOptionsItemSelected(item);
                }
            }

            switch (item.ItemId)
            {
                case Resource.Id.MovieDetailsView_MenuItems_CheckIn:
                    // Each action starts its task and returns at once; FireAndForgetSafeAsync
                    // leaves the handler free to return.
                    ServiceLocatorMirovia.MessageService.DisplayCheckinMovieAsync(movie).FireAndForgetSafeAsync();
                    break;
                case Resource.Id.MovieDetailsView_MenuItems_RemoveFromPersonalRecommendations:
                    PersonalRecommendationsManagementService.Instance.SetPersonalRecommendationAsync(movie.Id, MediaItemType.Movie, false).FireAndForgetSafeAsync();
                    break;
                case Resource.Id.MovieDetailsView_MenuItems_AddToPersonalRecommendations:
                    PersonalRecommendationsManagementService.Instance.SetPersonalRecommendationAsync(movie.Id, MediaItemType.Movie, true).FireAndForgetSafeAsync();
                    break;
                case Resource.Id.MovieDetailsView_MenuItems_AddToList:
                    ServiceLocatorMirovia.NavigationService.NavigateToAddMediaItemToAListPage(movie.Id, MediaItemType.Movie, movie.Title);
                    break;
                case Resource.Id.MovieDetailsView_MenuItems_Share:
                    Share(this, movie.Id, movie.Title);
                    break;
                case Resource.Id.MovieDetailsView_MenuItems_Rate:
                    ServiceLocatorMirovia.MessageService.DisplayRateMovieAsync(movie.Id, movie.Title).FireAndForgetSafeAsync();
                    break;
                case Resource.Id.MovieDetailsView_MenuItems_PersonalNote:
                    ViewModel.AskUserPersonalNoteUpdateAsync().FireAndForgetSafeAsync();
                    break;
                case Resource.Id.MovieDetailsView_MenuItems_AddToMyMovies:
                    MovieManagementService.TryToAddAsync(movie.Id, movie.Title, string.Empty).FireAndForgetSafeAsync();
                    break;
                case Resource.Id.MovieDetailsView_MenuItems_RemoveFromCollection:
                    MovieManagementService.TryToUnCollectAsync(movie.Id).FireAndForgetSafeAsync();
                    break;
                case Resource.Id.MovieDetailsView_MenuItems_AddToCollection:
                    MovieManagementService.TryToCollectAsync(movie.Id).FireAndForgetSafeAsync();
                    break;
                case Resource.Id.MovieDetailsView_MenuItems_AddToWatchList:
                    MovieManagementService.TryToWatchlistAsync(movie.Id).FireAndForgetSafeAsync();
                    break;
                case Resource.Id.MovieDetailsView_MenuItems_RemoveFromWatchlist:
                    MovieManagementService.TryToUnWatchlistAsync(movie.Id).FireAndForgetSafeAsync();
                    break;
                // Watched and watched again lead to the same call; the two items only differ in
                // which one is visible.
                case Resource.Id.MovieDetailsView_MenuItems_SetAsWatched:
                case Resource.Id.MovieDetailsView_MenuItems_SetReWatched:
                    MovieManagementService.TryToSetAsWatchedAsync(movie.Id, movie.Title, string.Empty).FireAndForgetSafeAsync();
                    break;
                case Resource.Id.MovieDetailsView_MenuItems_SetAsNotWatched:
                    MovieManagementService.TryToSetAsNotWatchedAsync(movie.Id).FireAndForgetSafeAsync();
                    break;
                case Resource.Id.MovieDetailsView_MenuItems_RemoveFromAllLists:
                    MovieManagementService.TryToRemoveAsync(movie.Id).FireAndForgetSafeAsync();
                    break;
                case Resource.Id.MovieDetailsView_MenuItems_ViewFullImage:
                    var imageUrl = ViewModel.TopInfoImageUrlManager.FinalImageUrl;
                    // A movie with no image URL yet makes this item do nothing.
                    if (!string.IsNullOrEmpty(imageUrl))
                    {
                        ServiceLocatorMirovia.NavigationService.DisplayImageFullScreen(imageUrl);
                    }
                    break;
                case Resource.Id.MovieDetailsView_MenuItems_ViewJustWatch:
                    ServiceLocatorMirovia.MessageService.OpenJustWatchAsync(movie.Title).FireAndForgetSafeAsync();
                    break;
                // Any other item, the up button included, closes the page.
                default:
                    Finish();
                    break;
            }

            // The base result is returned for every item that was handled here, so the handled
            // cases report the same value as the base handler.
            return base.OnOptionsItemSelected(item);
        }

        #endregion

        #region Shared with the movie lists

        /// <summary>
        /// Titles the items of a menu inflated from MovieDetailsView_MenuItems and shows only the
        /// actions that fit the movie's current state: add or remove for each list, watched or not,
        /// recommended or not. The state actions stay hidden until the state is known. The full
        /// image is offered from the lists only: the movie page shows it already. The personal
        /// note is set from the movie page only.
        /// </summary>
        public static void ManageMovieManagementMenuItems(IMenu menu, IMovieInfoHolder movie, bool fromList)
        {
            // A menu that is not created yet, or a null movie, leaves the menu untouched.
            if (menu == null || movie == null)
            {
                return;
            }

            var isKnown = movie.IsMovieManagedComputedOnce;
            // In my movies means watched, collected or watchlisted: for example, watched only
            // gives true, which shows remove-from-all and hides add-to-my-movies.
            var isInMyMovies = movie.IsWatched || movie.IsCollected || movie.IsWatchlisted;

            // These general actions are shown whatever the movie's state is; only the note and the
            // full image depend on fromList.
            SetItem(menu, Resource.Id.MovieDetailsView_MenuItems_CheckIn, Translations.Movie_Checkin_Label, true);
            SetItem(menu, Resource.Id.MovieDetailsView_MenuItems_AddToList, Translations.Movie_List_AddToAList_Label, true);
            SetItem(menu, Resource.Id.MovieDetailsView_MenuItems_Share, Translations.MovieDetails_Menu_Share, true);
            SetItem(menu, Resource.Id.MovieDetailsView_MenuItems_Rate, Translations.RateAMovie_ActionButton_Content.ToLowerInvariant().Capitalize(), true);
            SetItem(menu, Resource.Id.MovieDetailsView_MenuItems_PersonalNote, Translations.MediaItem_PersonalNoteMenuItem, !fromList);
            SetItem(menu, Resource.Id.MovieDetailsView_MenuItems_ViewFullImage, Translations.MediaItemDetails_DisplayPoster.ToLowerInvariant().Capitalize(), fromList);
            SetItem(menu, Resource.Id.MovieDetailsView_MenuItems_ViewJustWatch, Translations.EpisodeDetails_WhereToWatch, true);

            // Every state-based item is ANDed with isKnown, so until the state has been computed
            // once all of them stay hidden, whatever the flags hold.
            SetItem(menu, Resource.Id.MovieDetailsView_MenuItems_AddToMyMovies, Translations.MovieDetails_Menu_AddToMIROVIA, isKnown && !isInMyMovies);
            SetItem(menu, Resource.Id.MovieDetailsView_MenuItems_RemoveFromAllLists, Translations.MovieDetails_Menu_RemoveFromMIROVIA, isKnown && isInMyMovies);

            SetItem(menu, Resource.Id.MovieDetailsView_MenuItems_AddToCollection, Translations.MovieDetails_Menu_AddToCollection, isKnown && !movie.IsCollected);
            SetItem(menu, Resource.Id.MovieDetailsView_MenuItems_RemoveFromCollection, Translations.MovieDetails_Menu_RemoveFromCollection, isKnown && movie.IsCollected);

            SetItem(menu, Resource.Id.MovieDetailsView_MenuItems_AddToWatchList, Translations.MovieDetails_Menu_AddToWatchlist, isKnown && !movie.IsWatchlisted);
            SetItem(menu, Resource.Id.MovieDetailsView_MenuItems_RemoveFromWatchlist, Translations.MovieDetails_Menu_RemoveFromWatchlist, isKnown && movie.IsWatchlisted);

            // A watched movie shows watched-again and not-watched and hides watched; an unwatched
            // movie shows only watched.
            SetItem(menu, Resource.Id.MovieDetailsView_MenuItems_SetAsWatched, Translations.MovieDetails_Menu_SetAsSeen, isKnown && !movie.IsWatched);
            SetItem(menu, Resource.Id.MovieDetailsView_MenuItems_SetReWatched, Translations.MovieDetails_Menu_SetAsSeenAgain, isKnown && movie.IsWatched);
            SetItem(menu, Resource.Id.MovieDetailsView_MenuItems_SetAsNotWatched, Translations.MovieDetails_Menu_SetAsNotSeen, isKnown && movie.IsWatched);

            // A movie the user asked not to recommend any more shows as not recommended.
            var isRecommended = movie.IsRecommended && !movie.IsRecommendShouldBeHided;
            // Both items need IsRecommendedComputed. For example, recommended but marked to hide
            // gives isRecommended false, so recommend-this is shown and unrecommend is hidden.
            SetItem(menu, Resource.Id.MovieDetailsView_MenuItems_AddToPersonalRecommendations, Translations.Movie_RecommendThis, movie.IsRecommendedComputed && !isRecommended);
            SetItem(menu, Resource.Id.MovieDetailsView_MenuItems_RemoveFromPersonalRecommendations, Translations.Movie_UnrecommendThis, movie.IsRecommendedComputed && isRecommended);
        }

        private static void SetItem(IMenu menu, int id, string title, bool visible)
        {
            // An id that is not in the menu gives a null item, and both calls are then skipped.
            var item = menu.FindItem(id);
            item?.SetTitle(title);
            item?.SetVisible(visible);
        }

        /// <summary>
        /// Opens the share chooser with a link to the movie on trakt.tv.
        /// </summary>
        public static void Share(Activity activity, string movieId, string title)
        {
            // A null activity or an empty id opens nothing and sends no analytics.
            if (activity == null || string.IsNullOrEmpty(movieId))
            {
                return;
            }

            try
            {
                // The analytics action is sent before the intent is built, so it is counted even
                // when opening the chooser fails.
                ServiceLocatorMirovia.AnalyticsService.SendAction("action", "OnShareMovieClicked");

                var sendIntent = new Intent();
                sendIntent.SetAction(Intent.ActionSend);
                sendIntent.SetType("text/plain");
                var movieLink = "https://trakt.tv/movies/" + movieId;
                // The body is the formatted sentence with the title and the link, then a new line
                // and the discovered-with sentence; the same text is also used as the chooser
                // title.
                var shareBodyText = string.Format(Translations.MovieDetails_Code_Share_CheckOutThisMovieFormat, title, movieLink)
                                    + Environment.NewLine + Translations.MovieDetails_Code_Share_DiscoveredWith;
                sendIntent.PutExtra(Intent.ExtraText, shareBodyText);
                sendIntent.PutExtra(Intent.ExtraSubject, "TV Show & Movie Tracker");
                activity.StartActivity(Intent.CreateChooser(sendIntent, shareBodyText));
            }
            catch (Exception e)
            {
                // Any failure is recorded for analytics and shown as a toast; it is not rethrown.
                ErrorManagementService.RecordExceptionForAnalytic(e, nameof(MovieDetailsView), nameof(Share));
                ServiceLocatorMirovia.MessageService.DisplayErrorToastAsync(e).FireAndForgetSafeAsync();
            }
        }

        #endregion
    }
}
