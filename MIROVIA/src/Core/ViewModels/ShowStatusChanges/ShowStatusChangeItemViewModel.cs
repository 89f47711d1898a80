using System.Threading.Tasks;
using MIROVIA.Common;
using MIROVIA.Core.Infra;
using MIROVIA.Domain;
using MIROVIA.i18n;

namespace MIROVIA.Core.ViewModels.ShowStatusChanges {
    public class ShowStatusChangeItemViewModel : BaseViewModel {
        public ImageUrlManager ImageUrlManager { get; } = new(false);

        public ShowStatusChangeItemViewModel(ShowStatusChange showStatusChange) {
            Data = showStatusChange;
            // The poster loads in the background so construction never waits on it; the null
            // argument is passed through as given and the image fills in later.
            TaskUtilities.FireAndForgetSafeAsync(ImageUrlManager.InitImageUrlAsync(showStatusChange.TvdbId, ShowImageType.TvPoster, ShowImageType.PosterSmall, showStatusChange.TmdbId, false), null);
            // Both statuses pass through ConvertShowStatus before formatting, so the label reads
            // as the translated old status followed by the new one (as the notification's title).
            Label = $"{showStatusChange.PreviousStatus.ConvertShowStatus()} → {showStatusChange.NewStatus.ConvertShowStatus()}";
        }

        public ShowStatusChange Data { get; set; }

        public string Label { get; set; }
    }
}
