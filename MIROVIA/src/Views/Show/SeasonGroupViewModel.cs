/*
 * Represents one season of a show, or an ad placeholder, as a group in the show's episode list,
 * with a label, a position index and a collapse state. The collapse state is read from a
 * per-season value stored in CrossSettings under a key built from UniqueId. When no value is
 * stored, it falls back to a default worked out from display settings, the seen state of the
 * season's episodes, the next-to-see flags and IsHidden. Setting IsCollapsed writes only that
 * stored value.
 */
using System.Collections.Generic;
using System.Linq;
using Plugin.Settings;
using MIROVIA.Core.Common;
using MIROVIA.Core.Infra;
using MIROVIA.Core.ViewModels.Settings;
using MIROVIA.Core.ViewModels.ShowDetails;
using MIROVIA.Domain;
using MIROVIA.i18n;

namespace MIROVIA.Views.Show
{
    public class SeasonGroupViewModel: BaseViewModel
    {
        bool isNextToBeSeen = false;
        private bool _isHidden;

        /// <summary>
        /// Used by CreateForAd; Season, Label, UniqueId and ParentViewModel stay null.
        /// </summary>
        private SeasonGroupViewModel()
        {        
        }

        public SeasonGroupViewModel(ShowSeason season, ShowInfo parentShow, int index, ShowDetailsViewModel parentVm)
        {
            // Show "abc" with season 2 gives "abc_Season2". This key names the stored collapse
            // state, so it must stay the same from run to run.
            UniqueId = parentShow?.Id + "_Season" + season?.Number;
            ParentViewModel = parentVm;
            Season = season;
            Index = index;
            EpisodeNumber = season.EpisodeCount;

            if (season.Number <= 0)
            {
                Label = Translations.ShowDetails_Code_SeasonGroup_Specials;
            }
            else
            {
                // The year comes from the last episode's air date. Otherwise it is the show year
                // plus the season number minus one, so a 2015 show's season 3 gives 2017. Without
                // either, no year is shown.
                var lastDate = Season?.Episodes?.LastOrDefault()?.FirstAired;
                if (lastDate.HasValue)
                {
                    Label = Translations.ShowDetails_Code_SeasonGroup_Season + " " + season.Number + " - " +
                            lastDate.Value.Year;
                }
                else if (parentShow.Year != null)
                {
                    Label = Translations.ShowDetails_Code_SeasonGroup_Season + " " + season.Number + " - " +
                            (parentShow.Year + season.Number - 1);
                }
                else
                {
                    Label = Translations.ShowDetails_Code_SeasonGroup_Season + " " + season.Number;
                }
            }        
        }

        public ShowSeason Season { get; set; }
        public string Label { get; set; }

        /// <summary>
        /// The plural format is used only above one episode, so counts of 0 and 1 both use the
        /// singular format.
        /// </summary>
        public string LabelWithEpisode => Label + " - " + 
                                          string.Format(Season.EpisodeCount > 1 ? Translations.ShowDetails_Code_EpisodePlural : Translations.ShowDetails_Code_EpisodeSingle, Season.EpisodeCount).ToUpperInvariant();

        public int EpisodeNumber { get; set; }
        
        public bool IsFirst => Index <= 0;

        public bool IsAd { get; set; }

        public int Index { get; set; }
        public bool IsPairIndex => Index % 2 != 0;

        public string UniqueId { get; }
        public ShowDetailsViewModel ParentViewModel { get; set; }
        public bool IsNextToBeSeenForced { get; set; }
        public bool IsNextToBeSeen
        {
            get => isNextToBeSeen;
            set {
                RaisePropertyChanged(nameof(IsCollapsed));
                isNextToBeSeen = value;
            }
        }

        public bool IsFullySeen
        {
            get
            {
                // A missing or empty episode list counts as not fully seen, so such a season does
                // not collapse under IfFullySeen.
                if (Season?.Episodes?.Any() == true)
                {
                    return Season.Episodes.All(e => e.IsSeen);
                }

                return false;
            }
        }

        /// <summary>
        /// True when an episode of the season was watched more than once, so that the play counts
        /// of its episodes are worth showing.
        /// </summary>
        public bool HaveEpisodeWithMoreThanOnePlay => Season?.Episodes?.Any(e => e.NumberOfPlays > 1) == true;

        public static SeasonGroupViewModel CreateForAd()
        {
            return new SeasonGroupViewModel()
            {IsAd = true};
        }

        public bool IsCollapsed
        {
            get
            {
                // With collapsing disabled, the result is false whatever value is stored.
                if (!LocalSettingsService.Instance.Settings_Display_AllowSeasonsGroupCollapsing)
                {
                    return false;
                }

                // Under IfFullySeenOrNotNextToSee, a season that is not fully seen and not next to
                // see collapses. IsNextToBeSeenForced turns both IfFullySeen modes to false.
                var defaultIsCollapsed = LocalSettingsService.Instance.Display_SeasonCollapsingMode switch
                {
                    SeasonCollapsingMode.Never => false,
                    SeasonCollapsingMode.IfFullySeen => IsFullySeen && !IsNextToBeSeenForced,
                    SeasonCollapsingMode.IfFullySeenOrNotNextToSee => (IsFullySeen || !IsNextToBeSeen) && !IsNextToBeSeenForced,
                    SeasonCollapsingMode.Always => true,
                    _ => false
                };

                if (IsHidden)
                {
                    defaultIsCollapsed = IsHidden;
                }

                // A stored value, once written by the setter, overrides the computed default,
                // including the one forced by IsHidden.
                return CrossSettings.Current.GetValueOrDefault("IsCollapsed_" + UniqueId, defaultIsCollapsed, "ShowSeasonsIsCollapsed");
            }

            // The setter raises no change notification of its own.
            set => CrossSettings.Current.AddOrUpdateValue("IsCollapsed_" + UniqueId, value, "ShowSeasonsIsCollapsed");
        }

        public bool IsHidden 
        { 
            get => _isHidden; 
            set 
            { 
                if (SetProperty(ref _isHidden, value))
                {
                    RaisePropertyChanged(nameof(IsCollapsed));
                }
            } 
        }
    }
}
