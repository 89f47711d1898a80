/*
 * Shows one of the movie lists of the MoviesListsView activity. It shows the to-rate list when
 * IsItemsToRate is set, and otherwise the collected, watchlist or watched list chosen by
 * MediaItemStatus. The owner sets those two properties; after recreation, the status is restored
 * from the saved bundle. SetRecyclerAdapter is the single path that picks the collection,
 * subscribes to its changes and feeds one kept adapter. It runs on view creation, on the matching
 * view-model property change and on every collection change. The recycler switches between a list
 * and a grid layout following a stored setting, reusing one manager of each kind.
 */
using AndroidX.Fragment.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using MIROVIA.Core.Common;
using MIROVIA.Core.DataManagement;
using MIROVIA.Droid.UI.Infra;
using MIROVIA.Core.ViewModels.MoviesLists;
using AndroidX.RecyclerView.Widget;
using com.lorvavex.mirovia.Helpers;
using MIROVIA.Domain.Enums;
using System.Collections.ObjectModel;
using MIROVIA.Droid.UI.Views.Home;
using AndroidX.SwipeRefreshLayout.Widget;

namespace MIROVIA.Droid.UI.Views.MoviesLists
{
    public class MoviesLists_ListFragment: Fragment
    {
        /// <summary>
        /// Selects the list when IsItemsToRate is false: Collected and Watchlist map to their own
        /// collections, and any other value, null included, maps to the watched movies.
        /// </summary>
        public MediaItemStatus? MediaItemStatus { get; internal set; }
        public bool IsItemsToRate { get; internal set; }

        MoviesListsViewModel _moviesListViewModel;
        RecyclerView _recyclerView;
        TextView _errorPlaceHolder;
        TextView _emptyPlaceHolder;
        TextView _tryAgainButton;
        GridLayoutManager _gridLayoutManager;
        /// <summary>
        /// Held by the fragment rather than its view, so it survives view recreation and is
        /// reattached to each new recycler.
        /// </summary>
        MoviesList_RecyclerAdapter _curAdapter;
        SwipeRefreshLayout _swipeContainer;

        /// <summary>
        /// Display mode last applied to the recycler; null forces the next layout check to set a
        /// manager.
        /// </summary>
        bool? _lastSeenDisplayModeInList;
        LinearLayoutManager _linearLayoutManager;

        public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            // A status set by the owner wins, and the bundle is read only when none was set; a
            // missing key falls back to Watchlist.
            if (MediaItemStatus == null && savedInstanceState != null)
            {
                MediaItemStatus = (MediaItemStatus)savedInstanceState.GetInt("MediaItemStatus", (int)MIROVIA.Domain.Enums.MediaItemStatus.Watchlist);
                // IsItemsToRate is not saved separately, so it is rebuilt from the status: the
                // to-rate list has no status of its own and is the only one saved as None.
                IsItemsToRate = MediaItemStatus == MIROVIA.Domain.Enums.MediaItemStatus.None;
            }

            _moviesListViewModel = ((MoviesListsView)this.Activity).ViewModel;
            var view = inflater.Inflate(Resource.Layout.movies_3_movies_list_fragment, null);

            _swipeContainer = view.FindViewById<SwipeRefreshLayout>(Resource.Id.movieList_3_movies_list_fragment_swipeRefreshLayout);
            _swipeContainer.SetColorSchemeResources(ThemeHelper.SelectedColor);
            _swipeContainer.Refresh += delegate
            {
                VibrationService.ConfirmPullToRefresh();
                // Analytics failures are swallowed so they cannot stop the refresh.
                try
                {
                    MIROVIA.Helpers.IOC.ServiceLocatorMirovia.AnalyticsService.SendAction(nameof(MoviesLists_ListFragment), "swipeRefresh");
                }
                catch
                { }

                // The sync task is discarded and Refreshing is cleared at once, so the spinner
                // does not track the sync.
                _ = SynchronisationService.SyncMoviesInfosAsync(true);
                _swipeContainer.Refreshing = false;
            };
            // The pull must travel three times the spinner's end offset before a refresh fires.
            _swipeContainer.SetDistanceToTriggerSync(_swipeContainer.ProgressViewEndOffset * 3);

            _recyclerView = view.FindViewById<RecyclerView>(Resource.Id.movieList_3_movies_list_fragment_froyo_recycler_view);

