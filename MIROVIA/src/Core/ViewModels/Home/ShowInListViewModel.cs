/*
 * A list item view model for one show on the home page, or a padding placeholder with no show
 * data. It takes its poster from the cached URL in InfoOnHome, or else starts a remote image
 * lookup without awaiting it. Padding items get unique ids taken from a shared counter that counts
 * down. CompareTo orders items by the user's home sort setting for the item's group, following the
 * same group-to-setting rule as HomeSortHelper.
 */
using System;
using System.Threading;
using MIROVIA.Common;
using MIROVIA.Core.Common;
using MIROVIA.Core.Infra;
using MIROVIA.Domain;

namespace MIROVIA.Core.ViewModels.Home
{
    public class ShowInListViewModel : BaseViewModel, IComparable<ShowInListViewModel>
    {
        /// <summary>
        /// Shared by every instance; Interlocked.Decrement returns the new value, so the first
        /// padding item gets long.MaxValue - 1, the next long.MaxValue - 2, and so on.
        /// </summary>
        private static long _uniqueIdPaddingGenerator = long.MaxValue;

        private InfoOnHome _showInfo;
        private long? _idAsLong;

        public InfoOnHome BasicInfoOnHome
        {
            get { return _showInfo; }
            set { SetProperty(ref _showInfo, value); }
        }

        public ImageUrlManager ImageUrlManager
        {
            get { return _imageUrlManager; }
            set { SetProperty(ref _imageUrlManager, value); }
        }

        /// <summary>
        /// Created with DoNotRemoteRead set; InitFromInfoOnHome either assigns its FinalImageUrl
        /// directly or starts its InitImageUrlAsync.
        /// </summary>
        private ImageUrlManager _imageUrlManager = new ImageUrlManager(false)
        {
            DoNotRemoteRead = true,
        };

        public ShowInListViewModel()
        {
        }

        public ShowInListViewModel(InfoOnHome infoOnHome)
        {
            // Because iOS does not like neither async code here nor data binding when being vm constructor
            InitFromInfoOnHome(infoOnHome);
        }

        /// <summary>
        /// Tolerates a null info: the image lookup then gets an empty id. With a non-empty cached
        /// ImageUrl, no lookup is started at all.
        /// </summary>
        private void InitFromInfoOnHome(InfoOnHome infoOnHome)
        {
            BasicInfoOnHome = infoOnHome;

            // If the cached url if not empty -> well use it !
            if (!string.IsNullOrEmpty(infoOnHome?.ImageUrl))
            {
                ImageUrlManager.FinalImageUrl = infoOnHome.ImageUrl;
                return;
            }

            // Else -> let's try for an online change !
            ImageUrlManager.InitImageUrlAsync(infoOnHome != null ? infoOnHome.TvDbId : string.Empty, ShowImageType.PosterHigh, ShowImageType.TvPoster, "");
            // Not awaited !
        }

        /// <summary>
        /// Id of the show as long
        /// In case of padding the id generator will be used.
        /// It started with max long so it will always return unique id
        /// </summary>
        public long IdAsLong
        {
            // A padding item takes its id on first read and caches it in _idAsLong, so repeated
            // reads return the same value. A non-padding item reads the id from BasicInfoOnHome,
            // which must then be set.
            get { return IsPadding ? (_idAsLong ?? (_idAsLong = Interlocked.Decrement(ref _uniqueIdPaddingGenerator))).Value : BasicInfoOnHome.IdAsLong; }
        }

        /// <summary>
        /// Flag if this item is pure a padding object (used to format list)
        /// </summary>
        public bool IsPadding { get; private set; }

        /// <summary>
        /// Show group the show is in
        /// </summary>
        public HomeShowGroup ShowGroup { get; internal set; }

        /// <summary>
        /// A padding item has no BasicInfoOnHome, so it relies on the padding branch of IdAsLong,
        /// and CompareTo treats it as equal to every item.
        /// </summary>
        public static ShowInListViewModel ForPadding()
        {
            return new ShowInListViewModel
            {
                IsPadding = true,
            };
        }

        /// <summary>
        /// Reuses this instance for new data: BasicInfoOnHome raises its change notification, and
        /// the image is resolved again from the new info.
        /// </summary>
        public void ReInit(InfoOnHome infoOnHome)
        {
            InitFromInfoOnHome(infoOnHome);
        }

