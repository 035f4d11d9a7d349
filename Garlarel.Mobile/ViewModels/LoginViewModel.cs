/*
 * Signs the user in with the bound UserName and Password or with a Google authorization code. It
 * then routes to the root page when a licence id is already stored, and to the licence list
 * otherwise. It also opens a password-recovery page in the browser and navigates back. The
 * handlers are async void methods wired straight to commands, so each one catches its own
 * exceptions and resets IsBusy in finally.
 */
using Garlarel.Mobile.Helpers;
using Garlarel.Mobile.Resx;
using Garlarel.Mobile.Services;
using Garlarel.SDK.Exceptions.Requests;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Garlarel.Mobile.ViewModels
{
    internal class LoginViewModel : BaseViewModel
    {
        private IUserService _userService;

        /// <summary>
        /// Plain properties with no change notification; Login reads them only when it runs.
        /// </summary>
        public string UserName { get; set; }
        public string Password { get; set; }
        public string _message { get; set; }
        /// <summary>
        /// Setting Message notifies the view. Login sets it to the resource text for rejected
        /// credentials.
        /// </summary>
        public string Message
        {
            get => _message;
            set
            {
                _message = value;
                OnPropertyChanged("Message");
            }
        }


        public Command LoginCommand { get; }
        public Command GoogleLoginCommand { get; }
        public Command PasswordRecoveryCommand { get; }
        public Command BackCommand { get; }

        public LoginViewModel() : base(AppResources.title_signin)
        {
            _userService = DependencyService.Get<IUserService>();
            LoginCommand = new Command(Login);
            GoogleLoginCommand = new Command(GoogleLogin);
            PasswordRecoveryCommand = new Command(OpenPasswordRecovery);
            BackCommand = new Command(Back);
        }

        public async void Login()
        {
            // When offline, the alert is shown and the method returns before IsBusy is set.
            if (Connectivity.NetworkAccess == NetworkAccess.None)
            {
                await Helper.DisplayAlert("Aucune connexion internet", "Impossible de se connecter");
                return;
            }

            try
            {
                IsBusy = true;

                // A false result means rejected credentials and shows an inline message.
                // Connection exceptions produce alerts, and any other exception is worded as a
                // credential problem.
                if (await _userService.LoginAsync(UserName, Password))
                {
                    // A stored id above zero means a licence was already chosen. Zero or a
                    // negative id sends the user to pick one first.
                    if (Settings.UserLicenceId > 0)
                    {
                        await NavigationService.NavigateToAsync<RootViewModel>();
                    }
                    else
                    {
                        await NavigationService.NavigateToAsync<LicencesListViewModel>();
                    }
                }
                else
                {
                    Message = AppResources.message_signin_incorrect;
                }
            }
            catch (NoConnectionOnRequestException ex)
            {
                await Helper.DisplayAlert("Connexion perdue", "Impossible de se connecter");
            }
            catch (LostConnectionOnRequestException ex)
            {
                await Helper.DisplayAlert("Connexion perdue", "Impossible de se connecter");
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                await Helper.DisplayAlert("Impossible de se connecter", "Es-tu sûr d'avoir entré le bon email et le bon mot de passe ?");
            }
            finally
            {
                IsBusy = false;
            }
        }

        public async void GoogleLogin()
        {

            // When offline, the method returns silently without changing IsBusy.
            if(Connectivity.NetworkAccess == NetworkAccess.None)
            {
                return;
            }

            IsBusy = true;

            string googleClientId = null;
            string redirectUri = null;

            // The client id and redirect scheme depend on the platform. On any other platform both
            // stay null, and creating callbackUrl throws ArgumentNullException, which the general
            // catch absorbs.
            if (Device.RuntimePlatform == Device.Android)
            {
                googleClientId = "YOUR_ANDROID_GOOGLE_CLIENT_ID.apps.googleusercontent.com";
                redirectUri = "example.drivora.free:/oauth2redirect";
            }
            else if (Device.RuntimePlatform == Device.iOS)
            {
                googleClientId = "YOUR_IOS_GOOGLE_CLIENT_ID.apps.googleusercontent.com";
                redirectUri = "example.drivora:/oauth2redirect";
            }

            try
            {
                // A fresh random value in GUID format N (32 hex digits, no hyphens), sent as the
                // OAuth state parameter and compared on return. A redirect that carries a
                // different state is ignored.
                var state = Guid.NewGuid().ToString("N");
                var authUrl = new Uri($"https://accounts.google.com/o/oauth2/v2/auth?response_type=code&redirect_uri={redirectUri}&scope=email%20profile&client_id={googleClientId}&state={state}");
                var callbackUrl = new Uri(redirectUri);

                // WebAuthenticator opens the browser and waits for a redirect to callbackUrl. If
                // the user closes it, the wait is cancelled and ends in the
                // OperationCanceledException catch.
                var authResult = await WebAuthenticator.AuthenticateAsync(authUrl, callbackUrl);
                var token = authResult.Properties["code"];

                // The code is sent to the user service only after the state matches. A mismatch or
                // a false result leaves the user on the page with no message.
                if (authResult.Properties.TryGetValue("state", out var returnedState) && returnedState == state && await _userService.GoogleLoginAsync(token))
                {
                    if (Settings.UserLicenceId > 0)
                    {
                        await NavigationService.NavigateToAsync<RootViewModel>();
                    }
                    else
                    {
                        await NavigationService.NavigateToAsync<LicencesListViewModel>();
                    }
                }
            }
            catch (NoConnectionOnRequestException)
            {
            }
            catch (LostConnectionOnRequestException)
            {
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception)
            {
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async void OpenPasswordRecovery()
        {
            // When offline, the tap is ignored; otherwise the recovery page opens in the
            // system-preferred browser, which is in-app where the platform provides one.
            if (Connectivity.NetworkAccess == NetworkAccess.None)
            {
                return;
            }

            await OpenBrowser(new Uri("https://www.drivora.example/garlarel/forgetpassword"));
        }

        public async void Back()
        {
            await NavigationService.NavigateBackAsync();
        }

        async Task OpenBrowser(Uri uri)
        {
            await Browser.OpenAsync(uri, BrowserLaunchMode.SystemPreferred);
        }
    }
}
