using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MIROVIA.AsyncHelpers;
using MIROVIA.Common;
using MIROVIA.Core.Common;
using MIROVIA.Core.Infra;
using MIROVIA.Core.ViewModels.UserLists;
using MIROVIA.DataAccess;
using MIROVIA.DataAccess.Infra;
using MIROVIA.DataAccess.MovieInfoOnHomes;
using MIROVIA.DataAccess.Season;
using MIROVIA.Domain;
using MIROVIA.Enumerables;
using MIROVIA.Helpers;
using MIROVIA.Helpers.IOC;

namespace MIROVIA.Core.ViewModels.Home
{
    public partial class HomeViewModel : BaseViewModel
    {
        public bool AllEpisodesLoaded { get; private set; } = false;

        #region Calendar

        private Tuple<IncomingEpisodeGroupInfo, IncomingEpisodeViewModel>[] _lastFlattenedEpisodes;
        private int _lastTodayIndex;

        public Tuple<IncomingEpisodeGroupInfo, IncomingEpisodeViewModel>[] GetCalendarEpisodesFlattened(out int todayIndex)
        {
            todayIndex = _lastTodayIndex;

            if (_lastFlattenedEpisodes != null)
            {
                return _lastFlattenedEpisodes;
            }

            if (CalendarEpisodes == null)
            {
                return new Tuple<IncomingEpisodeGroupInfo, IncomingEpisodeViewModel>[0];
            }

            var result = new Tuple<IncomingEpisodeGroupInfo, IncomingEpisodeViewModel>[CalendarEpisodes.Sum(g => 2 + g.Count)];

            var resultIndex = 0;
            foreach (var episodesByDate in CalendarEpisodes)
            {
                if (resultIndex > 0)
                {
                    result[resultIndex] = new Tuple<IncomingEpisodeGroupInfo, IncomingEpisodeViewModel>(IncomingEpisodeGroupInfo.ForPadding(), null);
                    resultIndex++;
                }

                result[resultIndex] = new Tuple<IncomingEpisodeGroupInfo, IncomingEpisodeViewModel>(episodesByDate.Key, null);
                if (!episodesByDate.Key.IsAd && episodesByDate.Key.IsToday)
                {
                    _lastTodayIndex = todayIndex = resultIndex;
                }

                resultIndex++;

                foreach (var group in episodesByDate)
                {
                    result[resultIndex] = new Tuple<IncomingEpisodeGroupInfo, IncomingEpisodeViewModel>(null, group);
                    resultIndex++;
                }
            }

            _lastFlattenedEpisodes = result;

            return result;
        }

        public int GetTodayGroupIndex()
        {
            if (CalendarEpisodes == null)
            {
                return 0;
            }

            var isAdWasFound = false;
            int todayIndex = -1;
            for (int i = CalendarEpisodes.Count - 1; i >= 0; i--)
            {
                var item = CalendarEpisodes[i];
                if (item.Key.IsAd)
                {
                    continue;
                }

                if (isAdWasFound)
                {
                    return i;
                }

                if (item.Key.IsToday)
                {
                    if (!item.Any())
                    {
                        isAdWasFound = true;
                        todayIndex = i;
                    }
                    else
                    {
                        return i;
                    }
                }
            }

            return todayIndex > 0 ? todayIndex - 1 : 0;
        }

        public bool IsCalendarLoaded { get; set; } = false;

        private ObservableCollection<ObservableKeyedList<IncomingEpisodeGroupInfo, IncomingEpisodeViewModel>> _calendarEpisodes;
        public ObservableCollection<ObservableKeyedList<IncomingEpisodeGroupInfo, IncomingEpisodeViewModel>> CalendarEpisodes
        {
            get => _calendarEpisodes;
            set => SetProperty(ref _calendarEpisodes, value);
        }

        private bool _isLoadingCalendar;
        public bool IsLoadingCalendar
        {
            get => _isLoadingCalendar;
            set => SetProperty(ref _isLoadingCalendar, value);
        }

        private bool IsCalendarEpisodesAskedToLoadOnce { get; set; }

        private bool _isCalendarEpisodeInError;
        public bool IsCalendarEpisodeInError
        {
            get => _isCalendarEpisodeInError;
            set => SetProperty(ref _isCalendarEpisodeInError, value);
        }

        private bool _isCalendarEpisodeEmpty;
        public bool IsCalendarEpisodeEmpty
        {
            get => _isCalendarEpisodeEmpty;
            set => SetProperty(ref _isCalendarEpisodeEmpty, value);
        }

        private bool IsCalendarEpisodesLoaded
        {
            get
            {
                if (CalendarEpisodes != null)
                {
                    return CalendarEpisodes.SelectMany(g => g).Any();
                }
                else
                {
                    return false;
                }
            }
        }

