/*
 * Tracks which in-app products and which subscription the user owns on Android, using the
 * CrossInAppBilling plugin. Each ownership flag is stored in Preferences, so it persists between
 * launches. EnsureInitAsync starts InitAsync once. InitAsync connects to the store and rebuilds
 * the flags from the owned purchases. It also acknowledges or consumes purchases that are still
 * unacknowledged, caches localized prices in LocalSettingsService and raises ValueChanged. Each
 * Buy method runs one purchase flow and updates the matching flag. Every store session in this
 * class runs its connect, work and disconnect steps under the same AsyncLock. The Should
 * properties combine the flags into the features the app unlocks.
 */
using Plugin.InAppBilling;
using System.Threading.Tasks;
using MIROVIA.Common;
using MIROVIA.Core;
using MIROVIA.Core.Common;
using MIROVIA.AsyncHelpers;
using Application = Android.App.Application;
using MIROVIA.Helpers.IOC;
using System;
using Microsoft.Maui.Storage;

namespace MIROVIA.Droid.UI.Services;
/// <summary>
/// The only in-memory state is the init task and the lock. The ownership flags live in Preferences
/// keys that match the property names, so any two instances read and write the same values.
/// </summary>
public sealed class AndroidInAppPurchaseManager : IInAppPurchaseManager
{


