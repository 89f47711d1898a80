/*
 * Declares the service for toast, badge and tile notifications, including show-specific
 * announcements. It also declares NotificationDelay, which lists delay choices before or after an
 * event.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using MIROVIA.Domain;

namespace MIROVIA.Core.Common
{
    public interface INotificationsService
    {
        Task ClearAllToastNotificationsAsync();
        Task ClearIncomingEpisodeToastNotificationsForShowAsync(string showId);
        Task ManageBadgeNotificationsAsync();
        Task ManageNotificationsAndTilesAsync();
        /// <summary>
        /// This overload takes the episode count, show count and home items directly, while the
        /// parameterless overload takes no such inputs.
        /// </summary>
        Task ManageNotificationsAndTilesAsync(int episodeLeft, int showCount, List<InfoOnHome> getInfoOnHome);
        Task DisplayReleaseDateAnnouncedForSeasonOfShowAsync(int season, ShowInfo matchingShow);
        Task DisplayChangeOfStatusForShowAsync(string previousStatus, string newStatus, ShowInfo matchingShow);
        Task TestNotificationAsync();
        void DisplayDebugNotification(string title, string body);
    }

    /// <summary>
    /// Several members have fixed values, so the numbers do not follow the declaration order. For
    /// example, _12Hours is 4, _ADay then follows as 5, and _2Hours is 13. Adding or reordering
    /// members changes the number behind any stored or compared value.
    /// </summary>
    public enum NotificationDelay
    {
        None,
        _5Minutes,
        _15Minutes,
        _60Minutes,
        _2Hours = 13,
        _3Hours,
        _6Hours,
        _8Hours,
        _10Hours,
        _12Hours = 4,
        _ADay,
        _5MinutesAfter,
        _15MinutesAfter,
        _60MinutesAfter,
        _12HoursAfter,
        _ADayAfter,
        _AWeek,
        _AWeekAfter,
        _2HoursAfter = 18
    }
}