        /// <summary>
        /// A negative result places this item before the other. Every string comparison is ordinal,
        /// so it is case-sensitive and culture-independent.
        /// </summary>
        public int CompareTo(ShowInListViewModel other)
        {
            // If either side lacks show info, the result is 0, so such items never reorder against
            // others.
            if (other?.BasicInfoOnHome == null || BasicInfoOnHome == null)
            {
                return 0;
            }

            // Sort shows with unknown next episode and shows with no next episode at all
            HomeSortOption selectedChoice = ShowGroup.ShowGroupType == HomeShowGroupType.CurrentShowWithEpisodeToSee
                                            || ShowGroup.ShowGroupType == HomeShowGroupType.ShowToStartWatching
                                            || ShowGroup.ShowGroupType == HomeShowGroupType.EndedShowWithEpisodeToSee
                ? LocalSettingsService.Instance.Data_HomeSortChoice
                : LocalSettingsService.Instance.Data_HomeSortChoiceForShowsWithNoEpisodeToWatch;

            switch (selectedChoice)
            {
                case HomeSortOption.AlphabeticReverse:
                    // The argument order is swapped here to reverse the alphabetic order.
                    return string.Compare(other.BasicInfoOnHome.TitleForSort, BasicInfoOnHome.TitleForSort, StringComparison.Ordinal);
                case HomeSortOption.NextEpisodeAiredDate:
                    {
                        if (BasicInfoOnHome.IsNextEpisodeUnknown && other.BasicInfoOnHome.IsNextEpisodeUnknown)
                        {
                            return string.Compare(BasicInfoOnHome.TitleForSort, other.BasicInfoOnHome.TitleForSort, StringComparison.Ordinal);
                        }
                        // An unknown date counts as DateTime.MaxValue, so in ascending order it
                        // goes after every known date. Two unknown items are ordered by title
                        // instead.
                        var dateThis = BasicInfoOnHome.IsNextEpisodeUnknown ? DateTime.MaxValue : BasicInfoOnHome.NextEpisodeAirDate;
                        var dateOther = other.BasicInfoOnHome.IsNextEpisodeUnknown ? DateTime.MaxValue : other.BasicInfoOnHome.NextEpisodeAirDate;
                        return dateThis.CompareTo(dateOther);
                    }
                case HomeSortOption.NextEpisodeAiredDateReverse:
                    {
                        if (BasicInfoOnHome.IsNextEpisodeUnknown && other.BasicInfoOnHome.IsNextEpisodeUnknown)
                        {
                            return string.Compare(BasicInfoOnHome.TitleForSort, other.BasicInfoOnHome.TitleForSort, StringComparison.Ordinal);
                        }
                        // Unknown dates again map to DateTime.MaxValue, but the comparison is
                        // reversed, so in this order unknown items come before known dates, latest
                        // date first.
                        var dateThis = BasicInfoOnHome.IsNextEpisodeUnknown ? DateTime.MaxValue : BasicInfoOnHome.NextEpisodeAirDate;
                        var dateOther = other.BasicInfoOnHome.IsNextEpisodeUnknown ? DateTime.MaxValue : other.BasicInfoOnHome.NextEpisodeAirDate;
                        return dateOther.CompareTo(dateThis);
                    }
                case HomeSortOption.LastActionTime:
                    // The most recent action sorts first; the Reverse option below puts the oldest
                    // first.
                    return other.BasicInfoOnHome.LastActionTime.CompareTo(BasicInfoOnHome.LastActionTime);
                case HomeSortOption.LastActionTimeReverse:
                    return BasicInfoOnHome.LastActionTime.CompareTo(other.BasicInfoOnHome.LastActionTime);
                case HomeSortOption.NbEpisodeToSee:
                    return BasicInfoOnHome.EpisodeLeft.CompareTo(other.BasicInfoOnHome.EpisodeLeft);
                case HomeSortOption.NbEpisodeToSeeReverse:
                    return other.BasicInfoOnHome.EpisodeLeft.CompareTo(BasicInfoOnHome.EpisodeLeft);
                case HomeSortOption.Alphabetic:
                default:
                    return string.Compare(BasicInfoOnHome.TitleForSort, other.BasicInfoOnHome.TitleForSort, StringComparison.Ordinal);
            }
        }
    }
}
