/*
 * Backs one show's entry in the user's statistics: the watched-episode and watched-time labels, an
 * id, and a display index. The constructor queues image resolution for a poster, a banner and a
 * clear-art image on the thread pool. Each manager's URL therefore fills in after construction.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MIROVIA.Common;
using MIROVIA.Domain;

namespace MIROVIA.Core.ViewModels.Home
{
    public class ShowStatsViewModel
    {
        public string WatchedEpisodeLabel { get; set; }
        public string WatchedTimeLabel { get; set; }
        public ImageUrlManager ImageUrlManager { get; } = new ImageUrlManager(true);
        public ImageUrlManager BannerImageUrlManager { get; } = new ImageUrlManager(false);

        public ImageUrlManager ClearArtUrlManager { get; } = new ImageUrlManager(false);
        public string ShowId { get; set; }

        public int HumanIndex { get; set; }

        public ShowStatsViewModel(int watchedEpisodeCount, int totalWatchedTime, string tvDbId, string showId, int humanIndex, string tmDbId)
        {
            // Runs without being awaited, so the constructor returns before any image lookup
            // starts. The label fields below are set on the calling thread.
            Task.Run(() => { InitImages(tvDbId, tmDbId); });

            ShowId = showId;
            HumanIndex = humanIndex;

            WatchedEpisodeLabel = String.Format(watchedEpisodeCount > 1 ? i18n.Translations.Home_UserStats_Code_WatchedEpisodeLabelPlural : i18n.Translations.Home_UserStats_Code_WatchedEpisodeLabelPlural, watchedEpisodeCount);
            // The value is treated as minutes; for example, 90 becomes a TimeSpan of 1.5 hours
            // before being formatted. Zero or a negative value gives the no-time-spent text.
            WatchedTimeLabel = totalWatchedTime > 0
                ? (TimeSpan.FromMinutes(totalWatchedTime)).ToHumanReadableTimeSpanString()
                : i18n.Translations.Home_UserStats_Code_NoTimeSpent;
        }

        private void InitImages(string tvDbId, string tmDbId)
        {
            // A null tvDbId is passed on as an empty string, while tmDbId is passed unchanged.
            // Each call is started and handed to FireAndForgetSafeAsync rather than awaited, so
            // the three lookups run concurrently.
            ImageUrlManager.InitImageUrlAsync(tvDbId ?? string.Empty, ShowImageType.PosterHigh, new List<ShowImageType> { ShowImageType.TvPoster }, tmDbId).FireAndForgetSafeAsync();

            BannerImageUrlManager.InitImageUrlAsync(tvDbId ?? string.Empty, ShowImageType.TvBanner, new List<ShowImageType> { ShowImageType.SeasonBanner, ShowImageType.SeasonPoster }, tmDbId).FireAndForgetSafeAsync();

            ClearArtUrlManager.InitImageUrlAsync(tvDbId ?? string.Empty, ShowImageType.ClearArt, new List<ShowImageType> { ShowImageType.Logo }, tmDbId).FireAndForgetSafeAsync();
        }
    }
}
