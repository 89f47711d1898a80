/*
 * Handles checking in to one movie and cancelling that check-in, following the episode flow but
 * building the share text from the movie's title and tagline. The constructor copies any active
 * check-in from the CheckinManager singleton. When a movie is given, it also starts the background
 * load whose task WaitInitEndAsync returns. That load fills AvailableSocialNetworks and
 * TextToShare, which TryCheckinAsync sends. Both actions store their outcome in
 * CheckinManager.Instance.LastCheckin, the state shared with the episode flow.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MIROVIA.Common;
using MIROVIA.Core.DataManagement;
using MIROVIA.DataAccess;
using MIROVIA.DataAccess.Checkin;
using MIROVIA.DataAccess.Infra;
using MIROVIA.Domain;
using MIROVIA.Domain.Enums;
using MIROVIA.Helpers.IOC;
using MIROVIA.i18n;
using MIROVIA.MVVM;

namespace MIROVIA.Core.ViewModels.Checkin
{
    public class CheckinMovieViewModel : BindableBase, ICheckinViewModel
    {
        bool _isAlreadyWatchingSomething;
        /// <summary>
        /// Uses the episode response type because it is filled from the shared LastCheckin.
        /// </summary>
        CheckinEpisodeResponse _currentChecking;
        bool _isCheckIning;
        string _textToShare;
        List<AvailableSocialNetwork> _availableSocialNetworks;

        readonly Task _initTask;

        public bool IsAlreadyWatchingSomething
        {
            get => _isAlreadyWatchingSomething;
            set => SetProperty(ref _isAlreadyWatchingSomething, value);
        }

        public CheckinEpisodeResponse CurrentChecking
        {
            get => _currentChecking;
            set => SetProperty(ref _currentChecking, value);
        }

        public MovieInfo MovieInfo { get; set; }

        /// <summary>
        /// Backed by _isCheckIning; this covers only the background load, apart from the IsLoading
        /// flag the actions use.
        /// </summary>
        public bool IsLoadingInit
        {
            get => _isCheckIning;
            set => SetProperty(ref _isCheckIning, value);
        }

        public string TextToShare
        {
            get => _textToShare;
            set => SetProperty(ref _textToShare, value);
        }

        public List<AvailableSocialNetwork> AvailableSocialNetworks
        {
            get => _availableSocialNetworks;
            set => SetProperty(ref _availableSocialNetworks, value);
        }

        public CheckinMovieViewModel(MovieInfo movieInfo)
        {
            MovieInfo = movieInfo;
            InitCurrentChecking();

            _initTask = movieInfo != null
                ? InitAsync()
                : Task.CompletedTask;
        }

        public Task WaitInitEndAsync()
        {
            return _initTask;
        }

        async Task InitAsync()
        {
            try
            {
                // Unlike the episode flow, the user info below is always read with the cache
                // bypassed, so the template and linked networks are fetched fresh.
                IsLoadingInit = true;

                // Get userInfo info
                var userInfo = await new GetUserInfoQuery()
                {
                    DisableReadFromCache = true
                }.ExecuteAsync();

                var availNet = new List<AvailableSocialNetwork>();
                foreach (UserSocialNetwork socialNetwork in Enum.GetValues(typeof(UserSocialNetwork)))
                    AddSocialNetworkIfNeeded(userInfo, socialNetwork, availNet);

                AvailableSocialNetworks = availNet;

                // With title Night Train and tagline One way only this builds "Night Train - One
                // way only", quotes included; a blank or whitespace tagline gives "Night Train".
                string item = $"\"{MovieInfo.Title}";
                if (!string.IsNullOrWhiteSpace(MovieInfo.Tagline))
                    item += $" - {MovieInfo.Tagline}";
                item += "\"";

                // Every [item] in the template is replaced; with no template, TextToShare ends up
                // null.
                TextToShare = userInfo?.SharingTextWatching?.Replace("[item]", item);
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed so the init task completes; the network list
                // stays null if the failure came before it was assigned.
                ErrorManagementService.RecordExceptionForAnalytic(ex, nameof(CheckinEpisodeViewModel), nameof(InitAsync));
            }
            finally
            {
                IsLoadingInit = false;
            }
        }

        void InitCurrentChecking()
        {
            // No shared check-in leaves the current values as they are.
            if (CheckinManager.Instance.LastCheckin != null)
            {
                CurrentChecking = CheckinManager.Instance.LastCheckin;
                IsAlreadyWatchingSomething = true;
            }
        }

        static void AddSocialNetworkIfNeeded(UserInfo userInfo, UserSocialNetwork target, List<AvailableSocialNetwork> availNet)
        {
            // Skipping None matters because, if None is zero, HasFlag on it would be true for
            // every user.
            if (target == UserSocialNetwork.None)
                return;

            if (userInfo.SocialNetworks.HasFlag(target))
            {
                string message = string.Format(Translations.CheckinEpisode_ShareWithFormat, target);
                availNet.Add(new AvailableSocialNetwork(target, message));
            }
        }

        public async Task<bool> TryCheckinAsync()
        {
            try
            {
                // The delay runs alongside the request, giving a floor of 1200 ms rather than an
                // added wait: a 500 ms request waits 700 ms more.
                var minWait = Task.Delay(1200);

                IsLoading = true;

                var socialNetwork = AvailableSocialNetworks.Where(s => s.IsChecked).Select(s => s.Value).ToArray();

                // Sends the movie id, the possibly edited share text and the checked networks,
                // tagged as a movie.
                var result = await new CheckinMediaItemQuery(MovieInfo.Id, TextToShare, socialNetwork, MediaItemType.Movie).ExecuteAsync();

                CheckinManager.Instance.LastCheckin = result;

                CurrentChecking = CheckinManager.Instance.LastCheckin;
                IsAlreadyWatchingSomething = true;

                await minWait;
                return true;
            }
            catch (AlreadyOneActiveCheckinException ac)
            {
                ErrorManagementService.RecordExceptionForAnalytic(ac, nameof(CheckinMovieViewModel), "CheckinAsync");

                // On a conflict the active check-in is retrieved into CheckinManager and shown
                // here; the method still returns false.
                await CheckinManager.Instance.RetrieveAndSetActiveCheckinAsync();

                InitCurrentChecking();
            }
            catch (Exception ex)
            {
                ErrorManagementService.RecordExceptionForAnalytic(ex, nameof(CheckinMovieViewModel), "CheckinAsync");

                // The toast is not awaited, so false comes back without waiting on it.
                ServiceLocatorMirovia.MessageService.DisplayErrorToastAsync(ex).FireAndForgetSafeAsync();
            }
            finally
            {
                IsLoading = false;
            }

            return false;
        }

        public async Task TryCancelCheckinAsync()
        {
            try
            {
                IsLoading = true;

                await new DeleteActiveCheckinQuery().ExecuteAsync();

                // State is cleared only once the delete has succeeded.
                CheckinManager.Instance.LastCheckin = null;
                IsAlreadyWatchingSomething = false;
                CurrentChecking = null;

                // This pause is added after the request, so cancelling lasts at least 1200 ms
                // longer than the delete.
                await Task.Delay(1200);
            }
            catch (Exception ex)
            {
                ErrorManagementService.RecordExceptionForAnalytic(ex, nameof(CheckinMovieViewModel), "CheckinAsync");

                ServiceLocatorMirovia.MessageService.DisplayErrorToastAsync(ex).FireAndForgetSafeAsync();
            }
            finally
            {
                IsLoading = false;
            }
        }
    }
}
