/*
 * Shows the popular shows from the view model shared with HomeView in a grid with pinned headers
 * (view type 0), pull-to-refresh that reloads ignoring the cache, and an error placeholder. Each
 * change of PopularShows builds a new adapter and span lookup; IsLoadingSuggestions drives the
 * spinner and placeholder. HorizontalRecyclerViewHolder holds one horizontal row for either a show
 * group or a movie group. It follows that group's IsLoading through a weak subscription and starts
 * an on-demand load when an empty group is bound. MediaItemInfoRecyclerAdapter binds either shows
 * or movies, chosen by its constructor, into PopularMediaItemViewHolder.
 */
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using AndroidX.SwipeRefreshLayout.Widget;
using MIROVIA.Domain.Enums;
using MIROVIA.Droid.UI.Infra;
using MIROVIA.Helpers;
using MIROVIA.Helpers.IOC;
using MIROVIA.Helpers.WeakSubscription;
using MIROVIA.i18n;
using Object = Java.Lang.Object;
using Picasso = Square.Picasso.Picasso;
using Application = Android.App.Application;
using Square.Picasso;
using Java.Lang;
using MIROVIA.Core.ViewModels.Home;
using MIROVIA.Core.ViewModels.MoviesLists;
using com.lorvavex.mirovia.Helpers;
using Math = System.Math;

namespace MIROVIA.Droid.UI.Views.Home;

public class HomeView_Popular : Fragment, IReselected
{
    private TextView _emptyPlaceholder;
    private HomeViewModel _homeViewModel;
    private RecyclerView? _recyclerView;
    private SwipeRefreshLayout? _swipeContainer;
    private PopularShowsRecyclerAdapter? _adapter;
    /// <summary>
    /// Holds one weak subscription. FillViewWithPopularShows disposes it before subscribing again.
    /// </summary>
    private NotifyCollectionChangedEventSubscription? _PopularShowsCollectionChangedSubscription;

    /// <summary>
    /// The cell width is rounded to int before dividing. For example, density 3, width 1080:
    /// 1080/330 = 3.27, which gives 3 columns.
    /// </summary>
    internal static int HowMuchColumn
    {
        get
        {
            var density = Resources.System.DisplayMetrics.Density;
            var sizeOneShowInDpxThumbnailMargin = (int)(110 * density + 0.5f);
            var popularViewCol =
                (int)Math.Floor((float)Resources.System.DisplayMetrics.WidthPixels / sizeOneShowInDpxThumbnailMargin);
            return popularViewCol;
        }
    }

    /// <summary>
    /// Private and static, pointing at the most recently created fragment; Reselect scrolls through
    /// it.
    /// </summary>
    private static HomeView_Popular? Instance;

