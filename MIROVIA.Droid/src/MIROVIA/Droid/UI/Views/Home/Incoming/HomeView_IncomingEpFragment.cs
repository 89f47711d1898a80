/*
 * Shows a calendar list of upcoming episodes and movies, grouped under sticky day headers with ads
 * and padding rows between them. The fragment asks the home view model for a flattened array of
 * tuples in which a group info alone marks a header, ad or padding row and an episode view model
 * alone marks an item row. The adapter classifies each position once, in SetData, into a view type
 * and the index of its nearest preceding header; the sticky header decoration reads both. Each
 * change of CalendarEpisodes rebuilds that array on a worker thread and pushes it into the one
 * adapter the fragment keeps. The activity's shared floating button scrolls back to today's
 * position, and the scroll listener shows it only while that position is off screen.
 */
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using com.lorvavex.mirovia.Helpers;
using Google.Android.Material.FloatingActionButton;
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using MIROVIA.Common;
using MIROVIA.Core.ViewModels.Home;
using MIROVIA.Droid.UI.Infra;
using MIROVIA.Helpers;
using MIROVIA.Helpers.IOC;
using MIROVIA.Helpers.WeakSubscription;
using MIROVIA.i18n;
using Square.Picasso;
using MIROVIA.Droid.UI.Views.Home.Incoming;
using Android.Runtime;
using MIROVIA.Domain;
using MIROVIA.Core.ViewModels.ShowDetails;
using MIROVIA.Core.Helpers;
using MIROVIA.Core.Common;

namespace MIROVIA.Droid.UI.Views.Home.Incoming
{
    /// <summary>
    /// Binds the flattened calendar array. _data, _viewTypesList and _previousSection are parallel
    /// arrays of the same length, replaced together by SetData.
    /// </summary>
    internal class CalendarEpisodesRecyclerAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// These values are what GetItemViewType returns and OnCreateViewHolder switches on; the
        /// fragment's sticky decoration also compares against HEADER_VIEW_TYPE.
        /// </summary>
        internal const int HEADER_VIEW_TYPE = 0;
        internal const int AD_VIEW_TYPE = 1;
        internal const int ITEM_VIEW_TYPE = 2;
        internal const int PADDING_VIEW_TYPE = 3;

        private Tuple<IncomingEpisodeGroupInfo, IncomingEpisodeViewModel>[] _data;
        /// <summary>
        /// For each position, this holds the index of the closest header at or before it.
        /// </summary>
        private int[] _previousSection;
        private int[] _viewTypesList;

        /// <summary>
        /// Stable ids take their values from GetItemId, so header ids come from the group info and
        /// item ids come from the episode view model.
        /// </summary>
        public CalendarEpisodesRecyclerAdapter(Tuple<IncomingEpisodeGroupInfo, IncomingEpisodeViewModel>[] inputData)
        {
            HasStableIds = true;
            SetData(inputData);
        }

        /// <summary>
        /// The checks run in a fixed order: a null row is padding, an ad or padding group info
        /// comes next, then any other group info is a header, and a row without group info is an
        /// item. For example, [header, item, ad, item, header, item] gives types [0,2,1,2,0,2] and
        /// previous headers [0,0,0,0,4,4]. inputData must not be null, since its Length is read
        /// first.
        /// </summary>
        internal void SetData(Tuple<IncomingEpisodeGroupInfo, IncomingEpisodeViewModel>[] inputData)
        {
            var previousSection = new int[inputData.Length];
            var viewTypes = new int[inputData.Length];

            // Starting at 0 means that rows before the first header point at position 0, whatever
            // that row is.
            int curPreviousHeaderPosition = 0;
            for (int i = 0; i < inputData.Length; i++)
            {
                var elt = inputData[i];
                if (elt == null)
                {
                    viewTypes[i] = PADDING_VIEW_TYPE;
                    previousSection[i] = curPreviousHeaderPosition;
                    continue;
                }
                if (elt.Item1?.IsAd == true)
                {
                    viewTypes[i] = AD_VIEW_TYPE;
                    previousSection[i] = curPreviousHeaderPosition;
                }
                else if (elt.Item1?.IsPadding == true)
                {
                    viewTypes[i] = PADDING_VIEW_TYPE;
                    previousSection[i] = curPreviousHeaderPosition;
                }
                else if (elt.Item1 != null)
                {
                    curPreviousHeaderPosition = i;
                    viewTypes[i] = HEADER_VIEW_TYPE;
                    previousSection[i] = curPreviousHeaderPosition;
                }
                else
                {
                    viewTypes[i] = ITEM_VIEW_TYPE;
                    previousSection[i] = curPreviousHeaderPosition;
                }

            }

            // All three fields are assigned only after both arrays are fully built, so the lookups
            // by position always see arrays of matching length.
            _viewTypesList = viewTypes;
            _previousSection = previousSection;
            _data = inputData;
        }

