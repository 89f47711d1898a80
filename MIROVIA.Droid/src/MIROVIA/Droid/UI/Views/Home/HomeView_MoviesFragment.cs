/*
 * Shows the user's movies in a grid with a pinned header, pull-to-refresh that starts a movie
 * sync, and an empty placeholder with a search button. OnCreateView makes a fresh view model and
 * subscribes to it. It then sets up the list, adapter, spinner and placeholder, and only after
 * that starts InitAsync. Every change of AllMoviesGrouped or IsLoading rebinds the adapter and
 * recomputes the spinner and placeholder. The adapter and grid layout manager are built once and
 * reused afterwards. HomeView_Movies_SpanSizeLookup gives view type 3 one cell and every other
 * type a full row.
 */
using System.ComponentModel;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using AndroidX.SwipeRefreshLayout.Widget;
using MIROVIA.Core.Common;
using MIROVIA.Core.DataManagement;
using MIROVIA.Core.ViewModels.MoviesLists;
using MIROVIA.Droid.UI.Infra;
using MIROVIA.Helpers;
using MIROVIA.Helpers.IOC;
using MIROVIA.i18n;
using com.lorvavex.mirovia.Helpers;
using MIROVIA.Domain.Enums;
using Square.Picasso;
using Object = Java.Lang.Object;

namespace MIROVIA.Droid.UI.Views.Home;
public class HomeView_MoviesFragment : Fragment, IReselected
{
	private View _myMovieEmptyPlaceholder;
	public MoviesListsViewModel ViewModel;
	private RecyclerView? _recyclerView;
	private StickyItemRecyclerDecoration? _stickyItemRecyclerDecoration;
	private SwipeRefreshLayout? _swipeContainer;
	private HomeView_Movies_RecyclerAdapter? _currentAdapter;
	private GridLayoutManager? _gridLayoutManager;

	internal AdControl AdControl;

	/// <summary>
	/// Set in OnCreateView to the most recently created fragment. Reselect and the UserVisibleHint
	/// setter act through it rather than through this.
	/// </summary>
	internal static HomeView_MoviesFragment? Instance;

	public override View OnCreateView(LayoutInflater inflater, ViewGroup? container, Bundle? savedInstanceState)
	{
		base.OnCreateView(inflater, container, savedInstanceState);
		ViewModel = new MoviesListsViewModel();
		View toReturn = inflater.Inflate(Resource.Layout.HomeView_Movies_MyMovieFragment, null);

		AdControl = Activity.FindViewById<AdControl>(Resource.Id.AdControl);
		ViewModel.PropertyChanged -= ViewModelPropertyChanged; //to avoid duplicated event
		ViewModel.PropertyChanged += ViewModelPropertyChanged;

		_swipeContainer = toReturn?.FindViewById<SwipeRefreshLayout>(Resource.Id.myMovieFragment_SwipeRefreshLayout);
		_swipeContainer?.SetColorSchemeResources(ThemeHelper.SelectedColor);
		if (_swipeContainer != null)
		{
			// If analytics fails, the exception is swallowed so the sync still starts. The sync is
			// not awaited, so the spinner is set from IsLoading here and then follows later
			// IsLoading changes through ViewModelPropertyChanged.
			_swipeContainer.Refresh += (_, _) =>
				                                      {
					                                      try
					                                      {
						                                      ServiceLocatorMirovia.AnalyticsService.SendAction("HomeView_0_MyMovieFragment",
							                                       "swipeRefresh");
					                                      }
					                                      catch (System.Exception ex)
					                                      {
						                                      MIROVIA.ExceptionExtensions.WriteLineIfDebuggerAttached(ex);
					                                      }
					                                      _ = SynchronisationService.SyncMoviesInfosAsync(userRequested: true);
					                                      _swipeContainer.Refreshing = ViewModel.IsLoading;
					                                      VibrationService.ConfirmPullToRefresh();
				                                      };
			// Three times the spinner's end offset, so a longer drag is needed before a refresh
			// fires.
			_swipeContainer.SetDistanceToTriggerSync(_swipeContainer.ProgressViewEndOffset * 3);
		}

		// The order matters. SetMovieListAdapter uses _recyclerView and
		// _stickyItemRecyclerDecoration, and InitProgressBar reads _swipeContainer without a null
		// check.
		InitRecyclerView(toReturn);
		SetMovieListAdapter();
		InitProgressBar();
		InitMyMovieEmptyPlaceholder(toReturn);

		Instance = this;
		// The fresh view model reads the movies once; until then it reports loading.
		ViewModel.InitAsync().FireAndForgetSafeAsync();
		return toReturn;
	}