    public override View OnCreateView(LayoutInflater inflater, ViewGroup? container, Bundle? savedInstanceState)
    {
        base.OnCreateView(inflater, container, savedInstanceState);
        // The view model belongs to HomeView, not to this fragment, which is why OnDestroy
        // detaches from it.
        _homeViewModel = HomeView.ViewModel;
        View toReturn = inflater.Inflate(Resource.Layout.HomeView_PopularFragment, null);

        _homeViewModel.PropertyChanged -= HomeViewModel_PropertyChanged; //to avoid duplicated event
        _homeViewModel.PropertyChanged += HomeViewModel_PropertyChanged;

        _recyclerView = toReturn.FindViewById<RecyclerView>(Resource.Id.homeview_PopularFragment_RecyclerView);
        // FillViewWithPopularShows casts the layout manager to GridLayoutManager to install the
        // span lookup, so this must be set before it runs.
        var gridLayoutManager = new GridLayoutManager(Context, HowMuchColumn);
        _recyclerView.SetLayoutManager(gridLayoutManager);
        // The tag matches the one OnDestroy passes to Picasso's CancelTag.
        _recyclerView.AddOnScrollListener(new BaseScrollListener((Object)"HomeView_Popular"));

        // View type 0 counts as a header. The lambdas read _adapter when they run, because the
        // adapter is replaced on every fill.
        var stickyItemRecyclerDecoration = new StickyItemRecyclerDecoration(pos => _adapter?.GetItemViewType(pos) == 0,
            p => _adapter?.GetPreviousHeaderFromPosition(p),
            r => _adapter?.OnCreateViewHolder(r, 0));
        _recyclerView.AddItemDecoration(stickyItemRecyclerDecoration);

        _swipeContainer = toReturn.FindViewById<SwipeRefreshLayout>(Resource.Id.popularFragment_SwipeRefreshLayout);
        _swipeContainer.SetColorSchemeResources(ThemeHelper.SelectedColor);
        // If analytics fails, the error is swallowed so the reload still runs. The reload is not
        // awaited; the spinner then follows IsLoadingSuggestions through
        // HomeViewModel_PropertyChanged.
        _swipeContainer.Refresh += (_, _) =>
        {
            try
            {
                ServiceLocatorMirovia.AnalyticsService.SendAction("HomeView_Popular", "swipeRefresh");
            }
            catch
            {
            }

            _homeViewModel.LoadPopularAndTrendingShowsAsync(ignoreCache: true);
            VibrationService.ConfirmPullToRefresh();
        };
        _swipeContainer.SetDistanceToTriggerSync(_swipeContainer.ProgressViewEndOffset * 3);

        // Runs after _recyclerView and _swipeContainer are set, which the fill and the spinner
        // use. The first load comes last so its property changes find the views ready.
        FillViewWithPopularShows();
        InitProgressBar();
        InitEmptyPlaceholder(toReturn);
        Instance = this;
        // Read once (nothing when the tab is turned off); later only a pull reads it again.
        _homeViewModel.LoadPopularAndTrendingShowsAsync();

        return toReturn;
    }

    private void HomeViewModel_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        switch (e.PropertyName)
        {
            case nameof(_homeViewModel.PopularShows):
                FillViewWithPopularShows();
                break;
            // The placeholder shows IsLoadingSuggestionsInError but is recomputed only when
            // IsLoadingSuggestions changes, not when the error flag alone changes.
            case nameof(_homeViewModel.IsLoadingSuggestions):
                ComputeProgressBarVisibility();
                ComputeEmptyPlaceholderVisibility();
                break;
        }
    }

    void FillViewWithPopularShows()
    {
        var allPopularShows = _homeViewModel.PopularShows;
        _PopularShowsCollectionChangedSubscription?.Dispose();

        // A null or empty list keeps the previous adapter on screen; only the old subscription is
        // dropped.
        if (allPopularShows == null || !allPopularShows.Any())
            return;

        _PopularShowsCollectionChangedSubscription =
                allPopularShows.First().WeakSubscribe(PopularShowsCollectionChanged); //to refresh the empty shows
        // The field keeps the subscription to the outer collection, and that is the one disposed
        // on the next fill.
        _PopularShowsCollectionChangedSubscription =
            allPopularShows.WeakSubscribe(PopularShowsCollectionChanged);

        // The span lookup is bound to this particular adapter, so it is replaced together with the
        // adapter.
        _adapter = new PopularShowsRecyclerAdapter(allPopularShows, _homeViewModel);
        _recyclerView.SetAdapter(_adapter);
        ((GridLayoutManager)_recyclerView.GetLayoutManager()).SetSpanSizeLookup(new PopularSpanSizeLookup(_adapter));
    }

    private void PopularShowsCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        // Does nothing if no list has been filled yet.
        _adapter?.DataChanged();
    }

    private void InitProgressBar()
    {
        ComputeProgressBarVisibility();
    }

    private void ComputeProgressBarVisibility()
    {
        _swipeContainer.Refreshing = _homeViewModel.IsLoadingSuggestions;
    }

    private void InitEmptyPlaceholder(View toReturn)
    {
        _emptyPlaceholder = toReturn.FindViewById<TextView>(Resource.Id.homeview_popularFragment_EmptyPlaceHolder);
        _emptyPlaceholder.Text = Translations.Home_Popular_IsInError_Text;
        ComputeEmptyPlaceholderVisibility();
    }

    private void ComputeEmptyPlaceholderVisibility()
    {
        // The error text is set once in InitEmptyPlaceholder; only the visibility changes here.
        _emptyPlaceholder.Visibility = _homeViewModel.IsLoadingSuggestionsInError
                                              ? ViewStates.Visible
                                              : ViewStates.Gone;
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        // Cancels image loads tagged for this fragment and detaches from the shared view model.
        Picasso.Get().CancelTag((Object)"HomeView_Popular");
        _homeViewModel.PropertyChanged -= HomeViewModel_PropertyChanged;
    }

    public void Reselect()
    {
        Instance?._recyclerView?.SmoothScrollToPosition(0);
    }
}

