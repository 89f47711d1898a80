/*
 * Feeds a RecyclerView with grouped shows by flattening each group into a header row, its show
 * rows when the group is expanded, and a closing padding row. Parallel arrays hold the grid and
 * list view types and each row's header position. The nested holder fills headers and show cards,
 * with progress, rating, channel and recommendation marks, and loads posters through Picasso.
 * UpdateData and header taps both rebuild every array from the kept source collection and then
 * refresh all rows. A right swipe or the context menu's set-as-seen entry marks the show's next
 * unseen episode as watched, showing a progress toast or popup while it runs.
 */
using AndroidX.RecyclerView.Widget;
using Android.Views;
using com.lorvavex.mirovia.Infra;
using com.lorvavex.mirovia.Helpers;
using MIROVIA.Core.ViewModels.Home;
using AndroidX.RecyclerView.Widget;
using System.Collections.ObjectModel;
using MIROVIA.Core.DataManagement;
using MIROVIA.Helpers.IOC;
using Android.Widget;
using AndroidX.SwipeRefreshLayout.Widget;
using MIROVIA.i18n;
using Square.Picasso;
using MIROVIA.Domain.Enums;
using MIROVIA.Helpers.WeakSubscription;
using MIROVIA.Common;
using MIROVIA.Helpers;
using MIROVIA.Core.Common;
using MIROVIA.Enumerables;
using MIROVIA.Core.Infra;
using Android.Content;
using Android.Graphics;
using Android.App;
using MIROVIA.DataAccess.Infra;
using Android.Runtime;
using MIROVIA.DataAccess;
using MIROVIA.DataAccess.Season;
using MIROVIA.DataManagement;
using MIROVIA.Droid.UI.Services;
using MIROVIA.DataAccess.Models;
using MIROVIA.Core.ViewModels.Settings;
using MIROVIA.Droid.UI.Infra;

namespace MIROVIA.Droid.UI.Views;

public class HomeView_Shows_RecyclerAdapter : RecyclerView.Adapter, ISwipableItemsAdapter
{
    /// <summary>
    /// Detached and reattached after a swipe so the swiped row's touch state is reset.
    /// </summary>
    private readonly ItemTouchHelper _itemTouchHelper;
    private readonly RecyclerView _recyclerView;

    /// <summary>
    /// View type codes. GetItemViewType picks a code from the grid table or the list table, and
    /// OnCreateViewHolder maps each code to a layout.
    /// </summary>
    private const int ItemAsListViewType = 0;
    internal const int GroupHeaderViewType = 1;
    private const int PaddingViewType = 2;
    internal const int ItemAsGridViewType = 3;
    internal const int ItemAsGrid3LinesViewType = 4;
    internal const int GroupHeaderAsGridViewType = 5;

    // Flattened representation for RecyclerView
    private int[] _previousSection ; // item → section index per logical entry
    /// <summary>
    /// Both tables share the length and order of _data, so switching DisplayedAsGrid needs no
    /// re-flatten, only a refresh.
    /// </summary>
    private int[] _viewTypesGrid;
    private int[] _viewTypesList;
    /// <summary>
    /// Each entry is a header (Item1 set, Item2 null), a show (Item1 null, Item2 set) or a padding
    /// row whose Item2 is a padding view model.
    /// </summary>
    private Tuple<HomeShowGroup, ShowInListViewModel>[] _data;

    /// <summary>
    /// Read on each GetItemViewType call, so existing rows change layout only after the adapter
    /// refreshes them.
    /// </summary>
    public bool DisplayedAsGrid { get; set; }

    /// <summary>
    /// Static, so header taps from every holder of every adapter instance are serialized while a
    /// group is toggled and re-flattened.
    /// </summary>
    private static readonly object HeaderClickLock = new();

    // Constructor
    public HomeView_Shows_RecyclerAdapter(ObservableCollection<ObservableKeyedList<HomeShowGroup, ShowInListViewModel>> shows,
        ItemTouchHelper itemTouchHelper, RecyclerView recyclerView)
    {
        // The source collection is kept so that header taps can re-flatten it later. The flat
        // tables are built before the constructor returns.
        _itemTouchHelper = itemTouchHelper;
        _recyclerView = recyclerView;
        // The grid flag starts from the stored setting UI_HomeshowDisplayedInList, used as is.
        DisplayedAsGrid = LocalSettingsService.Instance.UI_HomeshowDisplayedInList;

        // Stable ids let RecyclerView match rows by id across the full NotifyDataSetChanged
        // refreshes that follow each re-flatten.
        HasStableIds = true;
        OriginalsShows = shows;
        Flatten(shows);
    }

    /// <summary>
    /// A show uses its own long id. A header uses long.MaxValue minus its group type, so each group
    /// type gets its own id at the top of the range. Padding rows carry a view model and take the
    /// first branch. The last value covers only entries with neither part set.
    /// </summary>
    public override long GetItemId(int position)
    {
        // Taken into a local so that the bounds check and the index use the same array, even if
        // Flatten replaces _data in between.
        var localData = _data;
        if (localData is null || position >= localData.Length || position < 0 )
            return base.GetItemId(position);

        var entry = localData[position];
        
        if (entry?.Item2 is { } showInList)
            return showInList.IdAsLong;
        else if (entry?.Item1 is { } HomeShowGroup)
            return long.MaxValue - (int)HomeShowGroup.ShowGroupType;
        else
            return long.MaxValue - 30;
    }


