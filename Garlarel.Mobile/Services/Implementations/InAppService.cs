/*
 * Sells premium access through the platform store and ties each purchase to the user's backend
 * account. PurshaseAccess buys the product mapped from a plan id, asks IUserService to grant
 * access once the store reports it purchased, then consumes it. When the grant fails or payment is
 * pending, the purchase token is saved in Settings, and UpdateUserPremiumState reads it back later
 * to retry. Two switch tables map plan ids and product ids both ways.
 */
using System.Threading.Tasks;
using Garlarel.Mobile.Helpers;
using Garlarel.SDK.Models;
using Plugin.InAppBilling;
using Xamarin.Forms;

namespace Garlarel.Mobile.Services.Implementations
{
    public class InAppService : ServiceBase, IInAppService
    {
        public IDataService _dataService { get; private set; }
        public IUserService _userService { get; private set; }

        public InAppService() : base()
        {
            _dataService = DependencyService.Get<IDataService>();
            _userService = DependencyService.Get<IUserService>();
        }

        /// <summary>
        /// Returns false only when the store gives back no purchase; any other outcome, including a
        /// failed grant or a pending payment, returns true, and store exceptions reach the caller.
        /// </summary>
        public async Task<bool> PurshaseAccess(PaymentPlanDto plan)
        {
            // An unknown plan id yields an empty product id, which is still passed to the store.
            var productId = FindProductIdByPlanId(plan.Id);

            try
            {
                var purchase = await InAppBillingHelper.PurchaseItem(productId);

                if(purchase == null)
                {
                    return false;
                }
                else
                {
                    if(purchase.State == PurchaseState.Purchased)
                    {
                        // Passes the store's purchase id as the transaction id of the grant.
                        var success = await _userService.SubscribeToPremiumAccess(plan.Id, purchase.Id);
                        
                        // Final Return Value
                        if(success)
                        {
                            // Consuming happens only after the backend grant succeeds, so a
                            // purchase the backend has not recorded stays unconsumed.
                            var consumeResult = await InAppBillingHelper.ConsumeItem(purchase.ProductId, purchase.TransactionIdentifier);
                            if(!consumeResult) await Application.Current.MainPage.DisplayAlert("Une erreur est survenue", "Impossible de consommer l'achat", "ok");
                        }
                        else
                        {
                            // Subscription to Premium access failed but purchase suceed => Need to reload state in app later** Need to user's token to link purchase to user**
                            SetPremiumUserStateToPending(purchase);

                            // Display Error Message
                            await Application.Current.MainPage.DisplayAlert(productId ?? "", $"Une erreur est survenue", "ok");
                        }
                    }
                    else if (purchase.State == PurchaseState.PaymentPending)
                    {
                        // Same ascode as success but no need to consume
                        SetPremiumUserStateToPending(purchase);
                    }
                }
            }
            catch (InAppBillingPurchaseException ex) when (ex.PurchaseError == PurchaseError.AlreadyOwned)
            {
                throw;
            }

            return true;
        }

        /// <summary>
        /// Retries the grant for a purchase saved as pending. Returns true when the pending state
        /// was resolved, either by a successful grant or because the store no longer has the
        /// purchase; returns false when nothing was pending, the grant failed, or the payment is
        /// still pending, leaving the saved token for another attempt.
        /// </summary>
        public async Task<bool> UpdateUserPremiumState()
        {
            // Check there is a pending purshase before continuing
            if (!CheckForPendingPurchase())
            {
                return false;
            }

            // Retrieve user purshases from iTune or Play Store
            var configurePurchaseResult = await InAppBillingHelper.GetPurchase(Settings.InAppPendingPurchaseToken);

            // No purchase was found for the saved token, so the pending state is dropped and the
            // user is told it expired.
            if (configurePurchaseResult == null)
            {
                ResetPremiumUserState();
                await Application.Current.MainPage.DisplayAlert("Votre achat a été annulé", $"La validation de votre achat a expiré", "Ok");
                return true;
            }

            if (configurePurchaseResult.State == PurchaseState.Purchased)
            {
                // Get user profile
                var planId = FindPlanIdByProductId(configurePurchaseResult.ProductId);
                var plan = await _dataService.GetPaymentPlanAsync(planId);

                var success = await _userService.SubscribeToPremiumAccess(plan.Id, configurePurchaseResult.Id);

                if(success)
                {
                    await InAppBillingHelper.ConsumeItem(configurePurchaseResult.ProductId, configurePurchaseResult.PurchaseToken);
                    ResetPremiumUserState();
                    await Application.Current.MainPage.DisplayAlert("Achat validé", $"Votre accès premium a été activé", "Ok");
                    return true;
                }
                else // Problème d'accès avec l'API => déplacer pour error
                {
                    await Application.Current.MainPage.DisplayAlert("Une erreur est survenue", "Veuillez ressayer plus tard", "Ok");
                }
            }
            else 
            {
                // Else display pending message from PurshaseAccess method
                await Application.Current.MainPage.DisplayAlert("Achat en cours", $"Votre transaction est toujours en cours de validation. Veillez réessayer dans quelques minutes.", "Ok");
            }
            // Pending state stays set on every path reaching here, so the next call tries again.
            return false;
        }

        /// <summary>
        /// Writes the flag and the token that UpdateUserPremiumState reads; the token is what
        /// GetPurchase later looks up.
        /// </summary>
        public void SetPremiumUserStateToPending(InAppBillingPurchase purchase)
        {
            // Set state to pending
            Settings.HasInAppPendingTransaction = true;

            // Save purshase informations for later callback
            Settings.InAppPendingPurchaseToken = purchase.PurchaseToken;
        }

        public void ResetPremiumUserState()
        {
            Settings.HasInAppPendingTransaction = false;
            Settings.InAppPendingPurchaseToken = "";
        }

        public bool CheckForPendingPurchase()
        {
            return Settings.HasInAppPendingTransaction;
        }

        private string FindProductIdByPlanId(int planId)
        {
            // iOS store products carry an _inapp suffix; for example plan 32 gives
            // package_fast_inapp on iOS and package_fast elsewhere.
            switch (planId)
            {
                case 29: return Xamarin.Forms.Device.RuntimePlatform == "iOS" ? "package_oneday_inapp" : "package_oneday";
                case 32: return Xamarin.Forms.Device.RuntimePlatform == "iOS" ? "package_fast_inapp" : "package_fast";
                case 33: return Xamarin.Forms.Device.RuntimePlatform == "iOS" ? "package_slow_inapp" : "package_slow";
                case 36: return Xamarin.Forms.Device.RuntimePlatform == "iOS" ? "package_ultimate_inapp" : "package_ultimate";
                default: return "";
            }
        }

        private int FindPlanIdByProductId(string productId)
        {
            // Accepts both naming forms; an unknown product id gives 0.
            switch (productId)
            {
                case "package_oneday": return 29;
                case "package_fast": return 32;
                case "package_slow": return 33;
                case "package_ultimate": return 36;

                case "package_oneday_inapp": return 29;
                case "package_fast_inapp": return 32;
                case "package_slow_inapp": return 33;
                case "package_ultimate_inapp": return 36;

                default: return 0;
            }
        }
    }
}
