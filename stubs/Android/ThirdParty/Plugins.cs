// Stand-in for Plugin.CurrentActivity, Plugin.InAppBilling and the Microsoft.Maui.ApplicationModel members the app calls: the store has nothing paid unless a test sets a purchase with InAppBillingTestHook.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;

namespace Plugin.CurrentActivity
{
    public partial interface ICurrentActivity
    {
        Activity Activity { get; set; }

        void Init(Application application);
    }

    /// <summary>Activity is the one last set (the app sets it from its lifecycle callbacks), else the top of StandInScreen's back stack.</summary>
    public static partial class CrossCurrentActivity
    {
        static readonly ICurrentActivity _current = new CurrentActivityImplementation();

        public static ICurrentActivity Current => _current;

        sealed class CurrentActivityImplementation : ICurrentActivity
        {
            Activity _activity;

            public Activity Activity
            {
                get => _activity ?? StandInScreen.TopActivity;
                set => _activity = value;
            }

            /// <summary>
            /// This registers no lifecycle callbacks. The plugin's Init tracks the current activity
            /// through them; here Activity falls back to the back stack instead.
            /// </summary>
            public void Init(Application application)
            {
            }
        }
    }
}

namespace Plugin.InAppBilling
{
    public enum ItemType
    {
        InAppPurchase = 0,
        Subscription = 1,
    }

    public enum PurchaseState
    {
        Purchased = 0,
        Purchasing = 2,
        Restored = 4,
    }

    public partial class InAppBillingProduct
    {
        public string ProductId { get; set; }

        public string LocalizedPrice { get; set; }
    }

    public partial class InAppBillingPurchase
    {
        public string ProductId { get; set; }

        public string PurchaseToken { get; set; }

        public PurchaseState State { get; set; }

        public bool? IsAcknowledged { get; set; }
    }

    public partial interface IInAppBilling : IDisposable
    {
        Task<bool> ConnectAsync(bool enablePendingPurchases = true);

