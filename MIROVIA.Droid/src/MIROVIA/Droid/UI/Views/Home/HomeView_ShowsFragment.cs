using System;
using System.ComponentModel;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using AndroidX.SwipeRefreshLayout.Widget;
using com.lorvavex.mirovia.Helpers;
using Square.Picasso;
using MIROVIA.Core.DataManagement;
using MIROVIA.Core.ViewModels.Home;
using MIROVIA.Domain.Enums;
using MIROVIA.Droid.UI.Infra;
using MIROVIA.Helpers.IOC;
using MIROVIA.i18n;
using Object = Java.Lang.Object;

namespace MIROVIA.Droid.UI.Views.Home;

/// <summary>
/// "My shows" tab of the home screen: the user's shows in collapsible groups, as a list or a
/// grid, with sticky group headers, pull-to-refresh sync and swipe-to-mark the next episode.
/// </summary>
public class HomeView_ShowsFragment : Fragment, IReselected
{
    private const string PicassoTag = "HomeView_ShowsFragment";

    private HomeViewModel _homeViewModel;
    private RecyclerView? _recyclerView;
    private SwipeRefreshLayout? _swipeContainer;
    private View _emptyPlaceholder;
    private HomeView_Shows_RecyclerAdapter? _adapter;
    private ItemTouchHelper _itemTouchHelper;
    private StickyItemRecyclerDecoration _stickyItemRecyclerDecoration;

    private static HomeView_ShowsFragment? Instance;

    public override View OnCreateView(LayoutInflater inflater, ViewGroup? container, Bundle? savedInstanceState)
    {
        base.OnCreateView(inflater, container, savedInstanceState);
        // The view model is the one shared by the home activity, so the handler is removed in
        // OnDestroy.
        _homeViewModel = HomeView.ViewModel;
        var toReturn = inflater.Inflate(Resource.Layout.HomeView_Fragment_0_Shows, null);

        _homeViewModel.PropertyChanged -= HomeViewModel_PropertyChanged;
        _homeViewModel.PropertyChanged += HomeViewModel_PropertyChanged;

        _swipeContainer = toReturn.FindViewById<SwipeRefreshLayout>(Resource.Id.myShowsFragment_SwipeRefreshLayout);
        _swipeContainer.SetColorSchemeResources(ThemeHelper.SelectedColor);
        _swipeContainer.Refresh += (_, _) =>
        {
            try
            {
                ServiceLocatorMirovia.AnalyticsService.SendAction("HomeView_ShowsFragment", "swipeRefresh");
            }
            catch (Exception e)
            {
                e.WriteLineIfDebuggerAttached();
            }

            // A user-asked sync: its failure is reported. The spinner follows the sync's end
            // through the reload of the shows.
            SynchronisationService.StartAsync().FireAndForgetSafeAsync();
            _swipeContainer.Refreshing = true;
            VibrationService.ConfirmPullToRefresh();
        };
        _swipeContainer.SetDistanceToTriggerSync(_swipeContainer.ProgressViewEndOffset * 3);
        SynchronisationService.SynchronisationEnded -= SynchronisationService_SynchronisationEnded;
        SynchronisationService.SynchronisationEnded += SynchronisationService_SynchronisationEnded;

        _recyclerView = toReturn.FindViewById<RecyclerView>(Resource.Id.myShowsFragment_RecyclerView);
        _recyclerView.AddOnScrollListener(new BaseScrollListener((Object)PicassoTag));

        _itemTouchHelper = new ItemTouchHelper(new SwipeToMarkAsSeenCallback(this));
        _itemTouchHelper.AttachToRecyclerView(_recyclerView);

        // Both header types (list and grid) are pinned at the top while their group scrolls.
        _stickyItemRecyclerDecoration = new StickyItemRecyclerDecoration(
            pos => _adapter?.GetItemViewType(pos) is HomeView_Shows_RecyclerAdapter.GroupHeaderViewType or HomeView_Shows_RecyclerAdapter.GroupHeaderAsGridViewType,
            p => _adapter?.GetPreviousHeaderFromPosition(p),
            r => _adapter?.OnCreateViewHolder(r, _adapter.DisplayedAsGrid ? HomeView_Shows_RecyclerAdapter.GroupHeaderAsGridViewType : HomeView_Shows_RecyclerAdapter.GroupHeaderViewType));
        _recyclerView.AddItemDecoration(_stickyItemRecyclerDecoration);
        // A tap on the pinned header reaches the header, not the show drawn under it.
        _recyclerView.AddOnItemTouchListener(new BlockTouchOnTopHeaderTouchListener(_recyclerView, _stickyItemRecyclerDecoration));

        InitEmptyPlaceholder(toReturn);
        SetShowsAdapter();
        ComputeProgressBarVisibility();
        Instance = this;

        return toReturn;
    }

