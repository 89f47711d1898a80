using MIROVIA.Common;
using MIROVIA.Domain.Enums;
using MIROVIA.MVVM;

namespace MIROVIA.Core.Infra
{
    public abstract class SuggestionItemBase : BindableBase
    {
        /// <summary>
        /// Both image managers take the media type given here and are set up with the query cache
        /// turned off.
        /// </summary>
        protected SuggestionItemBase(MediaItemType mediaItemType)
        {
            MediaItemType = mediaItemType;
            ImageUrlManager = new ImageUrlManager(true) { UseQueryCache = false, TargetMediaItemType = MediaItemType };
            WideImageUrlManager = new ImageUrlManager(true) { UseQueryCache = false, TargetMediaItemType = MediaItemType };
        }

        /// <summary>
        /// An ad entry in the suggestion list and not a media result.
        /// </summary>
        public bool IsAd { get; set; }
        public string Id { get; protected set; }
        /// <summary>
        /// Defines if the suggestion item is not about a media, but specialized in a "show more" type of actions
        /// </summary>
        public bool IsShowMoreButton { get; set; }
        public bool IsARecommendation { get; set; }

        public MediaItemType MediaItemType { get; }

        public ImageUrlManager ImageUrlManager { get; }
        public ImageUrlManager WideImageUrlManager { get; }
    }
}