/// <summary>
/// One field holds the subscription for whichever group was set last. Setting either property drops
/// the subscription made for the other.
/// </summary>
public class HorizontalRecyclerViewHolder : RecyclerView.ViewHolder
{
    private MovieSuggestionGroup? _movieItem;
    private ShowSuggestionGroup? _item;
    private RecyclerView.Adapter? _currentAdapter;

    private NotifyPropertyChangedEventSubscription? _inpcSubscription;

    public MovieSuggestionGroup? MovieItem
    {
        get => _movieItem;
        set
        {
            _inpcSubscription?.Dispose();
            _inpcSubscription = null;
            _movieItem = value;
            if (value != null)
            {
                _inpcSubscription?.Dispose();
                _inpcSubscription = value.WeakSubscribe(WeakSubscribePropertyChanged);
            }
        }
    }

    public ShowSuggestionGroup? Item
    {
        get => _item;
        set
        {
            _inpcSubscription?.Dispose();
            _inpcSubscription = null;
            _item = value;
            if (value != null)
            {
                _inpcSubscription?.Dispose();
                _inpcSubscription = value.WeakSubscribe(WeakSubscribePropertyChanged);
            }
        }
    }

    /// <summary>
    /// The name compared is just "IsLoading", so a movie group's IsLoading change passes as well.
    /// When both groups are set, Item wins. Errors while refreshing are swallowed.
    /// </summary>
    private void WeakSubscribePropertyChanged(object? sender, PropertyChangedEventArgs? e)
    {
        if (e.PropertyName != nameof(ShowSuggestionGroup.IsLoading))
            return;

        var item = Item;
        var movieItem = MovieItem;
        if (item == null && movieItem == null) return;

        try //to be sure that the list is not modified in the meantime
        {
            _currentAdapter?.NotifyDataSetChanged();
            if (item != null)
                ComputeLoaderVisibility(item.IsLoading);
            else
                ComputeLoaderVisibility(movieItem.IsLoading);
        }
        catch (System.Exception)
        {
        }
    }

    public RecyclerView RecyclerView { get; }

    public View Loader { get; }

    public HorizontalRecyclerViewHolder(View itemView) : base(itemView)
    {
        this.RecyclerView = itemView.FindViewById<RecyclerView>(Resource.Id.global_titleAndContentHat_contentRecyclerView)!;
        // The row scrolls horizontally, with an 8 padding decoration between items.
        var layoutManager = new LinearLayoutManager(Application.Context, (int)Orientation.Horizontal, false);
        RecyclerView.AddItemDecoration(new PaddingItemDecoration(8));
        RecyclerView.SetLayoutManager(layoutManager);

        this.Loader = itemView.FindViewById<View>(Resource.Id.global_titleAndContentHat_contentLoader);
    }