            // This linear manager stays until SetRecyclerAdapter finds a collection; the layout
            // check then replaces it according to the setting.
            _recyclerView.SetLayoutManager(new LinearLayoutManager(Activity));
            _recyclerView.HasFixedSize = true;
            // A recreated view brings a new recycler, so the kept adapter and the display mode are
            // applied to it again.
            _lastSeenDisplayModeInList = null;
            _linearLayoutManager = null;
            _gridLayoutManager = null;
            // Reattaching here covers a kept adapter even when SetRecyclerAdapter returns early
            // because the collection is still null.
            _recyclerView.SetAdapter(_curAdapter);
            SetRecyclerAdapter();

            _emptyPlaceHolder = view.FindViewById<TextView>(Resource.Id.movieList_3_movies_list_fragment_empty);
            _emptyPlaceHolder.Visibility = ViewStates.Gone;
            _emptyPlaceHolder.Text = string.Format(i18n.Translations.MediaItemDetails_Comments_Code_TotalCommentsNumberLabelSingle,
                                                0,
                                                string.Empty);

            _errorPlaceHolder = view.FindViewById<TextView>(Resource.Id.movieList_3_movies_list_fragment_error);
            _errorPlaceHolder.Text = i18n.Translations.Error_GenericText_Part1_Text;
            _errorPlaceHolder.Visibility = ViewStates.Gone;

            _tryAgainButton = view.FindViewById<TextView>(Resource.Id.movieList_3_movies_list_fragment_tryAgain);
            _tryAgainButton.Text = i18n.Translations.MediaItemDetails_News_Reload_Content;
            _tryAgainButton.Click += OnTryAgainClicked;
            _tryAgainButton.Visibility = ViewStates.Gone;
            _tryAgainButton.Clickable = true;

            // Removed first so the view model never holds two copies of the handler after view
            // recreation.
            _moviesListViewModel.PropertyChanged -= ViewModel_PropertyChanged;
            _moviesListViewModel.PropertyChanged += ViewModel_PropertyChanged;
            return view;
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            // A null status is written as 0, and on restore that value feeds the IsItemsToRate
            // check in OnCreateView.
            outState.PutInt("MediaItemStatus", (int)(MediaItemStatus ?? 0));
            base.OnSaveInstanceState(outState);
        }

        public override bool UserVisibleHint
        {
            get => base.UserVisibleHint;
            set
            {
                base.UserVisibleHint = value;
            }
        }

        void OnTryAgainClicked(object sender, System.EventArgs e)
        {
            _moviesListViewModel.InitAsync(true);
        }

        public override void OnDestroy()
        {
            if (_moviesListViewModel != null)
            {
                _moviesListViewModel.PropertyChanged -= ViewModel_PropertyChanged;
                // The fragment does not record which collection it subscribed to, so the handler
                // is removed from all four; removing a handler that was never added does nothing.
                if (_moviesListViewModel.NotRatedMovies != null)
                {
                    _moviesListViewModel.NotRatedMovies.CollectionChanged -= WatchedMovies_CollectionChanged;
                }
                if (_moviesListViewModel.CollectedMovies != null)
                {
                    _moviesListViewModel.CollectedMovies.CollectionChanged -= WatchedMovies_CollectionChanged;
                }
                if (_moviesListViewModel.WatchedMovies != null)
                {
                    _moviesListViewModel.WatchedMovies.CollectionChanged -= WatchedMovies_CollectionChanged;
                }
                if (_moviesListViewModel.WatchlistedMovies != null)
                {
                    _moviesListViewModel.WatchlistedMovies.CollectionChanged -= WatchedMovies_CollectionChanged;
                }
            }
               
            base.OnDestroy();
        }