    /// <summary>
    /// Rebuilds ownership from the store while holding the connection lock. The work runs only when
    /// ConnectAsync returns true; otherwise the stored flags stay as they are and no event is
    /// raised. Exceptions thrown inside the try are recorded for analytics and not rethrown. The
    /// finally block disconnects whether or not the connection succeeded.
    /// </summary>
    private async Task InitAsync()
    {
        // The Buy methods and UnbindAsync take this same lock, so a purchase started during init
        // waits until init has disconnected.
        using (await this._serviceConnectionAsyncLock.LockAsync())
        {
            try
            {
                var connected = await CrossInAppBilling.Current.ConnectAsync(true);
                if (connected)
                {
                    var purchases = await CrossInAppBilling.Current.GetPurchasesAsync(ItemType.InAppPurchase);

                    // The throw lands in the catch below, so a null list is only logged. This
                    // happens before the reset on the next step, so the stored flags are left
                    // untouched.
                    if (purchases == null)
                        throw new ArgumentNullException(nameof(purchases));

                    var stringInvariantCaseInsesitive = StringComparison.InvariantCultureIgnoreCase;

                    // These three flags are cleared before the loop, so a product that the store
                    // no longer returns reads as not owned. IsThankYouBuyed and IsComboBuyed are
                    // not cleared here, so this loop can only set them to true.
                    IsRemoveAdsBuyed = IsUICustomizeBuyed = IsCalendarSyncBuyed = false;

                    // Each purchase is tested against every product code. Ids are compared
                    // ignoring case, and only the Purchased state counts, so a pending purchase
                    // leaves its flag false.
                    foreach (var purchase in purchases)
                    {
                        if (ProductCodeRemoveAds.Equals(purchase.ProductId, stringInvariantCaseInsesitive) && purchase.State == PurchaseState.Purchased)
                        {
                            // A purchase that was never acknowledged, for example because
                            // acknowledgement did not happen in the Buy method, is finalized here
                            // on a later init.
                            if (purchase.IsAcknowledged == false)
                                await CrossInAppBilling.Current.FinalizePurchaseAsync(purchase.PurchaseToken);

                            IsRemoveAdsBuyed = true;
                        }

                        if (ProductCodeUICustomize.Equals(purchase.ProductId, stringInvariantCaseInsesitive) && purchase.State == PurchaseState.Purchased)
                        {
                            if (purchase.IsAcknowledged == false)
                                await CrossInAppBilling.Current.FinalizePurchaseAsync(purchase.PurchaseToken);

                            IsUICustomizeBuyed = true;
                        }

                        if (ProductCodeThankYou.Equals(purchase.ProductId, stringInvariantCaseInsesitive) && purchase.State == PurchaseState.Purchased)
                        {
                            // ThankYou is consumed instead of finalized, which makes it
                            // purchasable again. BuyThankYouAsync follows the same rule.
                            if (purchase.IsAcknowledged == false)
                                await CrossInAppBilling.Current.ConsumePurchaseAsync(ProductCodeThankYou, purchase.PurchaseToken);

                            IsThankYouBuyed = true;  // ThankYou must be consumed !
                        }

                        // Calendar sync follows the same finalize-then-flag pattern as remove-ads
                        // and UI customization.
                        if (ProductCodeCalendarSync.Equals(purchase.ProductId, stringInvariantCaseInsesitive) && purchase.State == PurchaseState.Purchased)
                        {
                            if (purchase.IsAcknowledged == false)
                                await CrossInAppBilling.Current.FinalizePurchaseAsync(purchase.PurchaseToken);

                            IsCalendarSyncBuyed = true;
                        }
                        // The combo flag is set through its setter. While debug mode is on, its
                        // getter still reads false.
                        if (ProductCodeCombo.Equals(purchase.ProductId, stringInvariantCaseInsesitive) && purchase.State == PurchaseState.Purchased)
                        {
                            if (purchase.IsAcknowledged == false)
                                await CrossInAppBilling.Current.FinalizePurchaseAsync(purchase.PurchaseToken);

                            IsComboBuyed = true;
                        }
                    }

                    // Subscription ownership and subscription price are loaded on this same
                    // connection before the in-app prices. Both helpers assume the connection is
                    // open and the lock is held.
                    await this.LoadProductSubscriptionPurchasesAsync();
                    await LoadProductSubscriptionInfosAsync();

                    // A single call requests all five in-app codes. For each product it gets back,
                    // the loop below overwrites the last seen localized price string for that
                    // product.
                    var products = await CrossInAppBilling.Current.GetProductInfoAsync(ItemType.InAppPurchase, ProductCodeRemoveAds, ProductCodeCombo, ProductCodeCalendarSync, ProductCodeThankYou, ProductCodeUICustomize);

                    // Returning here skips RaiseValueChanged; the finally block still disconnects.
                    if (products == null)
                        return;

                    foreach (var product in products)
                    {
                        if (ProductCodeRemoveAds.Equals(product.ProductId, stringInvariantCaseInsesitive))
                            LocalSettingsService.Instance.IAP_LastSeenRemoveAdsPrice = product.LocalizedPrice;

                        if (ProductCodeCombo.Equals(product.ProductId, stringInvariantCaseInsesitive))
                            LocalSettingsService.Instance.IAP_LastSeenComboPrice = product.LocalizedPrice;

                        if (ProductCodeThankYou.Equals(product.ProductId, stringInvariantCaseInsesitive))
                            LocalSettingsService.Instance.IAP_LastSeenThankYouPrice = product.LocalizedPrice;

                        if (ProductCodeUICustomize.Equals(product.ProductId, stringInvariantCaseInsesitive))
                            LocalSettingsService.Instance.IAP_LastSeenUICustomizePrice = product.LocalizedPrice;

                        if (ProductCodeCalendarSync.Equals(product.ProductId, stringInvariantCaseInsesitive))
                            LocalSettingsService.Instance.IAP_LastSeenCalendarSyncPrice = product.LocalizedPrice;

                    }

                    // Listeners are notified only after both the flags and the cached prices have
                    // been updated.
                    RaiseValueChanged();
                }
            }
            catch (Exception ex)
            {
                ErrorManagementService.RecordExceptionForAnalytic(ex, nameof(AndroidInAppPurchaseManager), nameof(InitAsync));
            }
            finally
            {
                // If Current is null, this yields a null task, which is skipped rather than
                // awaited.
                var disconnectTask = CrossInAppBilling.Current?.DisconnectAsync();
                if (disconnectTask != null)
                    await disconnectTask;
            }
        }
    }

    /// <summary>
    /// Sets IsComboSubscriptionBuyed from the subscription purchases. No acknowledgement is done
    /// here.
    /// </summary>
    private async Task LoadProductSubscriptionPurchasesAsync()
    {
        var stringInvariantCaseInsesitive = StringComparison.InvariantCultureIgnoreCase;

        var purchases = await CrossInAppBilling.Current.GetPurchasesAsync(ItemType.Subscription);

        // The flag is cleared first, so a null or empty list means not subscribed.
        this.IsComboSubscriptionBuyed = false;

        if (purchases != null)
        {
            foreach (var purchase in purchases)
            {
                if (ProductCodeComboSubscription.Equals(purchase.ProductId, stringInvariantCaseInsesitive))
                {
                    // Unlike the in-app loop, Restored also counts as owned. If the code appears
                    // more than once, the last matching entry decides the flag.
                    this.IsComboSubscriptionBuyed = purchase.State == PurchaseState.Purchased || purchase.State == PurchaseState.Restored;
                }
            }
        }
    }

