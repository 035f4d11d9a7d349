/*
 * Declares in-app purchase and premium-state operations built on the Plugin.InAppBilling purchase
 * type, including pending purchases.
 */
using Garlarel.SDK.Models;
using System.Threading.Tasks;

namespace Garlarel.Mobile.Services
{
    public interface IInAppService
    {
        Task<bool> PurshaseAccess(PaymentPlanDto plan);

        Task<bool> UpdateUserPremiumState();

        void SetPremiumUserStateToPending(Plugin.InAppBilling.InAppBillingPurchase purchase);

        void ResetPremiumUserState();

        bool CheckForPendingPurchase();
    }
}
