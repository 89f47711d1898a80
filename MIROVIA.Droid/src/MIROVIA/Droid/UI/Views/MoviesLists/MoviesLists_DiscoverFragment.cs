using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using AndroidX.SwipeRefreshLayout.Widget;
using com.lorvavex.mirovia.Helpers;
using MIROVIA.Core.Common;
using MIROVIA.Core.ViewModels.MoviesLists;
using MIROVIA.Droid.UI.Infra;
using MIROVIA.Droid.UI.Views.Home;
using MIROVIA.Helpers.WeakSubscription;
using MIROVIA.i18n;

namespace MIROVIA.Droid.UI.Views.MoviesLists
{
    /// <summary>
    /// The discover tab of the movies: the recommended, released, anticipated, box office,
    /// trending, popular and genre rows of the activity's view model, in the layout of the shows'
    /// discover tab (HomeView_Popular).
    /// </summary>
    public class MoviesLists_DiscoverFragment : Fragment
    {
        MoviesListsViewModel _moviesListViewModel;
        RecyclerView _recyclerView;
        SwipeRefreshLayout _swipeContainer;
        TextView _errorPlaceHolder;
        PopularMoviesRecyclerAdapter _adapter;
        NotifyCollectionChangedEventSubscription _recommendationsChangedSubscription;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            // The view model is the activity's, shared with the list tabs, which never load these
            // rows.
            _moviesListViewModel = ((MoviesListsView)this.Activity).ViewModel;
            var view = inflater.Inflate(Resource.Layout.HomeView_PopularFragment, null);

            _recyclerView = view.FindViewById<RecyclerView>(Resource.Id.homeview_PopularFragment_RecyclerView);
            _recyclerView.SetLayoutManager(new GridLayoutManager(Context, HomeView_Popular.HowMuchColumn));
            // The cells tag their image loads as the shows' discover tab does.
            _recyclerView.AddOnScrollListener(new BaseScrollListener(new Java.Lang.String("HomeView_Popular")));
            // View type 0 is the header type; the decoration pins the current row's header.
            _recyclerView.AddItemDecoration(new StickyItemRecyclerDecoration(pos => _adapter?.GetItemViewType(pos) == 0,
                p => _adapter?.GetPreviousHeaderFromPosition(p),
                r => _adapter?.OnCreateViewHolder(r, 0)));

            _swipeContainer = view.FindViewById<SwipeRefreshLayout>(Resource.Id.popularFragment_SwipeRefreshLayout);
            _swipeContainer.SetColorSchemeResources(ThemeHelper.SelectedColor);
            _swipeContainer.Refresh += delegate
            {
                try
                {
                    MIROVIA.Helpers.IOC.ServiceLocatorMirovia.AnalyticsService.SendAction(nameof(MoviesLists_DiscoverFragment), "swipeRefresh");
                }
                catch
                { }

                // The spinner follows IsLoadingSuggestions.
                _moviesListViewModel.LoadPopularAndTrendingMoviesAsync(true).FireAndForgetSafeAsync();
                VibrationService.ConfirmPullToRefresh();
            };
            _swipeContainer.SetDistanceToTriggerSync(_swipeContainer.ProgressViewEndOffset * 3);

            _errorPlaceHolder = view.FindViewById<TextView>(Resource.Id.homeview_popularFragment_EmptyPlaceHolder);
            _errorPlaceHolder.Text = Translations.Home_Popular_IsInError_Text;

            _moviesListViewModel.PropertyChanged -= ViewModel_PropertyChanged;
            _moviesListViewModel.PropertyChanged += ViewModel_PropertyChanged;

            FillViewWithPopularMovies();
            ComputeLoadingState();
            // Loaded once for the screen: a view made again finds the rows loaded; only a pull
            // reads them again.
            _moviesListViewModel.LoadPopularAndTrendingMoviesAsync().FireAndForgetSafeAsync();

            return view;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            _recommendationsChangedSubscription?.Dispose();
            if (_moviesListViewModel != null)
            {
                _moviesListViewModel.PropertyChanged -= ViewModel_PropertyChanged;
            }
        }

        void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(MoviesListsViewModel.PopularMovies):
                    FillViewWithPopularMovies();
                    break;
                case nameof(MoviesListsViewModel.IsLoadingSuggestions):
                case nameof(MoviesListsViewModel.IsLoadingSuggestionsInError):
                    ComputeLoadingState();
                    break;
            }
        }

        /// <summary>
        /// Nothing to show leaves the current rows in place.
        /// </summary>
        void FillViewWithPopularMovies()
        {
            var popularMovies = _moviesListViewModel.PopularMovies;
            if (popularMovies == null || !popularMovies.Any())
            {
                return;
            }

            // A suggestion hidden by the user leaves the first row (the recommendations).
            _recommendationsChangedSubscription?.Dispose();
            _recommendationsChangedSubscription = popularMovies.First().WeakSubscribe(RecommendationsChanged);

            if (_adapter == null)
            {
                _adapter = new PopularMoviesRecyclerAdapter(popularMovies);
                _recyclerView.SetAdapter(_adapter);
                ((GridLayoutManager)_recyclerView.GetLayoutManager()).SetSpanSizeLookup(new PopularSpanSizeLookup(_adapter));
                return;
            }

            _adapter.Refill(popularMovies);
        }

        void RecommendationsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            _adapter?.Refill(_moviesListViewModel.PopularMovies);
        }

        void ComputeLoadingState()
        {
            _swipeContainer.Refreshing = _moviesListViewModel.IsLoadingSuggestions;
            _errorPlaceHolder.Visibility = _moviesListViewModel.IsLoadingSuggestionsInError ? ViewStates.Visible : ViewStates.Gone;
        }
    }
}
