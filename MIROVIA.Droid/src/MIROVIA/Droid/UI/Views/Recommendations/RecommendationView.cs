/*
 * Creates a RecommendationsViewModel, builds the card stack, buttons and toolbar, subscribes to
 * changes, and then calls Init with the intent's parameters. A change of the media type or of
 * either datasource runs SetAdapter on the main thread, and SetAdapter binds a new adapter only
 * when the datasource of the current kind is loaded and differs from the one on screen. Each
 * button hands the layout manager's TopPosition to the view model, so it acts on the card at the
 * top. Swipes go to a RecommendationCardStackListener that is given this activity.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.RecyclerView.Widget;
using Com.Pridalin.Android.Cardstackview;
using com.lorvavex.mirovia.Helpers;
using MIROVIA.Core.Common;
using MIROVIA.Core.ViewModels.Recommendations;
using MIROVIA.Domain.Enums;
using MIROVIA.Droid.UI.Infra;
using MIROVIA.Droid.UI.Services;
using MIROVIA.Helpers.IOC;
using MIROVIA.i18n;
using MIROVIA.MVVM.NavigationFramework;

namespace MIROVIA.Droid.UI.Views.Recommendations
{
    /// <summary>
    /// The user's recommendations as a stack of cards: a card swiped left is hidden from the
    /// recommendations, swiped up it is added to the user's shows or movies, swiped right the next
    /// card comes. The buttons under the stack do the same on the top card, open its page, go
    /// back to the first card or switch between shows and movies.
    /// </summary>
    [Activity(Label = "MIROVIA", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class RecommendationView : AppCompatActivity
    {
        /// <summary>
        /// Read by the swipe listener for the position of the swiped card.
        /// </summary>
        internal CardStackLayoutManager _cardStackLayoutManager;

        /// <summary>
        /// The RecyclerView that holds the cards; SetAdapter replaces its adapter.
        /// </summary>
        private RecyclerView _cardStack;
        /// <summary>
        /// Kept so that SetAdapter can change its text to name the other kind of media.
        /// </summary>
        private TextView _switchMediaTypeButton;
        /// <summary>
        /// The datasource now bound to the stack. It is typed object, so the check in SetAdapter
        /// compares references and never rebinds the same instance.
        /// </summary>
        private object _displayedDatasource;

        public RecommendationsViewModel ViewModel { get; set; }

        protected override void AttachBaseContext(Context @base)
        {
            base.AttachBaseContext(AndroidLanguageSetterService.WrapContext(@base));
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            ThemeHelper.PrepareScreen(this, nameof(RecommendationView));

            base.OnCreate(savedInstanceState);
            RequestWindowFeature(WindowFeatures.NoTitle);
            SetContentView(Resource.Layout.RecommendationView);

            // Created before InitButtons, whose click handlers read it.
            ViewModel = new RecommendationsViewModel();

            InitToolBar();
            InitCardStack();
            InitButtons();

            ViewModel.PropertyChanged -= OnViewModelPropertyChanged;
            // Subscribed before Init, so changes raised during the load reach SetAdapter.
            ViewModel.PropertyChanged += OnViewModelPropertyChanged;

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
            ViewModel.OnNavigatedFromAsync(PageNavigationMode.Back).FireAndForgetSafeAsync();
        }

        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(RecommendationsViewModel.MediaItemType):
                case nameof(RecommendationsViewModel.ShowsDatasource):
                case nameof(RecommendationsViewModel.MoviesDatasource):
                    // SetAdapter touches views, so it is queued on the main thread.
                    ServiceLocatorMirovia.MainThreadDispatcher.RequestMainThreadAction(SetAdapter);
                    break;
            }
        }

        /// <summary>
        /// The cards of the current kind of media; a new datasource starts again from its first
        /// card.
        /// </summary>
        private void SetAdapter()
        {
            var isMovie = ViewModel.MediaItemType == MediaItemType.Movie;

            // The button names the kind not on screen: in movie mode it offers shows.
            _switchMediaTypeButton.Text = isMovie ? Translations.Recommendations_SwitchToShows : Translations.Recommendations_SwitchToMovies;

            object datasource = isMovie ? ViewModel.MoviesDatasource : ViewModel.ShowsDatasource;
            // A null datasource is one not loaded yet. For example, after a switch to movies
            // before MoviesDatasource exists, the text changes but the show cards stay until the
            // movies arrive and raise their own change.
            if (datasource == null || datasource == _displayedDatasource)
            {
                return;
            }

            _displayedDatasource = datasource;
            // The adapter reads the same view model property that datasource was taken from, so it
            // matches the reference just stored.
            RecyclerView.Adapter adapter = isMovie
                ? new MovieRecommendationsResultsRecyclerAdapter(ViewModel.MoviesDatasource)
                : new ShowRecommendationsResultsRecyclerAdapter(ViewModel.ShowsDatasource);
            _cardStack.SetAdapter(adapter);
        }

        private void InitCardStack()
        {
            _cardStack = FindViewById<RecyclerView>(Resource.Id.RecommendationView_CardStack);

            // The field is assigned here, before any swipe can reach the listener that reads it.
            _cardStackLayoutManager = new CardStackLayoutManager(this, new RecommendationCardStackListener(this));
            _cardStackLayoutManager.SetStackFrom(StackFrom.None);
            // Three cards are drawn in the stack at a time.
            _cardStackLayoutManager.SetVisibleCount(3);
            // Bottom is not listed, so a card cannot be swiped down.
            _cardStackLayoutManager.SetDirections(new List<Direction> { Direction.Left, Direction.Right, Direction.Top });
            _cardStackLayoutManager.SetCanScrollHorizontal(true);
            // Both axes must scroll for the Top swipe to work as well as the sideways ones.
            _cardStackLayoutManager.SetCanScrollVertical(true);

            _cardStack.SetLayoutManager(_cardStackLayoutManager);
        }

        private void InitButtons()
        {
            var hideButton = FindViewById<ImageButton>(Resource.Id.RecommendationView_HideButton);
            // Hides the card at TopPosition; the returned task is not awaited.
            hideButton.Click += (_, __) => ViewModel.RemoveSuggestionAsync(_cardStackLayoutManager.TopPosition);

            var addButton = FindViewById<ImageButton>(Resource.Id.RecommendationView_AddButton);
            addButton.Click += (_, __) =>
            {
                // Copied to a local because an argument passed with the in modifier must be a
                // variable, not a property.
                var position = _cardStackLayoutManager.TopPosition;
                ViewModel.AddSuggestion(in position);
            };

            var viewMoreButton = FindViewById<ImageButton>(Resource.Id.RecommendationView_ViewMoreButton);
            viewMoreButton.Click += (_, __) =>
            {
                var position = _cardStackLayoutManager.TopPosition;
                // The view model opens the page of the top card.
                ViewModel.ViewMore(in position);
            };

            var nextButton = FindViewById<TextView>(Resource.Id.RecommendationView_NextButton);
            nextButton.Text = Translations.Recommendations_NextItem;
            nextButton.Clickable = true;
            // Animates to the card after the top one; for example, top position 2 scrolls to 3.
            nextButton.Click += (_, __) => _cardStack.SmoothScrollToPosition(_cardStackLayoutManager.TopPosition + 1);

            var backToStartButton = FindViewById<TextView>(Resource.Id.RecommendationView_BackToStartButton);
            backToStartButton.Text = Translations.Recommendations_BackToStart;
            backToStartButton.Clickable = true;
            // Jumps to the first card without animation.
            backToStartButton.Click += (_, __) => _cardStack.ScrollToPosition(0);

            _switchMediaTypeButton = FindViewById<TextView>(Resource.Id.RecommendationView_SwitchMediaTypeButton);
            _switchMediaTypeButton.Clickable = true;
            _switchMediaTypeButton.Click += (_, __) =>
            {
                // Only the view model is toggled here; the cards and this button's text follow
                // through SetAdapter once the view model reports the change.
                if (ViewModel.MediaItemType == MediaItemType.Movie)
                {
                    ViewModel.SwitchToShows();
                }
                else
                {
                    ViewModel.SwitchToMovies();
                }
            };
        }

        private void InitToolBar()
        {
            ThemeHelper.PrepareToolbar(this, Resource.Id.RecommendationView_Toolbar);
            // A fixed title, set once, whatever the media type.
            SupportActionBar.Title = Translations.Home_Code_Popular_Recommandations;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // The only item is the up button, which closes the page.
            Finish();
            // Finish runs first, and the base method still handles the item.
            return base.OnOptionsItemSelected(item);
        }
    }
}
