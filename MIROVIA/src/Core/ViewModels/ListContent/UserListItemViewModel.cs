using System.Threading.Tasks;
using MIROVIA.Common;
using MIROVIA.Core.Infra;
using MIROVIA.Domain;
using MIROVIA.Domain.Enums;
using MIROVIA.i18n;

namespace MIROVIA.Core.ViewModels.ListContent
{
    /// <summary>
    /// One row of a list's content: a show or a movie of the list, or an ad slot when built from a
    /// null item.
    /// </summary>
    public class UserListItemViewModel : BaseViewModel
    {
        private readonly ImageUrlManager _imageUrlManager = new ImageUrlManager(true);
        private bool _isImageLoadStarted;

        public UserListItemViewModel(UserListItem data, ListContentViewModel parentViewModel)
        {
            ParentViewModel = parentViewModel;

            if (data == null)
            {
                IsAd = true;
                return;
            }

            Data = data;
        }

        public UserListItem Data { get; }

        public ListContentViewModel ParentViewModel { get; }

        public bool IsAd { get; }

        public string ShowInfoStatus => StringHelpers.ConvertShowStatus(Data?.Status);

        /// <summary>
        /// "x episodes" for a show with aired episodes, empty otherwise.
        /// </summary>
        public string HowMuchAiredEpisodes
        {
            get
            {
                if (Data == null || Data.UserListItemType != UserListItemType.Show || Data.AiredEpisodes <= 0)
                {
                    return string.Empty;
                }

                return string.Format(Data.AiredEpisodes > 1 ? Translations.ShowDetails_Code_EpisodePlural : Translations.ShowDetails_Code_EpisodeSingle, Data.AiredEpisodes);
            }
        }

        /// <summary>
        /// The poster lookup starts the first time a row asks for it, so a long list does not look
        /// up every image at once.
        /// </summary>
        public ImageUrlManager ImageUrlManager
        {
            get
            {
                if (!_isImageLoadStarted && Data != null)
                {
                    _isImageLoadStarted = true;
                    if (Data.UserListItemType == UserListItemType.Movie)
                    {
                        // Movies are looked up by their IMDb id, as the image manager expects.
                        _imageUrlManager.TargetMediaItemType = MediaItemType.Movie;
                        _imageUrlManager.InitImageUrlAsync(Data.ImdbId, ShowImageType.TvPoster, ShowImageType.PosterSmall, Data.TmdbId).FireAndForgetSafeAsync();
                    }
                    else
                    {
                        _imageUrlManager.TargetMediaItemType = MediaItemType.Show;
                        _imageUrlManager.InitImageUrlAsync(Data.TvdbId, ShowImageType.TvPoster, ShowImageType.PosterSmall, Data.TmdbId).FireAndForgetSafeAsync();
                    }
                }

                return _imageUrlManager;
            }
        }
    }
}