    private void HomeViewModel_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        switch (e.PropertyName)
        {
            case nameof(HomeViewModel.Shows):
                ServiceLocatorMirovia.MainThreadDispatcher.RequestMainThreadAction(SetShowsAdapter);
                break;
            case nameof(HomeViewModel.IsLoadingMyShows):
                ServiceLocatorMirovia.MainThreadDispatcher.RequestMainThreadAction(() =>
                {
                    ComputeProgressBarVisibility();
                    ComputeEmptyPlaceholderVisibility();
                });
                break;
            case nameof(HomeViewModel.IsMyShowEmpty):
                ServiceLocatorMirovia.MainThreadDispatcher.RequestMainThreadAction(ComputeEmptyPlaceholderVisibility);
                break;
        }
    }

    private void SynchronisationService_SynchronisationEnded(object? sender, bool success)
    {
        ComputeProgressBarVisibility();
    }

    /// <summary>
    /// The adapter is built once; later lists only replace its data, so the scroll stays.
    /// </summary>
    private void SetShowsAdapter()
    {
        var shows = _homeViewModel.Shows;
        if (_recyclerView == null || shows == null)
            return;

        if (_adapter == null)
        {
            _adapter = new HomeView_Shows_RecyclerAdapter(shows, _itemTouchHelper, _recyclerView);
            if (_adapter.DisplayedAsGrid)
            {
                var gridLayoutManager = new GridLayoutManager(Context, HomeViewSpanSizeLookup.HowMuchColumn);
                gridLayoutManager.SetSpanSizeLookup(new HomeViewSpanSizeLookup(_adapter, _recyclerView));
                _recyclerView.SetLayoutManager(gridLayoutManager);
            }
            else
            {
                _recyclerView.SetLayoutManager(new LinearLayoutManager(Context));
            }

            _recyclerView.SetAdapter(_adapter);
        }
        else
        {
            _adapter.UpdateData(shows);
        }

        // The pinned header is built again for the new groups.
        _stickyItemRecyclerDecoration._viewholder = null;
        ComputeEmptyPlaceholderVisibility();
    }

    private void InitEmptyPlaceholder(View toReturn)
    {
        _emptyPlaceholder = toReturn.FindViewById(Resource.Id.global_emptyPlaceholder);
        toReturn.FindViewById<TextView>(Resource.Id.global_noResultAndBaseText).Text = Translations.Home_MyShow_EmptyPlaceHolderPart_Text;

        var searchButton = toReturn.FindViewById<TextView>(Resource.Id.global_searchButton);
        // The text brackets the "Discover page" words with {0} and {1}.
        searchButton.Text = string.Format(Translations.Home_MyShow_EmptyPlaceHolder_AddAShow_Content, " ", string.Empty);
        searchButton.Clickable = true;
        searchButton.Click += (_, _) => ((HomeView)Activity).SearchView.Open(MediaItemType.Show);

        ComputeEmptyPlaceholderVisibility();
    }

    private void ComputeProgressBarVisibility()
    {
        if (_swipeContainer != null)
            _swipeContainer.Refreshing = _homeViewModel.IsLoadingMyShows;
    }

    /// <summary>
    /// Hidden while the shows load, so the first sync does not flash the empty state.
    /// </summary>
    private void ComputeEmptyPlaceholderVisibility()
    {
        if (_emptyPlaceholder != null)
            _emptyPlaceholder.Visibility = _homeViewModel.IsMyShowEmpty && !_homeViewModel.IsLoadingMyShows ? ViewStates.Visible : ViewStates.Gone;
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        Picasso.Get().CancelTag((Object)PicassoTag);
        _homeViewModel.PropertyChanged -= HomeViewModel_PropertyChanged;
        SynchronisationService.SynchronisationEnded -= SynchronisationService_SynchronisationEnded;
    }

    public void Reselect()
    {
        Instance?._recyclerView?.SmoothScrollToPosition(0);
    }

    /// <summary>
    /// A show cell swiped to the right marks its next episode; only cells that allow it
    /// (a next episode, list mode) can be swiped.
    /// </summary>
    private class SwipeToMarkAsSeenCallback : ItemTouchHelper.SimpleCallback
    {
        private readonly HomeView_ShowsFragment _fragment;

        public SwipeToMarkAsSeenCallback(HomeView_ShowsFragment fragment) : base(0, ItemTouchHelper.Right)
        {
            _fragment = fragment;
        }

        public override int GetSwipeDirs(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder)
        {
            return viewHolder is ISwipableItem { CanBeActivated: true } ? base.GetSwipeDirs(recyclerView, viewHolder) : 0;
        }

        public override bool OnMove(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, RecyclerView.ViewHolder target)
        {
            return false;
        }

        public override void OnSwiped(RecyclerView.ViewHolder viewHolder, int direction)
        {
            (_fragment._adapter as ISwipableItemsAdapter)?.OnItemSwippedFromRightAsync(viewHolder.AdapterPosition);
        }
    }
}