	private void InitRecyclerView(View toReturn)
	{
		_recyclerView = toReturn.FindViewById<RecyclerView>(Resource.Id.myMovieFragment_RecyclerView);
		// All padding is set to zero when ads are removed. HomeView_MoviesFragment_ValueChanged
		// does the same if the purchase state changes later.
		if (ServiceLocatorMirovia.InAppPurchaseManager.ShouldRemoveAds)
		{
			_recyclerView?.SetPadding(0, 0, 0, 0);
		}
		ServiceLocatorMirovia.InAppPurchaseManager.ValueChanged += HomeView_MoviesFragment_ValueChanged;

		// View type 5 counts as a header. The lambdas read _currentAdapter each time they run, so
		// the decoration works even though the adapter is created after it.
		_stickyItemRecyclerDecoration = new StickyItemRecyclerDecoration(pos => _currentAdapter?.GetItemViewType(pos) == 5, p => _currentAdapter?.GetPreviousHeaderFromPosition(p),
			r => _currentAdapter?.OnCreateViewHolder(r, 5));

		_recyclerView?.AddItemDecoration(_stickyItemRecyclerDecoration);

		_recyclerView.HasFixedSize = true;
	}

	private void HomeView_MoviesFragment_ValueChanged(object sender, System.EventArgs e)
	{
		// The padding change touches a view, so it is run through the main-thread dispatcher.
		ServiceLocatorMirovia.MainThreadDispatcher.RequestMainThreadAction(() =>
			{
				if (ServiceLocatorMirovia.InAppPurchaseManager.ShouldRemoveAds)
				{
					_recyclerView.SetPadding(0, 0, 0, 0);
				}
			}
		);
	}

	private void UpdateRecyclerViewLayoutManagerIfNecessary()
	{
		if (_gridLayoutManager != null)
		{
			// we dont want to create a new gridlayout each time, this is expensive (recyclerView.GetLayoutManager() is null because we recreated it in HomeView_Movies_RecyclerAdapter.UpdateData(), and each time the list change we recreate the whole LM
			return;
		}

		//init grid layout
		_gridLayoutManager = new GridLayoutManager(Context, HomeViewSpanSizeLookup.HowMuchColumn);
		// The lookup keeps the adapter it is given. Because the layout manager is made only once,
		// SetMovieListAdapter must create _currentAdapter before the first call here.
		_gridLayoutManager.SetSpanSizeLookup(new HomeView_Movies_SpanSizeLookup(_currentAdapter, _recyclerView));
		_recyclerView.SetLayoutManager(_gridLayoutManager);

		if(_stickyItemRecyclerDecoration!=null)
			_stickyItemRecyclerDecoration._viewholder = null; //force to calculate the view
	}

	private void SetMovieListAdapter()
	{
		// Disposed when the method returns, through the using declaration.
		using var performanceMonitor = new PerfMonitor("SetMovieListAdapter");
		if (_currentAdapter == null)
		{
			// This is the first pass. The touch listener is added only here, so it is never added
			// twice, and the layout manager is set before the adapter. Later passes keep this
			// adapter and hand it the new groups.
			_currentAdapter = new HomeView_Movies_RecyclerAdapter(ViewModel.AllMoviesGrouped);
			_recyclerView.AddOnItemTouchListener(new BlockTouchOnTopHeaderTouchListener(_recyclerView, _stickyItemRecyclerDecoration));
			performanceMonitor.TraceSinceLast("BlockTouchOnTopHeaderTouchListener added");
			UpdateRecyclerViewLayoutManagerIfNecessary();
			performanceMonitor.TraceSinceLast("UpdateRecyclerViewLayoutManagerIfNecessary");
			_recyclerView.SetAdapter(_currentAdapter);
			performanceMonitor.TraceSinceLast("set adapter");
		}
		else
		{
			UpdateRecyclerViewLayoutManagerIfNecessary();
			_currentAdapter.UpdateData(ViewModel.AllMoviesGrouped);
		}
	}

	private void ViewModelPropertyChanged(object? sender, PropertyChangedEventArgs e)
	{
		switch (e.PropertyName)
		{
			// AllMoviesGrouped and IsLoading both rebind the list, and the empty placeholder
			// follows both: a reload after a sync fills the list without a change of IsLoading.
			case nameof(ViewModel.AllMoviesGrouped):
				SetMovieListAdapter();
				ComputeMyMovieEmptyPlaceholderVisibility();
				break;
			// The spinner and placeholder are updated before the list is rebound.
			case nameof(ViewModel.IsLoading):
				ComputeProgressBarVisibility();
				ComputeMyMovieEmptyPlaceholderVisibility();
				SetMovieListAdapter();
				break;
		}
	}