    /// <summary>
    /// Replaces the kept source, rebuilds all the tables and then refreshes every row at once, with
    /// no per-row notifications.
    /// </summary>
    internal void UpdateData(ObservableCollection<ObservableKeyedList<HomeShowGroup, ShowInListViewModel>> shows)
    {
        OriginalsShows = shows;
        Flatten(shows);
        NotifyDataSetChanged();
    }

    /// <summary>
    /// Turns the groups into flat rows in a single pass. A null source gives an empty _data and
    /// leaves the view type and section tables as they were.
    /// </summary>
    private void Flatten(
        ObservableCollection<ObservableKeyedList<HomeShowGroup, ShowInListViewModel>> casted)
    {
        if (casted is null)
        {
            _data = [];
            return;
        }

        // Example: a group of 3 expanded and a group of 4 collapsed give (1+3+1)+(1+0+1) = 7 rows.
        // An empty group still yields a header row and a padding row.
        var count = casted.Sum(g => 1 + (g.Key.IsCollapsed ? 0 : g.Count) + 1); // +1 for the header and +1 for the padding

        var flat = new Tuple<HomeShowGroup, ShowInListViewModel>[count];
        var previousSection = new int[count];
        var viewTypesGrid = new int[count];
        var viewTypesList = new int[count];
        int idx = 0;

        for (var i = 0; i < casted.Count; i++)
        {
            var group = casted[i];
            flat[idx] = new(group.Key, null);
            viewTypesGrid[idx] = GroupHeaderAsGridViewType;
            viewTypesList[idx] = GroupHeaderViewType;
            // Kept so that every row of this group, the padding row included, points back to this
            // header in previousSection.
            var capturedIndex = idx;
            previousSection[idx] = capturedIndex;
            idx++;
            // A collapsed group emits only its header and padding. Its items stay in the source
            // and return once the flag is cleared and Flatten runs again.
            if (!group.Key.IsCollapsed)
            {
                foreach (var t in group)
                {
                    flat[idx] = new(null, t);
                    previousSection[idx] = capturedIndex;
                    // Items in the group of shows with an episode to see, or in any group when
                    // channels are shown, get the taller grid type because they need the extra line.
                    viewTypesGrid[idx] = group.Key.ShowGroupType == HomeShowGroupType.CurrentShowWithEpisodeToSee ||
                                         LocalSettingsService.Instance.DisplayChannelOnHomeItems
                        ? ItemAsGrid3LinesViewType
                        : ItemAsGridViewType; 
                    viewTypesList[idx] = ItemAsListViewType;
                    idx++;
                }
            }
            // Every group ends with a padding row, collapsed or not, and that row has the same
            // type in both modes.
            flat[idx] = new(null, ShowInListViewModel.ForPadding());
            viewTypesGrid[idx] = PaddingViewType;
            viewTypesList[idx] = PaddingViewType;
            previousSection[idx] = capturedIndex;
            idx++;
        }

        // The tables are filled as locals and published at the end, with _data last, so the other
        // members never read a half-built array.
        _previousSection = previousSection;
        _viewTypesGrid = viewTypesGrid;
        _viewTypesList = viewTypesList;
        _data = flat;
    }

    /// <summary>
    /// Returns null for a position outside the current array instead of throwing.
    /// </summary>
    private Tuple<HomeShowGroup, ShowInListViewModel> GetItemForPosition(int position)
    {
        var localData = _data;
        if (localData is null || position >= localData.Length || position < 0)
            return null;
        return localData[position];
    }

    /// <summary>
    /// Zero when there is no data.
    /// </summary>
    public override int ItemCount => _data?.Length ?? 0;

    private ObservableCollection<ObservableKeyedList<HomeShowGroup, ShowInListViewModel>> OriginalsShows { get; set; }

    public override int GetItemViewType(int position)
    {
        // A missing table or an out-of-range position falls back to the list item type.
        int[]  viewTypesSource = DisplayedAsGrid ? _viewTypesGrid : _viewTypesList;
        if (viewTypesSource is null || (position >= viewTypesSource.Length || position < 0))
            return ItemAsListViewType;

        return viewTypesSource[position];
    }


