/*
 * Backs the check-in screen for one episode. It reads any active check-in from the CheckinManager
 * singleton, loads the user's sharing template and linked networks in the background, and creates
 * or deletes the check-in on request. The constructor sets the current check-in state at once and
 * starts InitAsync only when an episode is present. WaitInitEndAsync returns that task, so callers
 * can await the load before using TextToShare or AvailableSocialNetworks. Both actions write their
 * outcome to CheckinManager.Instance.LastCheckin, which the movie check-in view model also reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MIROVIA.Common;
using MIROVIA.Core.DataManagement;
using MIROVIA.Core.Helpers;
using MIROVIA.DataAccess;
using MIROVIA.DataAccess.Checkin;
using MIROVIA.DataAccess.Infra;
using MIROVIA.Domain;
using MIROVIA.Domain.Enums;
using MIROVIA.Helpers.IOC;
using MIROVIA.i18n;
using MIROVIA.MVVM;
using MIROVIA.Views.Show;

namespace MIROVIA.Core.ViewModels.Checkin
{
    public class CheckinEpisodeViewModel : BindableBase, ICheckinViewModel
    {
        bool _isAlreadyWatchingSomething;
        CheckinEpisodeResponse _currentChecking;
        bool _ischeckIning;
        string _textToShare;
        List<AvailableSocialNetwork> _availableSocialNetworks;

        /// <summary>
        /// This is a completed task when there is no episode, so WaitInitEndAsync never waits on a
        /// load that was not started.
        /// </summary>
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

        public EpisodeViewModel EpisodeViewModel { get; set; }

        public Episode Episode { get; set; }

        public bool IsLoadingInit
        {
            get => _ischeckIning;
            set => SetProperty(ref _ischeckIning, value);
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

        public CheckinEpisodeViewModel(EpisodeViewModel viewModelSelectedEpisode)
        {
            EpisodeViewModel = viewModelSelectedEpisode;
            Episode = viewModelSelectedEpisode?.Episode;
            InitCurrentChecking();
            _initTask = Episode != null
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
                IsLoadingInit = true;
                var userInfo = await new GetUserInfoQuery().ExecuteAsync();
                // The first query may come from cache; when that result lacks the template, the
                // user info is fetched again with the cache bypassed.
                if (userInfo.SharingTextWatching == null)
                {
                    // Get userInfo info
                    userInfo = await new GetUserInfoQuery()
                    {
                        DisableReadFromCache = true
                    }.ExecuteAsync();
                }

                var availNet = new List<AvailableSocialNetwork>();
                foreach (UserSocialNetwork socialNetwork in Enum.GetValues(typeof(UserSocialNetwork)))
                    AddSocialNetworkIfNeeded(userInfo, socialNetwork, availNet);

                AvailableSocialNetworks = availNet;

                // With show title Harbor and episode title Arrival this gives "Harbor - <number> -
                // Arrival", quotes included, where <number> comes from EpisodeNumberFormatter.
                // Every [item] in the template is replaced, and a null template leaves TextToShare
                // null.
                var item = $"\"{EpisodeViewModel.ShowTitle} - {EpisodeNumberFormatter.FormatEpisodeNumber(Episode)} - {Episode.Title}\"";
                TextToShare = userInfo?.SharingTextWatching?.Replace("[item]", item);
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed, so the init task still completes normally,
                // and the list and text keep whatever was assigned before the failure.
                ErrorManagementService.RecordExceptionForAnalytic(ex, nameof(CheckinEpisodeViewModel), nameof(InitAsync));
            }
            finally
            {
                IsLoadingInit = false;
            }
        }

        /// <summary>
        /// When there is no shared check-in, the current values are left as they are, not cleared.
        /// </summary>
        void InitCurrentChecking()
        {
            if (CheckinManager.Instance.LastCheckin != null)
            {
                CurrentChecking = CheckinManager.Instance.LastCheckin;
                IsAlreadyWatchingSomething = true;
            }
        }

        static void AddSocialNetworkIfNeeded(UserInfo userInfo, UserSocialNetwork target, List<AvailableSocialNetwork> availNet)
        {
            // None is skipped because, if it is the zero value, HasFlag would report it as set for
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
                // Started before the request so the whole call lasts at least 1200 ms: a 300 ms
                // request then waits another 900 ms, while a 2000 ms one waits no longer.
                var minWait = Task.Delay(1200);

                IsLoading = true;

                // Only networks left checked are sent; unchecking all of them sends an empty
                // array.
                var socialNetwork = AvailableSocialNetworks.Where(s => s.IsChecked).Select(s => s.Value).ToArray();

                var result = await new CheckinMediaItemQuery(Episode.Id, TextToShare, socialNetwork, MediaItemType.Episode).ExecuteAsync();

                CheckinManager.Instance.LastCheckin = result;

                CurrentChecking = CheckinManager.Instance.LastCheckin;
                IsAlreadyWatchingSomething = true;

                await minWait;
                return true;
            }
            catch (AlreadyOneActiveCheckinException ac)
            {
                // Another check-in is already active: it is fetched into CheckinManager, mirrored
                // here through InitCurrentChecking, and the method returns false.
                ErrorManagementService.RecordExceptionForAnalytic(ac, nameof(CheckinEpisodeViewModel), "CheckinAsync");

                await CheckinManager.Instance.RetrieveAndSetActiveCheckinAsync();

                InitCurrentChecking();
            }
            catch (Exception ex)
            {
                ErrorManagementService.RecordExceptionForAnalytic(ex, nameof(CheckinEpisodeViewModel), "CheckinAsync");

                // The toast is not awaited, so false is returned without waiting for it.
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

                // Local and shared state are cleared only after the delete succeeds; on failure
                // the check-in stays shown.
                await new DeleteActiveCheckinQuery().ExecuteAsync();

                CheckinManager.Instance.LastCheckin = null;
                IsAlreadyWatchingSomething = false;
                CurrentChecking = null;

                // Here the pause follows the request, so cancelling takes the request time plus
                // 1200 ms.
                await Task.Delay(1200);
            }
            catch (Exception ex)
            {
                ErrorManagementService.RecordExceptionForAnalytic(ex, nameof(CheckinEpisodeViewModel), "CheckinAsync");

                ServiceLocatorMirovia.MessageService.DisplayErrorToastAsync(ex).FireAndForgetSafeAsync();
            }
            finally
            {
                IsLoading = false;
            }
        }
    }
}