        Task DisconnectAsync();

        Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(ItemType itemType, params string[] productIds);

        Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType, CancellationToken cancellationToken = default);

        Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, string obfuscatedAccountId = null, string obfuscatedProfileId = null, string subOfferToken = null, CancellationToken cancellationToken = default);

        Task<IEnumerable<(string Id, bool Success)>> FinalizePurchaseAsync(params string[] transactionIdentifier);

        Task<bool> ConsumePurchaseAsync(string productId, string transactionIdentifier);
    }

    public partial class CrossInAppBilling
    {
        static readonly IInAppBilling _current = new StandInBilling();

        CrossInAppBilling()
        {
        }

        public static IInAppBilling Current => _current;

        /// <summary>
        /// Every product has a price; nothing is owned and a purchase is cancelled, unless a test set
        /// purchases with InAppBillingTestHook. Calls are recorded in StandInLog ("billing").
        /// </summary>
        sealed class StandInBilling : IInAppBilling
        {
            /// <summary>
            /// This always reports a connection. The plugin gives false when the billing service
            /// can't be reached.
            /// </summary>
            public Task<bool> ConnectAsync(bool enablePendingPurchases = true) => Task.FromResult(true);

            public Task DisconnectAsync() => Task.CompletedTask;

            public Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(ItemType itemType, params string[] productIds)
            {
                // Unlike the store, an unknown id still gets a product, and the one price is fixed
                // for every id.
                var products = (productIds ?? new string[0]).Select(id => new InAppBillingProduct { ProductId = id, LocalizedPrice = "0.99" }).ToList();
                return Task.FromResult<IEnumerable<InAppBillingProduct>>(products);
            }

            public Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType, CancellationToken cancellationToken = default)
            {
                return Task.FromResult<IEnumerable<InAppBillingPurchase>>(InAppBillingTestHook.Owned(itemType));
            }

            public Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, string obfuscatedAccountId = null, string obfuscatedProfileId = null, string subOfferToken = null, CancellationToken cancellationToken = default)
            {
                var purchase = InAppBillingTestHook.Owned(itemType).FirstOrDefault(p => p.ProductId == productId);
                StandInLog.Add("billing", "purchase " + productId + ": " + (purchase == null ? "cancelled" : purchase.State.ToString()));
                return Task.FromResult(purchase);
            }

            public Task<IEnumerable<(string Id, bool Success)>> FinalizePurchaseAsync(params string[] transactionIdentifier)
            {
                var result = (transactionIdentifier ?? new string[0]).Select(id => (id, InAppBillingTestHook.Acknowledge(id))).ToList();
                return Task.FromResult<IEnumerable<(string Id, bool Success)>>(result);
            }

            public Task<bool> ConsumePurchaseAsync(string productId, string transactionIdentifier)
            {
                return Task.FromResult(InAppBillingTestHook.Consume(productId, transactionIdentifier));
            }

            public void Dispose()
            {
            }
        }
    }

    /// <summary>Stand-in only, for tests: the purchases the store reports as owned.</summary>
    public static partial class InAppBillingTestHook
    {
        static readonly object _lock = new object();
        static readonly List<(ItemType Type, InAppBillingPurchase Purchase)> _owned = new List<(ItemType, InAppBillingPurchase)>();

        /// <summary>Makes the store report the product as owned (GetPurchasesAsync) and sell it (PurchaseAsync).</summary>
        public static InAppBillingPurchase SetPurchase(string productId, ItemType itemType = ItemType.InAppPurchase, PurchaseState state = PurchaseState.Purchased)
        {
            var purchase = new InAppBillingPurchase
            {
                ProductId = productId,
                PurchaseToken = "token-" + productId,
                State = state,
                IsAcknowledged = false,
            };
            lock (_lock)
            {
                _owned.RemoveAll(p => p.Purchase.ProductId == productId);
                _owned.Add((itemType, purchase));
            }
            return purchase;
        }

        public static void Clear()
        {
            lock (_lock)
            {
                _owned.Clear();
            }
        }

        internal static List<InAppBillingPurchase> Owned(ItemType itemType)
        {
            lock (_lock)
            {
                return _owned.Where(p => p.Type == itemType).Select(p => p.Purchase).ToList();
            }
        }

        internal static bool Acknowledge(string token)
        {
            lock (_lock)
            {
                var owned = _owned.FirstOrDefault(p => p.Purchase.PurchaseToken == token).Purchase;
                if (owned != null)
                {
                    owned.IsAcknowledged = true;
                }
                return owned != null;
            }
        }

        internal static bool Consume(string productId, string token)
        {
            lock (_lock)
            {
                return _owned.RemoveAll(p => p.Purchase.ProductId == productId && p.Purchase.PurchaseToken == token) > 0;
            }
        }
    }
}

namespace Microsoft.Maui.ApplicationModel
{
    /// <summary>The current activity is the top of StandInScreen's back stack.</summary>
    public static partial class Platform
    {
        public static Activity CurrentActivity => StandInScreen.TopActivity;

        public static Context AppContext => Application.Context;

        /// <summary>
        /// This does nothing, unlike MAUI's Platform.Init, which sets up the activity tracking that
        /// CurrentActivity reads; here CurrentActivity reads the back stack.
        /// </summary>
        public static void Init(Activity activity, Bundle bundle)
        {
        }

        /// <summary>Completes when an activity is resumed (at once when one is).</summary>
        public static Task<Activity> WaitForActivityAsync(CancellationToken cancelToken = default)
        {
            var top = StandInScreen.TopActivity;
            if (top != null && top.StandInState == ActivityState.Resumed)
            {
                return Task.FromResult(top);
            }
            var done = new TaskCompletionSource<Activity>(TaskCreationOptions.RunContinuationsAsynchronously);
            Action<Activity> onResumed = null;
            onResumed = activity =>
            {
                StandInScreen.ActivityResumed -= onResumed;
                done.TrySetResult(activity);
            };
            StandInScreen.ActivityResumed += onResumed;
            cancelToken.Register(() =>
            {
                StandInScreen.ActivityResumed -= onResumed;
                done.TrySetCanceled(cancelToken);
            });
            return done.Task;
        }
    }
}