    // Create new views (invoked by the layout manager)
    public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
    {
        // ItemAsGridViewType inflates the 3-line grid layout and ItemAsGrid3LinesViewType inflates
        // the 4-line one. GroupHeaderViewType has no case of its own and falls to default, which
        // builds a header holder from ShowInViewAsList_Grid. Any unknown code does the same.
        switch (viewType)
        {
            case ItemAsListViewType:
                var view =
                    LayoutInflater.From(parent.Context).Inflate(Resource.Layout.itemShowsItem, parent, false);
                return new HomeListShowViewHolder(view, isHeader: false, isPadding: false, forGrid: false);
            
            case ItemAsGridViewType:
                var viewGrid =
                    LayoutInflater.From(parent.Context).Inflate(Resource.Layout.itemShowsItem_Grid3Lines, parent, false);
                return new HomeListShowViewHolder(viewGrid, isHeader: false, isPadding: false, forGrid: true);
            
            case ItemAsGrid3LinesViewType:
                var viewGridPlus =
                    LayoutInflater.From(parent.Context).Inflate(Resource.Layout.itemShowsItem_Grid4Lines, parent, false);
                return new HomeListShowViewHolder(viewGridPlus, isHeader: false, isPadding: false, forGrid: true);
            
            case PaddingViewType:
                var viewPadding =
                    LayoutInflater.From(parent.Context).Inflate(Resource.Layout.ShowInViewAsList_Padding, parent, false);
                // A padding holder looks up no child views.
                return new HomeListShowViewHolder(viewPadding, isHeader: false, isPadding:true);
            
            case GroupHeaderAsGridViewType:
                var viewHeader = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.itemShowsHeader, parent, false);
                return new HomeListShowViewHolder(viewHeader, isHeader: true); 

            default:
                var defaultView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.ShowInViewAsList_Grid, parent, false);
                return new HomeListShowViewHolder(defaultView, isHeader: true); 
        }
    }
    
    /// <summary>
    /// Maps a row to its header's flat position. In the seven-row example, 3 gives 0 and 6 gives 5.
    /// Any position at or below zero gives 0 without reading the table.
    /// </summary>
    internal int GetPreviousHeaderFromPosition(int curPos)
    {
        if (curPos <= 0) return 0;
        return _previousSection[curPos];
    }

    // Replace the contents of a view (invoked by the layout manager)
    public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
    {
        // Replace the contents of the view with that element
        var h = (HomeListShowViewHolder)holder;
        // Can be null for a stale position. Fill then stores the adapter and returns without
        // binding.
        var item = GetItemForPosition(position);
            
        h.Fill(item, this);
    }

    /// <summary>
    /// Marks the swiped show's next unseen episode as watched after the user picks a mode in a
    /// chooser. The row is redrawn first so it slides back. It is redrawn again at the end after
    /// normal completion or a caught error. A return inside the try skips that last redraw but
    /// still runs finally.
    /// </summary>
    public async Task OnItemSwippedFromRightAsync(int position)
    {
        var item = GetItemForPosition(position);
        // Detaching and reattaching clears the helper's state for the swiped row, and
        // NotifyItemChanged then redraws that row in place.
        _itemTouchHelper.AttachToRecyclerView(null);
        _itemTouchHelper.AttachToRecyclerView(_recyclerView);
        NotifyItemChanged(position);

        // This purchase flag selects both the progress UI (a looping toast or an intermediate
        // popup) and the minimum time that UI stays up.
        var isRemoveAdsBuyed = ServiceLocatorMirovia.InAppPurchaseManager.ShouldRemoveAds;
        
        var androidMessageService = (AndroidMessageService)ServiceLocatorMirovia.MessageService;
        if (androidMessageService is null)
               return;
            
        // Cancelled in catch and in finally to stop LoopToastAsync.
        var tcs = new CancellationTokenSource();
        Toast? toast = null;
        PopupWindow popupWindow = null;

        // Started before the chooser opens, so the wait counts from the swipe: 200 ms with the
        // purchase and 1700 ms without it. Catch and finally await it before closing the progress
        // UI.
        var minDelay = Task.Delay(isRemoveAdsBuyed ? 200 : 1700);
        
        
        
        try
        {
            //Prompt the user to select the type of action for the set as seen action
            var setAsSeenActionAnswer = await androidMessageService.OpenSetAsSeenActionChooserAsync();
            
            //to avoide removing the menu on second swipe, content dislay while async operation is going
            if ( setAsSeenActionAnswer is null )
                return;

            // operation is going ...
            if (isRemoveAdsBuyed)
            {
                // LoopToastAsync re-shows this toast every 1800 ms. It is not awaited and stops
                // once tcs is cancelled.
                toast = await androidMessageService.DisplayToastInternalAsync(Translations.Global_DoingTheOperation,false);
                LoopToastAsync(toast, tcs.Token);
            }
            else
            {
                // Kept in a local so catch and finally can close it through the main thread
                // dispatcher.
                popupWindow = androidMessageService.DisplaySetAsSeenEpisodeIntermedialScreen();
            }
            
            
            ServiceLocatorMirovia.AnalyticsService.SendAction("action", "OnItemSwippedFromRightAsync");

            // Every query below is keyed by this show id.
            var showId = item.Item2.BasicInfoOnHome.Id;

            //updating shows_seasons combination known by the cache 
            var usesSpecialsEpisodesInEpisodeLeftCount = LocalSettingsService.Instance.Data_UsesSpecialsEpisodesInEpisodeLeftCount;
            // Cached seasons whose Id matches the TraktId of a hidden season are dropped. Only
            // season numbers are passed on, so the next unseen episode is searched for among
            // visible seasons only.
            var showSeasonsWithoutEpisodes = await GetShowSeasonsQuery.GetAllShowsSeasonsWithoutEpisodesFromCacheForShowAsync(showId);
            
            var hiddenSeasons = await new GetHiddenSeasonsLocalQuery().ExecuteAsync();
            var allowedSeasons =  showSeasonsWithoutEpisodes.Where(s=>
                    hiddenSeasons.All(i => i.TraktId != s.Id))
                .Select(s=>s.Number)
                .ToList();
            
            // The specials setting decides whether special episodes count when choosing the next
            // unseen one.
            var nextEpisode = await GetWatchedShowEpisodesQuery.GetNextUnseenEpisodeFromCacheAsync(showId, usesSpecialsEpisodesInEpisodeLeftCount,
                allowedSeasons);
            
            
            //resetting to nulable datetime to avoide setting default date
            DateTime? dateToUse = null;
            
            // SetAsSeenAtAGivenDate hands over to the date dialog and returns without marking
            // anything. SetAsSeenAtAiredDate uses the air date when it is known. Any other answer
            // leaves dateToUse null.
            switch (setAsSeenActionAnswer.Value)
            {
                case SetAsSeenAction.SetAsSeenAtAGivenDate:
                    // A minimal episode model and show-details model are built only for the
                    // dialog, with the title taken from the swiped row.
                    var episodeVm = new MIROVIA.Views.Show.EpisodeViewModel(new(){ Id = nextEpisode.Id, Season = nextEpisode.Season, Number = nextEpisode.Number }, 
                        nextEpisode.IsAired, 
                        showId, 
                        new MIROVIA.Core.ViewModels.ShowDetails.ShowDetailsViewModel()
                        {
                            ShowInfo = new(){ Title = item.Item2?.BasicInfoOnHome.Title },
                            IsShowManaged = true,
                        },
                        null);
                    await androidMessageService.DisplaySetEpisodeAsSeenAtAGivenDateAsync(episodeVm);
                    
                    
                    return;
                    
                case SetAsSeenAction.SetAsSeenAtAiredDate:
                    if (nextEpisode.NextEpisodeAirDate is not null)
                        dateToUse = nextEpisode.NextEpisodeAirDate.Value;
                    break;
            }
            
            await WatchedListUpdater.Instance.ChangeEpisodeWatchedInfoAsync(showId, nextEpisode.Number, nextEpisode.Season,
                nextEpisode.Id, true, false, dateToUse, true);//dateToUse can be null and is set with the right date in webservice

            // Not awaited. The method moves on to finally while this toast shows.
            androidMessageService.DisplayToastAsync(Translations.Global_ItsDone, false);
        }
        catch (Exception exc)
        {
            // Waiting for minDelay keeps the progress popup or toast up for at least its minimum
            // before the error appears.
            await minDelay;
            tcs.Cancel();
            
            // The popup belongs to the UI, so it is closed through a request on the main thread;
            // this keeps the close on the main thread wherever this code runs.
            if (popupWindow is not null)
                ServiceLocatorMirovia.MainThreadDispatcher.RequestMainThreadAction(() =>
                {
                    androidMessageService.HandleBackKey(popupWindow);
                });
            
            toast?.Cancel();
            
            // The error toast is not awaited. The exception is then recorded for analytics, and
            // finally repeats the close and cancel steps.
            ServiceLocatorMirovia.MessageService.DisplayErrorToastAsync(exc);
            ErrorManagementService.RecordExceptionForAnalytic(exc, nameof(HomeView_Shows_RecyclerAdapter),
                nameof(OnItemSwippedFromRightAsync));
        }
        finally
        {
            // ensure toast loop ends
            await minDelay;
            // Runs on every exit, including the chooser's null answer and the dated-dialog return,
            // so the popup is closed and the toast loop is stopped in all cases.
            if (popupWindow is not null)
                ServiceLocatorMirovia.MainThreadDispatcher.RequestMainThreadAction(() =>
                {
                    androidMessageService.HandleBackKey(popupWindow);
                });
            
            tcs.Cancel();
            toast?.Cancel();
        }
        // Reached only after normal completion or after a caught error.
        NotifyItemChanged(position);
    }
    
    /// <summary>
    /// Each pass waits before showing and checks cancellation again after the wait, so a cancel
    /// during the delay prevents one more show.
    /// </summary>
    private async Task LoopToastAsync(Toast t, CancellationToken ct)
    {
        while (!ct.IsCancellationRequested)
        {
            await Task.Delay(1800);
            if (!ct.IsCancellationRequested)
                t.Show();
        }
    }
    
    
    /// <summary>
    /// Cancels any pending Picasso load into the recycled image and clears it, so a late load
    /// cannot land on a holder rebound to another show.
    /// </summary>
    public override void OnViewRecycled(Java.Lang.Object holder)
    {
        if (holder is HomeListShowViewHolder vh && vh.Image is not null)
        {
            //avoiding logs "A resource failed to call release"
            Picasso.Get().CancelRequest(vh.Image);
            vh.Image.SetImageResource(0);
        }

        base.OnViewRecycled(holder);
    }

    // Provide a reference to the views for each data item
    // Complex data items may need more than one view per item, and
    // you provide access to all the views for a data item in a view holder
    public class HomeListShowViewHolder : RecyclerView.ViewHolder, ISwipableItem, IClickableHeader
    {
        /// <summary>
        /// A single holder class serves headers, show rows and padding rows. Which child views
        /// exist depends on the constructor flags. This field pins the show that an open context
        /// menu acts on.
        /// </summary>
        private ShowInListViewModel _itemToUseForMenu;
        private readonly bool _forGrid;
        public ImageView Image { get; }
        public TextView Title { get; }
        public TextView Subtitle { get; }
        public ShowInListViewModel Item { get; set; }
        public View IsRecommended { get; set; }
        public TextView UserRating { get; set; }
        /// <summary>
        /// Title for the set-as-seen menu entry: the next episode number, a dash, then the
        /// lowercased label.
        /// </summary>
        public string Text => Item?.BasicInfoOnHome?.NextEpisodeNumber + " - " + Translations.Episodedetails_SetAsSeen_Content.ToLowerInvariant();
        /// <summary>
        /// Grid rows never activate. List rows activate only when the show has a next episode.
        /// </summary>
        public bool CanBeActivated => _forGrid ? false : Item?.BasicInfoOnHome.HasNextEpisode ?? false;
        public HomeShowGroup HeaderItem { get; private set; }
        
        /// <summary>
        /// Held in fields so the subscription objects live as long as the holder, which lets a
        /// reused holder follow recommendation and rating changes.
        /// </summary>
        private WeakEventSubscription<PersonalRecommendationsManagementService, string> _PersonalRecommendationAddedSubscription;
        private WeakEventSubscription<PersonalRecommendationsManagementService, string> _PersonalRecommendationRemovedSubscription;
        private WeakEventSubscription<RatingManagementService, RatingManagementService.ItemRatedEventArgs> _ItemRatedSubscription;
        
        /// <summary>
        /// The progress bar and its underline track, which FillItem sizes or hides.
        /// </summary>
        private View _progressBarSeason;
        private View _underline;
        
        /// <summary>
        /// Set on every Fill call. Header taps and the set-as-seen menu entry use it.
        /// </summary>
        private HomeView_Shows_RecyclerAdapter _adapter;

        public HomeListShowViewHolder(View view, bool isHeader = false, bool isPadding = false, bool forGrid =false) : base(view)
        {
            _forGrid = forGrid;
            // A padding holder returns before any lookup, leaving Title, Image and Subtitle null.
            if (isPadding)
            {
                return;
            }
            
            if (isHeader)
            {
                // A header holder has only a title, an arrow image and a tap handler that toggles
                // its group.
                Title = view.FindViewById<TextView>(Resource.Id.TextView_HomeShowsHeader);
                Image = view.FindViewById<ImageView>(Resource.Id.ImageView_HomeShowsHeader);

                view.Click += (_, _) => { HeaderClick(); };
            }
            else
            {
                Image = view.FindViewById<ImageView>(Resource.Id.ShowPageDetailsRelatedShowCardView_ImageView_FrontImage);
                Title = view.FindViewById<TextView>(Resource.Id.ShowPageDetailsRelatedShowCardView_NameTextView);
                Title.Typeface = RegularTypeFacedTextView.TypefaceRegular.Value;

                Subtitle = view.FindViewById<TextView>(Resource.Id.ShowPageDetailsRelatedShowCardView_EpisodesLeftTextView);
                Subtitle.Typeface = RegularTypeFacedTextView.TypefaceRegular.Value;
                

                _progressBarSeason = view.FindViewById(Resource.Id.HomeView_ViewProgressBarSeason);
                _underline = view.FindViewById(Resource.Id.HomeView_ViewLine);

                UserRating = view.FindViewById<TextView>(Resource.Id.ShowPageDetailsRelatedShowCardView_userRating);
                IsRecommended = view.FindViewById(Resource.Id.showRecommendedChevron);

                // Set up click event.
                view.Clickable = true;
                // A tap opens the show page and a long press opens the context menu.
                view.Click += (_, _) =>
                {
                    Click();
                };
                view.LongClickable = true;
                view.LongClick += (_, _) => LongClick();
            
                // Only show holders subscribe, because only they display rating and recommendation
                // state.
                _PersonalRecommendationRemovedSubscription = PersonalRecommendationsManagementService.Instance.WeakSubscribe<PersonalRecommendationsManagementService, string>(nameof(PersonalRecommendationsManagementService.PersonalRecommendationRemoved),
                    OnPersonalRecommendationRemoved );
                
                _PersonalRecommendationAddedSubscription = PersonalRecommendationsManagementService.Instance.WeakSubscribe<PersonalRecommendationsManagementService, string>(nameof(PersonalRecommendationsManagementService.PersonalRecommendationAdded),
                    OnPersonalRecommendationAdded);
                
                _ItemRatedSubscription = RatingManagementService.Instance.WeakSubscribe<RatingManagementService, RatingManagementService.ItemRatedEventArgs>(nameof(RatingManagementService.ItemRated), 
                    OnItemRated);
            }
        }

        /// <summary>
        /// Applies a rating change to the bound show when the ids match and redraws the rating
        /// text. Events for other shows, or with no bound show, are ignored.
        /// </summary>
        private void OnItemRated(object sender, RatingManagementService.ItemRatedEventArgs e)
        {
            if (Item is not {} item)
                return;
            
            if (e.ItemId == item.BasicInfoOnHome.Id)
            {
                item.BasicInfoOnHome.UserRating = e.Value;
                ComputeRating(item);
            }
        }

        /// <summary>
        /// Sets the recommended flag on the bound show when the id matches and updates the chevron.
        /// </summary>
        private void OnPersonalRecommendationAdded(object sender, string e)
        {
            if (Item is not {} item)
                return;
            
            if (e == item.BasicInfoOnHome.Id)
            {
                item.BasicInfoOnHome.IsRecommended = true;
                ComputeIsRecommended(item);
            }
        }

        /// <summary>
        /// Clears the recommended flag on the bound show when the id matches and hides the chevron.
        /// </summary>
        private void OnPersonalRecommendationRemoved(object sender, string e)
        {
            if (Item is not {} item)
                return;
            
            if (e != item.BasicInfoOnHome.Id)
                return;
            
            item.BasicInfoOnHome.IsRecommended = false;
            ComputeIsRecommended(item);
        }

        /// <summary>
        /// A row whose Item2 has IsPadding false goes to FillItem. A header sets its title and
        /// arrow. A padding row matches neither branch and is left untouched.
        /// </summary>
        internal void Fill(Tuple <HomeShowGroup, ShowInListViewModel> tuple, HomeView_Shows_RecyclerAdapter adapter)
        {
            _adapter = adapter;

            if (tuple is null)
                return;
            
            if (tuple.Item2 is { IsPadding: false })
            {
                FillItem(tuple.Item2);
                return;
            }
            
            if (tuple.Item1 is not null)
            {
                HeaderItem = tuple.Item1;
                Title.Text = tuple.Item1.Label;
                
                // Shows the next arrow when the group is collapsed and expand-more when it is
                // expanded. Resource 0 clears the image when collapsing is disabled in settings.
                var imageBuTtonResId = LocalSettingsService.Instance.Settings_Display_AllowHomeGroupCollapsing ? 
                    (HeaderItem.IsCollapsed ? Resource.Drawable.navigate_next_vd : Resource.Drawable.expand_more) : 0;
                Image.SetImageResource(imageBuTtonResId);
            }
        }

        /// <summary>
        /// Binds the show's title, progress bar, recommendation mark, rating and channel text, and
        /// poster. The model is stored in Item first so that the event handlers and the menu see
        /// it.
        /// </summary>
        private void FillItem(ShowInListViewModel item)
        {
            Item = item;
            Title.Text = item.BasicInfoOnHome.Title;

            if (LocalSettingsService.Instance.Display_DisplayProgressOnHomeItems)
            {
                var underlineParent = (FrameLayout) _underline.Parent;
                
                // Posted to the parent so that the parent's Width is measured before the bar is
                // sized.
                underlineParent?.Post(() =>
                {
                    try
                    {
                        var alreadySeen = item.BasicInfoOnHome.AlreadySeenEpisode;
                        var episodesLeft = item.BasicInfoOnHome.EpisodeLeft;
                        var total = alreadySeen + episodesLeft;

                        // The bar shows only when some episodes have been seen and some remain.
                        if (episodesLeft <= 0)
                        {
                            _underline.Visibility = _progressBarSeason.Visibility = ViewStates.Gone;
                            return;
                        }

                        if (alreadySeen <= 0)
                        {
                            _underline.Visibility = _progressBarSeason.Visibility = ViewStates.Gone;
                            return;
                        }

                        // Example: 3 seen and 7 left give 0.3, so a 200 px wide parent gets a 60
                        // px bar, anchored to the bottom and as tall as the underline.
                        var progressRatio = total <= 0 ? 0f : (float)alreadySeen / total;
                        var width = underlineParent.Width;

                        _progressBarSeason.LayoutParameters = new FrameLayout.LayoutParams((int)(width * progressRatio), _underline.MeasuredHeight)
                        {
                            Gravity = GravityFlags.Bottom
                        };

                        _underline.Visibility = _progressBarSeason.Visibility = ViewStates.Visible;
                    }
                    catch (ObjectDisposedException exc)
                    {
                        // The posted action can run after the holder's views are disposed. That
                        // case is logged when a debugger is attached and otherwise ignored.
                        exc.WriteLineIfDebuggerAttached();
                    }
                });
            }
            else
            {
                // With the setting off, both views are hidden right away, without posting.
                _underline.Visibility = _progressBarSeason.Visibility = ViewStates.Gone;
            }

            ComputeIsRecommended(item);
            ComputeRating(item);

            // Cancelling first stops an older load for a previous show from finishing into this
            // reused image.
            Picasso.Get().CancelRequest(Image);
            // An empty or null URL clears the image rather than leaving the previous poster.
            if (string.IsNullOrEmpty(item.ImageUrlManager.FinalImageUrl))
            {
                // When the URL is empty, the current image still needs to be cleared.
                Image.SetImageResource(0);
            }
            else
            {
                var req = Picasso.Get().Load(item.ImageUrlManager.FinalImageUrl).Tag("HomeView_ShowsFragment");
                // Only list rows get a background placeholder while the poster loads.
                if (!_forGrid)
                    req = req.Placeholder(ThemeHelper.BackgroundPlaceHolder);
                req.Fit().CenterInside().Transform(new RoundedRectangleTransformation(4)).Into(Image);
            }
        }

        /// <summary>
        /// The rating shows only when the show has a user rating and the setting allows it. The
        /// channel setting is read on its own.
        /// </summary>
        private void ComputeRating(ShowInListViewModel item)
        {
            var displayRating = item.BasicInfoOnHome.UserRating.HasValue && LocalSettingsService.Instance.Display_DisplayRatingsOnHomeItems;
            var DisplayChannel = LocalSettingsService.Instance.DisplayChannelOnHomeItems;
           
            if (_forGrid)
            {
                Subtitle.Text = item.BasicInfoOnHome.NextEpisodeOn3Lines;
                UserRating.Visibility = DisplayChannel || displayRating ? ViewStates.Visible : ViewStates.Gone;

                // With the channel on, the grid text is the channel, followed by a newline and the
                // percent when a rating is shown. With the channel off, the text stays empty even
                // when the view is visible.
                var rating = DisplayChannel ? item.BasicInfoOnHome.Channel : string.Empty;
        
                if (!string.IsNullOrWhiteSpace(rating) && displayRating)
                {
                    rating += Environment.NewLine + item.BasicInfoOnHome.UserRatingPercent;
                }

                UserRating.Text = rating;
                
            }
            else
            {
                // The list subtitle starts from the one-line next-episode text and then appends
                // the rating and the channel, each after " - ".
                Subtitle.Text = item.BasicInfoOnHome.NextEpisodeOn1Line;
        
                if (displayRating)
                {
                    Subtitle.Text += " - " + item.BasicInfoOnHome.UserRatingPercent;
                }
                
                if (DisplayChannel)
                {
                    Subtitle.Text += " - " + item.BasicInfoOnHome.Channel;
                }
            }
        }

        /// <summary>
        /// The chevron is visible only when the setting allows it and the show is recommended.
        /// </summary>
        private void ComputeIsRecommended(ShowInListViewModel item)
        {
            IsRecommended.Visibility = LocalSettingsService.Instance.Display_DisplayIsRecommendedStatusOnHomeItems && item.BasicInfoOnHome.IsRecommended ? ViewStates.Visible : ViewStates.Gone;
        }
        
        /// <summary>
        /// Fields are read into locals first. Inside the lock, it toggles the collapsed flag kept
        /// on the group key, rebuilds the tables from the adapter's source and refreshes every row.
        /// Nothing happens when collapsing is disabled or the holder has not been bound.
        /// </summary>
        public void HeaderClick()
        {
            var headerItem = HeaderItem;
            var adapter = _adapter;
            lock (HeaderClickLock)
            {
                if (!LocalSettingsService.Instance.Settings_Display_AllowHomeGroupCollapsing)
                    return;
            
                if ( headerItem is null || adapter is null)
                    return;
            
                // The flag lives on the group key, so it carries through later Flatten calls that
                // use the same key objects.
                headerItem.IsCollapsed = !headerItem.IsCollapsed;
                adapter.Flatten(adapter.OriginalsShows);
                adapter.NotifyDataSetChanged();
            }
        }
        

        private void Click()
        {
            // Navigates using the show currently bound to this holder.
            ServiceLocatorMirovia.NavigationService.NavigateToShowPage(Item.BasicInfoOnHome.Id, Item.BasicInfoOnHome.Title);
        }

        private void LongClick()
        {
            ServiceLocatorMirovia.AnalyticsService.SendAction("action", "open context menu");
            if (Item?.BasicInfoOnHome is null)
                return;

            // Menu actions read this copy, so rebinding the holder while the menu is open does not
            // change their target.
            _itemToUseForMenu = Item;
            var contextMenu = new PopupMenu(new ContextThemeWrapper(Title.Context, Resource.Style.MyMenuStyle), Title);
            contextMenu.Inflate(Resource.Menu.home_show_context_menu);

            if (contextMenu.Menu is null)
                return;

            var addShowMenuItem = contextMenu.Menu.FindItem(Resource.Id.address_bar_add_show);
            //hide add to trakt as we remove it and later create a custom list for taht
            addShowMenuItem?.SetTitle(Translations.ShowDetails_AppBar_Add_Label);
            // The add-show, back-home and web-search entries stay hidden. The other entries get
            // translated titles.
            addShowMenuItem?.SetVisible(false);
            
            //update set as seen
            var setAsSeenItem = contextMenu.Menu.FindItem(Resource.Id.address_bar_episodedetails_setasseen);
            // The set-as-seen entry appears only when the show has a next episode.
            setAsSeenItem?.SetVisible(Item.BasicInfoOnHome?.HasNextEpisode ?? false);
            setAsSeenItem?.SetTitle(Text ?? string.Empty);
            
            //update hide
            var hideItem = contextMenu.Menu.FindItem(Resource.Id.address_bar_add_hide);
            hideItem?.SetTitle(Translations.ShowDetails_AppBar_Hide_Label);
            
            var deHideItem = contextMenu.Menu.FindItem(Resource.Id.address_bar_remove_hide);
            deHideItem?.SetTitle(Translations.ShowDetails_AppBar_UnHide_Label);

            // Exactly one of hide and unhide is visible, chosen from the show's current hidden
            // flag.
            if (Item.BasicInfoOnHome.IsHidden)
            {
                deHideItem?.SetVisible(true);
                hideItem?.SetVisible(false);
            }
            else
            {
                deHideItem?.SetVisible(false);
                hideItem?.SetVisible(true);
            }
            
            
            var backHomeItem = contextMenu.Menu.FindItem(Resource.Id.address_bar_back_home);
            //hide so far as we don't have credit left
            backHomeItem?.SetTitle(Translations.MediaItemDetails_AppBar_BackHome_Label);
            backHomeItem?.SetVisible(false);
            
            contextMenu.Menu.FindItem(Resource.Id.address_bar_websearch)?.SetVisible(false);

            var addToAListItem = contextMenu.Menu.FindItem(Resource.Id.address_bar_list_add);
            addToAListItem?.SetTitle(Translations.Show_List_AddToAList_Label);

            var deleteItem = contextMenu.Menu.FindItem(Resource.Id.address_bar_remove);
            deleteItem?.SetTitle(Translations.ShowDetails_AppBar_Remove_Label);

            var searchItem = contextMenu.Menu.FindItem(Resource.Id.address_bar_JustWatch);
            searchItem?.SetTitle(Translations.EpisodeDetails_WhereToWatch);

            var rateItem = contextMenu.Menu.FindItem(Resource.Id.address_bar_RateItem);
            rateItem?.SetTitle(Translations.RateAShow_ActionButton_Content.ToLowerInvariant().Capitalize());

            var shareItem = contextMenu.Menu.FindItem(Resource.Id.address_bar_Share);
            shareItem?.SetTitle(Translations.Global_Share_Label.ToLowerInvariant().Capitalize());

            var openImageItem = contextMenu.Menu.FindItem(Resource.Id.address_bar_displayImage);
            openImageItem?.SetTitle(Translations.MediaItemDetails_DisplayPoster.ToLowerInvariant().Capitalize());

            var addShowAsRecommendIt = contextMenu.Menu.FindItem(Resource.Id.address_bar_recommend_show);
            addShowAsRecommendIt?.SetTitle(Translations.Show_RecommendThis);
            
            var removeShowAsRecommendIt = contextMenu.Menu.FindItem(Resource.Id.address_bar_unrecommend_show);
            removeShowAsRecommendIt?.SetTitle(Translations.Show_UnrecommendThis);

            // Exactly one of recommend and unrecommend is visible, chosen from the current
            // recommended flag.
            if (Item.BasicInfoOnHome.IsRecommended)
            {
                removeShowAsRecommendIt?.SetVisible(true);
                addShowAsRecommendIt?.SetVisible(false);
            }
            else
            {
                removeShowAsRecommendIt?.SetVisible(false);
                addShowAsRecommendIt?.SetVisible(true);
            }
            
            VibrationService.ConfirmPullToRefresh();
            contextMenu.Show();
            // The handler is attached to this new menu instance after it is shown. Each long press
            // builds a fresh menu.
            contextMenu.MenuItemClick += Menu_MenuItemClick;
        }

        private void Menu_MenuItemClick(object sender, PopupMenu.MenuItemClickEventArgs e)
        {
            // Does nothing when no show was pinned when the menu opened.
            var itemToUseForMenu = _itemToUseForMenu?.BasicInfoOnHome;
            if (itemToUseForMenu is null)
                return;

            switch (e.Item.ItemId)
            {
                //recommend / unrecommend
                case Resource.Id.address_bar_unrecommend_show:
                    // The recommendation calls are not awaited. The service's added and removed
                    // events then update holders that show this show.
                    PersonalRecommendationsManagementService.Instance.SetPersonalRecommendationAsync(itemToUseForMenu.Id, MediaItemType.Show, false);
                    break;
                
                case Resource.Id.address_bar_recommend_show:
                    PersonalRecommendationsManagementService.Instance.SetPersonalRecommendationAsync(itemToUseForMenu.Id, MediaItemType.Show, true);
                    break;

                case Resource.Id.address_bar_list_add:
                    ServiceLocatorMirovia.NavigationService.NavigateToAddMediaItemToAListPage(itemToUseForMenu.Id, MediaItemType.Show, itemToUseForMenu.Title);
                    break;
                
                case Resource.Id.address_bar_Share:
                    ServiceLocatorMirovia.AnalyticsService.SendAction("action", "OnShareShowClicked");
                    // The share text combines a translated format with the title and a show link
                    // built from the id. The chooser receives the same text as its title.
                    var sendIntent = new Intent();
                    sendIntent.SetAction(Intent.ActionSend);
                    sendIntent.SetType("text/plain");
                    var showLink = "https://trakt.tv/shows/" + itemToUseForMenu.Id;
                    var shareBodyText = string.Format(Translations.ShowDetails_Code_Share_CheckOutThisShowFormat, itemToUseForMenu.Title,
                        showLink) + Environment.NewLine + Translations.ShowDetails_Code_Share_DiscoveredWith;
                    sendIntent.PutExtra(Intent.ExtraText, shareBodyText);
                    sendIntent.PutExtra(Intent.ExtraSubject, "TV Show & Movie Tracker");
                    Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity.StartActivity(
                        Intent.CreateChooser(sendIntent, shareBodyText));
                    break;
                

                case Resource.Id.address_bar_RateItem:
                    ServiceLocatorMirovia.MessageService.DisplayRateShowAsync(itemToUseForMenu.Id, itemToUseForMenu.Title);
                    break;

                case Resource.Id.address_bar_remove:
                {
                    ShowManagementService.RemoveShowAsync(itemToUseForMenu.Id);
                    break;
                }
                
                case Resource.Id.address_bar_add_hide:
                case Resource.Id.address_bar_remove_hide:
                    // One branch serves both entries. Choosing unhide sets removeIsHidden to true.
                    var removeIsHidden = e.Item.ItemId == Resource.Id.address_bar_remove_hide;
                    _ = ToggleShowIsHiddenAsync(itemToUseForMenu.Id, removeIsHidden);
                    break;

                case Resource.Id.address_bar_displayImage:
                    ServiceLocatorMirovia.NavigationService?.DisplayImageFullScreen(itemToUseForMenu.ImageUrl);
                    break;

                case Resource.Id.address_bar_JustWatch:
                    if (ServiceLocatorMirovia.MessageService is not { } ms)
                        break;
                    
                    ms.OpenJustWatchAsync(itemToUseForMenu.Title);
                    break;

                //set as seen
                case Resource.Id.address_bar_episodedetails_setasseen:
                   // AdapterPosition is this holder's position at tap time and goes into the same
                   // flow as a right swipe. The returned task is not awaited.
                   _adapter?.OnItemSwippedFromRightAsync(AdapterPosition);
                    break;
                
            }
        }
        
        
        /// <summary>
        /// Prepares the hidden toggle, starts the follow-up processing, asks for a shows refresh
        /// and confirms with a toast. Failures are recorded for analytics and shown as an error
        /// toast.
        /// </summary>
        private async Task ToggleShowIsHiddenAsync(string showInfoId, bool removeIsHidden)
        {
            try
            {
                var query = new PrepareToggleShowOrSeasonIsHiddenQuery(showInfoId, null, removeIsHidden);
                await query.ExecuteAsync();

                ProcessToggleHidden();

                //force refresh f discover and home
                Mediator.RaiseShowsNeedRefresh();

                ServiceLocatorMirovia.MessageService.DisplayToastAsync(Translations.Global_ItsDone, false);
            }
            catch (Exception exc)
            {
                ErrorManagementService.RecordExceptionForAnalytic(exc, "HomeContextMenu", "ToggleShowIsHiddenAsync");
                await ServiceLocatorMirovia.MessageService.DisplayErrorToastAsync(exc);
            }
        }
        
        private static void ProcessToggleHidden()
        {
            // Started without awaiting, so ToggleShowIsHiddenAsync continues while this processing
            // runs.
            _ = new ProcessItemsToBeSetAsHiddenQuery().ExecuteAsync();
        }
        
    }
}
