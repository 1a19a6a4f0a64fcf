// Stand-in for the Plugin.InAppBilling package: a store that connects and answers unpaid. No
// purchase can be paid here, so PurchaseAsync buys nothing; only RecordPurchase, which a test
// calls for itself, puts a purchase on the account.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Plugin.InAppBilling
{
    public enum ItemType
    {
        InAppPurchase,
        Subscription
    }

    public enum PurchaseState
    {
        Purchased,
        Canceled,
        Pending
    }

    public class InAppBillingPurchase
    {
        public string Id { get; set; }
        public string ProductId { get; set; }
        public string PurchaseToken { get; set; }
        public PurchaseState State { get; set; }
    }

    public class InAppBillingPurchaseException : Exception
    {
    }

    public interface IInAppBilling
    {
        Task<bool> ConnectAsync(bool enablePendingPurchases = true);
        Task DisconnectAsync();
        Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType);
        Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, string obfuscatedAccountId = null, string obfuscatedProfileId = null);
        Task<bool> AcknowledgePurchaseAsync(string purchaseToken);
    }

    public static class CrossInAppBilling
    {
        class StoreStandIn : IInAppBilling
        {
            public readonly List<InAppBillingPurchase> Purchases = new List<InAppBillingPurchase>();

            public Task<bool> ConnectAsync(bool enablePendingPurchases = true) => Task.FromResult(true);

            public Task DisconnectAsync() => Task.CompletedTask;

            public Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType) => Task.FromResult<IEnumerable<InAppBillingPurchase>>(Purchases.ToList());

            /// <summary>
            /// A product already bought comes back Purchased; any other is not paid, so there is
            /// no purchase.
            /// </summary>
            public Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, string obfuscatedAccountId = null, string obfuscatedProfileId = null)
            {
                return Task.FromResult(Purchases.FirstOrDefault(p => p.ProductId == productId));
            }

            public Task<bool> AcknowledgePurchaseAsync(string purchaseToken) => Task.FromResult(Purchases.Any(p => p.PurchaseToken == purchaseToken));
        }

        static readonly StoreStandIn store = new StoreStandIn();

        public static IInAppBilling Current => store;

        /// <summary>
        /// For a test's own use: puts a paid purchase of the product on the account.
        /// </summary>
        public static void RecordPurchase(string productId)
        {
            var token = Guid.NewGuid().ToString();
            store.Purchases.Add(new InAppBillingPurchase { Id = token, ProductId = productId, PurchaseToken = token, State = PurchaseState.Purchased });
        }

        /// <summary>
        /// For a test's own use: an account with nothing bought.
        /// </summary>
        public static void ClearPurchases() => store.Purchases.Clear();
    }
}
