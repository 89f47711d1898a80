/*
 * Shows a show's episode list in a RecyclerView inside a pull-to-refresh container, taking its
 * ShowDetailsViewModel from the hosting ShowDetailsView activity. When FlattenedSeasons changes,
 * the fragment swaps in or updates the adapter, and it copies IsLoading onto the refresh spinner.
 * After each adapter change and each WatchedListUpdater event, it recomputes the row position of
 * the next unseen episode, which the scroll listener and the scroll-to button use. The nested
 * adapter maps each flattened tuple to one of four row kinds. Its view holder binds rows and keeps
 * weak property-change subscriptions, which are reset on every Fill so a recycled row follows only
 * its current item.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using AndroidX.SwipeRefreshLayout.Widget;
using com.lorvavex.mirovia.Helpers;
using Square.Picasso;
using MIROVIA.Droid.UI.Infra;
using MIROVIA.Common;
using MIROVIA.Core.Common;
using MIROVIA.Core.ViewModels.ShowDetails;
using MIROVIA.DataManagement;
using MIROVIA.Droid.UI.Views.ShowDetails;
using MIROVIA.Enumerables;
using MIROVIA.Helpers;
using MIROVIA.Helpers.IOC;
using MIROVIA.Helpers.WeakSubscription;
using MIROVIA.i18n;
using MIROVIA.Views.Show;
using Plugin.CurrentActivity;
using View = Android.Views.View;

namespace MIROVIA.Droid.UI.Views.ShowDetails;

public class ShowDetails_0_EpisodeListFragment : Fragment
{
    private ShowDetailsViewModel _viewModel;
    private RecyclerView _recyclerView;
    private SwipeRefreshLayout _swipeContainer;
    private View _scrollToLastSeenButton;
    private EpisodeRecyclerViewScrollListener _scrollListener;
    private int _positionOfNextToSeeItem;
    private ShowDetailsEpisodeListRecyclerAdapter _curAdapter;
    private StickyItemRecyclerDecoration _stickyItemRecyclerDecoration;

    public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
    {
        // The monitor is disposed when the method returns, and TraceSinceLast records the time
        // taken up to the inflation step.
        using var _ = new PerfMonitor($"OnCreateView {nameof(ShowDetails_0_EpisodeListFragment)}");
        base.OnCreateView(inflater, container, savedInstanceState);

        // A root view from an earlier OnCreateView call may still be attached somewhere, so it is
        // detached from its parent before a new one is inflated and stored in LastInflated.
        if (LastInflated?.Parent is ViewGroup parentView)
        {
            parentView.RemoveView(LastInflated);
        }

        // attachToRoot is false because the fragment machinery attaches the returned view to the
        // container itself.
        View toReturn = inflater.Inflate(Resource.Layout.ShowDetails_Fragment_0_EpisodeList, container, false);
        LastInflated = toReturn;
        _.TraceSinceLast("Inflated ShowDetails_Fragment_0_EpisodeList");


        // The cast assumes the host activity is ShowDetailsView; any other host throws here. The
        // view model must be set before the subscription, the loader state and the adapter setup
        // below read it.
        _viewModel = ((ShowDetailsView)Activity).ViewModel;

        // Removed again in OnDestroy.
        _viewModel.PropertyChanged += ViewModel_PropertyChanged;

        // The button is looked up through the activity rather than the inflated fragment view, so
        // it belongs to the activity's own layout.
        this._scrollToLastSeenButton = ((AppCompatActivity)Activity).FindViewById<View>(Resource.Id.ShowDetails_ScrollToLastSeenButton);
        _scrollToLastSeenButton.Clickable = true;
        _scrollToLastSeenButton.Click += _scrollToLastSeenButton_Click;
        
        _swipeContainer = toReturn.FindViewById<SwipeRefreshLayout>(Resource.Id.ShowDetails_Episodes_SwipeRefreshLayout);
        // A failure in the analytics call is swallowed so it cannot stop the reload. The InitAsync
        // task is not awaited here; the spinner follows IsLoading through
        // ViewModel_PropertyChanged.
        _swipeContainer.Refresh += (_,__) =>
        {
            try
            {
                ServiceLocatorMirovia.AnalyticsService.SendAction(nameof(ShowDetails_0_EpisodeListFragment), "swipeRefresh");
            }
            catch{}
            _viewModel.InitAsync(reload:true);
            VibrationService.ConfirmPullToRefresh();
        };
        // The pull distance becomes three times the spinner's end offset, so a longer drag is
        // needed before a refresh starts; for example, an offset of 64 px needs a 192 px pull.
        _swipeContainer.SetDistanceToTriggerSync(_swipeContainer.ProgressViewEndOffset * 3);
        
        
        // Order matters: the loader state needs _swipeContainer, and InitRecyclerView must run
        // before SetEpisodeRecyclerAdapter because it creates _recyclerView and _scrollListener,
        // which the adapter setup and the position computation use.
        ComputeLoaderVisibility();
        InitRecyclerView(toReturn);

        SetEpisodeRecyclerAdapter();
        
        // 50 dp converted to pixels with the screen density; at density 3 the button is moved 150
        // px to the left.
        var f = Resources.DisplayMetrics.Density * 50;
        _scrollToLastSeenButton.TranslationX = -f;

        // Each handler is removed before it is added, so a repeated OnCreateView leaves one
        // subscription per handler on the shared WatchedListUpdater instance instead of stacking
        // them. Both are removed in OnDestroy.
        WatchedListUpdater.Instance.ShowWatchedInfoChanged -= WatchedListUpdater_ShowWatchedInfoChanged;
        WatchedListUpdater.Instance.ShowWatchedInfoChanged += WatchedListUpdater_ShowWatchedInfoChanged;

        WatchedListUpdater.Instance.EpisodeWatchedInfoChanged -= WatchedListUpdater_EpisodeWatchedInfoChanged;
        WatchedListUpdater.Instance.EpisodeWatchedInfoChanged += WatchedListUpdater_EpisodeWatchedInfoChanged;

        return toReturn;
    }

    /// <summary>
    /// Hiding the page forces the scroll-to button to Gone, but showing it never forces the button
    /// visible. ForceHide takes the inverse of the hint, and Refresh lets the listener decide again
    /// with the current list. The null checks cover a setter call made before OnCreateView has
    /// built these objects.
    /// </summary>
    public override bool UserVisibleHint 
    {
        get => base.UserVisibleHint;
        set
        {
            base.UserVisibleHint = value;
            if (_scrollToLastSeenButton != null)
            {
                if (!value)
                {
                    _scrollToLastSeenButton.Visibility = ViewStates.Gone;
                }
            }
            if (_scrollListener != null)
            {
                _scrollListener.ForceHide = !value;
                _scrollListener.Refresh(this._recyclerView);
            }
        }
    }

    /// <summary>
    /// Root view returned by the latest OnCreateView, kept so the next inflation can detach it from
    /// its old parent.
    /// </summary>
    public View LastInflated { get; private set; }

    private void InitRecyclerView(View toReturn)
    {
        _recyclerView = toReturn.FindViewById<RecyclerView>(Resource.Id.ShowDetails_Episodes_List);
        _recyclerView.SetLayoutManager(new LinearLayoutManager(Activity));
        // Tells the RecyclerView that adapter changes do not alter its own size, so it can skip a
        // full relayout when items change.
        _recyclerView.HasFixedSize = true;
        
        // ForceHide starts from the current hint, so a page created while not visible keeps the
        // button hidden.
        _scrollListener = new EpisodeRecyclerViewScrollListener(_recyclerView, _scrollToLastSeenButton) {ForceHide = !UserVisibleHint};
        _recyclerView.AddOnScrollListener(_scrollListener);
        
        // The three callbacks read _curAdapter at the moment they are called, so they keep working
        // after the adapter is replaced. The first tests whether a row is a season header, the
        // second finds the nearest header at or above a position, and the third creates a header
        // view holder for the decoration to draw. While there is no adapter they yield false or
        // null.
        _stickyItemRecyclerDecoration = new StickyItemRecyclerDecoration(
            pos=> _curAdapter?.GetItemViewType(pos) is ShowDetailsEpisodeListRecyclerAdapter.SeasonHeaderViewType,
            p=>_curAdapter?.GetPreviousHeaderFromPosition(p),
            r=>_curAdapter?.OnCreateViewHolder(r, ShowDetailsEpisodeListRecyclerAdapter.SeasonHeaderViewType));
        _recyclerView.AddItemDecoration(_stickyItemRecyclerDecoration);
    }

    /// <summary>
    /// Both watched-info events recompute the target row, because marking episodes seen or unseen
    /// moves the first unseen episode.
    /// </summary>
    private void WatchedListUpdater_EpisodeWatchedInfoChanged(object sender, EpisodeWatchedInfoChangedArgs e)
    {
        ComputePositionOfNextToSeeItem();
    }

    private void WatchedListUpdater_ShowWatchedInfoChanged(object sender, ShowWatchedInfoChangedArgs e)
    {
        ComputePositionOfNextToSeeItem();
    }

    /// <summary>
    /// The activity's view model is read only when the field is still null; an existing reference
    /// is kept.
    /// </summary>
    public override void OnResume()
    {
        base.OnResume();
        if (_viewModel == null)
        {
            _viewModel = ((ShowDetailsView)Activity).ViewModel;
        }
    }

    /// <summary>
    /// The sticky header decoration is reset before the jump. Exceptions are logged and then
    /// rethrown, so they still reach the click dispatcher. The analytics call sits outside the try,
    /// so its failures are not recorded here.
    /// </summary>
    private void _scrollToLastSeenButton_Click(object sender, EventArgs e)
    {
        ServiceLocatorMirovia.AnalyticsService.SendAction("action", "OnScollToLastSeenEpisodeClicked");
        try
        {
            _stickyItemRecyclerDecoration?.Reset();
            _recyclerView.ScrollToPosition(_positionOfNextToSeeItem);
        }
        catch (Exception ex)
        {
            ErrorManagementService.RecordExceptionForAnalytic(ex, nameof(ShowDetails_0_EpisodeListFragment), nameof(_scrollToLastSeenButton_Click));
            throw;
        }
    }

    /// <summary>
    /// Counts adapter rows from the top, or from the bottom when the list is in reverse order, up
    /// to the first unseen episode. The result goes to both _positionOfNextToSeeItem and the scroll
    /// listener, and -1 means there is no target. The count has to follow the same row layout as
    /// FlattenedSeasons, so any change to how rows are built must be mirrored here.
    /// </summary>
    private void ComputePositionOfNextToSeeItem()
    {
        try
        {
            // Reverse order is only known from the settings; the flattened list is assumed to be
            // built in that same order.
            var reversed = LocalSettingsService.Instance.Display_EpisodesSorting == EpisodesSortOption.AiredDateReverse;
            var shouldTakeIntoAccountSpecials = LocalSettingsService.Instance.Data_UsesSpecialsEpisodesInEpisodeLeftCount;
            // With no seasons loaded the target is cleared to -1 so the button has nowhere to
            // jump.
            if (_viewModel.Seasons == null)
            {
                _scrollListener.PositionOfNextToSeeItem = _positionOfNextToSeeItem = -1;
                return;
            }

            // With no adapter there is no ItemCount to map the count onto, so the previous value
            // is left in place.
            var adapter = _recyclerView?.GetAdapter();
            if (adapter == null) return;

            // The count starts past the first row of the list before any season is walked.
            var computePositionOfNextToSeeItem = 1; //whole season header
            
            // ToList makes a copy, so Reverse below does not reorder the view model's own
            // collection.
            var list = _viewModel.Seasons.ToList();

            if (reversed)
            {
                list.Reverse();
            }
            
            // Set when an unseen episode is found; it ends the outer loop so the trailing
            // season-header increment for that season is skipped.
            var forceResult = false;            
            for (var index = 0; index < list.Count; index++)
            {
                var season = list[index];

                //ads
                if (season.Key.IsAd)
                {
                    // An ad entry occupies a single row.
                    computePositionOfNextToSeeItem += 1; //ad
                    continue;
                }

                // A collapsed season shows only its header row, so its episodes are skipped even
                // when some are unseen.
                if (season.Key.IsCollapsed)
                {
                    computePositionOfNextToSeeItem++; //season header
                    continue;
                }
                // Specials, meaning season number zero or below, are passed over when they do not
                // count towards episodes left: the header plus every episode is added, so a
                // specials season of 4 episodes adds 5.
                if (season.Key.Season.Number <= 0 && !shouldTakeIntoAccountSpecials)
                {
                    computePositionOfNextToSeeItem += season.Count + 1; //season header
                    continue;
                }

                // Episodes are walked in airing order: from the first index up, or from the last
                // index down in reverse order, where a season lists its newest episode first.
                // Leading seen episodes are counted, and the walk stops at the first unseen one.
                // Example: one season of 3 seen episodes, then a season whose first episode is
                // unseen, gives 1 + 3 + 1 = 5.
                for (var idx = 0; idx < season.Count; idx++)
                {
                    var curEp = season[reversed ? season.Count - 1 - idx : idx];
                    if (!curEp.IsSeen)
                    {
                        forceResult = true;
                        break;
                    }

                    computePositionOfNextToSeeItem ++; //ep
                }
                
                if (forceResult)
                {
                    break;
                }
                // Reached only when every episode in the season was seen.
                computePositionOfNextToSeeItem ++; //season header
            }

            // In reverse order the rows were counted from the end, so the count is turned into a
            // position from the front; with ItemCount 20 and a count of 5 the result is 15.
            var res = reversed ? adapter.ItemCount - computePositionOfNextToSeeItem : computePositionOfNextToSeeItem;

            //if there is a footer we add more in case the sticky remain visible
            if (adapter.ItemCount - 1 > res)
                ++res;

            //if there is a footer we add more in case the sticky remain visible
            if (adapter.ItemCount - 1 > res)
                ++res;
            // Each of the two checks above moves res one row further only while it is below the
            // last index, so res grows by at most 2 and never passes ItemCount - 1. For example,
            // ItemCount 20 with res 5 gives 7, and res 18 gives 19.
            _scrollListener.PositionOfNextToSeeItem = _positionOfNextToSeeItem = res;
        }
        catch (Exception e)
        {
            // The error is logged and swallowed, so the previous target position stays in effect.
            ErrorManagementService.RecordExceptionForAnalytic(e, nameof(ShowDetails_0_EpisodeListFragment), nameof(ComputePositionOfNextToSeeItem));
            //we do not crash for this
        }
    }

    /// <summary>
    /// Called at creation and on each IsLoading change, so the spinner mirrors the view model
    /// state.
    /// </summary>
    private void ComputeLoaderVisibility()
    {
        _swipeContainer.Refreshing = _viewModel.IsLoading;
    }

    /// <summary>
    /// _viewModel can still be null here if the view was never created, hence the check.
    /// </summary>
    public override void OnDestroy()
    {
        if (_viewModel != null)
        {
            _viewModel.PropertyChanged -= ViewModel_PropertyChanged;
        }
            
        WatchedListUpdater.Instance.ShowWatchedInfoChanged -= WatchedListUpdater_ShowWatchedInfoChanged;
        WatchedListUpdater.Instance.EpisodeWatchedInfoChanged -= WatchedListUpdater_EpisodeWatchedInfoChanged;
        base.OnDestroy();
    }

    /// <summary>
    /// Only FlattenedSeasons and IsLoading are handled; every other property change is ignored.
    /// </summary>
    private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        switch (e.PropertyName)
        {
            case nameof(_viewModel.FlattenedSeasons):
                SetEpisodeRecyclerAdapter();
                break;
            case nameof(_viewModel.IsLoading):
                ComputeLoaderVisibility();
                break;
        }
    }

    /// <summary>
    /// A new adapter is created when none exists or the RecyclerView has lost it; otherwise the
    /// existing one gets the new array. While a popup menu is open on ShowDetailsView the update is
    /// skipped, so the list keeps its old data until the next FlattenedSeasons change. The target
    /// position is recomputed in all cases.
    /// </summary>
    private void SetEpisodeRecyclerAdapter()
    {
        if (_curAdapter == null || _recyclerView?.GetAdapter() == null)
        {
            _curAdapter = new ShowDetailsEpisodeListRecyclerAdapter(_viewModel.FlattenedSeasons);
            _recyclerView.SetAdapter(_curAdapter);
        }
        else
        {
            //not updated when a popup is displayed to avoid leak memory
            if (!(CrossCurrentActivity.Current.Activity is ShowDetailsView showDetailsView && showDetailsView.DisplayedPopupMenu != null))
            {
                _curAdapter.UpdateData(_viewModel.FlattenedSeasons);
            }
        }
        
        ComputePositionOfNextToSeeItem();
    }

    #region episode list adapter

    /// <summary>
    /// Shows a flat array of tuples, one per row: Item1 is a season group, Item2 an episode and
    /// Item3 the whole show view model. Which members are set decides the row kind.
    /// </summary>
    internal class ShowDetailsEpisodeListRecyclerAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// Internal so the fragment's sticky decoration can compare against it and create header
        /// holders.
        /// </summary>
        internal const int SeasonHeaderViewType = 0;
        private const int EpisodeViewType = 1;
        private const int HeaderViewType = 2;
        private const int AdsViewType = 3;
        /// <summary>
        /// Holds the array reference passed in, and is replaced as a whole by UpdateData.
        /// </summary>
        private Tuple<SeasonGroupViewModel, EpisodeViewModel, ShowDetailsViewModel>[] _data;

        public ShowDetailsEpisodeListRecyclerAdapter(Tuple<SeasonGroupViewModel, EpisodeViewModel, ShowDetailsViewModel>[] getIncomingEpisodesFlattened)
        {
            _data = getIncomingEpisodesFlattened;
        }

        /// <summary>
        /// NotifyDataSetChanged rebinds every visible row; no per-item diff is computed.
        /// </summary>
        public void UpdateData(Tuple<SeasonGroupViewModel, EpisodeViewModel, ShowDetailsViewModel>[] getIncomingEpisodesFlattened)
        {
            _data = getIncomingEpisodesFlattened;
            NotifyDataSetChanged();
        }

        /// <summary>
        /// Returns null for a null array or an out-of-range position, so callers get a null item
        /// instead of an exception.
        /// </summary>
        public Tuple<SeasonGroupViewModel, EpisodeViewModel, ShowDetailsViewModel> GetItemForPosition(int position)
        {
            if (_data == null || position >= _data.Length || position < 0)
            {
                return null;
            }

            return _data[position];
        }

        public override int ItemCount => _data?.Length ?? 0;

        /// <summary>
        /// Checks run in a fixed priority: ad, then season group, then show view model, then
        /// episode. A season row can therefore also carry the show view model, which Fill uses. For
        /// example, (season, null, vm) is a season header, (null, null, vm) the whole-list header,
        /// and (null, ep, null) an episode. Null or empty items fall back to SeasonHeaderViewType.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            var item = GetItemForPosition(position);

            if (item == null)
            {
                return SeasonHeaderViewType;
            }

            if (item.Item1?.IsAd ?? false)
            {
                return AdsViewType;
            }
            if (item.Item1 != null)
            {
                return SeasonHeaderViewType;
            }

            if (item.Item3 != null)
            {
                return HeaderViewType;
            }

            if (item.Item2 != null)
            {
                return EpisodeViewType;
            }
            return SeasonHeaderViewType;
        }
        
        /// <summary>
        /// The default branch serves HeaderViewType and any unknown value, inflating the whole-list
        /// summary header.
        /// </summary>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            switch (viewType)
            {
                case SeasonHeaderViewType:
                    var viewForSeasonViewType = LayoutInflater.From(parent.Context)
                        .Inflate(Resource.Layout.SeasonListItem, parent, false);
                    return new ShowDetailsEpisodeViewHolder(viewForSeasonViewType, isSeason:true);
                case EpisodeViewType:
                    var viewForEpisodeViewType = LayoutInflater.From(parent.Context)
                        .Inflate(Resource.Layout.EpisodeListItem, parent, false);
                    return new ShowDetailsEpisodeViewHolder(viewForEpisodeViewType);
                case AdsViewType:
                    var viewForAdsViewType = LayoutInflater.From(parent.Context)
                        .Inflate(Resource.Layout.AdsListItem, parent, false);
                    return new ShowDetailsEpisodeViewHolder(viewForAdsViewType, isAd:true);
                default:
                    var viewForHeaderViewType  = LayoutInflater.From(parent.Context)
                        .Inflate(Resource.Layout.EpisodeListHeaderShowDetailsSummaryList, parent, false);
                    return new ShowDetailsEpisodeViewHolder(viewForHeaderViewType, isWholeListHeader: true);
            }
        }

        /// <summary>
        /// The cast relies on every holder coming from OnCreateViewHolder. Fill also receives null
        /// when the position is out of range.
        /// </summary>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var myHolder = (ShowDetailsEpisodeViewHolder) holder;

            var item = GetItemForPosition(position);

            myHolder.Fill(item);
        }

        /// <summary>
        /// Returns curPos itself when it is a header, the nearest earlier header otherwise, or -1
        /// if none exists. A position at or past ItemCount maps to SeasonHeaderViewType through
        /// GetItemViewType and is returned as is.
        /// </summary>
        internal int GetPreviousHeaderFromPosition(int curPos)
        {
            while (curPos >= 0)
            {
                if (GetItemViewType(curPos) == SeasonHeaderViewType)
                {
                    return curPos;
                }
                curPos--;
            }
            return -1;
        }

        /// <summary>
        /// One holder type serves all four row kinds. The constructor flags choose which widgets
        /// are looked up, and the fields of the other kinds stay null, so each Fill path touches
        /// only its own widgets.
        /// </summary>
        public class ShowDetailsEpisodeViewHolder : RecyclerView.ViewHolder
        {
            /// <summary>
            /// Static, so clicks on all holders are serialized. View_Click holds it while calling
            /// TriggerCollapseOrMoreAction, which takes it again; this works because Monitor locks
            /// are re-entrant for the same thread.
            /// </summary>
            private static readonly object HeaderClickLock = new object();
            
            private readonly ImageView _arrowUpDownImage;

            private readonly View _underline;
            private readonly View _progressBarSeason;
            
            private readonly TextView _episodeNumber;
            private readonly TextView _mainText;
            
            private readonly TextView _howMuchPlays;
            private readonly TextView _airDate;
            private readonly AndroidX.AppCompat.Widget.AppCompatCheckBox _episodeIsSeenCheckbox;
            private readonly ImageView _episodeMoreAction;
            
            #region show details (whole list header)

            private readonly ImageView _wholeHeaderImage;
            private readonly TextView _wholeHeaderTotalSeasonNumber;
            private readonly TextView _wholeHeaderTotalSeasonNumberLabel;
            
            private readonly TextView _wholeHeaderTotalAiredEpisodesLabel;
            private readonly TextView _wholeHeaderTotalAiredEpisodes;
            
            private readonly TextView _wholeHeaderShowRuntime;
            
            private readonly TextView _wholeHeaderTotalEpisodeLeft;
            private readonly TextView _wholeHeaderTotalEpisodeLeftLabel;

            /// <summary>
            /// Follows the show's background image manager so the header image updates when its
            /// final URL changes.
            /// </summary>
            private WeakEventSubscription<INotifyPropertyChanged, PropertyChangedEventArgs> _inpcSubscription;

            #endregion
            
            private WeakEventSubscription<INotifyPropertyChanged, PropertyChangedEventArgs> _episodeViewModelInpcSubscription;
            private WeakEventSubscription<INotifyPropertyChanged, PropertyChangedEventArgs> _seasonGroupViewModelInpcSubscription;
            private WeakEventSubscription<INotifyPropertyChanged, PropertyChangedEventArgs> _wholeViewModelInpcSubscription;
            private WeakEventSubscription<WatchedListUpdater, EpisodeWatchedInfoChangedArgs> _EpisodeWatchedInfoChangedSubscription;
            private readonly View _episodeLoader;

            public Tuple<SeasonGroupViewModel, EpisodeViewModel, ShowDetailsViewModel> CurrentItem { get; set; }

            public bool IsAd { get; }

            public bool IsSeason { get; }
            public bool IsWholeListHeader { get; }

            public View WholeView { get; }

            /// <summary>
            /// The whole row is made clickable and routed to View_Click for every kind; the flags
            /// decide later what a click does.
            /// </summary>
            public ShowDetailsEpisodeViewHolder(View view, bool isSeason = false, bool isWholeListHeader = false, bool isAd = false) : base(view)
            {
                IsAd = isAd;
                IsSeason = isSeason;
                IsWholeListHeader = isWholeListHeader;
                view.Clickable = true;
                view.Click += View_Click;
                WholeView = view;

                if (isSeason)
                {
                    this._progressBarSeason = view.FindViewById(Resource.Id.SeasonListItem_SeasonProgressBar_Selected);
                    this._underline = view.FindViewById(Resource.Id.SeasonListItem_SeasonProgressBar);

                    var moreActionImage = view.FindViewById(Resource.Id.SeasonListItem_MoreAction);
                    moreActionImage.Clickable = true;
                    moreActionImage.Click += MoreAction_Click;
                    
                    view.LongClickable = true;
                    view.LongClick += MoreAction_Click;
                    
                    this._mainText = view.FindViewById<TextView>(Resource.Id.SeasonListItem_MainText);
                    this._mainText.Typeface = RegularTypeFacedTextView.TypefaceRegular.Value;

                    var moreActionImageButton = view.FindViewById<ImageView>(Resource.Id.SeasonListItem_MoreActionImage);
                    // With collapsing allowed the button shows the themed more-action drawable;
                    // otherwise resource 0 leaves it without an image.
                    if (LocalSettingsService.Instance.Settings_Display_AllowSeasonsGroupCollapsing)
                    {
                        moreActionImageButton?.SetImageResource(ThemeHelper.MoreActionDrawable);
                    }
                    else
                    {
                        moreActionImageButton?.SetImageResource(0);
                    }
                    

                    this._arrowUpDownImage = view.FindViewById<ImageView>(Resource.Id.SeasonListItem_ImageFlecheUpDown);
                }
                else if (isWholeListHeader)
                {
                    this._wholeHeaderImage = view.FindViewById<ImageView>(Resource.Id.EpisodeListHeaderShowDetailsSummaryList_BackgroundIV);
                    // A 16:9 height derived from the screen width with integer math; a width of
                    // 1080 px gives 9720 / 16 = 607 px.
                    int height = global::Android.Content.Res.Resources.System.DisplayMetrics.WidthPixels * 9 / 16;
                    this._wholeHeaderImage.SetMinimumHeight(height);
                    this._wholeHeaderImage.SetMaxHeight(height);
                    

                    this._wholeHeaderTotalSeasonNumber= view.FindViewById<TextView>(Resource.Id.EpisodeListHeaderShowDetailsSummaryList_TotalSeasonNumberTV);
                    this._wholeHeaderTotalSeasonNumberLabel= view.FindViewById<TextView>(Resource.Id.EpisodeListHeaderShowDetailsSummaryList_TotalSeasonNumberLabelTV);

                    this._wholeHeaderTotalAiredEpisodes= view.FindViewById<TextView>(Resource.Id.EpisodeListHeaderShowDetailsSummaryList_TotalAiredEpisodesTV);
                    this._wholeHeaderTotalAiredEpisodesLabel= view.FindViewById<TextView>(Resource.Id.EpisodeListHeaderShowDetailsSummaryList_TotalAiredEpisodesLabelTV);
                    
                    this._wholeHeaderShowRuntime = view.FindViewById<TextView>(Resource.Id.EpisodeListHeaderShowDetailsSummaryList_ShowRuntimeTV);
                    // The runtime label is fixed text, so it is set once here in invariant upper
                    // case rather than on each Fill.
                    view.FindViewById<TextView>(Resource.Id.EpisodeListHeaderShowDetailsSummaryList_ShowRuntimeLabelTV).Text =Translations.ShowDetails_Episode_Runtime_Text.ToUpperInvariant();
                    
                    this._wholeHeaderTotalEpisodeLeft = view.FindViewById<TextView>(Resource.Id.EpisodeListHeaderShowDetailsSummaryList_RemainingEpisodeTV);
                    this._wholeHeaderTotalEpisodeLeftLabel = view.FindViewById<TextView>(Resource.Id.EpisodeListHeaderShowDetailsSummaryList_RemainingEpisodeLabelTV);
                }
                else if (isAd)
                {
                    // Ad rows are shifted down by 4 dp, which is 8 px at density 2.
                    view.TranslationY = view.Resources.DisplayMetrics.Density * 4;
                }
                else
                {
                    // The detail button, a long press on the row and the spacing view next to the
                    // button all open the same episode menu.
                    _episodeMoreAction = view.FindViewById<ImageView>(Resource.Id.EpisodeListItem_DetailButton);
                    _episodeMoreAction?.SetImageResource(ThemeHelper.MoreActionDrawable);
                    _episodeMoreAction.Clickable = true;
                    _episodeMoreAction.Click += OnEpisodeMoreAction_Click;
                    
                    view.LongClickable = true;
                    view.LongClick += OnEpisodeMoreAction_Click;
                    
                    var moreActionSpacing  =  view.FindViewById(Resource.Id.EpisodeListItem_DetailButtonSpacing);
                    moreActionSpacing.Clickable = true;
                    moreActionSpacing.Click += OnEpisodeMoreAction_Click;
                    
                    this._episodeLoader = view.FindViewById<View>(Resource.Id.EpisodeListItem_ProgressBar);
                    this._episodeNumber = view.FindViewById<TextView>(Resource.Id.EpisodeListItem_EpisodeNumber);
                    this._mainText = view.FindViewById<TextView>(Resource.Id.EpisodeListItem_MainText);
                    this._airDate = view.FindViewById<TextView>(Resource.Id.EpisodeListItem_AirDate);
                    this._howMuchPlays= view.FindViewById<TextView>(Resource.Id.EpisodeListItem_HowManyPlays);
                    this._episodeIsSeenCheckbox= view.FindViewById<AndroidX.AppCompat.Widget.AppCompatCheckBox>(Resource.Id.EpisodeListItem_IsSeenCheckbox);
                }
            }

            private void OnEpisodeWatchedInfoChanged(object sender, EpisodeWatchedInfoChangedArgs e)
            {
                FillSeason(CurrentItem?.Item1);
            }

            /// <summary>
            /// Menus open only when the current activity is ShowDetailsView; otherwise the click
            /// does nothing. CurrentItem must have been set by Fill first.
            /// </summary>
            private void OnEpisodeMoreAction_Click(object sender, EventArgs e)
            {
                if (CrossCurrentActivity.Current.Activity is ShowDetailsView activity)
                    activity.DisplayEpisodeMenu(this.CurrentItem.Item2, this._episodeMoreAction);
            }

            private void MoreAction_Click(object sender, EventArgs e)
            {
                if ((CrossCurrentActivity.Current.Activity is ShowDetailsView activity))
                    activity.DisplayShowSeasonMenu(this.CurrentItem.Item1);
            }

            /// <summary>
            /// When collapsing is off, a header click opens the season menu. When it is on, the
            /// season's IsCollapsed flag flips and the parent view model rebuilds the flattened
            /// list through RefreshFlattenedSeasons.
            /// </summary>
            private void TriggerCollapseOrMoreAction()
            {
                lock (HeaderClickLock)
                {
                    //collapse behavior

                    if (!LocalSettingsService.Instance.Settings_Display_AllowSeasonsGroupCollapsing)
                    {
                        // Same menu as the more-action button, since without collapsing the header
                        // has nothing else to do.
                        if (CrossCurrentActivity.Current.Activity is ShowDetailsView activity)
                            activity.DisplayShowSeasonMenu(this.CurrentItem.Item1);
                    }
                    else
                    {
                        var season = this.CurrentItem.Item1;
                        season.IsCollapsed = !season.IsCollapsed;
                        season.ParentViewModel.RefreshFlattenedSeasons();
                    }
                }
                
            }

            /// <summary>
            /// Season headers go to collapse or menu, episodes open their details with the last
            /// watched time, and the whole-list header opens its background image full screen. Ad
            /// rows do nothing.
            /// </summary>
            private void View_Click(object sender, EventArgs e)
            {
                lock (HeaderClickLock)
                {
                    if (this.IsSeason)
                    {
                        TriggerCollapseOrMoreAction();
                        return;
                    }

                    if (!IsWholeListHeader && !IsAd)
                    {
                        var episode = this.CurrentItem.Item2;
                        var episodeWithShowInfo = new EpisodeWithShowInfo(episode.Episode, episode.ParentVm.ShowInfo);
                        ServiceLocatorMirovia.MessageService.DisplayEpisodeDetails(episodeWithShowInfo, episode.Episode.LastWatchedAt);
                    }

                    if (IsWholeListHeader)
                    {
                        //let the user see the full background picture
                        string uri = this.CurrentItem?.Item3?.BackgroundImageUrlManager?.FinalImageUrl;
                        if (string.IsNullOrEmpty(uri)) return;

                        ServiceLocatorMirovia.NavigationService.DisplayImageFullScreen(uri);
                    }
                }
            }

            #region Fill

            /// <summary>
            /// Every subscription is disposed before binding, so a recycled holder stops reacting
            /// to its previous item. A null item leaves CurrentItem null and the widgets unchanged.
            /// Alpha is reset to 1 because an earlier binding may have dimmed the row.
            /// </summary>
            public void Fill(Tuple<SeasonGroupViewModel, EpisodeViewModel, ShowDetailsViewModel> item)
            {
                if (IsAd)
                {
                    return;
                }
                
                //when recycling the view we have to reset the subscription
                _seasonGroupViewModelInpcSubscription?.Dispose();
                _seasonGroupViewModelInpcSubscription = null;

                _episodeViewModelInpcSubscription?.Dispose();
                _episodeViewModelInpcSubscription = null;

                _wholeViewModelInpcSubscription?.Dispose();
                _wholeViewModelInpcSubscription = null;

                _inpcSubscription?.Dispose();
                _inpcSubscription = null;

                CurrentItem = item;

                if (item == null)
                {
                    return;
                }

                
                WholeView.Alpha = 1;

                if (this.IsSeason)
                {
                    // A season row follows both its group, for IsHidden, and the show view model,
                    // for InfoOnHome and ShowInfo.
                    _seasonGroupViewModelInpcSubscription = item.Item1.WeakSubscribe(SeasonGroupViewModel_WeakSubscribePropertyChanged);
                    _wholeViewModelInpcSubscription = item.Item3.WeakSubscribe(WholeViewModel_WeakSubscribePropertyChanged);
                    
                    
                    FillSeason(item.Item1);
                    return;
                }
                if (this.IsWholeListHeader)
                {
                    _wholeViewModelInpcSubscription = item.Item3.WeakSubscribe(WholeViewModel_WeakSubscribePropertyChanged);
                    _inpcSubscription = item.Item3.BackgroundImageUrlManager.WeakSubscribe(BackgroundImageUrlManager_WeakSubscribePropertyChanged);
                    FillWholeHeader(item.Item3);
                    return;
                }

                // Only episode rows reach this point, so Item2 is expected to be set.
                _episodeViewModelInpcSubscription = item.Item2.WeakSubscribe(EpisodeViewModel_WeakSubscribePropertyChanged);

                FillEpisode(item.Item2);
            }

            /// <summary>
            /// Releases the weak subscriptions when the holder is disposed, so no handler runs
            /// against a dead view.
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                base.Dispose(disposing);
                //when recycling the view we have to reset the subscription
                _episodeViewModelInpcSubscription?.Dispose();
                _episodeViewModelInpcSubscription = null;
                _seasonGroupViewModelInpcSubscription?.Dispose();
                _seasonGroupViewModelInpcSubscription = null;
                
                _wholeViewModelInpcSubscription?.Dispose();
                _wholeViewModelInpcSubscription = null;
            }
            
            /// <summary>
            /// Change notifications can arrive from any thread, so refills are posted to the main
            /// thread. Only InfoOnHome and ShowInfo trigger a refill: season rows redraw their
            /// season, and other rows redraw the whole-list header.
            /// </summary>
            private void WholeViewModel_WeakSubscribePropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                var viewModel = sender as ShowDetailsViewModel;
                if (viewModel == null) return;

                if (e.PropertyName == nameof(ShowDetailsViewModel.InfoOnHome)
                    || e.PropertyName == nameof(ShowDetailsViewModel.ShowInfo))
                {
                    if (this.IsSeason)
                    {
                        ServiceLocatorMirovia.MainThreadDispatcher.RequestMainThreadAction(() =>
                        {
                            FillSeason(this.CurrentItem.Item1);
                        });
                    }
                    else
                    {
                        ServiceLocatorMirovia.MainThreadDispatcher.RequestMainThreadAction(() =>
                        {
                            FillWholeHeader(viewModel);
                        });
                    }
                }
            }

            /// <summary>
            /// Only IsHidden matters here, and it changes nothing but the row's alpha.
            /// </summary>
            private void SeasonGroupViewModel_WeakSubscribePropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                var viewModel = sender as SeasonGroupViewModel;
                if (viewModel == null) return;

                if (e.PropertyName == nameof(SeasonGroupViewModel.IsHidden))
                {
                    ServiceLocatorMirovia.MainThreadDispatcher.RequestMainThreadAction(() => ComputeWholeViewAlphaForSeason(viewModel));
                }
            }

            /// <summary>
            /// The direct cast assumes the sender is an EpisodeViewModel. IsSeen updates the
            /// checkbox and play count, NumberOfPlays only the count, and IsLoading or
            /// CanBeMarkedAsSeen refill the whole row.
            /// </summary>
            private void EpisodeViewModel_WeakSubscribePropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                var viewModel = (EpisodeViewModel) sender;
                switch (e.PropertyName)
                {
                    case nameof(EpisodeViewModel.IsSeen):
                        ServiceLocatorMirovia.MainThreadDispatcher.RequestMainThreadAction(() =>
                        {
                            SetIsSeenCheckbox(viewModel.IsSeen);
                            FillHowMuchPlay(viewModel);
                        });
                        break;
                    case nameof(EpisodeViewModel.NumberOfPlays):
                        ServiceLocatorMirovia.MainThreadDispatcher.RequestMainThreadAction(() =>
                        {
                            FillHowMuchPlay(viewModel);
                        });
                        break;
                    case nameof(EpisodeViewModel.IsLoading):
                    case nameof(EpisodeViewModel.CanBeMarkedAsSeen):
                        ServiceLocatorMirovia.MainThreadDispatcher.RequestMainThreadAction(() =>
                        {
                            FillEpisode(viewModel);
                        });
                        break;
                }
            }
            
            private void BackgroundImageUrlManager_WeakSubscribePropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                if (e.PropertyName == nameof(ImageUrlManager.FinalImageUrl))
                {
                    SetWholeHeaderImage(((ImageUrlManager)sender).FinalImageUrl);
                }
            }
            /// <summary>
            /// Reads the image URL and every summary figure from the view model; ShowInfo must be
            /// non-null for the runtime line.
            /// </summary>
            private void FillWholeHeader(ShowDetailsViewModel viewModel)
            {
                string url = viewModel.BackgroundImageUrlManager.FinalImageUrl;
                SetWholeHeaderImage(url);

                this._wholeHeaderTotalSeasonNumber.Text = viewModel.TotalSeasonNumber.ToString();
                this._wholeHeaderTotalSeasonNumberLabel.Text = viewModel.TotalSeasonNumberLabel;
                
                this._wholeHeaderTotalAiredEpisodes.Text = viewModel.TotalAiredEpisodes.ToString();
                this._wholeHeaderTotalAiredEpisodesLabel.Text = viewModel.AiredEpisodesLabel;

                this._wholeHeaderShowRuntime.Text = viewModel.ShowInfo.Runtime.ToString();
                
                this._wholeHeaderTotalEpisodeLeft.Text = viewModel.TotalEpisodeLeft.ToString();
                this._wholeHeaderTotalEpisodeLeftLabel.Text = viewModel.TotalEpisodeLeftLabel;
            }

            /// <summary>
            /// An empty or null URL shows the wide placeholder. Otherwise the image loads at high
            /// priority, shows the placeholder meanwhile and is resized to fit the view. Load
            /// errors are logged and not rethrown.
            /// </summary>
            private void SetWholeHeaderImage(string finalImageUrl)
            {
                if (string.IsNullOrEmpty(finalImageUrl))
                {
                    Square.Picasso.Picasso.Get().Load(Infra.ThemeHelper.WidePlaceholder)
                        .Into(this._wholeHeaderImage);
                    return;
                }

                try
                {
                    Square.Picasso.Picasso.Get().Load(finalImageUrl)
                        .Priority(Picasso.Priority.High)
                        .Placeholder(Infra.ThemeHelper.WidePlaceholder)
                        .Fit()
                        .Into(this._wholeHeaderImage);
                }
                catch (Exception e)
                {
                    ErrorManagementService.RecordExceptionForAnalytic(e, nameof(ShowDetailsEpisodeViewHolder), nameof(SetWholeHeaderImage));
                }
            }
            
            /// <summary>
            /// An episode that can be marked seen shows its checkbox and menu button at full
            /// opacity with the air date hidden. Otherwise the row is dimmed to 0.4, shows the air
            /// date and hides the checkbox with its handler detached. The loading state then
            /// overrides this, showing the spinner and making the checkbox and date Invisible so
            /// their space is kept. An ObjectDisposedException from a disposed view is swallowed.
            /// </summary>
            private void FillEpisode(EpisodeViewModel ep)
            {
                try
                {
                    this._episodeNumber.Text = ep.DisplayableEpisodeNumber;
                    this._mainText.Text = ep.EpisodeTitle;
                    FillHowMuchPlay(ep);

                    if (ep.CanBeMarkedAsSeen)
                    {
                        this.WholeView.Alpha = 1f;
                        
                        this._episodeIsSeenCheckbox.Visibility = ViewStates.Visible;
                        this._episodeMoreAction.Visibility = ViewStates.Visible;
                        
                        this._airDate.Visibility = ViewStates.Gone;
                        SetIsSeenCheckbox(ep.IsSeen);
                    }
                    else
                    {
                        this._episodeMoreAction.Visibility = ViewStates.Gone;
                        
                        this.WholeView.Alpha = 0.4f;

                        this._airDate.Text = ep.AirDateLabel;
                        this._airDate.Visibility =ViewStates.Visible;
                        
                        this._episodeIsSeenCheckbox.Visibility = ViewStates.Gone;

                        this._episodeIsSeenCheckbox.CheckedChange -= OnEpisodeIsSeenCheckbox_CheckedChange;
                    }
                    
                    if (ep.IsLoading)
                    {
                        _episodeLoader.Visibility = ViewStates.Visible;
                        this._episodeIsSeenCheckbox.Visibility = ViewStates.Invisible;
                        this._airDate.Visibility = ViewStates.Invisible;
                    }
                    else
                    {
                        _episodeLoader.Visibility = ViewStates.Gone;
                    }
                }
                catch (System.ObjectDisposedException e)
                {
                    e.WriteLineIfDebuggerAttached();
                    //we do not crash for this
                }
            }

            private void FillHowMuchPlay(EpisodeViewModel ep)
            {
                // && binds tighter than ||, so the count shows when plays exceed 1, or when the
                // season has any episode with more than one play and this one has at least 1. For
                // example, 1 play in such a season shows 1, and 1 play otherwise is hidden.
                // Invisible keeps the column width.
                if (ep.NumberOfPlays >1 || (ep.Season?.HaveEpisodeWithMoreThanOnePlay ?? false) && ep.NumberOfPlays > 0)
                {
                    this._howMuchPlays.Text = ep.NumberOfPlays.ToString();
                    this._howMuchPlays.Visibility = ViewStates.Visible;
                }
                else
                {
                    this._howMuchPlays.Visibility = ViewStates.Invisible;
                }
            }

            /// <summary>
            /// The handler is detached while Checked is set, so a change made from code does not
            /// toggle the episode. It is then reattached, which also keeps at most one
            /// subscription.
            /// </summary>
            private void SetIsSeenCheckbox(bool epIsSeen)
            {
                this._episodeIsSeenCheckbox.CheckedChange -= OnEpisodeIsSeenCheckbox_CheckedChange;
                this._episodeIsSeenCheckbox.Checked = epIsSeen;
                this._episodeIsSeenCheckbox.CheckedChange += OnEpisodeIsSeenCheckbox_CheckedChange;
            }

            /// <summary>
            /// The checkbox's new state is not read; the action follows the view model. A seen
            /// episode is toggled back, and an unseen one is marked seen through the parent view
            /// model. The row is then refilled at once, without waiting for the async call.
            /// </summary>
            private void OnEpisodeIsSeenCheckbox_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
            {
                var ep = CurrentItem?.Item2;
                if(ep == null)
                    return;

                if (ep.IsSeen)
                {
                    ep.ToggleIsSeenAsync();
                }
                else
                {
                    ep.ParentVm.SetEpisodeAsSeenAsync(ep);
                }

                FillEpisode(ep);
            }

            /// <summary>
            /// A null season is ignored. The progress width is computed inside a Post on the
            /// underline's parent, so the parent has been measured when Width is read. The ratio is
            /// seen episodes over episodes that are aired or seen: 6 seen of 8 gives 0.75, or 300
            /// px on a 400 px parent. With no counted episodes the bar is zero wide. The posted
            /// code has its own catch because it runs after this method's try has finished.
            /// </summary>
            private void FillSeason(SeasonGroupViewModel season)
            {
                if (season == null) return;

                try
                {
                    ComputeWholeViewAlphaForSeason(season);

                    var underlineParent = (FrameLayout) this._underline.Parent;
                    underlineParent?.Post(() =>
                    {
                        try
                        {
                            int totalSeenEpNumber = season.Season.Episodes.Count(e => e.IsSeen);
                            int totalEpisodeOfSeasonNumber = season.Season.Episodes.Count(e => e.IsAired || e.IsSeen);

                            var underLinePercentSizeSeen = totalEpisodeOfSeasonNumber > 0
                                ? (float) totalSeenEpNumber / totalEpisodeOfSeasonNumber
                                : 0;


                            int width = underlineParent.Width;
                            this._progressBarSeason.LayoutParameters = new FrameLayout.LayoutParams(
                                (int)(width * underLinePercentSizeSeen),
                                this._underline.MeasuredHeight);
                            this._progressBarSeason.Visibility = ViewStates.Visible;
                        }
                        catch (System.ObjectDisposedException e)
                        {
                            e.WriteLineIfDebuggerAttached();
                            //we do not crash for this
                        }
                    });

                    this._mainText.Text = season.LabelWithEpisode;

                    // With collapsing on, the arrow points down for a collapsed season and up for
                    // an expanded one; otherwise the themed more-action drawable is shown.
                    if (LocalSettingsService.Instance.Settings_Display_AllowSeasonsGroupCollapsing)
                    {
                        int arrow = season.IsCollapsed ? Resource.Drawable.arrow_drop_down : Resource.Drawable.arrow_drop_up;
                        _arrowUpDownImage.SetImageResource(arrow);
                    }
                    else
                    {
                        _arrowUpDownImage.SetImageResource(ThemeHelper.MoreActionDrawable);
                    }
                }
                catch (System.ObjectDisposedException e)
                {
                    e.WriteLineIfDebuggerAttached();
                    //we do not crash for this
                }
            }

            /// <summary>
            /// Hidden seasons are drawn at 0.4 opacity, others fully opaque. An
            /// ObjectDisposedException from a disposed view is swallowed.
            /// </summary>
            private void ComputeWholeViewAlphaForSeason(SeasonGroupViewModel season)
            {
                try
                {
                    this.WholeView.Alpha = season.IsHidden ? 0.4f : 1f;
                }
                catch (System.ObjectDisposedException e)
                {
                    e.WriteLineIfDebuggerAttached();
                    //we do not crash for this
                }
            }

            #endregion
            
        }
        
    }


    #endregion
}
