/*
 * Describes the in-app purchase contract: callers initialize it, read ownership flags and the
 * Should* capability flags, start purchases, and subscribe to ValueChanged. Each Buy method except
 * BuyRemoveAds returns a bool result. Only the combo, combo subscription, calendar sync and
 * thank-you flags can be set through this interface.
 */
using System;
using System.Threading.Tasks;

namespace MIROVIA.Common
{
    public interface IInAppPurchaseManager
    {
        Task EnsureInitAsync();
        void ReInit();

        bool ShouldRemoveAds { get; }
        bool ShouldLetYouCustomizeUI { get; }
        bool ShouldLetYouSyncCalendar { get; }
        bool IsRemoveAdsBuyed { get; }
        bool IsComboBuyed { get; set; }
        bool IsComboSubscriptionBuyed { get; set; }
        bool IsCalendarSyncBuyed { get; set; }
        bool IsUICustomizeBuyed { get; }
        bool IsThankYouBuyed { get; set; }

        Task<bool> BuyUiCustomizeAsync();
        Task<bool> BuyThankYouAsync();
        Task<bool> BuyCalendarSyncAsync();
        Task<bool> BuyComboAsync();
        Task<bool> BuyComboSubscriptionAsync();
        Task BuyRemoveAds();
        event EventHandler<EventArgs> ValueChanged;
    }
}