        public async Task LoadCalendarEpisodesAsync(bool reload = false)
        {
            if (!LocalSettingsService.Instance.IsCalendarDisplayed)
            {
                return;
            }

            IsCalendarEpisodesAskedToLoadOnce = true;
            IsCalendarEpisodeInError = false;

            if (!LocalSettingsService.Instance.IsFirstSyncEverDone)
            {
                IsLoadingCalendar = true;
                return;
            }

            using (await _loadCalendarEpisodesAsyncLock.LockAsync())
                try
                {
                    if (_lastLoadCalendarEpisodesDate.Date != DateTime.Now.Date)
                    {
                        reload = true;
                    }

                    if (!AllEpisodesLoaded && IsCalendarEpisodesLoaded)
                    {
                        reload = true;
                    }

                    if (!reload && IsCalendarEpisodesLoaded)
                    {
                        return;
                    }

                    IsLoadingCalendar = true;
                    AllEpisodesLoaded = false;

                    using (var perfMon = new PerfMonitor("LoadCalendarEpisodesAsync"))
                    {
                        var getHiddenShowToo = LocalSettingsService.Instance.Data_IgnoreTraktHiddenShows;
                        var dataLanguage = LocalSettingsService.Instance.UI_SelectedDataLanguage;
                        var hideAndIgnoreSpecialEpisodes = LocalSettingsService.Instance.Display_HideAndIgnoreSpecialEpisodes;
                        var hideSeenEp = LocalSettingsService.Instance.Display_HideSeenEpFromPastEpisodesTab;

                        var allShowInfos = (await GetShowInfoQuery.GetAllShowInfosFromCacheAsync(dataLanguage)).ToDictionary(s => s.Id, s => s);
                        perfMon.TraceSinceLast("LoadCalendarEpisodesAsync:GetAllShowInfosFromCacheAsync");

                        var calendarEpFromCache = await GetShowSeasonsQuery.GetCalendarEpisodesFromCacheWithouOverviewAsync(dataLanguage, hideSeenEp, getHiddenShowToo, hideAndIgnoreSpecialEpisodes);

                        perfMon.TraceSinceLast("LoadCalendarEpisodesAsync:GetCalendarEpisodesFromCacheAsync");

                        var showInfoToGet = calendarEpFromCache.GroupBy(e => e.ShowId).Where(g => !allShowInfos.ContainsKey(g.Key)).ToList();
                        foreach (var s in showInfoToGet)
                        {
                            try
                            {
                                var showInfo = await new GetShowInfoQuery(s.Key, dataLanguage).ExecuteAsync();
#if DEBUG
                                if (showInfo == null)
                                    System.Diagnostics.Debugger.Break();
#endif
                                allShowInfos[s.Key] = showInfo;
                            }
                            catch { }
                        }

                        perfMon.TraceSinceLast("LoadCalendarEpisodesAsync:GetShowInfoQuery fore each");

                        var flattenEpisodesViewModels = calendarEpFromCache.Select(d => new IncomingEpisodeViewModel(showId => allShowInfos[showId], d, d.IsSeen));

                        var movieInfoOnHomes = await new GetMovieInfoOnHomeLocalQuery().ExecuteAsync();
                        if (hideSeenEp)
                        {
                            movieInfoOnHomes = movieInfoOnHomes.Where(m => !m.IsWatched).ToList();
                        }

                        flattenEpisodesViewModels = flattenEpisodesViewModels.Union(movieInfoOnHomes.Select(m => new IncomingEpisodeViewModel(m, m.WatchedAt.HasValue)));

                        var calEps = flattenEpisodesViewModels.GroupBy(e =>
                        {
                            if (!e.IsMovie)
                            {
                                return e.Episode.FirstAiredLocal.Date;
                            }
                            else
                            {
                                return e.MovieInfo.ReleasedAtParsed;
                            }
                        }).OrderBy(g => g.Key).Select(
                                g => new ObservableKeyedList<IncomingEpisodeGroupInfo, IncomingEpisodeViewModel>(
                                    new IncomingEpisodeGroupInfo(g.Key), g.OrderBy(e => e.IsMovie ? e.MovieInfo.ReleasedAtParsed : e.Episode.FirstAired))).ToList();

                        if (calEps.Any())
                        {
                            if (!calEps.Any(g => g.Key.IsToday))
                            {
                                for (int i = 0; i < calEps.Count; i++)
                                {
                                    if (calEps[i].Key.HowMuchDay > 0)
                                    {
                                        var group = new ObservableKeyedList<IncomingEpisodeGroupInfo, IncomingEpisodeViewModel>(new IncomingEpisodeGroupInfo(DateTime.Now.Date));
                                        calEps.Insert(i, group);
                                        break;
                                    }
                                }
                            }
                        }

                        perfMon.TraceSinceLast("LoadCalendarEpisodesAsync:flatten grouped");

                        if (!ServiceLocatorMirovia.InAppPurchaseManager.ShouldRemoveAds && calEps.Any())
                        {
                            int totalCountBeforePos = 0;
                            bool hadAd = false;
                            for (int i = 1; i < calEps.Count; i += 5)
                            {
                                var isPair = (totalCountBeforePos++) % 2 == 0;
                                calEps.Insert(i, new ObservableKeyedList<IncomingEpisodeGroupInfo, IncomingEpisodeViewModel>(new IncomingEpisodeGroupInfo(DateTime.UtcNow) { IsAdPair = isPair, IsAdOdd = !isPair }));
                                hadAd = true;
                            }

                            if (!hadAd)
                            {
                                calEps.Add(new ObservableKeyedList<IncomingEpisodeGroupInfo, IncomingEpisodeViewModel>(new IncomingEpisodeGroupInfo(DateTime.UtcNow) { IsAdPair = true, IsAdOdd = false }));
                            }
                        }

                        perfMon.TraceSinceLast("LoadCalendarEpisodesAsync:pub insérées");

                        _lastFlattenedEpisodes = null;

                        CalendarEpisodes = new ObservableCollection<ObservableKeyedList<IncomingEpisodeGroupInfo, IncomingEpisodeViewModel>>(calEps);
                    }

                    _lastLoadCalendarEpisodesDate = DateTime.Now;
                    AllEpisodesLoaded = true;
                }
                catch (Exception ex)
                {
                    ErrorManagementService.RecordExceptionForAnalytic(ex, nameof(HomeViewModel), nameof(LoadCalendarEpisodesAsync));
                    IsCalendarEpisodeInError = true;
                }
                finally
                {
                    IsLoadingCalendar = false;
                    IsCalendarEpisodeEmpty = CalendarEpisodes?.Any() != true;
                }
        }

