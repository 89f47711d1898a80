/*
 * Builds the home page's suggestion sections and keeps the user's own show list in step when a
 * show changes. LoadPopularAndTrendingShowsAsync runs under an async lock and cancels any earlier
 * run's token. It then assembles one list of groups: recommendations, two release-month groups, a
 * top-by-genre placeholder, trending, popular and one group per genre, with ad groups placed
 * between them unless ad removal was bought. Most groups get a LoadFunction that captures the
 * run's token, cache flag and local home info. Removing a suggestion hides it through
 * RecommendationManagementService, drops it from the first group and triggers a reload once the
 * group gets small. Watched and managed show events reorder Shows under the my-shows lock, then
 * reload sections at once or flag a reload for when the user returns.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MIROVIA.AsyncHelpers;
using MIROVIA.Common;
using MIROVIA.Core.Common;
using MIROVIA.Core.DataManagement;
using MIROVIA.Core.Infra;
using MIROVIA.DataAccess;
using MIROVIA.DataAccess.Infra;
using MIROVIA.Domain;
using MIROVIA.Helpers;
using MIROVIA.Helpers.IOC;
using MIROVIA.MVVM.NavigationFramework;
using MIROVIA.DataManagement;
using static MIROVIA.DataManagement.ShowManagementService;
using static MIROVIA.Core.Common.LocalSettingsService;
using MIROVIA.Enumerables;
using MIROVIA.DataAccess.InfoOnHomeLocal;
using MIROVIA.DataAccess.Recommandations;
using MIROVIA.DataAccess.Trending;
using MIROVIA.i18n;

namespace MIROVIA.Core.ViewModels.Home
{
    public partial class HomeViewModel : BaseViewModel
    {
        #region constructor & Init

        /// <summary>
        /// Only wires the message service and the default panel title; loading starts later, on
        /// navigation.
        /// </summary>
        public HomeViewModel()
        {
            _messageService = ServiceLocatorMirovia.MessageService;
            MyShowPanelTitle = Translations.Home_Code_MyShowPanelHeader_Default;
        }

        /// <summary>
        /// Invoked when this page is about to be displayed in a Frame.
        /// </summary>
        protected override Task OnNavigatedToCoreAsync(PageNavigationMode navMode, IDictionary<string, string> context)
        {
            // InitAsync is not awaited, so the base navigation call below runs at once while
            // initialisation continues.
            InitAsync().FireAndForgetSafeAsync();

            return base.OnNavigatedToCoreAsync(navMode, context);
        }

        #endregion

        #region Properties

        public bool IsMyShowsAskedToLoadOnce { get; set; }

        public string MyShowPanelTitle
        {
            get
            {
                return _myShowPanelTitle;
            }
            set
            {
                SetProperty(ref _myShowPanelTitle, value);
            }
        }

        /// <summary>
        /// @Home shows
        /// </summary>
        public ObservableCollection<ObservableKeyedList<HomeShowGroup, ShowInListViewModel>> Shows
        {
            get { return _shows; }
            set
            {
                SetProperty(ref _shows, value);
            }
        }

        /// <summary>
        /// Raises a change for Shows without replacing the collection, so bindings re-read a list
        /// that was edited in place.
        /// </summary>
        public void SimulateShowsChange()
        {
            RaisePropertyChanged(nameof(Shows));
        }

        /// <summary>
        /// With ignoreCache true the method skips the already-loaded check and sets
        /// DisableReadFromCache on every query it creates, including those inside the lazy
        /// LoadFunctions.
        /// </summary>
        public async Task LoadPopularAndTrendingShowsAsync(bool ignoreCache = false)
        {

            // Checked before the lock, so when the section is hidden no loading flags change and
            // no query runs.
            if (!LocalSettingsService.Instance.IsPopularShowsDisplayed)
            {
                return;
            }

            // Runs are serialised; a caller that waited here re-checks IsPopularShowsLoaded after
            // the earlier run has finished.
            using (await _loadPopularAndTrendingShowsAsyncLock.LockAsync())
            {
                if (!ignoreCache && IsPopularShowsLoaded)
                {
                    return;
                }

                this.IsLoadingSuggestionsInError = false;
                this.IsLoadingSuggestions = true;

                // Cancelling the old source stops queries still pending through LoadFunctions of
                // the previous list, since they captured its token.
                if (_cancellationTokenSource != null)
                {
                    _cancellationTokenSource.Cancel(); //Fastly avoid to loading homeview
                }
                _cancellationTokenSource = new CancellationTokenSource();
                var token = _cancellationTokenSource.Token;

                try
                {

                    // Read once so every ad placement in this run uses the same answer.
                    var isAdsRemovedBuyed = ServiceLocatorMirovia.InAppPurchaseManager.ShouldRemoveAds;


                    var wholeList = new ObservableCollection<ObservableKeyedList<ShowSuggestionGroup, ShowSuggestion>>();

                    // Shows on the user's home list; used to split recommendations and handed to
                    // each group as InfoOnHomes.
                    var infoOnHome = await new GetLocalInfoOnHomeQuery().ExecuteLocalAsync();
                    var secondCall = false;

                    //Recommendations based on removeanime option
                    try
                    {
                        var recomDisplayed = 0;
                        // The first pass asks the API for one less than
                        // HowMuchToAskToTheApiTopNumber; the second pass asks for the full number.
                        var norecommandationNumber = HowMuchToAskToTheApiTopNumber - 1;
                        List<ShowInfo> recommandation = null;
                        // The loop runs at most twice: the second pass sets secondCall, and the
                        // break at the end of the body stops it.
                        while (recomDisplayed < 8)
                        {
                            if (norecommandationNumber == HowMuchToAskToTheApiTopNumber)
                            {
                                secondCall = true;
                            }
                            var results = new GetShowRecommendationsQuery(true, norecommandationNumber);
                            results.DisableReadFromCache = ignoreCache;
                            var r = await results.ExecuteAsync(token);

                            // The API results may contain duplicates, so they are collapsed with
                            // the show comparer before being split.
                            r = r.Distinct(ShowInfoEqualityComparer.Instance).ToList();
                            // Shows already on the home list are not displayed; they are gathered
                            // to be excluded from later recommendations.
                            recommandation = r.Where(rs => infoOnHome.Any(i => i.Id == rs.Id)).ToList();  //Shows in my ShowList

                            // Lazily evaluated query; it is only materialised by the Take below.
                            var showsNotInMyShowList = r.Where(rs => infoOnHome.All(i => i.Id != rs.Id));
                            if (LocalSettingsService.Instance.RemoveAnimeFromRecommendations)
                            {
                                // The genre test is a case-insensitive substring match, so a genre
                                // text holding "Anime" matches; such shows join the exclusion list
                                // and are dropped from those displayed.
                                recommandation.AddRange(r.Where(s => s.Genres.IndexOf("anime", StringComparison.InvariantCultureIgnoreCase) >= 0));
                                showsNotInMyShowList = showsNotInMyShowList.Where(s => s.Genres.IndexOf("anime", StringComparison.InvariantCultureIgnoreCase) < 0);
                            }

                            var notInMyShowList = showsNotInMyShowList.Take(HowMuchRecommendationToDisplay).ToList();
                            // An anime show that is also on the home list was added twice above,
                            // so the list is deduplicated again.
                            recommandation = recommandation.Distinct(ShowInfoEqualityComparer.Instance).ToList();
                            // A group is built when the pass yields a full set of displayable
                            // shows, or on the second pass whatever the count, even zero.
                            if (notInMyShowList.Count >= HowMuchRecommendationToDisplay || secondCall)
                            {
                                recomDisplayed = notInMyShowList.Count;
                                var rec = new ObservableKeyedList<ShowSuggestionGroup, ShowSuggestion>(
                                      new ShowSuggestionGroup(Translations.Home_Code_Popular_Recommandations, this, false, false, false), notInMyShowList.Select(s => new ShowSuggestion(s, this, preloadPosterImages: true, autoLoadWideImage: false) { IsARecommendation = true }));
                                // The show-more item is added after recomDisplayed is set, so it
                                // never counts toward the eight.
                                rec.Add(new ShowSuggestion(isShowMoreButton: true)); //Placeholder for remainings
                                wholeList.Add(rec);

                                // rec always holds at least the show-more item, so the ad follows
                                // the recommendation group whenever ads are not removed.
                                if ((rec.Any() || secondCall) && !isAdsRemovedBuyed)
                                {
                                    wholeList.Add(new ObservableKeyedList<ShowSuggestionGroup, ShowSuggestion>(new ShowSuggestionGroup(string.Empty, this, isAd: true, false, false)));
                                }
                            }



                            //Only call one time more the recommendation API
                            norecommandationNumber = HowMuchToAskToTheApiTopNumber;
                            if (secondCall) { break; }


                        }

                        // Exclusion is not awaited; it uses the list from the last pass only.
                        ExcludeFromRecommendationsAsync(recommandation).FireAndForgetSafeAsync();

                    }
                    catch (Exception ex)
                    {
                        // A failing or cancelled recommendation call is only logged, so the
                        // remaining sections are still built.
                        ex.WriteLineIfDebuggerAttached();
                    }


                    // A newer run cancelled this one; returning leaves the previous PopularShows
                    // in place, and the finally block still clears IsLoadingSuggestions.
                    if (token.IsCancellationRequested)
                    {
                        return;
                    }

                    // The title uses the current culture's full month name, uppercased; offset 0
                    // asks for this month. RelatedList links the group to its own list so the
                    // group can fill it.
                    var monthThisMonthNavGroup = new ShowSuggestionGroup(String.Format(Translations.Home_Code_Popular_ReleasedThisMonthFormat, DateTime.Now.ToString("MMMM").ToUpper()),
                       this, false, true, false) { LoadFunction = () =>
                       {
                           var results = new GetShowsReleasedThisMonthQuery(true, 0);
                           results.DisableReadFromCache = ignoreCache;
                           return results.ExecuteAsync(token);
                       }, InfoOnHomes = infoOnHome }; //Released this month
                    var thisMonth = new ObservableKeyedList<ShowSuggestionGroup, ShowSuggestion>(monthThisMonthNavGroup);
                    monthThisMonthNavGroup.RelatedList = thisMonth;
                    wholeList.Add(thisMonth);

                    // Offset 1 asks for next month; AddMonths clamps the day, so a January 31 run
                    // titles the group with February.
                    var monthNextMonthNavGroup = new ShowSuggestionGroup(String.Format(Translations.Home_Code_Popular_ReleasedThisMonthFormat, DateTime.Now.AddMonths(1).ToString("MMMM").ToUpper()),
                       this, false, true, false) { LoadFunction = () =>
                       {
                           var results = new GetShowsReleasedThisMonthQuery(true, 1);
                           results.DisableReadFromCache = ignoreCache;
                           return results.ExecuteAsync(token);
                       }, InfoOnHomes = infoOnHome };
                    var nextMonth = new ObservableKeyedList<ShowSuggestionGroup, ShowSuggestion>(monthNextMonthNavGroup);
                    monthNextMonthNavGroup.RelatedList = nextMonth;
                    wholeList.Add(nextMonth);

                    // This group has no LoadFunction; it is only marked as the top-by-genre
                    // placeholder.
                    var topGenreNavGroup = new ShowSuggestionGroup(Translations.Home_Popular_TopByGenreSectionHeader,
                       this, false, true, false) { InfoOnHomes = infoOnHome, IsTopByGenrePlaceholder = true };
                    var topGenre = new ObservableKeyedList<ShowSuggestionGroup, ShowSuggestion>(topGenreNavGroup);
                    topGenreNavGroup.RelatedList = topGenre;
                    wholeList.Add(topGenre);


                    if (!isAdsRemovedBuyed)
                    {
                        wholeList.Add(new ObservableKeyedList<ShowSuggestionGroup, ShowSuggestion>(new ShowSuggestionGroup(string.Empty, this, isAd: true, false, false)));
                    }

                    var trendingNavGroup = new ShowSuggestionGroup(Translations.Home_Code_Popular_Trending,
                       this, false, true, false) { LoadFunction = async () =>
                       {
                           // Trending page 1 with an empty filter string; only the Results part of
                           // the response is returned to the group.
                           var results = new GetTrendingShowsQuery(true, "", 1)
                           {
                               DisableReadFromCache = ignoreCache
                           };
                           var a = await results.ExecuteAsync(token);
                           return a.Results;
                       }, InfoOnHomes = infoOnHome };
                    var trending = new ObservableKeyedList<ShowSuggestionGroup, ShowSuggestion>(trendingNavGroup);
                    trendingNavGroup.RelatedList = trending;
                    wholeList.Add(trending);

                    var popularNavGroup = new ShowSuggestionGroup(Translations.Home_Code_Popular_Popular,
                       this, false, true, false) { LoadFunction = async () =>
                       {

                           // Popular shows for GetPopularShowsQuery.TodayDefaultYear, page 1, with
                           // empty filter strings.
                           var results = new GetPopularShowsQuery(true, GetPopularShowsQuery.TodayDefaultYear, "", "", page: 1)
                           {
                               DisableReadFromCache = ignoreCache
                           };
                           var a = await results.ExecuteAsync(token);
                           return a.Results;
                       }, InfoOnHomes = infoOnHome };
                    var popular = new ObservableKeyedList<ShowSuggestionGroup, ShowSuggestion>(popularNavGroup);
                    popularNavGroup.RelatedList = popular;
                    wholeList.Add(popular);


                    if (!isAdsRemovedBuyed)
                    {
                        wholeList.Add(new ObservableKeyedList<ShowSuggestionGroup, ShowSuggestion>(new ShowSuggestionGroup(string.Empty, this, isAd: true, false, false)));
                    }

                    #region Genre shows
                    // The list order is the display order. With ads on, an ad follows each even
                    // index: comedy, crime, family, fantasy, science-fiction and anime, so six ads
                    // in all.
                    var genres = new List<string>()
                    {
                        "comedy", "drama", "crime", "horror", "family", "mystery", "fantasy", "action", "science-fiction", "animation", "anime"
                    };

                    if (token.IsCancellationRequested)
                    {
                        return;
                    }

                    for (var i = 0; i < genres.Count; i++)
                    {
                        var genre = genres[i];
                        // This constructor takes the token, genre and home info directly instead
                        // of a LoadFunction.
                        var topGroup = new ShowSuggestionGroup(genre.ToUpper(), token, genre, infoOnHome, this);
                        var topGroupVm = new ObservableKeyedList<ShowSuggestionGroup, ShowSuggestion>(topGroup);
                        topGroup.RelatedList = topGroupVm;
                        wholeList.Add(topGroupVm);
                        if (!isAdsRemovedBuyed && i % 2 == 0)
                        {
                            wholeList.Add(new ObservableKeyedList<ShowSuggestionGroup, ShowSuggestion>(new ShowSuggestionGroup(string.Empty, this, isAd: true, false, false)));
                        }
                    }
                    #endregion


                    // Assigned once the whole list is built, so the page receives every section in
                    // a single change.
                    PopularShows = wholeList;
                }
                catch (Exception ex)
                {
                    // The error state is set only when nothing was loaded before, so an existing
                    // list stays visible after a failed refresh.
                    if (!IsPopularShowsLoaded)
                    {
                        IsLoadingSuggestionsInError = true;
                    }
                    ErrorManagementService.RecordExceptionForAnalytic(ex, nameof(HomeViewModel), nameof(LoadPopularAndTrendingShowsAsync));
                }
                finally
                {
                    // Also runs on the early returns after cancellation.
                    IsLoadingSuggestions = false;
                }
            }
        }


        /// <summary>
        /// Sometimes it has not enough elements returned, because why not. So i wanted to run this method at end and that the result is not taken in consideration by the webserver,so i can, if asked, again ask those elements at the end of the list..
        /// </summary>
        /// <returns></returns>
        private Task ExcludeFromRecommendationsAsync(List<ShowInfo> inCollection)
        {
            // Only the show ids are passed to the service.
            return RecommendationManagementService.ExcludeFromRecommendationsAsync(inCollection.Select(s => s.Id).ToList());
        }

        /// <summary>
        /// Removes a hidden show from the recommendation group when the mediator reports it.
        /// </summary>
        private void Mediator_ShowHidedFromRecommendations(object sender, string showId)
        {
            if (PopularShows == null || !PopularShows.Any())
            {
                return;
            }

            var recommandationGroup = PopularShows[0];

            // The first group is the recommendations only if that step succeeded and produced a
            // group, so it is identified by its translated title.
            if (recommandationGroup.Key.Key != Translations.Home_Code_Popular_Recommandations)
            {
                return;
            }

            lock (PopularShows)
            {
                var target = recommandationGroup.FirstOrDefault(s => s.Id == showId);

                if (target != null)
                {
                    recommandationGroup.Remove(target);
                }
            }

        }
        /// <summary>
        /// Finds the item by Id in the first group, hides it through the service, then removes it
        /// locally even if hiding failed, and may reload the page.
        /// </summary>
        public async Task SuggestionsRemovedAsync(ShowSuggestion item)
        {
            if (PopularShows == null || !PopularShows.Any())
            {
                return;
            }

            var recommandationGroup = PopularShows[0];
            var target = recommandationGroup.FirstOrDefault(r => r.Id == item.Id);

            if (target == null)
            {
                //Should not hapen
                return;
            }

            ServiceLocatorMirovia.AnalyticsService.SendAction("action", nameof(SuggestionsRemovedAsync));
            try
            {
                // The toast shows only after HideAsync completes; on failure the error is recorded
                // and shown as an error toast instead.
                await RecommendationManagementService.HideAsync(item.ShowInfo, true);

                ServiceLocatorMirovia.MessageService.DisplayToastAsync(Translations.Global_ItsDone, isLonger: false).FireAndForgetSafeAsync(null);
            }
            catch (Exception ex)
            {
                ErrorManagementService.RecordExceptionForAnalytic(ex, nameof(HomeViewModel), nameof(SuggestionsRemovedAsync));
                _messageService.DisplayErrorToastAsync(ex, Translations.ShowDetails_Code_ShowInfo_ErrorWhenHidingRecommendation).FireAndForgetSafeAsync();
            }

            try
            {
                lock (recommandationGroup)
                {
                    recommandationGroup.Remove(target);
                }
            }
            catch
            {
                //Sometimes there is an exception, i dont know why...
            }

            // The count includes the show-more item; for example 8 shows plus it make 9, one
            // removal leaves 8 and forces a reload that bypasses the loaded check and the cache.
            if (recommandationGroup.Count <= 8)
            {
                LoadPopularAndTrendingShowsAsync(true).FireAndForgetSafeAsync();
            }
        }

        /// <summary>
        /// @calendar updates
        /// </summary>
        private readonly AsyncLock _loadCalendarEpisodesAsyncLock = new AsyncLock();
        /// <summary>
        /// Starts at construction time.
        /// </summary>
        private DateTime _lastLoadCalendarEpisodesDate = DateTime.Now;

        #endregion

        #region commands

            readonly AsyncLock _loadPopularAndTrendingShowsAsyncLock = new AsyncLock();
        readonly List<string> _removedShowInAdvance = new List<string>();
        string _welcomeHeaderText = string.Empty;

        public void ResetWelcomeHeaderText()
        {
            WelcomeHeaderText = string.Empty;
        }

        public UserInfo UserInfo
        {
            get
            {
                return this._userInfo;
            }

            set
            {
                SetProperty(ref this._userInfo, value);
            }
        }

        public string WelcomeHeaderText
        {
            get { return _welcomeHeaderText; }
            private set
            {
                SetProperty(ref this._welcomeHeaderText, value);
            }
        }

        public bool IsMyShowEmpty
        {
            get
            {
                return _isMyShowEmpty;
            }
            set
            {
                SetProperty(ref _isMyShowEmpty, value);
            }
        }


        public bool IsLoadingMyShows
        {
            get
            {
                return _isLoadingMyShows;
            }
            private set
            {
                SetProperty(ref _isLoadingMyShows, value);
            }
        }

        /// <summary>
        /// True only when some group in Shows holds at least one show; a list of empty groups
        /// counts as not loaded.
        /// </summary>
        public bool IsMyShowsLoaded
        {
            get
            {
                if (Shows != null)
                {
                    return Shows.SelectMany(g => g).Any();
                }

                return false;
            }
        }

        public bool ReloadShowWhenUserComeBack
        {
            get
            {
                return _reloadShowWhenUserComeBack;
            }
            set
            {
                _reloadShowWhenUserComeBack = value;
                if (value)
                {
                    _reloadShowWhenUserComeBack = true;
                }
            }
        }

        readonly AsyncLock _loadFriendHistoryAsyncLock = new AsyncLock();
        readonly AsyncLock _RemoveFromHistoryAsyncLock = new AsyncLock();
        readonly AsyncLock _loadMyShowsAsyncLock = new AsyncLock();
        readonly AsyncLock _loadUserHistoryAsyncLock = new AsyncLock();
        readonly AsyncLock _loadUserListsAsyncLock = new AsyncLock();
        readonly AsyncLock _loadUserStatsAsyncLock = new AsyncLock();

        /// <summary>
        /// Only a successful result carrying home info adds the show to the user's list.
        /// </summary>
        void ManagedShowUpdater_ShowManaged(object sender, TryToManageShowResult result)
        {
            if (result != null && result.Success && result.TargetShowInfoOnHome != null)
            {
                AddShowToMineAsync(result.TargetShowInfoOnHome).FireAndForgetSafeAsync();
            }
        }

        /// <summary>
        /// Both watched-info events route to the same per-show update by id.
        /// </summary>
        void WatchedListUpdater_ShowWatchedInfoChanged(object sender, ShowWatchedInfoChangedArgs infoChangedArgs)
        {
            UpdateAfterShowInfoChangedAsync(infoChangedArgs.ShowId).FireAndForgetSafeAsync();
        }

        void WatchedListUpdater_EpisodeWatchedInfoChanged(object sender, EpisodeWatchedInfoChangedArgs e)
        {
            UpdateAfterShowInfoChangedAsync(e.ShowId).FireAndForgetSafeAsync();
        }

        /// <summary>
        /// Reorders the changed show under the my-shows lock, then either reloads the dependent
        /// sections now or defers them until the user comes back.
        /// </summary>
        private async Task UpdateAfterShowInfoChangedAsync(string showId)
        {
            // A null or empty id leaves everything unchanged.
            if (string.IsNullOrEmpty(showId))
            {
                return;
            }

            // Holding the lock keeps this move from overlapping other work done under the same
            // my-shows lock.
            using (await _loadMyShowsAsyncLock.LockAsync())
            {
                // Only the last-action-time sort moves the show to the top; other sorts rely on
                // the reload below.
                if (Shows != null && LocalSettingsService.Instance.Data_HomeSortChoice == HomeSortOption.LastActionTime)
                {
                    foreach (var g in Shows)
                    {
                        var s = g?.FirstOrDefault(s1 => s1.BasicInfoOnHome != null && s1.BasicInfoOnHome.Id == showId);

                        if (s != null)
                        {
                            // Index 0 means it is already first, so no move is needed; only the
                            // first group holding the show is moved, because of the breaks.
                            var moveIndex = g.IndexOf(s);
                            if (moveIndex > 0)
                            {
                                g.Move(moveIndex, 0);
                            }

                            if (IsUserOnPage)
                            {
                                break;
                            }
                            else
                            {
                                // Off the page, an explicit Shows change is raised so bindings
                                // pick up the move when displayed again.
                                RaisePropertyChanged(() => Shows);
                                break;
                            }
                        }

                    }
                }
            }

            // Runs after the lock is released; the reloads are not awaited and may take that lock
            // themselves.
            if (IsUserOnPage)
            {
                //Even if we use MyList::Move for LocalSettingsService.Instance.Data_HomeSortChoice == HomeSortOption.LastActionTime, it does not refresh short affliation infos in ui
                ReLoadMyShowsAsync(false).FireAndForgetSafeAsync();

                // Only sections that were requested at least once are reloaded.
                if (IsUserHistoryAskedToLoadOnce)
                {
                    LoadUsersHistoryAsync(true).FireAndForgetSafeAsync();
                }

                if (IsCalendarEpisodesAskedToLoadOnce)
                {
                    LoadCalendarEpisodesAsync(true).FireAndForgetSafeAsync();
                }

                if (IsUserStatsAskedToLoadOnce)
                {
                    LoadUsersStatsAsync(true).FireAndForgetSafeAsync();
                }


            }
            else
            {
                // Off the page, stats are told to refresh and the show reload is deferred through
                // the flag.
                Mediator.RaiseStatsNeedRefresh();
                ReloadShowWhenUserComeBack = true;
            }

        }
        #endregion
    }
}
