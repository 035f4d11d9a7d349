// Stand-in for Plugin.InAppBilling: the store, which always answers unpaid unless test code sets another implementation.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Plugin.InAppBilling
{
    public enum ItemType { InAppPurchaseConsumable }

    public enum PurchaseState { Purchased, PaymentPending }

    public enum PurchaseError { AlreadyOwned }

    public class InAppBillingPurchase
    {
        public string Id { get; set; }
        public string ProductId { get; set; }
        public string TransactionIdentifier { get; set; }
        public string PurchaseToken { get; set; }
        public PurchaseState State { get; set; }
    }

    public class InAppBillingPurchaseException : Exception
    {
        public InAppBillingPurchaseException(PurchaseError error) : base(error.ToString()) => PurchaseError = error;

        public PurchaseError PurchaseError { get; }
    }

    public interface IInAppBilling
    {
        Task<bool> ConnectAsync(bool enablePendingPurchases);
        Task DisconnectAsync();
        Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, string obfuscatedAccountId, string obfuscatedProfileId, string subOfferToken);
        Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType);
        Task<bool> ConsumePurchaseAsync(string productId, string transactionIdentifier);
    }

    public static class CrossInAppBilling
    {
        public static IInAppBilling Current { get; set; } = new UnpaidStore();
    }

    /// <summary>
    /// Connecting always reports success, a purchase gives null, no past purchases are listed and
    /// consuming reports false, where the plugin would go to the device's store.
    /// </summary>
    class UnpaidStore : IInAppBilling
    {
        public Task<bool> ConnectAsync(bool enablePendingPurchases) => Task.FromResult(true);

        public Task DisconnectAsync() => Task.CompletedTask;

        public Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, string obfuscatedAccountId, string obfuscatedProfileId, string subOfferToken) =>
            Task.FromResult<InAppBillingPurchase>(null);

        public Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType) =>
            Task.FromResult(Enumerable.Empty<InAppBillingPurchase>());

        public Task<bool> ConsumePurchaseAsync(string productId, string transactionIdentifier) => Task.FromResult(false);
    }
}