        #endregion

        #region Recommendation

        private ObservableCollection<ObservableKeyedList<ShowSuggestionGroup, ShowSuggestion>> _popularShows;
        public ObservableCollection<ObservableKeyedList<ShowSuggestionGroup, ShowSuggestion>> PopularShows
        {
            get => _popularShows;
            set => SetProperty(ref _popularShows, value);
        }

        private bool _isLoadingSuggestions;
        public bool IsLoadingSuggestions
        {
            get => _isLoadingSuggestions;
            set => SetProperty(ref _isLoadingSuggestions, value);
        }

        private const int HowMuchRecommendationToDisplay = 11;
        private const int MinimumRecommendationToDisplay = 8;
        private const int HowMuchToAskToTheApiTopNumber = 100;
        private CancellationTokenSource _cancellationTokenSource;

        private bool _isLoadingSuggestionsInError;
        public bool IsLoadingSuggestionsInError
        {
            get => _isLoadingSuggestionsInError;
            set => SetProperty(ref _isLoadingSuggestionsInError, value);
        }

        private bool IsPopularShowsLoaded
        {
            get
            {
                if (PopularShows != null)
                {
                    return PopularShows.SelectMany(g => g).Any();
                }
                else
                {
                    return false;
                }
            }
        }

        #endregion

        #region Episode section

        private readonly IMessageService _messageService;

        #endregion

        private string _myShowPanelTitle;

        private ObservableCollection<ObservableKeyedList<HomeShowGroup, ShowInListViewModel>> _shows;
        private UserInfo _userInfo;

        #region User Part
        private bool _isMyShowEmpty;

        private bool _isLoadingMyShows;

        #endregion
        private bool _reloadShowWhenUserComeBack = false;


        private bool _isFriendHistoryEmpty;
        private List<KeyedList<FriendHistoryGroup, HistoryItem>> _friendEpisodeHistoryItems;

        private bool _isFriendHistoryInError;
        private bool _isFriendsHistoryInErrorBecauseOfTrakt;
        private bool _isFriendHistoryLoaded;

        private bool _isLoadingFriendsHistory;

        private bool _isUserHistoryEmpty;
        private List<KeyedList<string, HistoryItem>> _userEpisodeHistoryItems;

        private bool _isUserHistoryInError;
        private bool _isUserHistoryInErrorBecauseOfTrakt;
        private bool _isUserHistoryLoaded;

        private bool _isLoadingUserHistory;

        private bool _isLoadingUserLists;

        private bool _isUserListsEmpty;

        private bool _isUserListsInError;

        private ObservableCollection<UserListViewModel> _userLists;

        private bool _isUserStatsEmpty;

        private bool _isLoadingUserStats;

        private UserStatsViewModel _userStats;

        private bool _isUserStatsInError;

        private bool _isUserStatsLoaded;

        private bool _isLastMonthInfoLoaded;
    }
}