        void ViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only the property behind this fragment's own list triggers a rebind; changes to the
            // other lists are ignored.
            if (IsItemsToRate)
            {
                if (e.PropertyName == nameof(_moviesListViewModel.NotRatedMovies))
                {
                    SetRecyclerAdapter();
                }
            }
            else
            {
                switch (MediaItemStatus)
                {
                    case MIROVIA.Domain.Enums.MediaItemStatus.Collected:
                        if (e.PropertyName == nameof(_moviesListViewModel.CollectedMovies))
                        {
                            SetRecyclerAdapter();
                        }
                        break;
                    case MIROVIA.Domain.Enums.MediaItemStatus.Watchlist:
                        if (e.PropertyName == nameof(_moviesListViewModel.WatchlistedMovies))
                        {
                            SetRecyclerAdapter();
                        }
                        break;
                    default:
                        if (e.PropertyName == nameof(_moviesListViewModel.WatchedMovies))
                        {
                            SetRecyclerAdapter();
                        }
                        break;
                }
            }
        }

        void WatchedMovies_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            SetRecyclerAdapter();
        }

        void SetRecyclerAdapter()
        {
            // Called from events that may fire before OnCreateView has set these fields.
            if (_moviesListViewModel == null || _recyclerView == null)
            {
                return;
            }
            ObservableCollection<MovieInListViewModel> moviesListViewModels = null;

            if (IsItemsToRate)
            {
                moviesListViewModels = _moviesListViewModel.NotRatedMovies;
            }
            else
            {
                switch (MediaItemStatus)
                {
                    case MIROVIA.Domain.Enums.MediaItemStatus.Collected:
                        moviesListViewModels = _moviesListViewModel.CollectedMovies;
                        break;
                    case MIROVIA.Domain.Enums.MediaItemStatus.Watchlist:
                        moviesListViewModels = _moviesListViewModel.WatchlistedMovies;
                        break;
                    default:
                        moviesListViewModels = _moviesListViewModel.WatchedMovies;
                        break;
                }
            }
            
            // The view model has not produced this list yet, so nothing is bound and no
            // subscription is made.
            if (moviesListViewModels == null)
            {
                return;
            }

            // Removing before adding keeps exactly one subscription, although this method runs on
            // every change, including those raised by the collection itself.
            moviesListViewModels.CollectionChanged -= WatchedMovies_CollectionChanged;
            moviesListViewModels.CollectionChanged += WatchedMovies_CollectionChanged;

            if (_curAdapter == null)
            {
                // First binding: the adapter is created with the status (Watchlist when null) and
                // the current display mode, and the layout manager is then set to match.
                _curAdapter = new MoviesList_RecyclerAdapter(moviesListViewModels, MediaItemStatus ?? MIROVIA.Domain.Enums.MediaItemStatus.Watchlist)
                {
                    DisplayedAsGrid = !LocalSettingsService.Instance.UI_MoviesListsDisplayedInList,
                    IsItemsToRate = IsItemsToRate
                };
                _recyclerView.SetAdapter(_curAdapter);

                UpdateRecyclerViewLayoutManagerIfNecessary();

                return;
            }

            // Later bindings keep the adapter and only hand it the collection, which may be a new
            // instance after the view model replaced it.
            UpdateRecyclerViewLayoutManagerIfNecessary();
            _curAdapter.DisplayedAsGrid = !LocalSettingsService.Instance.UI_MoviesListsDisplayedInList;
            _curAdapter.UpdateData(moviesListViewModels);
        }

        void UpdateRecyclerViewLayoutManagerIfNecessary()
        {
            // Needs _curAdapter to be non-null, which both callers ensure.
            _curAdapter.DisplayedAsGrid = !LocalSettingsService.Instance.UI_MoviesListsDisplayedInList;


            // Example: after a first call with the list setting true, _lastSeenDisplayModeInList
            // is true, and later calls return here until the setting turns false.
            if (_lastSeenDisplayModeInList != null && _lastSeenDisplayModeInList == LocalSettingsService.Instance.UI_MoviesListsDisplayedInList)
            {
                return;
            }

            if (LocalSettingsService.Instance.UI_MoviesListsDisplayedInList)
            {
                _linearLayoutManager ??= new LinearLayoutManager(Activity);
                _recyclerView.SetLayoutManager(_linearLayoutManager);
            }
            else
            {
                if (_gridLayoutManager == null)
                {
                    // Built once per view and reused; the span lookup takes the recycler that is
                    // current when the manager is created.
                    _gridLayoutManager = new GridLayoutManager(Context, MoviesListViewSpanSizeLookup.HowMuchColumn);
                    _gridLayoutManager.SetSpanSizeLookup(new MoviesListViewSpanSizeLookup(_recyclerView));
                }
                _recyclerView.SetLayoutManager(_gridLayoutManager);
            }
            // Recorded only after a manager is set, so each mode change is applied once.
            _lastSeenDisplayModeInList = LocalSettingsService.Instance.UI_MoviesListsDisplayedInList;
        }
    }
}
