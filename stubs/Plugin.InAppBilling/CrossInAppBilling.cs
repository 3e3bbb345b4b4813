// Stand-in for the Plugin.InAppBilling package (not served here): a store that connects and in
// which this account owns nothing, so a purchase is refused. Only a test may mark a product as
// owned, through CrossInAppBilling.Owned, or make the store unreachable, through
// CrossInAppBilling.Reachable; nothing in the app changes either.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Plugin.InAppBilling
{
    public static class CrossInAppBilling
    {
        public static InAppBillingImplementation Current { get; } = new InAppBillingImplementation();

        /// <summary>
        /// The product ids this store account owns. Starts empty; for tests only.
        /// </summary>
        public static List<string> Owned { get; } = new List<string>();

        /// <summary>
        /// Whether the store answers a connection. Starts true; for tests only.
        /// </summary>
        public static bool Reachable { get; set; } = true;
    }

    public sealed class InAppBillingImplementation
    {
        internal InAppBillingImplementation()
        {
        }

        public Task<bool> ConnectAsync()
        {
            return Task.FromResult(CrossInAppBilling.Reachable);
        }

        public Task DisconnectAsync()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// The purchases the account owns.
        /// </summary>
        public Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType)
        {
            IEnumerable<InAppBillingPurchase> owned = CrossInAppBilling.Owned
                .Select(id => new InAppBillingPurchase { ProductId = id, State = PurchaseState.Purchased })
                .ToList();
            return Task.FromResult(owned);
        }

        /// <summary>
        /// No purchase goes through: an owned product is reported as already owned, any other
        /// purchase is refused and gives null.
        /// </summary>
        public Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, string payload)
        {
            if (CrossInAppBilling.Owned.Contains(productId))
                throw new InAppBillingPurchaseException(PurchaseError.AlreadyOwned);

            return Task.FromResult<InAppBillingPurchase>(null);
        }
    }

    public class InAppBillingPurchase
    {
        public string ProductId { get; set; }

        public PurchaseState State { get; set; }
    }

    public enum ItemType
    {
        InAppPurchase
    }

    public enum PurchaseState
    {
        Purchased,
        Restored
    }

    public enum PurchaseError
    {
        AlreadyOwned
    }

    public class InAppBillingPurchaseException : Exception
    {
        public InAppBillingPurchaseException(PurchaseError error) : base("Unable to process purchase: " + error)
        {
            PurchaseError = error;
        }

        public PurchaseError PurchaseError { get; }
    }
}
