/*
 * Shows the search results of one media type, movies or shows, in a RecyclerView with a
 * placeholder text for empty searches. The fragment subscribes to the SearchViewModel's
 * PropertyChanged and rebuilds the adapter whenever the result source for its own type is
 * replaced. SetRecyclerAdapter moves the DataLoading and DataLoaded handlers from the old source
 * to the new one, and those handlers drive the placeholder's visibility. The media type survives
 * recreation through the saved instance state, and the view model is taken from the hosting
 * activity when the fragment was built without arguments.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using MIROVIA.Core.ViewModels;
using MIROVIA.Core.ViewModels.Search;
using MIROVIA.Droid.UI.Views.Search;
using MIROVIA.i18n;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using MIROVIA.Domain.Enums;

namespace MIROVIA.Droid.UI.Views.Search {
    public class SearchResultsPaneFragment : Fragment
    {
        private MediaItemType? _watchlistType;
        private SearchViewModel _searchViewModel;
        private RecyclerView _recyclerView;
        private TextView _emptyPlaceHolder;
        private MediaItemSearchDatasource _previousSearchResults;

        /// <summary>
        /// Used when the fragment is recreated; OnCreateView then fills the view model from the
        /// activity and the media type from the saved state.
        /// </summary>
        public SearchResultsPaneFragment()
        {
        }
        public SearchResultsPaneFragment(MediaItemType mediaItemType, SearchViewModel searchViewModel)
        {
            _watchlistType = mediaItemType;
            _searchViewModel = searchViewModel;
        }

        public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The view model is looked up on a HomeView host first, then on a MoviesListsView
            // host; with neither, the view is returned without a list or a property subscription.
            if (_searchViewModel == null)
            {
                if (Activity is HomeView homeView)
                {
                    _searchViewModel = homeView.SearchView.ViewModel;
                }
            }
            if (_searchViewModel == null)
            {
                if (Activity is MoviesListsView moviesListView)
                {
                    _searchViewModel = moviesListView.SearchView.ViewModel;
                }
            }
            if (!_watchlistType.HasValue && savedInstanceState != null)
            {
                // Only a type not already set by the constructor is restored; a missing key reads
                // as 0, cast to MediaItemType.
                _watchlistType = (MediaItemType) savedInstanceState.GetInt("_watchlistType",0);
            }
            base.OnCreateView(inflater, container, null);
            
            var toReturn = inflater.Inflate(Resource.Layout.Search_Show_Pane, null);

            _emptyPlaceHolder = toReturn.FindViewById<TextView>(Resource.Id.SearchPopularNoResultsShow);
            _emptyPlaceHolder.Text = Translations.Search_EmptyPlaceholder_Text;
            
            if (_searchViewModel != null)
            {
                InitRecyclerView(toReturn);
                _searchViewModel.PropertyChanged += _viewModel_PropertyChanged;
            }
            return toReturn;
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            // Stored under the same key that OnCreateView reads back.
            outState.PutInt("_watchlistType",(int)_watchlistType);
            base.OnSaveInstanceState(outState);
        }

        private void InitRecyclerView(View toReturn)
        {
            _recyclerView = toReturn.FindViewById<RecyclerView>(Resource.Id.ShowResultsList);
            _recyclerView.SetLayoutManager(new LinearLayoutManager(Context));

            SetRecyclerAdapter();
        }

        private void _viewModel_PropertyChanged (object sender, System.ComponentModel.PropertyChangedEventArgs e) {
            switch (e.PropertyName)
            {
                // Each result property rebuilds the adapter only in the pane whose type matches,
                // so the movie pane ignores show results and the show pane ignores movie results.
                case nameof (SearchViewModel.ShowSearchResults):
                    if (_watchlistType == MediaItemType.Show)
                    {
                        SetRecyclerAdapter();
                        return;
                    }
                    break;
                case nameof(SearchViewModel.MovieSearchResults):
                    if (_watchlistType == MediaItemType.Movie)
                    {
                        SetRecyclerAdapter();
                        return;
                    }
                    break;
                case nameof(SearchViewModel.ShouldHideEmptyPlaceholder):
                    // The placeholder is hidden on any change of this property, whatever its new
                    // value.
                    _emptyPlaceHolder.Visibility = ViewStates.Gone;
                    break;
            }
        }

        private void SearchResults_DataLoading(object sender, EventArgs e)
        {
            if (((MediaItemSearchDatasource) sender)?.IsLoading == true)
            {
                _emptyPlaceHolder.Visibility = ViewStates.Gone;
            }
        }

        private void SearchResults_DataLoaded(object sender, EventArgs e)
        {
            var searchResults = _watchlistType == MediaItemType.Movie
                ? _searchViewModel.MovieSearchResults
                : _searchViewModel.ShowSearchResults;
            // After loading, an error hides the placeholder and an empty result shows it; a search
            // that returned results leaves its visibility as it was.
            if (searchResults.IsInError || searchResults.IsNoResultSearch)
            {
                _emptyPlaceHolder.Visibility = searchResults.IsInError
                    ? ViewStates.Gone
                    : ViewStates.Visible;
            }
        }

        private void SetRecyclerAdapter()
        {
            try
            {
                // Any type other than Movie, including an unset one, reads the show results.
                var searchResults = _watchlistType == MediaItemType.Movie
                    ? _searchViewModel.MovieSearchResults
                    : _searchViewModel.ShowSearchResults;
                // Handlers are removed from the previous source first, so only the source
                // currently shown can change the placeholder.
                if (_previousSearchResults != null)
                {
                    _previousSearchResults.DataLoaded -= SearchResults_DataLoaded;
                    _previousSearchResults.DataLoading -= SearchResults_DataLoading;
                }
                _previousSearchResults = searchResults;
                if (searchResults != null)
                {
                    searchResults.DataLoading += SearchResults_DataLoading;
                    searchResults.DataLoaded += SearchResults_DataLoaded;
                }
                
                // Visible only when IsNoResultSearch is true; a null source hides it.
                _emptyPlaceHolder.Visibility = searchResults?.IsNoResultSearch ??
                                               false
                    ? ViewStates.Visible
                    : ViewStates.Gone;
                
                _recyclerView.SetAdapter(new SearchShowView.SearchResultRecyclerAdapter(searchResults));
            }
            catch (Exception e)
            {
                MIROVIA.Common.ErrorManagementService.RecordExceptionForAnalytic(e, nameof(SearchShowView), nameof(SetRecyclerAdapter));
            }
        }
        
        
        public override void OnDestroy()
        {
            if(_searchViewModel != null)
                _searchViewModel.PropertyChanged -= _viewModel_PropertyChanged;
            base.OnDestroy ();
        }
    }
}