    /// <summary>
    /// Caches the localized subscription price. A null product list leaves the previously cached
    /// price in place.
    /// </summary>
    private static async Task LoadProductSubscriptionInfosAsync()
    {
        var stringInvariantCaseInsesitive = StringComparison.InvariantCultureIgnoreCase;
        var products = await CrossInAppBilling.Current.GetProductInfoAsync(ItemType.Subscription, ProductCodeComboSubscription);
        if (products != null)
        {
            foreach (var product in products)
            {
                if (ProductCodeComboSubscription.Equals(product.ProductId, stringInvariantCaseInsesitive))
                    LocalSettingsService.Instance.IAP_LastSeenComboSubscriptionPrice = product.LocalizedPrice;
            }
        }
    }

    /// <summary>
    /// The first call starts InitAsync; later calls await that same task, so several callers share
    /// one init. If awaiting it throws, a fresh init is started and awaited once, and an exception
    /// from that retry reaches the caller.
    /// </summary>
    public async Task EnsureInitAsync()
    {
        try
        {
            if (_initTask == null)
            {
                ReInit();
            }

            await _initTask;
        }
        catch
        {
            // ReInit replaces the shared task, so this retry and any later EnsureInitAsync calls
            // await the new run.
            ReInit();
            await _initTask;

            // on rethrow pas pour continuer la vie de l'application
        }
    }

    /// <summary>
    /// Starts a new init without awaiting it and stores the task for EnsureInitAsync. Because
    /// InitAsync takes the lock, a call made during a purchase runs its refresh after that purchase
    /// finishes.
    /// </summary>
    public void ReInit()
    {
        this._initTask = InitAsync();
    }

    #region IInAppPurchaseManager SUBSCRIPTION

    /// <summary>
    /// Every flag reads and writes the Preferences key that matches its property name, with false
    /// as the default. No field caches the value.
    /// </summary>
    public bool IsComboSubscriptionBuyed
    {
        get
        {
            return Preferences.Default.Get("IsComboSubscriptionBuyed", false);
        }
        set
        {
            Preferences.Default.Set("IsComboSubscriptionBuyed", value);
        }
    }

    public bool IsCalendarSyncBuyed
    {
        get
        {
            return Preferences.Default.Get("IsCalendarSyncBuyed", false);
        }
        set
        {
            Preferences.Default.Set("IsCalendarSyncBuyed", value);
        }
    }

    /// <summary>
    /// While debug mode is enabled in LocalSettingsService, the getter reads false whatever value
    /// is stored. The setter still writes the real value, so turning debug mode off brings the
    /// stored value back.
    /// </summary>
    public bool IsRemoveAdsBuyed
    {
        get
        {
            // for the moment don't let people buy and source... let me debug in prod :D (bastards!!)
            return !LocalSettingsService.Instance.IsDebugEnabled && Preferences.Default.Get("IsRemoveAdsBuyed", false);
        }
        set
        {
            Preferences.Default.Set("IsRemoveAdsBuyed", value);
        }
    }

    public bool IsUICustomizeBuyed
    {
        get
        {
            return Preferences.Default.Get("IsUICustomizeBuyed", false);
        }
        set
        {
            Preferences.Default.Set("IsUICustomizeBuyed", value);
        }
    }

    /// <summary>
    /// Gated by debug mode in the same way as IsRemoveAdsBuyed.
    /// </summary>
    public bool IsComboBuyed
    {
        get
        {
            // for the moment don't let people buy and source... let me debug in prod :D (bastards!!)
            return !LocalSettingsService.Instance.IsDebugEnabled && Preferences.Default.Get("IsComboBuyed", false);
        }
        set
        {
            Preferences.Default.Set("IsComboBuyed", value);
        }
    }

