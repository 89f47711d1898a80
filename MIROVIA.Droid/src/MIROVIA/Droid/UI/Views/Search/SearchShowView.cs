/*
 * Provides a full-screen search overlay that stays hidden until Open is called. Text typed in the
 * edit box starts a search on a SearchViewModel, and the results are shown in a RecyclerView whose
 * adapter adds one footer row after the datasource's items. The footer shows a tutorial text, a
 * progress ring, a load-more button or an error text, depending on the datasource state. Each
 * result row can add its show or movie, or open its detail page. The view keeps the events of only
 * one datasource subscribed at a time, through _previousSearchResults. It listens for ViewModel
 * result changes only between Open and Close, rebuilding the adapter when either results
 * collection is replaced.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using com.lorvavex.mirovia.Helpers;
using Plugin.CurrentActivity;
using Square.Picasso;
using MIROVIA.Common;
using MIROVIA.Core.Common;
using MIROVIA.Core.DataManagement;
using MIROVIA.Core.ViewModels.Search;
using MIROVIA.DataManagement;
using MIROVIA.Domain;
using MIROVIA.Domain.Enums;
using MIROVIA.Droid.UI.Infra;
using MIROVIA.Helpers;
using MIROVIA.Helpers.IOC;
using MIROVIA.Helpers.WeakSubscription;
using MIROVIA.i18n;
using Resource = MIROVIA.Droid.Resource;
using StringHelpers = MIROVIA.i18n.StringHelpers;
using Translations = MIROVIA.i18n.Translations;
using View = Android.Views.View;

namespace MIROVIA.Droid.UI.Views.Search
{
    public class SearchShowView : RelativeLayout, ISearchShowView
    {
        private TextView _editText;
        private RecyclerView _recyclerView;
        private TextView _emptyPlaceHolder;
        /// <summary>
        /// Adapter over one MediaItemSearchDatasource, or none. The row count is always the
        /// datasource count plus one footer row, so an adapter built with null data still shows the
        /// footer.
        /// </summary>
        internal class SearchResultRecyclerAdapter : RecyclerView.Adapter
        {
            private const int ViewTypeItem = 0;
            private const int ViewTypeHeader = 1;
            private const int ViewTypeFooter = 2;
            private const int ViewTypeAds = 3;
            /// <summary>
            /// May be null; GetItemViewType, ItemCount and OnBindViewHolder each check for that
            /// before indexing.
            /// </summary>
            private readonly MediaItemSearchDatasource? _data;
            public SearchResultRecyclerAdapter(MediaItemSearchDatasource data)
            {
                _data = data;
                if (data != null)
                {
                    // Any change to the collection rebinds the whole list, including the trailing
                    // footer.
                    data.CollectionChanged += (_, __) =>
                    {
                        NotifyDataSetChanged();
                    };
                }
            }

            /// <summary>
            /// Position Count is the footer, one past the last data item. With 10 results,
            /// positions 0 to 9 come from the data and position 10 is the footer. With no
            /// datasource, the only row (position 0) is the footer.
            /// </summary>
            public override int GetItemViewType(int position)
            {
                if (_data == null || position == _data.Count)
                {
                    return ViewTypeFooter;
                }
                else
                {
                    var item = _data?[position];
                    if (item?.IsHeader == true)
                    {
                        return ViewTypeHeader;
                    }
                    else if (item?.IsAd == true)
                    {
                        return ViewTypeAds;
                    }
                    else
                    {
                        return ViewTypeItem;
                    }
                }
            }

            /// <summary>
            /// Clearing Item disposes its property-change subscription, so a detached holder stops
            /// reacting to the item it showed.
            /// </summary>
            public override void OnViewDetachedFromWindow(Java.Lang.Object holder)
            {
                ((SearchResultViewHolder)holder).Item = null;
                base.OnViewDetachedFromWindow(holder);
            }

            /// <summary>
            /// Reattaches the data item at the holder's adapter position when it was cleared on
            /// detach and not rebound since. This applies only to regular result rows, and only
            /// when the position is still inside the datasource.
            /// </summary>
            public override void OnViewAttachedToWindow(Java.Lang.Object holder)
            {
                base.OnViewAttachedToWindow(holder);
                var viewHolder = (SearchResultViewHolder)holder;
                var position = viewHolder.AdapterPosition;
                if (viewHolder.Item == null && !viewHolder.IsHeader && !viewHolder.IsFooter && !viewHolder.IsAd
                    && _data != null && position >= 0 && position < _data.Count)
                {
                    viewHolder.Item = _data[position];
                }
            }

            /// <summary>
            /// Ad and footer holders are handled before the bounds check, because the footer sits
            /// at position Count and would otherwise be skipped. Any exception is recorded for
            /// analytics rather than thrown to the RecyclerView.
            /// </summary>
            public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
            {
                try
                {
                    if (_data == null)
                    {
                        return;
                    }

                    var searchResultViewHolder = (SearchResultViewHolder)holder;
                    if (searchResultViewHolder.IsAd)
                    {
                        searchResultViewHolder.UpdateAd();
                        return;
                    }

                    if (searchResultViewHolder.IsFooter)
                    {
                        searchResultViewHolder.UpdateFooterItem();
                        return;
                    }

                    if (position >= _data.Count)
                    {
                        return;
                    }

                    var item = _data?[position];
                    if (item.IsHeader)
                    {
                        searchResultViewHolder.ShowTitle.Text = item.HeaderLabel;
                    }
                    else
                    {
                        searchResultViewHolder.Fill(item);
                    }
                }
                catch (Exception ex)
                {
                    ErrorManagementService.RecordExceptionForAnalytic(ex, "SearchResultRecyclerAdapter", "OnBindViewHolder");
                }
            }

            /// <summary>
            /// Each view type gets its own layout, but every type is wrapped in
            /// SearchResultViewHolder, which the casts in the attach, detach and bind methods rely
            /// on. Only the footer receives the datasource. Any unknown type falls through to the
            /// header layout.
            /// </summary>
            public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
            {
                if (viewType == ViewTypeItem)
                {
                    var view = LayoutInflater.From(parent.Context)?.Inflate(Resource.Layout.list_item_search_result, parent, false);
                    return new SearchResultViewHolder(view, isHeader: false);
                }
                else if (viewType == ViewTypeAds)
                {
                    var view = LayoutInflater.From(parent.Context)?.Inflate(Resource.Layout.control_ad, parent, false);
                    return new SearchResultViewHolder(view, isHeader: false, isAd: true);
                }
                else if (viewType == ViewTypeFooter)
                {
                    var view = LayoutInflater.From(parent.Context)?.Inflate(Resource.Layout.list_item_search_result_footer, parent, false);
                    return new SearchResultViewHolder(view, isHeader: false, isFooter: true, data: _data);
                }
                else
                {
                    //isHeader
                    var view = LayoutInflater.From(parent.Context)?.Inflate(Resource.Layout.list_item_search_result_header, parent, false);
                    return new SearchResultViewHolder(view, isHeader: true);
                }
            }

            /// <summary>
            /// The local copy means the null check and the count are read from the same reference.
            /// </summary>
            public override int ItemCount
            {
                get
                {
                    var data = _data;
                    if (data == null)
                    {
                        return 1;
                    }
                    else
                    {
                        return data.Count + 1;
                    }
                }
            }

            /// <summary>
            /// Serves all four row kinds. The constructor flags decide which view properties get
            /// looked up, and the others stay null. Fill and AddButton apply only to result rows,
            /// UpdateFooterItem only to the footer, and UpdateAd only to ad rows.
            /// </summary>
            public class SearchResultViewHolder : RecyclerView.ViewHolder
            {
                /// <summary>
                /// Disposable weak property-changed subscription to the current Item, replaced each
                /// time Item is set.
                /// </summary>
                private NotifyPropertyChangedEventSubscription? _inpcSubscription;
                private SearchResultViewModel? _item;
                /// <summary>
                /// Set only for footer holders; UpdateFooterItem reads its loading, error and count
                /// state.
                /// </summary>
                private readonly MediaItemSearchDatasource? _data;
                public bool IsHeader { get; }
                public ImageView ShowImage { get; }
                public TextView ShowStatus { get; }
                public TextView ShowTitle { get; }
                public Button AddButton { get; set; }
                public bool IsFooter { get; }
                public TextView LoadMoreButton { get; set; }
                public View View { get; set; }
                public TextView FooterText { get; set; }
                public View ProgressRing { get; set; }
                public bool IsAd { get; private set; }
                public AdControl? AdControl { get; }
                public SearchResultViewModel? Item
                {
                    get => _item;
                    // The old subscription is disposed before the new item is stored, so at most
                    // one item's PropertyChanged is observed per holder.
                    set
                    {
                        _inpcSubscription?.Dispose();
                        _inpcSubscription = null;

                        _item = value;
                        if (value != null)
                        {
                            _inpcSubscription = WeakSubscriptionExtensionMethods.WeakSubscribe(value, WeakSubscribePropertyChanged);
                        }
                    }
                }

                /// <summary>
                /// Reacts only to ImageUrl changes of the current item, such as an image URL that
                /// arrives after Fill. It reloads the poster with the placeholder shown while
                /// loading, and records load errors for analytics.
                /// </summary>
                private void WeakSubscribePropertyChanged(object sender, PropertyChangedEventArgs e)
                {
                    var item = Item;
                    if (item == null)
                    {
                        return;
                    }
                    if (e.PropertyName.Equals("ImageUrl"))
                    {
                        try
                        {
                            if (!string.IsNullOrEmpty(item.ImageUrl))
                            {
                                Picasso.Get().Load(item?.ImageUrl)
                                    .Placeholder(ThemeHelper.BackgroundPlaceHolder)
                                    .Into(ShowImage);
                            }
                        }
                        catch (Exception ex)
                        {
                            ErrorManagementService.RecordExceptionForAnalytic(ex, "SearchResultViewHolder", "WeakSubscribePropertyChanged");
                        }
                    }
                }

                /// <summary>
                /// Header, footer and ad flags pick the setup branch, with ad checked first and
                /// footer before header. Finding views and wiring handlers happen once here, and
                /// Fill later only changes the content.
                /// </summary>
                public SearchResultViewHolder(View view, bool isHeader, bool isFooter = false, bool isAd = false, MediaItemSearchDatasource? data = null) : base(view)
                {
                    View = view;
                    IsAd = isAd;
                    IsHeader = isHeader;
                    IsFooter = isFooter;
                    if (IsAd)
                    {
                        // The inflated control_ad root is used directly as the AdControl; if it is
                        // not one, AdControl stays null and UpdateAd does nothing.
                        AdControl = view as AdControl;
                    }
                    else if (isFooter)
                    {
                        _data = data;
                        if (_data != null)
                        {
                            // Each finished load refreshes the footer, so the ring, load-more
                            // button and error text follow the datasource without a full rebind.
                            _data.DataLoaded += (_, __) =>
                            {
                                UpdateFooterItem();
                            };
                        }
                        ProgressRing = view.FindViewById<View>(Resource.Id.progressRoundView);
                        LoadMoreButton = view.FindViewById<TextView>(Resource.Id.LoadMoreBtn);
                        LoadMoreButton.Text = Translations.Global_LoadMoreButton_Text;
                        LoadMoreButton.Click += (_, __) =>
                        {
                            // The load task is not awaited here; the footer's state changes arrive
                            // through DataLoaded.
                            _data?.LoadMoreItemsInternalAsync();
                        };
                        FooterText = view.FindViewById<TextView>(Resource.Id.footerText);
                        // Sets the initial footer state right away, before any bind.
                        UpdateFooterItem();
                    }
                    else if (IsHeader)
                    {
                        ShowTitle = view.FindViewById<TextView>(Resource.Id.showTitle);
                    }
                    else
                    {
                        ShowTitle = view.FindViewById<TextView>(Resource.Id.show_title);
                        ShowStatus = view.FindViewById<TextView>(Resource.Id.show_status);
                        ShowImage = view.FindViewById<ImageView>(Resource.Id.show_image);
                        AddButton = view.FindViewById<Button>(Resource.Id.AddButton);
                        // Removing the handler before adding it keeps a single handler per button.
                        AddButton.Click -= new EventHandler(AddButton_Click);
                        AddButton.Click += new EventHandler(AddButton_Click);

                        // The whole row is made clickable so a tap anywhere opens the detail page
                        // through View_Click.
                        view.Clickable = true;
                        view.Click -= new EventHandler(View_Click);
                        view.Click += new EventHandler(View_Click);
                    }
                }

                /// <summary>
                /// The add button is hidden for local or already managed results. Setting Item here
                /// starts the ImageUrl subscription. The status line combines the year, a
                /// type-specific status and a rating, joined by " - ".
                /// </summary>
                internal void Fill(SearchResultViewModel item)
                {
                    AddButton.Visibility = (item.IsLocalResult || item.IsManaged) ? ViewStates.Gone : ViewStates.Visible;

                    Item = item;

                    ShowTitle.Text = item.Data?.Title;

                    // Shows use the view model's ShowInfoStatus, and every other media type uses
                    // the item's tagline.
                    var statusInfo = item?.Data?.MediaItemType == MIROVIA.Domain.Enums.MediaItemType.Show ? item.ShowInfoStatus : item?.Data?.Tagline;

                    string showStatus;
                    // With no year, the status falls back to the data's Status when statusInfo is
                    // empty. With a year, Data.Status is appended after " - " whenever statusInfo
                    // is empty. For example, YearInfo "2019" with statusInfo "Ended" gives "2019 -
                    // Ended".
                    if (string.IsNullOrEmpty(item!.YearInfo))
                    {
                        showStatus = statusInfo;

                        if (string.IsNullOrEmpty(statusInfo))
                        {
                            showStatus = item.Data.Status;
                        }
                    }
                    else
                    {
                        showStatus = item.YearInfo;
                        if (!string.IsNullOrEmpty(statusInfo))
                        {
                            showStatus = showStatus + " - " + statusInfo;
                        }
                        else
                        {
                            showStatus = showStatus + " - " + item.Data.Status;
                        }
                    }

                    // The rating part is added only for a positive rating, and the separator only
                    // when text already exists. Continuing the example with a rating of 8, the
                    // result becomes "2019 - Ended - " followed by RatingPercent, " : " and the
                    // lowercased description for 8. A fractional rating is truncated by the int
                    // cast before the description lookup.
                    if (item.Data.Rating != null && item.Data.Rating > 0)
                    {
                        if (!string.IsNullOrEmpty(showStatus))
                        {
                            showStatus += " - ";
                        }
                        showStatus += item.Data.RatingPercent + " : " + ((int)item.Data.Rating).GetDescriptionForRatingValue().ToLowerInvariant();
                    }

                    ShowStatus.Text = showStatus;

                    // Without an image URL, the placeholder itself is loaded with the same rounded
                    // corners as a real poster, so every result row has the same framing.
                    if (string.IsNullOrEmpty(item.ImageUrl))
                    {
                        Picasso.Get().Load(ThemeHelper.BackgroundPlaceHolder)
                            .Transform(new RoundedRectangleTransformation(4))
                            .Into(ShowImage);
                    }
                    else
                    {
                        Picasso.Get().Load(item.ImageUrl)
                            .Placeholder(ThemeHelper.BackgroundPlaceHolder)
                            .Transform(new RoundedRectangleTransformation(4))
                            .Into(ShowImage);
                    }
                }

                /// <summary>
                /// The tutorial text shows when there is no datasource, or when it is idle, has no
                /// error and holds no items. Otherwise the ring is visible only while loading. The
                /// load-more button shows when not loading and there are more items or an error, so
                /// it also serves as a retry. The footer text shows the error message only on an
                /// error. For example, not loading, HasMoreItems true and no error shows only the
                /// button.
                /// </summary>
                public void UpdateFooterItem()
                {
                    if (_data == null || (!_data.IsLoading && !_data.IsInError && _data.Count == 0))
                    {
                        FooterText.Visibility = ViewStates.Visible;
                        FooterText.Text = Translations.Search_Tutorial_Text;
                        LoadMoreButton.Visibility = ViewStates.Gone;
                        ProgressRing.Visibility = ViewStates.Gone;
                    }
                    else
                    {
                        ProgressRing.Visibility = _data.IsLoading ? ViewStates.Visible : ViewStates.Gone;
                        LoadMoreButton.Visibility = !_data.IsLoading && (_data.HasMoreItems || _data.IsInError)  ? ViewStates.Visible : ViewStates.Gone;
                        FooterText.Visibility = !_data.IsLoading && _data.IsInError ? ViewStates.Visible : ViewStates.Gone;
                        FooterText.Text = _data.ErrorMessage;
                    }
                }

                /// <summary>
                /// Hides the add button before the request and shows it again only if adding fails,
                /// so a successful add leaves it hidden.
                /// </summary>
                private async void AddButton_Click(object? sender, EventArgs e)
                {
                    var item = Item;
                    if (item?.Data == null)
                    {
                        return;
                    }
                    AddButton.Visibility = ViewStates.Gone;
                    var success = await AddMediaItemAsync(item);
                    if (!success)
                    {
                        AddButton.Visibility = ViewStates.Visible;
                    }
                }

                /// <summary>
                /// Shows and movies go to their own management services. Any other media type keeps
                /// the initial false result, so its add button reappears. A missing year is passed
                /// to the movie service as null.
                /// </summary>
                private static async Task<bool> AddMediaItemAsync(SearchResultViewModel item)
                {
                    Task<bool> managingTask = Task.FromResult(false);
                    switch (item.Data.MediaItemType)
                    {
                        case MIROVIA.Domain.Enums.MediaItemType.Show:
                            managingTask = ShowManagementService.TryToManageShowAsync(item.Data, true);
                            break;
                        case MIROVIA.Domain.Enums.MediaItemType.Movie:
                            managingTask = MovieManagementService.TryToAddAsync(item.Data.Id, item.Data.Title, item.Data.Year?.ToString());
                            break;
                    }

                    return await managingTask;
                }

                private void View_Click(object? sender, EventArgs e)
                {
                    ItemClicked();
                }

                /// <summary>
                /// Shows open their show page with the info view. Every other media type, not only
                /// movies, opens the movie page.
                /// </summary>
                private void ItemClicked()
                {
                    var item = Item?.Data;
                    if (item == null)
                    {
                        return;
                    }

                    if (item.MediaItemType == MIROVIA.Domain.Enums.MediaItemType.Show)
                    {
                        // Shows open on their information and movies as no recommendation. Empty
                        // strings are passed for the values that search results do not have.
                        ServiceLocatorMirovia.NavigationService.NavigateToShowPage(item.Id, item.Title, "", displayShowInfo: true, isRecommendations: false, posterUrl: "", item.Overview, year: item.Year);
                    }
                    else
                    {
                        ServiceLocatorMirovia.NavigationService.NavigateToMoviePage(item.Id, item.Title, item.Overview, item.Year, item.Tagline, "", isRecommendation: false);
                    }
                }

                /// <summary>
                /// Called on every bind of an ad row, so each time an ad row is bound its ad is
                /// reloaded.
                /// </summary>
                internal void UpdateAd()
                {
                    AdControl?.Reload();
                }
            }
        }

        /// <summary>
        /// The datasource whose DataLoading and DataLoaded events are currently subscribed, kept so
        /// SetRecyclerAdapter can unsubscribe it when the results change.
        /// </summary>
        private MediaItemSearchDatasource? _previousSearchResults;
        /// <summary>
        /// These two menu items form a toggle for the keyboard setting, and only one of them is
        /// visible at a time.
        /// </summary>
        private IMenuItem _enableKeyboardMenuItem;
        private IMenuItem _disableKeyboardMenuItem;

        /// <summary>
        /// Raised by Close before the view is hidden.
        /// </summary>
        public event EventHandler Closed;
        private void RaiseClosed()
        {
            Closed?.Invoke(this, EventArgs.Empty);
        }
        /// <summary>
        /// Open and Close drive this by switching Visibility.
        /// </summary>
        public bool IsOpen => Visibility == ViewStates.Visible;

        public SearchViewModel? ViewModel { get; set; }
        public Int32 SelectedViewPagePageIndex { get; set; }

        public SearchShowView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            Initialize();
        }

        public SearchShowView(Context context, IAttributeSet attrs, int defStyle)
            : base(context, attrs, defStyle)
        {
            Initialize();
        }

        /// <summary>
        /// The view starts Gone and creates its own SearchViewModel. The recycler view is set up
        /// after the layout is inflated, since it needs the placeholder and list views found there.
        /// The toolbar menu is inflated with the current activity's MenuInflater. Each keyboard
        /// item is made visible from the stored setting, so only one of the pair shows.
        /// </summary>
        private void Initialize()
        {
            this.Visibility = ViewStates.Gone;
            ViewModel = new SearchViewModel();

            View.Inflate(Context, Resource.Layout.merge_show_search, this);

            _emptyPlaceHolder = FindViewById<TextView>(Resource.Id.placeholderno_result);
            _emptyPlaceHolder.Text = Translations.Search_EmptyPlaceholder_Text;

            _editText = FindViewById<TextView>(Resource.Id.editText2);
            _editText.Typeface = RegularTypeFacedTextView.TypefaceRegular.Value;
            _editText.Hint = Translations.Search_PlaceHolder_Content;
            // Removing the handler before adding it keeps a single TextChanged handler.
            _editText.TextChanged -= new EventHandler<Android.Text.TextChangedEventArgs>(_editText_TextChanged);
            _editText.TextChanged += new EventHandler<Android.Text.TextChangedEventArgs>(_editText_TextChanged);

            InitRecyclerView(this);

            var toolBar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.my_toolbar);
            CrossCurrentActivity.Current.Activity.MenuInflater.Inflate(Resource.Menu.search_menu, toolBar.Menu);
            _disableKeyboardMenuItem = toolBar.Menu!.FindItem(Resource.Id.DisableKeyboard);
            _disableKeyboardMenuItem.SetTitle(Translations.SearchView_DoNotOpenKeyboardOnSearch);
            _disableKeyboardMenuItem.SetVisible(LocalSettingsService.Instance.UI_Search_OpenKeyboardOnSearch);
            _disableKeyboardMenuItem.SetOnMenuItemClickListener(new SearchViewMenuitemClickListener(this));

            _enableKeyboardMenuItem = toolBar.Menu!.FindItem(Resource.Id.EnableKeyboard);
            _enableKeyboardMenuItem.SetTitle(Translations.SearchView_OpenKeyboardOnSearch);
            _enableKeyboardMenuItem.SetVisible(!LocalSettingsService.Instance.UI_Search_OpenKeyboardOnSearch);
            _enableKeyboardMenuItem.SetOnMenuItemClickListener(new SearchViewMenuitemClickListener(this));

            // Started without awaiting, so Initialize returns before the long-click change is
            // applied.
            DisableLongCLickAsync();
        }

        /// <summary>
        /// After 300 ms, finds the parent of the toolbarbackview view and makes every direct child
        /// of it not long-clickable. If that view is missing or its parent is not a ViewGroup,
        /// nothing changes.
        /// </summary>
        private async Task DisableLongCLickAsync()
        {
            await Task.Delay(300);
            var overflowMenuButton = this.FindViewById(Resource.Id.toolbarbackview)?.Parent;
            if (overflowMenuButton is ViewGroup v)
            {
                for (int i = 0; i < v.ChildCount; i++)
                {
                    var view = v.GetChildAt(i);
                    if (view != null)
                    {
                        view.LongClickable = false;
                    }
                }
            }
        }

        private class SearchViewMenuitemClickListener : Java.Lang.Object, IMenuItemOnMenuItemClickListener
        {
            private readonly SearchShowView _searchShowView;

            public SearchViewMenuitemClickListener(SearchShowView searchShowView)
            {
                this._searchShowView = searchShowView;
            }

            /// <summary>
            /// Each keyboard item stores the new setting and swaps which item is visible. Enabling
            /// also opens the keyboard at once. Returning true marks the click as handled, and
            /// false passes unknown items on.
            /// </summary>
            public bool OnMenuItemClick(IMenuItem item)
            {
                switch (item.ItemId)
                {
                    case Resource.Id.DisableKeyboard:
                        LocalSettingsService.Instance.UI_Search_OpenKeyboardOnSearch = false;
                        _searchShowView._enableKeyboardMenuItem.SetVisible(true);
                        _searchShowView._disableKeyboardMenuItem.SetVisible(false);
                        return true;
                    case Resource.Id.EnableKeyboard:
                        LocalSettingsService.Instance.UI_Search_OpenKeyboardOnSearch = true;
                        _searchShowView._enableKeyboardMenuItem.SetVisible(false);
                        _searchShowView._disableKeyboardMenuItem.SetVisible(true);
                        _searchShowView.OpenKeyboard();
                        return true;
                    default:
                        return false;
                }
            }
        }

        #region Init Recycler view
        /// <summary>
        /// Sets a vertical linear layout and builds the first adapter from the view model's current
        /// results.
        /// </summary>
        private void InitRecyclerView(View toReturn)
        {
            _recyclerView = toReturn.FindViewById<RecyclerView>(Resource.Id.recycler_view_search);
            _recyclerView.SetLayoutManager(new LinearLayoutManager(Context));
            SetRecyclerAdapter();
        }

        /// <summary>
        /// Picks the movie results when the target type is Movie, and the show results otherwise,
        /// or null when there is no view model. The old datasource's events are removed before the
        /// new one's are added, so only one datasource updates the placeholder. A new adapter is
        /// created on every call.
        /// </summary>
        private void SetRecyclerAdapter()
        {
            try
            {
                var data = ViewModel?.TargetMediaType == MediaItemType.Movie ? ViewModel.MovieSearchResults : ViewModel?.ShowSearchResults;
                if (_previousSearchResults != null)
                {
                    _previousSearchResults.DataLoaded -= SearchResults_DataLoaded;
                    _previousSearchResults.DataLoading -= SearchResults_DataLoading;
                }
                _previousSearchResults = data;
                if (data != null)
                {
                    data.DataLoading += new EventHandler(SearchResults_DataLoading);
                    data.DataLoaded += SearchResults_DataLoaded;
                }
                
                // The ?? binds before the conditional, so the placeholder shows only when the
                // datasource exists and reports a no-result search.
                _emptyPlaceHolder.Visibility = data?.IsNoResultSearch ?? false ? ViewStates.Visible : ViewStates.Gone;
                _recyclerView.SetAdapter(new SearchResultRecyclerAdapter(data));
            }
            catch (Exception ex)
            {
                ErrorManagementService.RecordExceptionForAnalytic(ex, "SearchShowView", "SetRecyclerAdapter");
            }
        }

        /// <summary>
        /// Hides the no-result placeholder as soon as a load begins.
        /// </summary>
        private void SearchResults_DataLoading(object? sender, EventArgs e)
        {
            if (((MediaItemSearchDatasource)sender)?.IsLoading ?? false)
            {
                _emptyPlaceHolder.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// On an error the placeholder stays hidden, since the footer shows the error text. On a
        /// no-result search the placeholder is shown. Other results leave it as it is.
        /// </summary>
        private void SearchResults_DataLoaded(object? sender, EventArgs e)
        {
            var data = (MediaItemSearchDatasource)sender;
            if (data.IsInError || data.IsNoResultSearch)
            {
                _emptyPlaceHolder.Visibility = data.IsInError ? ViewStates.Gone : ViewStates.Visible;
            }
        }

        /// <summary>
        /// Only a replaced results collection needs a new adapter; changes inside a collection
        /// reach the adapter through CollectionChanged.
        /// </summary>
        private void _viewModel_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ShowSearchResults" || e.PropertyName == "MovieSearchResults")
            {
                SetRecyclerAdapter();
            }
        }
        #endregion
        #region "Search.xml Events Subscribe"
        /// <summary>
        /// Clearing the text resets the search and rebuilds the adapter from the reset results. Any
        /// other text starts a search without awaiting it. The placeholder is hidden in both cases
        /// until DataLoaded decides again. Exceptions are recorded for analytics.
        /// </summary>
        private void _editText_TextChanged(object? sender, Android.Text.TextChangedEventArgs e)
        {
            try
            {
                var searchText = _editText.Text;
                if (string.IsNullOrEmpty(searchText))
                {
                    _emptyPlaceHolder.Visibility = ViewStates.Gone;
                    ViewModel.ResetSearch();
                    SetRecyclerAdapter();
                }
                else
                {
                    _emptyPlaceHolder.Visibility = ViewStates.Gone;
                    ViewModel.LaunchSearchForAsync(searchText, false);
                }
            }
            catch (Exception ex)
            {
                ErrorManagementService.RecordExceptionForAnalytic(ex, "SearchShowView", "_editText_TextChanged");
            }
        }
        #endregion
        #region Open/Close

        /// <summary>
        /// Analytics failures are only written out and do not stop the view from opening. Removing
        /// the handler before adding it keeps one subscription if Open is called twice. The target
        /// type is switched before the adapter is rebuilt, so the adapter picks that type's
        /// results.
        /// </summary>
        public void Open(MediaItemType mediaItemType)
        {
            try
            {
                ServiceLocatorMirovia.AnalyticsService.SendView("SearchView");
            }
            catch (Exception ex)
            {
                ex.WriteLineIfDebuggerAttached();
            }

            ViewModel.PropertyChanged -= _viewModel_PropertyChanged;
            ViewModel.PropertyChanged += _viewModel_PropertyChanged;
            ViewModel.SwitchSearchTargetType(mediaItemType);
            SetRecyclerAdapter();
            Visibility = ViewStates.Visible;

            if(LocalSettingsService.Instance.UI_Search_OpenKeyboardOnSearch)
            {
                OpenKeyboard();
            }
        }

        /// <summary>
        /// The soft keyboard is requested only when the edit box actually takes focus.
        /// </summary>
        private void OpenKeyboard()
        {
            if (_editText.RequestFocus())
            {
                InputMethodManager imm = (InputMethodManager)CrossCurrentActivity.Current.Activity.GetSystemService(Context.InputMethodService);
                imm.ShowSoftInput(_editText, ShowFlags.Implicit);
            }
        }

        /// <summary>
        /// Listeners of Closed are notified while the view is still visible. Removing the
        /// view-model handler stops adapter rebuilds while hidden, and Open subscribes it again.
        /// </summary>
        public void Close()
        {
            RaiseClosed();
            ViewModel.PropertyChanged -= _viewModel_PropertyChanged;
            Visibility = ViewStates.Gone;
        }
        #endregion

        /// <summary>
        /// Returning true consumes every touch that reaches this view, so touches on the overlay's
        /// background are not passed to views below it.
        /// </summary>
        public override bool OnTouchEvent(MotionEvent e)
        {
            return true;
        }
    }
}