	private void InitProgressBar()
	{
		ComputeProgressBarVisibility();
	}

	private void ComputeProgressBarVisibility()
	{
		// There is no null check, so the layout must contain the SwipeRefreshLayout or this
		// throws.
		_swipeContainer.Refreshing = ViewModel.IsLoading;
	}

	private void InitMyMovieEmptyPlaceholder(View toReturn)
	{
		var searchButton = toReturn.FindViewById<TextView>(Resource.Id.global_searchButton);
		searchButton.Visibility = ViewStates.Visible;
		searchButton.Text = Translations.Home_Movie_EmptyPlaceHolder_AddAMovie_Content;
		searchButton.Clickable = true;
		searchButton.Click += SearchButton_Click;
		_myMovieEmptyPlaceholder = toReturn.FindViewById(Resource.Id.global_emptyPlaceholder);
		var emptyPlaceholderText = toReturn.FindViewById<TextView>(Resource.Id.global_noResultAndBaseText);
		emptyPlaceholderText.Text = Translations.Global_NothingToDisplayHere_Text;
		ComputeMyMovieEmptyPlaceholderVisibility();
	}

	private void SearchButton_Click(object sender, System.EventArgs e)
	{
		((HomeView)Activity).SearchView.Open(MediaItemType.Movie);
	}

	private void ComputeMyMovieEmptyPlaceholderVisibility()
	{
		// The placeholder shows only when the list is empty and not loading. For example,
		// IsEmpty=true with IsLoading=true gives Gone, so it stays hidden during the first read.
		_myMovieEmptyPlaceholder.Visibility = ViewModel.IsEmpty && !ViewModel.IsLoading ? ViewStates.Visible : ViewStates.Gone;
	}

	/// <summary>
	/// Cancels Picasso requests tagged with this fragment's name and detaches the two handlers
	/// added in OnCreateView and InitRecyclerView.
	/// </summary>
	public override void OnDestroy()
	{
		base.OnDestroy();
		Picasso.Get().CancelTag((Object)"HomeView_MoviesFragment");
		ViewModel.PropertyChanged -= ViewModelPropertyChanged;
		ServiceLocatorMirovia.InAppPurchaseManager.ValueChanged -= HomeView_MoviesFragment_ValueChanged;
	}

	public void Reselect()
	{
		Instance?._recyclerView?.SmoothScrollToPosition(0);
	}

	public override bool UserVisibleHint
	{
		get => base.UserVisibleHint;
		set
		{
			base.UserVisibleHint = value;
			// The ad control is hidden while the fragment is not visible to the user (value false)
			// and released when it is visible.
			var adControl = Instance?.AdControl;
			if (adControl!=null)
			{
				adControl.ForceHide = !value;
			}
		}
	}
}

class HomeView_Movies_SpanSizeLookup : GridLayoutManager.SpanSizeLookup
{
	private readonly HomeView_Movies_RecyclerAdapter _adapter;
	private readonly RecyclerView _recyclerView;

	internal static int HowMuchColumn
	{
		get
		{
			// A user setting above 0 wins. Otherwise the column count is floor(width px /
			// (130*density+0.5)); for example, density 2, width 1080: 1080/260.5 = 4.15, which
			// gives 4.
			if (LocalSettingsService.Instance.GridModeItemsByRow > 0)
				return LocalSettingsService.Instance.GridModeItemsByRow;

			var density = Resources.System.DisplayMetrics.Density;
			var sizeOneMovieInDpxThumbnailMargin = 130 * density + 0.5f;
			return (int)Java.Lang.Math.Floor(Resources.System.DisplayMetrics.WidthPixels / sizeOneMovieInDpxThumbnailMargin); //130 taille minimum des thumbmails de movies- cad passage à 3 movies par row
		}
	}

	public HomeView_Movies_SpanSizeLookup(HomeView_Movies_RecyclerAdapter adapter, RecyclerView recyclerView)
	{
		_adapter = adapter;
		_recyclerView = recyclerView;
	}

	/// <summary>
	/// With no adapter every item takes 1 cell. The live GridLayoutManager's SpanCount is preferred
	/// over a recomputed HowMuchColumn, so a full row always matches the grid actually in use.
	/// </summary>
	public override int GetSpanSize(int position)
	{
		if (_adapter == null)
			return 1;

		var itemViewType = _adapter.GetItemViewType(position);
		int howMuchColumn;
		if (_recyclerView.GetLayoutManager() is GridLayoutManager gridLayoutManager)
		{
			howMuchColumn = gridLayoutManager.SpanCount;
		}
		else
		{
			howMuchColumn = HowMuchColumn;
		}

		if (itemViewType == 3)
			return 1;

		return howMuchColumn;
	}
}
