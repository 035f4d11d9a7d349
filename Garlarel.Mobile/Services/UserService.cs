/*
 * Handles sign-in, sign-out and premium state for the user against the API through the shared
 * client. Each login path exchanges credentials for a token, sets it on the client and in
 * Settings, then reads the profile through IDataService to fill the stored user fields. Logout
 * reverses this, resetting the stored settings and clearing local data.
 */
using System;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Xamarin.Forms;
using Garlarel.Mobile.Helpers;
using Garlarel.SDK;
using Garlarel.SDK.Models;

namespace Garlarel.Mobile.Services
{
    public class UserService : Implementations.ServiceBase, IUserService
    {
        public IDataService _dataService { get; private set; }

        public UserService() : base()
        {
            _dataService = DependencyService.Get<IDataService>();
        }

        /// <summary>
        /// Returns false when no token comes back or the profile is missing or anonymous; in the
        /// last two cases the token has already been stored.
        /// </summary>
        public async Task<bool> LoginAsync(string username, string password)
        {
            var token =  await Client.GetUserToken(username, password);
            if (token != null && !String.IsNullOrEmpty(token.access_token))
            {
                OnAuthentication(token.access_token);
                Helpers.Settings.AccessToken = token.access_token;

                var profile = await _dataService.GetUserProfileAsync(true);
                if(profile == null || profile.IsAnonymous)
                {
                    return false;
                }

                Helpers.Settings.Username = profile.Email;
                // Only the email is kept for credential logins; the password is blanked.
                Helpers.Settings.Password = "";
                Helpers.Settings.IsPremiumUser = profile.IsPremium;
                
                Settings.HasDismissedExercicesIntroMessage = true;
                Settings.HasDismissedExamsIntroMessage = true;
                Settings.HasDismissedTheoryIntroMessage = true;

                return true;
            }
            return false;
        }

        /// <summary>
        /// Registers a throwaway account and signs in with it. Email numbers come from Random in
        /// 0–99998; the password number comes from SecureNext in 0–9999998. The generated password
        /// is stored in Settings, the only place it is kept.
        /// </summary>
        public async Task<bool> AnonymousLoginAsync()
        {
            Random random = new Random();
            string email = $"anonymous_{random.Next(99999)}@user_{random.Next(99999)}.example";
            string password = $"Psw_{SecureNext(9999999)}!";
            var platform =  Helper.GetPlatformOrigin();

            if (await Client.Register(email, password, password, platform, true))
            {
                var token = await Client.GetUserToken(email, password);
                // Only a null token is rejected here, unlike LoginAsync, which also checks for an
                // empty access token.
                if (token == null)
                    return false;
                OnAuthentication(token.access_token);
                Helpers.Settings.AccessToken = token.access_token;
                Helpers.Settings.Username = email;
                Helpers.Settings.Password = password;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Draws four random bytes as an unsigned integer and reduces it modulo maxValue, giving 0
        /// to maxValue - 1; maxValue must be positive. Example: 10000000 % 9999999 = 1.
        /// </summary>
        private static int SecureNext(int maxValue)
        {
            var bytes = new byte[4];
            using (var rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(bytes);
            }
            return (int)(BitConverter.ToUInt32(bytes, 0) % (uint)maxValue);
        }

        public async Task<bool> CheckIfLicenceCategoryHasChanged()
        {
            var profile = await _dataService.GetUserProfileAsync(true);

            // A category id of 0 or below is ignored, so a profile without one never overwrites
            // the stored licence.
            if(profile != null && profile.CurrentCategoryId > 0 && profile.CurrentCategoryId != Helpers.Settings.UserLicenceId)
            {
                Helpers.Settings.UserLicenceId = profile.CurrentCategoryId;
                _dataService.Sync();
                var licence = await _dataService.GetLicenceAsync(profile.CurrentCategoryId);
                await Helper.DisplayAlert("Tu as changé de catégorie", $"Nous t'avons automatiquement passé en mode {licence.Title}.");

                return true;
            }

            return false;
        }

        /// <summary>
        /// Clears the client header first, then resets stored user state; LastSync and LastPreload
        /// become null so the next unforced sync runs again.
        /// </summary>
        public async Task LogoutAsync()
        {
            OnLogout();
            Helpers.Settings.AccessToken = null;
            Helpers.Settings.UserLicenceId = 0;
            Helpers.Settings.Username = null;
            Helpers.Settings.Password = null;
            Helpers.Settings.IsPremiumUser = false;
            Helpers.Settings.LastPreload = null;
            Helpers.Settings.LastSync = null;
            Helpers.Settings.BestPrioritiesGameDuration = 0;
            Helpers.Settings.BestPrioritiesGameScore = 0;

            Settings.HasDismissedExercicesIntroMessage = false;
            Settings.HasDismissedExamsIntroMessage = false;
            Settings.HasDismissedTheoryIntroMessage = false;
            Settings.HasAlreadyOpenSmartTest = false;
            Settings.HasAlreadyOpenUltimateTest = false;

            // IN-APP
            Settings.HasInAppPendingTransaction = false;
            Settings.InAppPendingPurchaseToken = null;

            // Local data is cleared last, through a fresh service lookup rather than _dataService.
            await DependencyService.Get<IDataService>().ClearAllAsync();
        }

        /// <summary>
        /// Unlike LoginAsync, accepts anonymous profiles and leaves the intro-message flags
        /// untouched; the token is stored even when the profile then comes back null.
        /// </summary>
        public async Task<bool> GoogleLoginAsync(string accessCode)
        {
            var result = await Client.GetUserTokenByGoogleLogin(accessCode, Device.RuntimePlatform);

            if (result != null)
            {
                OnAuthentication(result.access_token);
                Helpers.Settings.AccessToken = result.access_token;


                var profile = await _dataService.GetUserProfileAsync(true);

                if(profile == null)
                {
                    return false;
                }

                Helpers.Settings.Username = profile.Email;
                Helpers.Settings.Password = "";
                Helpers.Settings.IsPremiumUser = profile.IsPremium;

                return true;
            }

            return false;
        }

        public Task<bool> RegisterAnonymous(string email, string oldPassword, string password, string confirmPassword)
        {
            return Client.RegisterAnonymous(email, oldPassword, password, confirmPassword);
        }

        /// <summary>
        /// Requests access for the plan with the store transaction id and the assistant option on.
        /// On success it also sets the local premium flag; InAppService consumes the store item
        /// only after this returns true.
        /// </summary>
        public async Task<bool> SubscribeToPremiumAccess(int planId, string transactionId)
        {
            var request = new UserAccessRequestDto { 
                PaymentPlansId = planId, 
                WithAssistant = true, 
                TransactionId = transactionId
            };

            var platform = Helper.GetPlatformOrigin();
            var success = await Client.SubscribeToPremiumAccess(request, platform);

            if(success)
            {
                Helpers.Settings.IsPremiumUser = true;
                return true;
            }

            return false;
        }
        
    }
}