        /// <summary>
        /// Returns -1 for an out-of-range position, a null row, or a row with neither part set.
        /// When both parts are present, the group info's id wins.
        /// </summary>
        public override long GetItemId(int position)
        {
            var data = _data;
            if(data == null ||
                position >= data?.Length ||
                position < 0) {
                return -1;
            } 

            var item = data[position];
            if(item == null)
            {
                return -1;
            } else if( item.Item1 != null)
            {
                return GetItem1IdAsLong(item);
            } else if (item.Item2 != null)
            {
                return GetItem2IdAsLong(item);
            }
            return -1;

        }

        private static long GetItem2IdAsLong(Tuple<IncomingEpisodeGroupInfo, IncomingEpisodeViewModel> item)
        {
            return item.Item2.IdAsLong;
        }

        private static long GetItem1IdAsLong(Tuple<IncomingEpisodeGroupInfo, IncomingEpisodeViewModel> item)
        {
            return item.Item1.IdAsLong;
        }

        /// <summary>
        /// An ad holder pauses its ad control and does not call the base method. Every other holder
        /// falls through to the base behaviour.
        /// </summary>
        public override void OnViewDetachedFromWindow(Java.Lang.Object holder)
        {
            CalendarEpisodeViewHolder h = (CalendarEpisodeViewHolder)holder;
            if (h.IsAd)
            {
                h.AdControl?.Pause();
                return;
            }
            base.OnViewDetachedFromWindow(holder);
        }

        /// <summary>
        /// The holder's own flags decide the branch, not the data: ad holders only reload, and
        /// padding holders bind nothing. Any exception is recorded for analytics and is not
        /// rethrown.
        /// </summary>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            try
            {
                CalendarEpisodeViewHolder h = (CalendarEpisodeViewHolder)holder;

                if (h.IsAd)
                {
                    h.AdControl?.Reload();
                    return;
                }
                else if (h.IsPadding)
                {
                    return;
                }

                // Only header and item holders reach this point, so the row at this position
                // carries either a group info or an episode.
                Tuple<IncomingEpisodeGroupInfo, IncomingEpisodeViewModel> item = _data[position];
                if (h.IsHeader)
                {
                    if (item?.Item1 == null)
                    {
                        return;
                    }
                    h.FillHeader(item.Item1);
                }
                else
                {
                    // Setting Item also moves the holder's image-URL subscription to this
                    // episode's ImageUrlManager.
                    IncomingEpisodeViewModel episode = item.Item2;
                    h.Item = episode;
                    h.IsSeenIndicator.Visibility = episode.IsSeen ? ViewStates.Visible : ViewStates.Gone;
                    // "Seen at {time}{new line}On {date}" when the watch date is known (the calendar's
                    // episodes are read without it), else the plain watched label.
                    var seenAt = (episode.Episode?.LastWatchedAt ?? episode.MovieInfo?.WatchedAt)?.ToLocalTime();
                    h.IsSeenIndicator.Text = seenAt is DateTime at ? string.Format(Translations.PastEpisode_Seen_Text, DateFormatHelper.GetFormattedValueForHour(at), Environment.NewLine, DateFormatHelper.GetFormattedValueForDate(at)) : Translations.MoviesLists_PanelHeader_Watched;
                    h.InsideContent.Alpha = episode.IsSeen ? 0.6f : 1;

                    // Movies show only their title. Shows also get "episode number: title" and
                    // "airtime, on-channel label, network".
                    if (episode.IsMovie)
                    {
                        h.ShowTitle.Text = episode.MovieInfo.Title;
                        h.EpisodeTitle.Text = string.Empty;
                        h.AirInfos.Text = string.Empty;
                    }
                    else
                    {
                        h.ShowTitle.Text = episode.ShowInfo.Title;
                        h.EpisodeTitle.Text = $"{EpisodeNumberFormatter.FormatEpisodeNumber(episode.Episode)}: {episode.EpisodeTitle}";
                        h.AirInfos.Text = $"{episode.RealAirtime} {Translations.Home_Incoming_OnChannelLink_Text} {episode.ShowInfo.Network}";
                    }
                    try
                    {
                        // The ImageView is recycled, so any pending load for the previous row is
                        // cancelled first. This keeps an older image from landing on this row
                        // later.
                        Picasso.Get().CancelRequest(h.ShowImage);
                        // For shows, the URL read here can change later; the holder's subscription
                        // then reloads the image when FinalImageUrl changes.
                        var url = episode.IsMovie ? episode.MovieInfo.ImageUrl : episode.ImageUrlManager.FinalImageUrl;
                        // The tag lets OnDestroy cancel every request this list started. The
                        // transformation rounds the corners with a radius of 4.
                        Picasso
                            .Get()
                            .Load(url)
                            .Tag("CalendarEpisodesRecyclerAdapter")
                            .Placeholder(ThemeHelper.BackgroundPlaceHolder)
                            .Transform(new com.lorvavex.mirovia.Helpers.RoundedRectangleTransformation(4))
                            .Into(h.ShowImage);
                    }
                    catch (Exception e)
                    {
                        // An image failure stays here, after the text has already been set, and
                        // never reaches the analytics catch below.
                        e.WriteLineIfDebuggerAttached();
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorManagementService.RecordExceptionForAnalytic(ex, $"IncomingOrPastEpRecyclerAdapter", "OnBindViewHolder");
            }
        }

        /// <summary>
        /// This reads the type precomputed in SetData, so the position must be inside the current
        /// data.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            return _viewTypesList[position];
        }