    public bool IsThankYouBuyed
    {
        get
        {
            return Preferences.Default.Get("IsThankYouBuyed", false);
        }
        set
        {
            Preferences.Default.Set("IsThankYouBuyed", value);
        }
    }

    /// <summary>
    /// Ads_IsDisplayForced overrides every purchase. Otherwise any one of combo, combo subscription
    /// or remove-ads is enough. For example, a combo subscription with forced display off gives
    /// true, and the same subscription with forced display on gives false.
    /// </summary>
    public bool ShouldRemoveAds
    {
        get
        {
            // if user has the "IsComboEnabled", has de "IsRemoveAdsBuyed" or is subscription user : let me remove the ads
            return !LocalSettingsService.Instance.Ads_IsDisplayForced && (this.IsComboBuyed || this.IsComboSubscriptionBuyed || this.IsRemoveAdsBuyed);
        }
    }

    /// <summary>
    /// No setting overrides this one: combo, combo subscription or the single UI customization
    /// purchase each unlocks it.
    /// </summary>
    public bool ShouldLetYouCustomizeUI
    {
        get
        {
            return this.IsComboBuyed || this.IsComboSubscriptionBuyed || this.IsUICustomizeBuyed;
        }
    }

    /// <summary>
    /// Unlocked by combo, combo subscription or the single calendar sync purchase.
    /// </summary>
    public bool ShouldLetYouSyncCalendar
    {
        get
        {
            return this.IsComboBuyed || this.IsComboSubscriptionBuyed || this.IsCalendarSyncBuyed;
        }
    }

    #endregion

    #region IInAppPurchaseManager

    /// <summary>
    /// Held across the whole connect, work and disconnect sequence of every store session, because
    /// they all share the single CrossInAppBilling.Current connection.
    /// </summary>
    private readonly AsyncLock _serviceConnectionAsyncLock = new AsyncLock();
    /// <summary>
    /// Null until EnsureInitAsync or ReInit first runs. It holds the latest init, so later callers
    /// await that run instead of starting another.
    /// </summary>
    private Task _initTask;