    /// <summary>
    /// A load starts only when the group is on-demand, not already loading, and has an existing but
    /// empty list; LoadAsync is not awaited. The loader visibility then follows IsLoading through
    /// the subscription.
    /// </summary>
    internal void Fill(RecyclerView.Adapter adapter, ShowSuggestionGroup grp)
    {
        Item = grp;
        ComputeLoaderVisibility(grp.IsLoading);

        //if show group are displayed and it's empty -> load it
        if (!grp.IsLoading && grp.IsOnDemandLoad && grp.RelatedList != null && !grp.RelatedList.Any())
        {
            grp.LoadAsync();
        }

        // When the same adapter instance is already attached, SetAdapter is not called again.
        if (_currentAdapter == adapter)
            return;

        _currentAdapter = adapter;
        RecyclerView.SetAdapter(adapter);
    }

    /// <summary>
    /// Same steps as the show overload, but for a movie group, which it stores in MovieItem.
    /// </summary>
    internal void Fill(RecyclerView.Adapter adapter, MovieSuggestionGroup grp)
    {
        MovieItem = grp;
        ComputeLoaderVisibility(grp.IsLoading);

        //if show group are displayed and it's empty -> load it
        if (!grp.IsLoading && grp.IsOnDemandLoad && grp.RelatedList != null && !grp.RelatedList.Any())
        {
            grp.LoadAsync();
        }

        if (_currentAdapter == adapter)
            return;

        _currentAdapter = adapter;
        RecyclerView.SetAdapter(adapter);
    }

    private void ComputeLoaderVisibility(bool isLoading)
    {
        Loader.Visibility = isLoading ? ViewStates.Visible : ViewStates.Gone;
    }
}

/// <summary>
/// The constructor used decides the kind. Only the matching collection is set and the other stays
/// null, so every member branches on IsForShow.
/// </summary>
public class MediaItemInfoRecyclerAdapter : RecyclerView.Adapter
{
    private readonly MediaItemType _MediaItemType;
    public System.Collections.ObjectModel.ObservableCollection<ShowSuggestion> Shows { get; }
    public System.Collections.ObjectModel.ObservableCollection<MIROVIA.Core.ViewModels.MovieDetails.MovieSuggestion> Movies { get; }

    private bool IsForShow => _MediaItemType == MediaItemType.Show;

    public MediaItemInfoRecyclerAdapter(System.Collections.ObjectModel.ObservableCollection<ShowSuggestion> data)
    {
        this.Shows = data;
        _MediaItemType = MediaItemType.Show;
    }

    public MediaItemInfoRecyclerAdapter(System.Collections.ObjectModel.ObservableCollection<MIROVIA.Core.ViewModels.MovieDetails.MovieSuggestion> data)
    {
        this.Movies = data;
        _MediaItemType = MediaItemType.Movie;
    }


    /// <summary>
    /// Counts only the collection that the constructor set.
    /// </summary>
    public override int ItemCount => IsForShow ? this.Shows.Count : this.Movies.Count;

    public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
    {
        // The cast holds because OnCreateViewHolder always creates a PopularMediaItemViewHolder.
        var viewHolder = (PopularMediaItemViewHolder)holder;
        if (IsForShow)
        {
            var potentialShow = this.Shows[position];
            viewHolder.Fill(potentialShow);
        }
        else
        {
            var movie = this.Movies[position];
            viewHolder.Fill(movie);
        }
    }

    /// <summary>
    /// The same layout is used for every viewType. Tap and long tap both open the quick peek for
    /// whatever item the holder shows at that moment.
    /// </summary>
    public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
    {
        var itemView = LayoutInflater.From(parent.Context)!.Inflate(Resource.Layout.HomeView_Popular_ShowTemplate,
            parent, false)!;
        var incomingEpisodeViewHolder = new PopularMediaItemViewHolder(itemView, false);
        itemView.Clickable = true;
        itemView.Click += (_, __) => { incomingEpisodeViewHolder.DisplayQuickPeek(); };
        itemView.LongClickable = true;
        itemView.LongClick += (_, __) => { incomingEpisodeViewHolder.DisplayQuickPeek(); };
        return incomingEpisodeViewHolder;
    }
}
