/*
 * Wraps one episode for display and handles marking it seen or not seen. Setting IsSeen copies the
 * flag onto the episode and, unless UpdateSeenInfoOnNextChange was cleared for that one change,
 * starts UpdateSeenInfoAsync. That method may first ask to add the show, then saves through
 * WatchedListUpdater, adjusts the play count and asks the parent to recompute its seen percentage.
 * ToggleIsSeenAsync chooses how to mark the episode seen, from a setting or a user menu, while
 * SetAsSeenAtADateAsync and SetAsSeenAgainAsync save directly. Two one-shot flags,
 * UpdateSeenInfoOnNextChange and _disableNextToggle, are each set before a change and used up by
 * the next IsSeen change or ToggleIsSeenWithoutAfterAction call, so rollbacks and outside flips do
 * not save again.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using MIROVIA.Common;
using MIROVIA.Core.Common;
using MIROVIA.Core.Infra;
using MIROVIA.Core.ViewModels.Settings;
using MIROVIA.Core.ViewModels.ShowDetails;
using MIROVIA.DataManagement;
using MIROVIA.Domain;
using MIROVIA.Domain.Enums;
using MIROVIA.Helpers;
using MIROVIA.Helpers.IOC;
using MIROVIA.Helpers.TimeZones;
using MIROVIA.i18n;

namespace MIROVIA.Views.Show
{
    public class EpisodeViewModel : BaseViewModel
    {
        private static readonly IDateConverterService DateConverterService = ServiceLocatorMirovia.DateConverterService;
        private bool _disableNextToggle;
        private readonly string _showId;
        private Episode _episode;
        private bool _isSeen;
        private string _airDateLabel;

        public EpisodeViewModel(Episode episode, bool isAired, string showId, ShowDetailsViewModel showViewModel, SeasonGroupViewModel seasonGroupViewModel = null)
        {
            Episode = episode;
            _showId = showId;
            ParentVm = showViewModel;
            _season = seasonGroupViewModel;
            // UpdateSeenInfoOnNextChange is still false here, so copying a true flag starts no
            // save; the setter only re-arms the flag.
            IsSeen = episode.IsSeen;
            UpdateSeenInfoOnNextChange = true;
            IsAired = isAired;
            // An episode not declared aired counts as aired once its air date has passed. A
            // special (season 0 or below) with no air date at all also counts as aired: season 0
            // with FirstAired null gives true, while season 2 with FirstAired null stays false.
            if (!IsAired)
            {
                IsAired = episode.FirstAired.HasValue && episode.FirstAired.Value <= DateTime.UtcNow;
                if (!IsAired && episode.Season <= 0)
                    if (!episode.FirstAired.HasValue)
                    {
                        IsAired = true;
                    }
            }
        }

        public ShowDetailsViewModel ParentVm { get; }

        private readonly SeasonGroupViewModel _season;
        /// <summary>
        /// The season group given at construction, or else the one holding this episode in the
        /// parent's seasons; null when neither is known.
        /// </summary>
        public SeasonGroupViewModel Season => _season ?? ParentVm?.Seasons?.FirstOrDefault(s => s.Contains(this))?.Key;

        /// <summary>
        /// How many times the episode was watched; 0 when it is not seen.
        /// </summary>
        public int NumberOfPlays => Episode?.NumberOfPlays ?? 0;

        public Episode Episode
        {
            get => _episode;
            set => SetProperty(ref _episode, value);
        }

        public string DisplayableEpisodeNumber
        {
            get
            {
                if (Episode == null)
                    return string.Empty;
                // The absolute number is shown only when the format setting is Absolute or
                // SeasonDotAbsoluteNumber and the episode has one. For example, Number 3 with
                // AbsoluteNumber 27 under Absolute shows "27"; with AbsoluteNumber null it shows
                // "3".
                if ((LocalSettingsService.Instance.Display_EpisodeNumberFormat != EpisodeNumberFormat.Absolute &&
                     LocalSettingsService.Instance.Display_EpisodeNumberFormat !=
                     EpisodeNumberFormat.SeasonDotAbsoluteNumber) || !Episode.AbsoluteNumber.HasValue)
                    return Episode.Number.ToString();
                return Episode.AbsoluteNumber.ToString();
            }
        }

        public bool IsSeen
        {
            get => _isSeen;
            internal set
            {
                // Only a real change goes further. When UpdateSeenInfoOnNextChange is false, the
                // change is applied without saving and the flag is re-armed for the next change.
                // The save is not awaited, so the setter returns before it ends.
                if (SetProperty(ref _isSeen, value))
                {
                    Episode.IsSeen = value;
                    if (UpdateSeenInfoOnNextChange)
                        UpdateSeenInfoAsync(value).FireAndForgetSafeAsync();
                    else
                        UpdateSeenInfoOnNextChange = true;
                }
            }
        }

        public string ShowTitle => ParentVm.ShowInfo.Title;

        public bool UpdateSeenInfoOnNextChange { get; set; }

        public bool IsAired { get; set; }

        public bool IsNotAired => !IsAired;

        public string AirDateLabel
        {
            get
            {
                // The label is computed once and cached, an empty one included, so later changes
                // to Episode or its air date do not show here.
                if (_airDateLabel == null)
                    ComputeAirDateLabel();
                return _airDateLabel;
            }
            private set => _airDateLabel = value;
        }

        /// <summary>
        /// A not-aired episode qualifies only through the setting, by being seen already or while
        /// loading; UpdateSeenInfoAsync raises this property around IsLoading for that reason.
        /// </summary>
        public bool CanBeMarkedAsSeen => IsAired || LocalSettingsService.Instance.Display_LetMeMarkNotAiredEpisodeAsSeen || IsSeen || IsLoading;

        public string EpisodeTitle
        {
            // The test "!= false" is true both when Episode is null and when the title is flagged
            // unknown, so both cases show the generic label.
            get => Episode?.IsTitleUnknow != false ? Translations.Episode_UnknowTitle : Episode.Title;
        }

        private void ComputeAirDateLabel()
        {
            if (Episode.FirstAired.HasValue)
            {
                // Needs a non-null Episode. The air time zone passed is null when the parent or
                // its show info is missing.
                var firstAired = DateConverterService.ComputeLocalDateTime(Episode.FirstAired.Value, ParentVm?.ShowInfo?.Airtimezone);
                AirDateLabel = DateFormatHelper.GetFormattedValueForDayAndMonth(firstAired);
            }
            else
            {
                AirDateLabel = string.Empty;
            }
        }

        public async Task ToggleIsSeenAsync()
        {
            // Unmarking needs no choice; the setter saves it.
            if (IsSeen)
            {
                IsSeen = false;
                return;
            }

            var setAsSeenAction = LocalSettingsService.Instance.Data_SetAsSeenAction;

            ServiceLocatorMirovia.AnalyticsService.SendAction(nameof(EpisodeViewModel), "ToggleIsSeen");

            // A null menu result means no choice was made, and nothing changes.
            if (setAsSeenAction == SetAsSeenAction.AskUserEachTime)
            {
                var menuResult = await ServiceLocatorMirovia.MessageService.OpenSetAsSeenActionChooserAsync();
                if (menuResult == null)
                    return;
                setAsSeenAction = menuResult.Value;
            }

            switch (setAsSeenAction)
            {
                case SetAsSeenAction.SetAsSeenAtCurrentDate:
                default:
                    IsSeen = true;
                    break;
                case SetAsSeenAction.SetAsSeenAtAGivenDate:
                    // IsLoading stays set while the date dialog, which receives this view model,
                    // is open.
                    IsLoading = true;
                    await ServiceLocatorMirovia.MessageService.DisplaySetEpisodeAsSeenAtAGivenDateAsync(this);
                    IsLoading = false;
                    break;
                case SetAsSeenAction.SetAsSeenAtAiredDate:
                    if (Episode.FirstAired.HasValue)
                    {
                        await SetAsSeenAtADateAsync(Episode.FirstAired.Value);
                    }
                    else
                    {
                        // With no air date this sets the flag, and the setter saves as seen without
                        // a date.
                        IsSeen = true;
                    }

                    break;
            }
        }

        public async Task SetAsSeenAtADateAsync(DateTime when)
        {
            // Skipping the setter also skips its copy to Episode.IsSeen and its unawaited save, so
            // only the dated save below runs.
            _isSeen = true; // Set private flag to avoid loop 
            await UpdateSeenInfoAsync(true, when);
            RaisePropertyChanged(nameof(IsSeen));
        }

        /// <summary>
        /// Saves a seen change that IsSeen already holds. If the user refuses or the save fails, it
        /// flips IsSeen back with UpdateSeenInfoOnNextChange cleared, so the undo does not save
        /// again.
        /// </summary>
        private async Task UpdateSeenInfoAsync(bool value, DateTime? when = null)
        {
            var showIsManagedError = false;
            // The comparison with false is false when ParentVm is null, so no question is asked
            // then.
            if (ParentVm?.IsShowManaged == false)
            {
                var userChoice = await ServiceLocatorMirovia.MessageService.AskQuestionAsync(string.Format(Translations.Episode_Code_Add_QuestionTitle, ParentVm.ShowInfo?.Title),
                    string.Format(Translations.Episode_Code_Add_QuestionContent, ParentVm.ShowInfo?.Title));

                // Declining to add the show aborts the whole update, with no loading state and no
                // save, and restores the previous flag.
                if (!userChoice)
                {
                    UpdateSeenInfoOnNextChange = false;
                    IsSeen = !IsSeen;
                    return;
                }

                showIsManagedError = true;
            }

            // The delay starts before the work and is awaited on both success and failure, so
            // loading lasts at least 1200 ms; a 300 ms save still shows about 1.2 s of loading.
            var minDelay = Task.Delay(1200);
            try
            {
                // Capturing the episode keeps the save and the play count on the same object even
                // if Episode is replaced meanwhile.
                var localEpisode = Episode;
                IsLoading = true;
                RaisePropertyChanged(nameof(CanBeMarkedAsSeen));

                if (value
                    && LocalSettingsService.Instance.AskToRateAfterEpisodeWatched)
                {
                    var episodeWithShowInfo = new EpisodeWithShowInfo(localEpisode, ParentVm.ShowInfo);
                    // The rating prompt is not awaited and runs alongside the save.
                    ServiceLocatorMirovia.MessageService.DisplayRateAnEpisodeAsync(episodeWithShowInfo).FireAndForgetSafeAsync();
                }

                if (showIsManagedError)
                {
                    // The show is managed before the watched change is saved.
                    await ParentVm.ManageShowAsync();
                }

                // we update info, to save the information in local
                _disableNextToggle = true;
                // The _disableNextToggle flag set just above makes the next
                // ToggleIsSeenWithoutAfterAction call return without flipping IsSeen.
                await WatchedListUpdater.Instance.ChangeEpisodeWatchedInfoAsync(_showId, localEpisode.Number,
                    localEpisode.Season, localEpisode.Id, value, false, when, false);

                // Marking as seen adds a play, as the local cache does; marking as not seen clears
                // them all.
                localEpisode.NumberOfPlays = value ? (localEpisode.NumberOfPlays ?? 0) + 1 : 0;
                RaisePropertyChanged(nameof(NumberOfPlays));

                await minDelay;
            }
            catch (Exception exception)
            {
                await minDelay;
                ErrorManagementService.RecordExceptionForAnalytic(exception, nameof(EpisodeViewModel), nameof(UpdateSeenInfoAsync));
                UpdateSeenInfoOnNextChange = false;
                // After the flip back, IsSeen is true only if the failed change was an unmark,
                // which picks the message. Marking as seen that fails leaves IsSeen false and
                // shows the "marking as seen" error.
                IsSeen = !IsSeen;
                if (IsSeen)
                    ServiceLocatorMirovia.MessageService.DisplayErrorToastAsync(exception,
                        Translations.Episode_Code_UpdateSeenInfo_ErrorMarkingAsNotSeen).FireAndForgetSafeAsync();
                else
                    ServiceLocatorMirovia.MessageService.DisplayErrorToastAsync(exception,
                        Translations.Episode_Code_UpdateSeenInfo_ErrorMarkingAsSeen).FireAndForgetSafeAsync();
            }
            finally
            {
                IsLoading = false;
                RaisePropertyChanged(nameof(CanBeMarkedAsSeen));
            }

            // Runs after both success and failure, but not when the user declined to add the show,
            // since that path returns earlier.
            ParentVm.ComputeEpisodeSeenPercentInfoAsync().FireAndForgetSafeAsync();
        }

        /// <summary>
        /// Records one more play of an episode already seen; the seen flag is left as it is, also
        /// when the save fails.
        /// </summary>
        public async Task SetAsSeenAgainAsync()
        {
            var minDelay = Task.Delay(1200);
            try
            {
                var localEpisode = Episode;
                IsLoading = true;

                // The watched-change event that follows must not flip this view model.
                _disableNextToggle = true;
                await WatchedListUpdater.Instance.ChangeEpisodeWatchedInfoAsync(_showId, localEpisode.Number,
                    localEpisode.Season, localEpisode.Id, true, false, null, false);

                // The play count goes up by one; a null count counts as 0, so it becomes 1.
                localEpisode.NumberOfPlays = (localEpisode.NumberOfPlays ?? 0) + 1;
                RaisePropertyChanged(nameof(NumberOfPlays));

                await minDelay;
            }
            catch (Exception exception)
            {
                await minDelay;
                // Clearing the flag on failure keeps a later ToggleIsSeenWithoutAfterAction call
                // from being swallowed.
                _disableNextToggle = false;
                ErrorManagementService.RecordExceptionForAnalytic(exception, nameof(EpisodeViewModel), nameof(SetAsSeenAgainAsync));
                ServiceLocatorMirovia.MessageService.DisplayErrorToastAsync(exception,
                    Translations.Episode_Code_UpdateSeenInfo_ErrorMarkingAsSeen).FireAndForgetSafeAsync();
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// Flips IsSeen without saving, unless a save here set _disableNextToggle; in that case
        /// this one call only clears the flag. The negation always changes the value, so the setter
        /// re-arms UpdateSeenInfoOnNextChange.
        /// </summary>
        internal void ToggleIsSeenWithoutAfterAction()
        {
            if (_disableNextToggle)
            {
                _disableNextToggle = false;
                return;
            }
            UpdateSeenInfoOnNextChange = false;
            IsSeen = !IsSeen;
        }
    }
}