    /// <summary>
    /// Returns true when the stored flag already says owned, or when the store returned any
    /// non-pending result, whether bought or not. Returns false when connecting fails, the purchase
    /// comes back null, the payment is pending, or an exception was recorded.
    /// </summary>
    public async Task<bool> BuyUiCustomizeAsync()
    {
        using (await this._serviceConnectionAsyncLock.LockAsync())
        {
            if (this.IsUICustomizeBuyed)
            {
                // The toast tasks in this class are not awaited, so the flow goes on without
                // waiting for the toast.
                ServiceLocatorMirovia.MessageService.DisplayToastAsync("Product already bought : thank-you again !", false);
                return true;
            }
            // Stays false on every path that does not reach a non-pending store result.
            var result = false;
            try
            {
                var connected = await CrossInAppBilling.Current.ConnectAsync(true);
                // The already-owned check happens before connecting, so the early return above
                // never reaches the finally disconnect.
                if (!connected)
                {
                    ServiceLocatorMirovia.MessageService.DisplayToastAsync(i18n.Translations.Billing_CannotConnectYouToTheStore, false);
                }
                else
                {
                    // Waits for a current Activity, which the plugin needs to show the store
                    // purchase dialog.
                    await Microsoft.Maui.ApplicationModel.Platform.WaitForActivityAsync();

                    var purchase = await CrossInAppBilling.Current.PurchaseAsync(ProductCodeUICustomize, ItemType.InAppPurchase);
                    if (purchase != null)
                    {
                        // Restored counts as owned here, while InitAsync counts only Purchased.
                        this.IsUICustomizeBuyed = purchase.State == PurchaseState.Purchased || purchase.State == PurchaseState.Restored;
                        // For a pending payment the flag has just been set false and nothing is
                        // finalized. InitAsync finalizes the purchase later, once the store
                        // reports Purchased.
                        if (purchase.State == PurchaseState.Purchasing)
                        {
                            ServiceLocatorMirovia.MessageService.DisplayToastAsync(i18n.Translations.InAppPurchasePaymentPending_Message, false);
                        }
                        else
                        {
                            // The event is raised before FinalizePurchaseAsync, so listeners are
                            // notified even if finalizing throws. An unfinalized purchase is then
                            // finalized by the next InitAsync.
                            RaiseValueChanged();
                            if (this.IsUICustomizeBuyed)
                            {
                                await CrossInAppBilling.Current.FinalizePurchaseAsync(purchase.PurchaseToken);
                                ServiceLocatorMirovia.MessageService.DisplayToastAsync(i18n.Translations.InAppPurchasePayment_Thanks_Message, false);
                            }
                            result = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorManagementService.RecordExceptionForAnalytic(ex, nameof(AndroidInAppPurchaseManager), nameof(BuyUiCustomizeAsync));
            }
            finally
            {
                // Runs after a failed connect as well as after a purchase or an exception.
                await CrossInAppBilling.Current.DisconnectAsync();
            }

            return result;
        }
    }

    /// <summary>
    /// Same flow and return rules as BuyUiCustomizeAsync, applied to the calendar sync product.
    /// </summary>
    public async Task<bool> BuyCalendarSyncAsync()
    {
        using (await this._serviceConnectionAsyncLock.LockAsync())
        {
            if (this.IsCalendarSyncBuyed)
            {
                ServiceLocatorMirovia.MessageService.DisplayToastAsync("Product already bought : thank-you again !", false);
                return true;
            }

            var result = false;
            try
            {
                var connected = await CrossInAppBilling.Current.ConnectAsync(true);
                if (!connected)
                {
                    ServiceLocatorMirovia.MessageService.DisplayToastAsync(i18n.Translations.Billing_CannotConnectYouToTheStore, false);
                }
                else
                {
                    await Microsoft.Maui.ApplicationModel.Platform.WaitForActivityAsync();

                    var purchase = await CrossInAppBilling.Current.PurchaseAsync(ProductCodeCalendarSync, ItemType.InAppPurchase);
                    if (purchase != null)
                    {
                        this.IsCalendarSyncBuyed = purchase.State == PurchaseState.Purchased || purchase.State == PurchaseState.Restored;
                        if (purchase.State == PurchaseState.Purchasing)
                        {
                            ServiceLocatorMirovia.MessageService.DisplayToastAsync(i18n.Translations.InAppPurchasePaymentPending_Message, false);
                        }
                        else
                        {
                            RaiseValueChanged();
                            if (this.IsCalendarSyncBuyed)
                            {
                                await CrossInAppBilling.Current.FinalizePurchaseAsync(purchase.PurchaseToken);
                                ServiceLocatorMirovia.MessageService.DisplayToastAsync(i18n.Translations.InAppPurchasePayment_Thanks_Message, false);
                            }
                            result = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorManagementService.RecordExceptionForAnalytic(ex, nameof(AndroidInAppPurchaseManager), nameof(BuyCalendarSyncAsync));
            }
            finally
            {
                await CrossInAppBilling.Current.DisconnectAsync();
            }

            return result;
        }
    }

    /// <summary>
    /// Has no already-owned check, so it can be run again after each consumed purchase.
    /// </summary>
    public async Task<bool> BuyThankYouAsync()
    {
        using (await this._serviceConnectionAsyncLock.LockAsync())
        {
            var result = false;
            try
            {
                var connected = await CrossInAppBilling.Current.ConnectAsync(true);
                if (!connected)
                {
                    ServiceLocatorMirovia.MessageService.DisplayToastAsync(i18n.Translations.Billing_CannotConnectYouToTheStore, false);
                }
                else
                {
                    await Microsoft.Maui.ApplicationModel.Platform.WaitForActivityAsync();

                    var purchase = await CrossInAppBilling.Current.PurchaseAsync(ProductCodeThankYou, ItemType.InAppPurchase);
                    if (purchase != null)
                    {
                        // ValueChanged is raised right after this, before the pending check, so it
                        // also fires for a pending payment.
                        this.IsThankYouBuyed = purchase.State == PurchaseState.Purchased || purchase.State == PurchaseState.Restored;
                        RaiseValueChanged();

                        if (purchase.State == PurchaseState.Purchasing)
                        {
                            ServiceLocatorMirovia.MessageService.DisplayToastAsync(i18n.Translations.InAppPurchasePaymentPending_Message, false);
                        }
                        else
                        {
                            if (this.IsThankYouBuyed) // ThankYou must be consumed, so "purchased"
                            {
                                // Consumed instead of finalized, so the product can be bought
                                // again.
                                await CrossInAppBilling.Current.ConsumePurchaseAsync(ProductCodeThankYou, purchase.PurchaseToken);
                                ServiceLocatorMirovia.MessageService.DisplayToastAsync(i18n.Translations.InAppPurchasePayment_Thanks_Message, false);
                            }

                            result = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorManagementService.RecordExceptionForAnalytic(ex, nameof(AndroidInAppPurchaseManager), nameof(BuyThankYouAsync));
            }
            finally
            {
                await CrossInAppBilling.Current.DisconnectAsync();
            }

            return result;
        }
    }

    /// <summary>
    /// Same flow as the in-app purchases, but with ItemType.Subscription. The owned check sits
    /// inside the try, so its early return of true still runs the finally and calls DisconnectAsync
    /// without having connected.
    /// </summary>
    public async Task<bool> BuyComboSubscriptionAsync()
    {
        using (await this._serviceConnectionAsyncLock.LockAsync())
        {
            var result = false;
            try
            {
                if (this.IsComboSubscriptionBuyed)
                {
                    ServiceLocatorMirovia.MessageService.DisplayToastAsync("Product already bought : thank-you again !", false);
                    return true;
                }

                var connected = await CrossInAppBilling.Current.ConnectAsync(true);
                if (!connected)
                {
                    ServiceLocatorMirovia.MessageService.DisplayToastAsync(i18n.Translations.Billing_CannotConnectYouToTheStore, false);
                }
                else
                {
                    await Microsoft.Maui.ApplicationModel.Platform.WaitForActivityAsync();

                    var purchase = await CrossInAppBilling.Current.PurchaseAsync(ProductCodeComboSubscription, ItemType.Subscription);
                    if (purchase != null)
                    {
                        // Restored counts as subscribed here, matching
                        // LoadProductSubscriptionPurchasesAsync.
                        this.IsComboSubscriptionBuyed = purchase.State == PurchaseState.Purchased || purchase.State == PurchaseState.Restored;

                        if (purchase.State == PurchaseState.Purchasing)
                        {
                            ServiceLocatorMirovia.MessageService.DisplayToastAsync(i18n.Translations.InAppPurchasePaymentPending_Message, false);
                        }
                        else
                        {
                            if (this.IsComboSubscriptionBuyed)
                            {
                                await CrossInAppBilling.Current.FinalizePurchaseAsync(purchase.PurchaseToken);
                                ServiceLocatorMirovia.MessageService.DisplayToastAsync(i18n.Translations.InAppPurchasePayment_Thanks_Message, false);
                            }
                            // Unlike BuyUiCustomizeAsync, the event is raised here after
                            // finalizing.
                            RaiseValueChanged();
                            result = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorManagementService.RecordExceptionForAnalytic(ex, nameof(AndroidInAppPurchaseManager), nameof(BuyComboSubscriptionAsync));
            }
            finally
            {
                await CrossInAppBilling.Current.DisconnectAsync();
            }

            return result;
        }
    }

    /// <summary>
    /// While debug mode is on, IsComboBuyed reads false, so the owned check below never returns
    /// early. As with the subscription, that check is inside the try, so the finally still runs.
    /// </summary>
    public async Task<bool> BuyComboAsync()
    {
        using (await this._serviceConnectionAsyncLock.LockAsync())
        {
            var result = false;
            try
            {
                if (this.IsComboBuyed)
                {
                    ServiceLocatorMirovia.MessageService.DisplayToastAsync("Product already bought : thank-you again !", false);
                    return true;
                }

                var connected = await CrossInAppBilling.Current.ConnectAsync(true);
                if (!connected)
                {
                    ServiceLocatorMirovia.MessageService.DisplayToastAsync(i18n.Translations.Billing_CannotConnectYouToTheStore, false);
                }
                else
                {
                    await Microsoft.Maui.ApplicationModel.Platform.WaitForActivityAsync();
                    var purchase = await CrossInAppBilling.Current.PurchaseAsync(ProductCodeCombo, ItemType.InAppPurchase);
                    if (purchase != null)
                    {
                        this.IsComboBuyed = purchase.State == PurchaseState.Purchased || purchase.State == PurchaseState.Restored;
                        if (purchase.State == PurchaseState.Purchasing)
                        {
                            ServiceLocatorMirovia.MessageService.DisplayToastAsync(i18n.Translations.InAppPurchasePaymentPending_Message, false);
                        }
                        else
                        {
                            if (this.IsComboBuyed)
                            {
                                await CrossInAppBilling.Current.FinalizePurchaseAsync(purchase.PurchaseToken);
                                ServiceLocatorMirovia.MessageService.DisplayToastAsync(i18n.Translations.InAppPurchasePayment_Thanks_Message, false);
                            }

                            RaiseValueChanged();
                            result = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorManagementService.RecordExceptionForAnalytic(ex, nameof(AndroidInAppPurchaseManager), nameof(BuyComboAsync));
            }
            finally
            {
                await CrossInAppBilling.Current.DisconnectAsync();
            }

            return result;
        }
    }

    /// <summary>
    /// Returns no result, unlike the other Buy methods. Callers learn the outcome only through
    /// ValueChanged and the flags.
    /// </summary>
    public async Task BuyRemoveAds()
    {
        using (await this._serviceConnectionAsyncLock.LockAsync())
        {
            if (this.IsRemoveAdsBuyed)
            {
                ServiceLocatorMirovia.MessageService.DisplayToastAsync("Product already bought : thank-you again !", false);
                return;
            }

            try
            {
                var connected = await CrossInAppBilling.Current.ConnectAsync(true);
                if (!connected)
                {
                    ServiceLocatorMirovia.MessageService.DisplayToastAsync(i18n.Translations.Billing_CannotConnectYouToTheStore, false);
                }
                else
                {
                    await Microsoft.Maui.ApplicationModel.Platform.WaitForActivityAsync();

                    var purchase = await CrossInAppBilling.Current.PurchaseAsync(ProductCodeRemoveAds, ItemType.InAppPurchase);
                    if (purchase != null)
                    {
                        this.IsRemoveAdsBuyed = purchase.State == PurchaseState.Purchased || purchase.State == PurchaseState.Restored;
                        if (purchase.State == PurchaseState.Purchasing)
                        {
                            ServiceLocatorMirovia.MessageService.DisplayToastAsync(i18n.Translations.InAppPurchasePaymentPending_Message, false);
                        }
                        else
                        {
                            if (this.IsRemoveAdsBuyed)
                            {
                                await CrossInAppBilling.Current.FinalizePurchaseAsync(purchase.PurchaseToken);
                                ServiceLocatorMirovia.MessageService.DisplayToastAsync(i18n.Translations.InAppPurchasePayment_Thanks_Message, false);
                            }

                            RaiseValueChanged();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorManagementService.RecordExceptionForAnalytic(ex, nameof(AndroidInAppPurchaseManager), nameof(BuyRemoveAds));
            }
            finally
            {
                await CrossInAppBilling.Current.DisconnectAsync();
            }
        }
    }

    /// <summary>
    /// Carries no data, so handlers have to re-read the flags and the cached prices.
    /// </summary>
    public event EventHandler<EventArgs> ValueChanged;

    private void RaiseValueChanged()
    {
        this.ValueChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Store product ids. Every comparison with store data ignores case.
    /// </summary>
    const string ProductCodeRemoveAds = "mirovia.removeads";
    const string ProductCodeCombo = "mirovia.combo";
    const string ProductCodeUICustomize = "mirovia.uicustomize";
    const string ProductCodeThankYou = "mirovia.thankyou";
    const string ProductCodeCalendarSync = "mirovia.calendarsync";
    const string ProductCodeComboSubscription = "mirovia.combosubscription"; // subscription


    /// <summary>
    /// Taking the lock means it cannot disconnect in the middle of an init or a purchase. It blocks
    /// on the disconnect task while holding the lock.
    /// </summary>
    public async Task UnbindAsync()
    {
        using (await this._serviceConnectionAsyncLock.LockAsync())
        {
            CrossInAppBilling.Current.DisconnectAsync().Wait();
        }
    }

    #endregion
}
