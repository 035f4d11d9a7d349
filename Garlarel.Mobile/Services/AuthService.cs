/*
 * Signs the user in by password, by Google access code or through a generated anonymous account,
 * and signs them out. Each sign-in path gets a token from Client, passes it to OnAuthentication
 * and stores it in Settings before the profile or plan lookups that follow. Logout runs the
 * opposite steps: OnLogout, then clearing the stored session values, then clearing the local data.
 */
using Garlarel.Mobile.Helpers;
using Garlarel.Mobile.Services.Implementations;
using Garlarel.SDK.Models;
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Garlarel.Mobile.Services
{
	public class AuthService : ServiceBase, IAuthService
	{
		public IDataService _dataService { get; private set; }

		public AuthService() {
			_dataService = DependencyService.Get<IDataService>();
		}

		public async Task<bool> LoginAsync(string username, string password)
		{
			var tokenResponse = await Client.GetUserToken(username, password);

			if (tokenResponse != null && !string.IsNullOrEmpty(tokenResponse.access_token))
			{
				OnAuthentication(tokenResponse.access_token);
				Settings.AccessToken = tokenResponse.access_token;
				var profile = await _dataService.GetUserProfileAsync(true);

				// A profile marked anonymous counts as a failed login here, unlike
				// GoogleLoginAsync, which only rejects a null profile.
				if (profile == null || profile.IsAnonymous)
					return false;

				Settings.Username = profile.Email;
				// Token-based sign-ins keep an empty password; only the anonymous flow stores its
				// generated one.
				Settings.Password = "";
				Settings.IsPremiumUser = profile.IsPremium;

				return true;
			}

			return false;
		}

		public async Task<bool> AnonymousLoginAsync()
		{
			Random random = new Random();
			string username = $"anonymous_{random.Next(99999)}@garlarel_{random.Next(99999)}.be";
			// The numeric part comes from the cryptographic generator, giving for example
			// Psw_4821337!.
			string password = $"Psw_{NextSecureInt(9999999)}!";

			var registerResult = await Client.Register(username, password, password, true);

			if (registerResult)
			{
				var tokenResponse = await Client.GetUserToken(username, password);
				if (tokenResponse == null)
					return false;

				OnAuthentication(tokenResponse.access_token);

				Settings.AccessToken = tokenResponse.access_token;
				Settings.Username = username;
				Settings.Password = password;


				// On a device flagged as an old premium user, the result depends on the plan
				// subscription; if it fails, false is returned even though the token and
				// credentials are already stored.
				if (Settings.IsOldPremiumUser)
				{
					if (await GiveAccessToOldUser())
					{
						Settings.IsPremiumUser = true;
						return true;
					}
				}
				else
				{
					return true;
				}
			}

			return false;
		}

		private static int NextSecureInt(int maxValue)
		{
			using (var rng = RandomNumberGenerator.Create())
			{
				var bytes = new byte[4];
				rng.GetBytes(bytes);
				// The four random bytes form a uint in 0..4294967295, and the remainder maps it to
				// 0..maxValue-1; a maxValue of zero would throw DivideByZeroException.
				return (int)(BitConverter.ToUInt32(bytes, 0) % (uint)maxValue);
			}
		}

		public async Task LogoutAsync()
		{
			OnLogout();

			// The session values are reset only after OnLogout, and the local data is cleared
			// last.
			Settings.AccessToken = null;
			Settings.UserLicenceId = 0;
			Settings.Username = null;
			Settings.Password = null;
			Settings.IsPremiumUser = false;
			Settings.IsOldPremiumUser = false;
			Settings.LastPreload = null;
			Settings.LastSync = null;
			Settings.BestPrioritiesGameDuration = 0;
			Settings.BestPrioritiesGameScore = 0;
			await DependencyService.Get<IDataService>().ClearAllAsync();
		}

		private async Task<bool> GiveAccessToOldUser()
		{
			// The stored token is re-applied before the plan lookup; First throws
			// InvalidOperationException if no plan has Id 39.
			OnAuthentication(Settings.AccessToken);
			var lastPlan = (await _dataService.GetPaymentPlansAsync()).First(x => x.Id == 39);

			return await Client.SubscribeToPremiumAccess(lastPlan);
		}

        public async Task<bool> GoogleLoginAsync(string accessCode)
        {
			var tokenResponse = await Client.GetUserTokenByGoogleLogin(accessCode, Device.RuntimePlatform);

			if (tokenResponse == null)
				return false;

			OnAuthentication(tokenResponse.access_token);
			Helpers.Settings.AccessToken = tokenResponse.access_token;
			var profile = await _dataService.GetUserProfileAsync(true);

			if (profile == null)
				return false;

			Helpers.Settings.Username = profile.Email;
			Helpers.Settings.Password = "";
			Helpers.Settings.IsPremiumUser = profile.IsPremium;

			return true;
		}

		public Task<bool> RegisterAnonymous(string email, string oldPassword, string password, string confirmPassword)
		{
			// Passes straight through to Client with no change to Settings or the token.
			return Client.RegisterAnonymous(email, oldPassword, password, confirmPassword);
		}
	}
}