        /// <summary>
        /// The fragment's sticky decoration also calls this method with HEADER_VIEW_TYPE to build
        /// the floating header. Item rows forward their clicks to the holder, and the holder uses
        /// whatever item is bound at click time.
        /// </summary>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            switch (viewType)
            {
                case HEADER_VIEW_TYPE:
                    {
                        View header = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.CalendarEpisodeRecyclerAdapterHeader, parent, false);
                        CalendarEpisodeViewHolder vh = new CalendarEpisodeViewHolder(header, true);
                        return vh;
                    }
                case ITEM_VIEW_TYPE:
                    {
                        View container = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.CalendarEpisodeRecyclerAdapterView, parent, false);
                        container.Clickable = true;
                        CalendarEpisodeViewHolder vh = new CalendarEpisodeViewHolder(container, false);
                        container.Click += (_, __) => vh.ItemClicked();
                        return vh;
                    }
                case PADDING_VIEW_TYPE:
                    {
                        View container = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.RecyclerPaddingItem, parent, false);
                        // Because isAd is also true here, bind and detach take the ad branch for
                        // padding holders. AdControl is whatever `view as AdControl` yields for
                        // this layout, and both calls on it are null-conditional.
                        CalendarEpisodeViewHolder vh = new CalendarEpisodeViewHolder(container, false, isAd: true, isPadding: true);
                        return vh;
                    }

                // Ads and any unrecognised view type share the ad layout.
                case AD_VIEW_TYPE:
                default:
                    {
                        View container = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.CalendarEpisodeAd, parent, false);
                        CalendarEpisodeViewHolder vh = new CalendarEpisodeViewHolder(container, isHeader: false, isAd: true);
                        return vh;
                    }
            }
        }

        /// <summary>
        /// Negative positions map to 0. Any other position must be inside the current data.
        /// </summary>
        internal int GetPreviousHeaderFromPosition(int curPos)
        {
            if (curPos < 0)
            {
                return 0;
            }

            return _previousSection[curPos];
        }

        public override int ItemCount => _data.Length;

        /// <summary>
        /// Which properties are set depends on the kind of holder. Headers get ShowTitle and
        /// EpisodeTitle, ad holders get only AdControl, and item holders get every view except
        /// AdControl.
        /// </summary>
        public class CalendarEpisodeViewHolder : RecyclerView.ViewHolder
        {
            public ImageView ShowImage { get; }
            public TextView AirInfos { get; }
            public TextView EpisodeTitle { get; }
            public TextView ShowTitle { get; }
            public bool IsHeader { get; }
            public bool IsAd { get; }
            public bool IsPadding { get; }
            public AdControl AdControl { get; }
            public TextView IsSeenIndicator { get; }
            public View InsideContent { get; }

            IncomingEpisodeViewModel _item;
            /// <summary>
            /// The setter disposes the previous subscription before storing the new item. A
            /// recycled holder therefore stops reacting to the old episode's image changes, and a
            /// null value leaves it with no subscription.
            /// </summary>
            public IncomingEpisodeViewModel Item
            {
                get
                {
                    return _item;
                }
                set
                {
                    _inpcSubscription?.Dispose();
                    _inpcSubscription = null;
                    _item = value;
                    if (value != null)
                    {
                        _inpcSubscription?.Dispose();
                        _inpcSubscription = value.ImageUrlManager.WeakSubscribe(WeakSubscribePropertyChanged);
                    }
                }
            }

            NotifyPropertyChangedEventSubscription _inpcSubscription;

            /// <summary>
            /// Reloads the image only when FinalImageUrl changes and the sender's show id matches
            /// the bound item's TvdbId. Unlike the bind path, it uses Fit(). An
            /// ObjectDisposedException, raised for a holder whose views are gone, is ignored.
            /// </summary>
            private void WeakSubscribePropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                if (Item is null)
                    return;

                var imageUrlManager = (ImageUrlManager)sender;
                if (e.PropertyName.Equals(nameof(ImageUrlManager.FinalImageUrl), StringComparison.Ordinal) && Item.ShowInfo.TvdbId == imageUrlManager.TvDbShowId)
                {
                    try
                    {
                        Picasso
                       .Get()
                       .Load(imageUrlManager.FinalImageUrl)
                       .Tag("CalendarEpisodesRecyclerAdapter")
                       .Placeholder(ThemeHelper.BackgroundPlaceHolder)
                       .Transform(new com.lorvavex.mirovia.Helpers.RoundedRectangleTransformation(4))
                       .Fit()
                       .Into(ShowImage);
                    }
                    catch (ObjectDisposedException)
                    {
                    }
                }
            }

            /// <summary>
            /// Header and ad holders return early, so their item-only views stay null.
            /// </summary>
            public CalendarEpisodeViewHolder(View view, bool isHeader, bool isAd = false, bool isPadding = false) : base(view)
            {
                IsHeader = isHeader;
                IsAd = isAd;
                IsPadding = isPadding;

                if (isHeader)
                {
                    ShowTitle = view.FindViewById<TextView>(Resource.Id.name);
                    EpisodeTitle = view.FindViewById<TextView>(Resource.Id.episodeTitle);
                    // The header title is switched to the regular typeface held in
                    // RegularTypeFacedTextView.
                    ShowTitle.Typeface = RegularTypeFacedTextView.TypefaceRegular.Value;
                    return;
                }
                else if (IsAd)
                {
                    AdControl = view as AdControl;
                    return;
                }

                InsideContent = view.FindViewById<View>(Resource.Id.insideContent);
                IsSeenIndicator = view.FindViewById<TextView>(Resource.Id.isSeenIndicator);

                ShowTitle = view.FindViewById<TextView>(Resource.Id.showTitle);
                EpisodeTitle = view.FindViewById<TextView>(Resource.Id.episodeTitle);
                AirInfos = view.FindViewById<TextView>(Resource.Id.airInfos);
                ShowImage = view.FindViewById<ImageView>(Resource.Id.image);
            }

            /// <summary>
            /// Movies open their movie page by id and title. Episodes open the episode details,
            /// together with their show and their last-watched time.
            /// </summary>
            public void ItemClicked()
            {
                var item = Item;
                if(item == null)
                {
                    return;
                }
                else if (item.IsMovie)
                {
                    ServiceLocatorMirovia.NavigationService.NavigateToMoviePage(item.MovieInfo.Id, item.MovieInfo.Title);
                }
                else
                {
                    var e = new EpisodeWithShowInfo(Item.Episode, Item.ShowInfo);
                    ServiceLocatorMirovia.MessageService.DisplayEpisodeDetails(e, Item.Episode.LastWatchedAt);
                }
            }

            /// <summary>
            /// The title is either the group's Label or "DayName DayInMonth, Year". The subtitle is
            /// DayBeforeDateLongLabel, except when HowMuchDay is 0, where it is empty.
            /// </summary>
            internal void FillHeader(IncomingEpisodeGroupInfo item1)
            {
                if(item1 == null)
                {
                    return;
                }
                string subTitle = item1?.HowMuchDay != 0 ? item1.DayBeforeDateLongLabel : string.Empty;
                if (item1.DisplayLabelInstead)
                {
                    ShowTitle.Text = item1.Label;
                }
                else
                {
                    ShowTitle.Text = $"{item1.DayName} {item1.DayInMonth}, {item1.Year}";
                }

                EpisodeTitle.Text = subTitle;

            }
        }
    }

    /// <summary>
    /// Controls the floating button's visibility on each scroll. The button is hidden when there is
    /// no LinearLayoutManager, when PositionOfNextToSeeItem is 0 or less, or when ForceHide is set.
    /// Otherwise it is visible only while that position lies outside the visible range: target 12
    /// with rows 0..8 visible shows it, and rows 5..15 visible hides it.
    /// </summary>
    internal class CalendarRecyclerViewScrollListener : BaseScrollListener
    {
        public int PositionOfNextToSeeItem { get; internal set; }
        public bool ForceHide { get; internal set; }

        private readonly LinearLayoutManager _layoutManager;
        private readonly View _scrollToNextView;

        public CalendarRecyclerViewScrollListener(RecyclerView recyclerView, View scrollToNextView) : base("CalendarEpisodesRecyclerAdapter")
        {
            // The layout manager is captured once, so the RecyclerView must already have its
            // LinearLayoutManager when this listener is built.
            _layoutManager = recyclerView.GetLayoutManager() as LinearLayoutManager;
            _scrollToNextView = scrollToNextView;
        }

        public override void OnScrolled(RecyclerView recyclerView, int dx, int dy)
        {
            base.OnScrolled(recyclerView, dx, dy);

            if(_layoutManager == null ||
                PositionOfNextToSeeItem <= 0)
            {
                _scrollToNextView.Visibility = ViewStates.Gone;
                return;
            }

            if (ForceHide)
            {
                _scrollToNextView.Visibility = ViewStates.Gone;
                return;
            }

            var firstVisibleItemPosition = _layoutManager.FindFirstVisibleItemPosition();
            var lastVisibleItemPosition = _layoutManager.FindLastVisibleItemPosition();

            if(PositionOfNextToSeeItem > lastVisibleItemPosition ||
                    PositionOfNextToSeeItem < firstVisibleItemPosition)
            {
                _scrollToNextView.Visibility = ViewStates.Visible;
            }
            else
            {
                _scrollToNextView.Visibility = ViewStates.Gone;
            }
        }
    }

    /// <summary>
    /// Hosts the calendar tab. It wires the view model's property changes to the adapter, spinner
    /// and empty placeholder, and drives the activity's shared floating button.
    /// </summary>
    public class HomeView_IncomingEpFragment : AndroidX.Fragment.App.Fragment, IReselected
    {
        /// <summary>
        /// Holds the most recently created instance. Reselect goes through this field rather than
        /// through the instance it is called on.
        /// </summary>
        static HomeView_IncomingEpFragment _instance;

        TextView _emptyPlaceholder;
        HomeViewModel _homeViewModel;
        RecyclerView _recyclerView;
        CalendarRecyclerViewScrollListener _scrollListener;
        AndroidX.SwipeRefreshLayout.Widget.SwipeRefreshLayout _swipeContainer;
        CalendarEpisodesRecyclerAdapter _curAdapter;

        /// <summary>
        /// Stays a no-op until the first SetEpisodesAdapterAsync replaces it with a scroll to
        /// today's position.
        /// </summary>
        Action _goToToday = () => { };
        FloatingActionButton _floatingActionButton;

        public override View OnCreateView(
            LayoutInflater inflater,
            ViewGroup container,
            Android.OS.Bundle savedInstanceState)
        {
            using (var curPerf = new PerfMonitor("OnCreateView HomeView_IncomingEpFragment"))
            {
                base.OnCreateView(inflater, container, savedInstanceState);

                _homeViewModel = HomeView.ViewModel;

                View toReturn = inflater.Inflate(Resource.Layout.HomeView_Fragment_1_Incoming, null);
                curPerf.TraceSinceLast($"Inflated {nameof(Resource.Layout.HomeView_Fragment_1_Incoming)}");

                // Removing before adding keeps a single subscription if OnCreateView runs again on
                // the same instance.
                _homeViewModel.PropertyChanged -= HomeViewModel_PropertyChanged;
                _homeViewModel.PropertyChanged += HomeViewModel_PropertyChanged;

                _floatingActionButton = Activity.FindViewById<FloatingActionButton>(Resource.Id.fab);
                // The FAB comes from the activity, so it is shared. This fragment keeps a single
                // click handler on it, removed again in OnDestroy.
                _floatingActionButton.Click -= FloatingActionButton_Click;
                _floatingActionButton.Click += FloatingActionButton_Click;
                // This is 24 density-independent pixels converted to pixels; at density 2 the
                // button shifts 48 px up and 48 px left.
                var margin = Resources.DisplayMetrics.Density * 24;
                _floatingActionButton.TranslationY = (-margin);
                _floatingActionButton.TranslationX = (-margin);

                _swipeContainer = toReturn.FindViewById<AndroidX.SwipeRefreshLayout.Widget.SwipeRefreshLayout>(Resource.Id.swipeContainer);
                _swipeContainer.SetColorSchemeResources(ThemeHelper.SelectedColor);
                // A pull gives haptic feedback, sends an analytics action (whose failures are
                // swallowed), and reloads the calendar with true.
                _swipeContainer.Refresh += (_, __) =>
                {
                    VibrationService.ConfirmPullToRefresh();
                    try
                    {
                        ServiceLocatorMirovia.AnalyticsService.SendAction("HomeView_1_CalendarFragment", "swipeRefresh");
                    }
                    catch { }
                    _homeViewModel.LoadCalendarEpisodesAsync(true);
                };
                // The pull distance needed to trigger a refresh is three times the spinner's end
                // offset.
                _swipeContainer.SetDistanceToTriggerSync(_swipeContainer.ProgressViewEndOffset * 3);

                InitRecyclerView(toReturn, _floatingActionButton);
                InitProgressBar(toReturn);
                InitMyShowEmptyPlaceholder(toReturn);

                _instance = this;
                // Read once; later only a pull or the end of a sync reads the calendar again.
                _homeViewModel.LoadCalendarEpisodesAsync();

                return toReturn;
            }

        }
        /// <summary>
        /// Runs whichever today-scroll closure was built by the latest adapter update.
        /// </summary>
        private void FloatingActionButton_Click(object sender, EventArgs e)
        {
            _goToToday?.Invoke();
        }

        /// <summary>
        /// Hiding the page hides the button and sets ForceHide. Showing the page clears ForceHide,
        /// but the button only reappears on the next scroll event.
        /// </summary>
        public override bool UserVisibleHint
        {
            get => base.UserVisibleHint;
            set
            {
                base.UserVisibleHint = value;
                if(_floatingActionButton != null && !value)
                {
                    _floatingActionButton.Visibility = ViewStates.Gone;
                }
                if(_scrollListener != null)
                {
                    _scrollListener.ForceHide = !value;
                }
            }
        }

        /// <summary>
        /// The layout manager is set before the scroll listener is created, because the listener
        /// reads it in its constructor. The decoration's delegates read _curAdapter at call time,
        /// so they follow later adapters and return null or false before one exists.
        /// </summary>
        void InitRecyclerView(View toReturn, View floatingActionButton)
        {
            _recyclerView = toReturn.FindViewById<RecyclerView>(Resource.Id.recyclerScheduledEpisodes);
            _recyclerView.SetLayoutManager(new LinearLayoutManager(Activity));

            _scrollListener = new CalendarRecyclerViewScrollListener(_recyclerView, floatingActionButton);
            _recyclerView.AddOnScrollListener(_scrollListener);

            var itemDecoration = new StickyItemRecyclerDecoration(
                (pos) => _curAdapter?.GetItemViewType(pos) == CalendarEpisodesRecyclerAdapter.HEADER_VIEW_TYPE,
                (p) => _curAdapter?.GetPreviousHeaderFromPosition(p),
                (r) => _curAdapter?.OnCreateViewHolder(r, CalendarEpisodesRecyclerAdapter.HEADER_VIEW_TYPE));

            _recyclerView.AddItemDecoration(itemDecoration);

            _ = SetEpisodesAdapterAsync();
        }

        /// <summary>
        /// IsLoadingCalendar refreshes the spinner and the empty placeholder. A new
        /// CalendarEpisodes value rebuilds the list.
        /// </summary>
        void HomeViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(HomeViewModel.IsLoadingCalendar):
                    ComputeProgressBarVisibility();
                    ComputeEmptyPlaceholderVisibility();
                    break;
                case nameof(HomeViewModel.CalendarEpisodes):
                    _ = SetEpisodesAdapterAsync();
                    break;
            }
        }

        /// <summary>
        /// Flattening runs on a worker thread. SetData and NotifyDataSetChanged follow on the UI
        /// thread after the await resumes.
        /// </summary>
        async Task SetEpisodesAdapterAsync()
        {
            // todayIndex is filled by the flattening call's out parameter and captured by the
            // _goToToday closure below. It stays 0 if nothing sets it.
            int todayIndex = 0;

            // The adapter reference is taken before the await, so the code after it works on the
            // adapter that existed when the update began.
            CalendarEpisodesRecyclerAdapter adapter = _curAdapter;
            var curArray = await Task.Run(() => _homeViewModel.GetCalendarEpisodesFlattened(out todayIndex));

            // A null or empty result leaves any existing adapter's data unchanged. If no adapter
            // exists yet, it stays null and RecyclerView receives a null adapter until a non-empty
            // result arrives.
            if (curArray != null && curArray.Any())
            {
                if (adapter == null)
                {
                    adapter = new CalendarEpisodesRecyclerAdapter(curArray);
                }
                else
                {
                    adapter.SetData(curArray);
                }
            }

            // A today index of 0 keeps the floating button hidden, because the listener treats 0
            // or less as having no target.
            _scrollListener.PositionOfNextToSeeItem = todayIndex;
            // The closure is rebuilt on each update, so it always uses the latest todayIndex, with
            // an offset of 400 pixels from the top of the list.
            _goToToday = () =>
            {
                try
                {
                    (_recyclerView.GetLayoutManager() as LinearLayoutManager)?.ScrollToPositionWithOffset(todayIndex, 400);
                }
                catch (NullReferenceException)
                {

                }
            };
            // Only the first adapter is attached and scrolled to today. Later updates reuse the
            // same adapter and just notify it of the new data.
            if (_curAdapter == null)
            {
                _curAdapter = adapter;
                _recyclerView.SetAdapter(_curAdapter);
                (_recyclerView.GetLayoutManager() as LinearLayoutManager)?.ScrollToPositionWithOffset(todayIndex, 400);
                _recyclerView.ScrollToPosition(todayIndex);
            }
            else
            {
                adapter.NotifyDataSetChanged();
            }
        }

        void InitProgressBar(View toReturn)
        {
            ComputeProgressBarVisibility();
        }

        /// <summary>
        /// The spinner mirrors IsLoadingCalendar, so a pull's spinner stops when the view model
        /// clears that flag.
        /// </summary>
        void ComputeProgressBarVisibility()
        {
            if (_swipeContainer != null && _homeViewModel != null)
            {
                bool isRefreshing = _homeViewModel.IsLoadingCalendar;
                _swipeContainer.Refreshing = isRefreshing;
            }
        }

        void InitMyShowEmptyPlaceholder(View toReturn)
        {
            _emptyPlaceholder = toReturn.FindViewById<TextView>(Resource.Id.myShowEmptyPlaceholder);
            _emptyPlaceholder.Text = Translations.Home_Incoming_EmptyPlaceHolder_Text;

            ComputeEmptyPlaceholderVisibility();
        }

        /// <summary>
        /// Needs _emptyPlaceholder, which InitMyShowEmptyPlaceholder assigns during OnCreateView.
        /// </summary>
        void ComputeEmptyPlaceholderVisibility()
        {
            _emptyPlaceholder.Visibility = _homeViewModel.IsCalendarEpisodeEmpty ? ViewStates.Visible : ViewStates.Gone;
        }

        /// <summary>
        /// Cancels every image request started under the shared tag, and removes this fragment's
        /// handlers from the view model and the shared button.
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();
            Picasso.Get().CancelTag("CalendarEpisodesRecyclerAdapter");
            _homeViewModel.PropertyChanged -= HomeViewModel_PropertyChanged;
            if (_floatingActionButton != null)
            {
                _floatingActionButton.Click -= FloatingActionButton_Click;
            }
        }

        /// <summary>
        /// Scrolls the latest instance back to today. A NullReferenceException thrown during that
        /// scroll is ignored.
        /// </summary>
        public void Reselect()
        {
            var action = _instance?._goToToday;
            if (action != null)
                try
                {
                    action();
                }
                catch (NullReferenceException)
                {

                }
        }
    }
}
