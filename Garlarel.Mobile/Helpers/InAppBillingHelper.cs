/*
 * Wraps the in-app billing plugin for consumable products. Each method connects to the store,
 * performs one purchase, lookup or consume call, and disconnects in its finally block, so
 * disconnection follows every path, including a failed connect and early returns. Failures are not
 * rethrown but surface as null or false, so callers cannot tell a refused connection from an error
 * or an unsuccessful purchase.
 */
using Plugin.InAppBilling;
using System.Linq;
using System.Threading.Tasks;

namespace Garlarel.Mobile.Helpers
{
    public static class InAppBillingHelper
    {
        /// <summary>
        /// Buys one consumable product by id and returns the store's purchase record. The purchase
        /// is not consumed here; that is left to ConsumeItem or ConsumeAllStandardItems.
        /// </summary>
        public static async Task<InAppBillingPurchase> PurchaseItem(string productId)
        {
            var billing = CrossInAppBilling.Current;

            try
            {
                var connected = await billing.ConnectAsync(true);

                if (!connected)
                {
                    return null;
                }

                var purchase = await billing.PurchaseAsync(productId, ItemType.InAppPurchaseConsumable, null, null, null);

                return purchase;
            }
            catch (InAppBillingPurchaseException)
            {
                return null;
            }
            catch (System.Exception)
            {
                
            }
            finally
            {
                await billing.DisconnectAsync();
            }

            // Reached only when a general exception was caught.
            return null;
        }

        /// <summary>
        /// Looks up a consumable purchase by its token among those the store returns. It gives null
        /// when none matches, when the list is null, when not connected, or on any exception.
        /// </summary>
        public static async Task<InAppBillingPurchase> GetPurchase(string purshaseToken)
        {
            var billing = CrossInAppBilling.Current;

            try
            {
                var connected = await billing.ConnectAsync(true);

                if (!connected)
                {
                    return null;
                }

                var purchases = await billing.GetPurchasesAsync(ItemType.InAppPurchaseConsumable);
                var purchase = purchases?.Where(x => x.PurchaseToken == purshaseToken)?.FirstOrDefault();
                if (purchase != null)
                {
                    return purchase;
                }

                return null;
            }
            catch (InAppBillingPurchaseException)
            {

            }
            catch (System.Exception)
            {
                
            }
            finally
            {
                await billing.DisconnectAsync();
            }

            return null;
        }

        /// <summary>
        /// Consumes one purchase, passing TransactionIdentifier as the plugin's second argument,
        /// and returns the plugin's result. It gives false when not connected or on any exception.
        /// </summary>
        public static async Task<bool> ConsumeItem(string productId, string TransactionIdentifier)
        {
            var billing = CrossInAppBilling.Current;

            try
            {
                var connected = await billing.ConnectAsync(true);

                if (!connected)
                {
                    return false;
                }

                var response = await billing.ConsumePurchaseAsync(productId, TransactionIdentifier);

                return response;
            }
            catch (InAppBillingPurchaseException)
            {

            }
            catch (System.Exception)
            {
               
            }
            finally
            {
                await billing.DisconnectAsync();
            }

            return false;
        }

        /// <summary>
        /// Consumes every consumable purchase. Returns false when not connected, when one is not
        /// consumed or on any exception.
        /// </summary>
        public static async Task<bool> ConsumeAllStandardItems()
        {
            var billing = CrossInAppBilling.Current;

            try
            {
                var connected = await billing.ConnectAsync(true);

                if (!connected)
                {
                    return false;
                }

                var purchases = await billing.GetPurchasesAsync(ItemType.InAppPurchaseConsumable);
                // Consumes in order and stops at the first failure, leaving earlier purchases
                // consumed. An empty list returns true, and a null list throws here and is caught,
                // giving false.
                foreach (var purchase in purchases)
                {
                    if (!await billing.ConsumePurchaseAsync(purchase.ProductId, purchase.PurchaseToken))
                    {
                        return false;
                    }
                }

                return true;
            }
            catch (InAppBillingPurchaseException)
            {

            }
            catch (System.Exception)
            {
               
            }
            finally
            {
                await billing.DisconnectAsync();
            }

            return false;
        }
    }
}
