/*
 * Turns the current account into a registered one. InitializeAsync reads the profile and an
 * optional message name, and Register sends the email, the stored password and the new password
 * pair to the user service. On success the credentials in settings are updated and the profile
 * reloaded, then the page either goes back or closes and broadcasts the message so a waiting
 * purchase can go on.
 */
using System;
using System.Threading.Tasks;
using Garlarel.Mobile.Helpers;
using Garlarel.Mobile.Resx;
using Garlarel.Mobile.Services;
using Garlarel.SDK.Models;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Garlarel.Mobile.ViewModels
{
    public class RegisterViewModel : BaseViewModel
    {
        private readonly IUserService _userService;
        private string _purchaseMessage;
        /// <summary>
        /// Stays true until InitializeAsync reads the profile.
        /// </summary>
        private bool _isFreeUser = true;
        private string _message;

        public string Email { get; set; }
        public string Password { get; set; }
        public string ConfirmPassword { get; set; }

        public bool IsFreeUser
        {
            get => _isFreeUser;
            set
            {
                _isFreeUser = value;
                OnPropertyChanged(nameof(IsFreeUser));
            }
        }

        public string Message
        {
            get => _message;
            set
            {
                _message = value;
                OnPropertyChanged(nameof(Message));
            }
        }

        public Command RegisterCommand { get; }
        public Command BackCommand { get; }

        public RegisterViewModel() : base(AppResources.title_signup)
        {
            _userService = DependencyService.Get<IUserService>();
            RegisterCommand = new Command(async () => await Register());
            BackCommand = new Command(async () => await NavigationService.NavigateBackAsync());
        }

        /// <summary>
        /// Parameters: the anonymous user's profile and, when a purchase waits for the account,
        /// the message that resumes it.
        /// </summary>
        public override Task InitializeAsync(params object[] parameters)
        {
            // parameters[0] must be a UserProfile; a second string parameter is optional.
            IsFreeUser = !((UserProfile)parameters[0]).IsPremium;
            _purchaseMessage = parameters.Length > 1 ? (string)parameters[1] : null;
            return Task.FromResult(0);
        }

        private async Task Register()
        {
            if (Connectivity.NetworkAccess == NetworkAccess.None)
            {
                await Helper.DisplayAlert("Pas d'internet", "Tu dois être connecté pour t'enregistrer.");
                return;
            }

            IsBusy = true;
            // Clears the last error before the attempt.
            Message = null;
            try
            {
                // Settings.Password is the password stored for the current account; Password and
                // ConfirmPassword are the new pair from the form.
                if (await _userService.RegisterAnonymous(Email, Settings.Password, Password, ConfirmPassword))
                {
                    Settings.Username = Email;
                    // An empty value removes the secure password and any plain copy.
                    Settings.Password = "";
                    await DataService.GetUserProfileAsync(true);
                    if (_purchaseMessage == null)
                    {
                        await NavigationService.NavigateBackAsync();
                        return;
                    }
                    // Back to the plans, where the purchase goes on.
                    await NavigationService.ClosePageAsync();
                    // Sent with this view model as the sender, so only subscribers for
                    // RegisterViewModel and this message name receive it.
                    MessagingCenter.Send(this, _purchaseMessage);
                }
                else
                {
                    Message = AppResources.message_signup_incorrect;
                }
            }
            catch (Exception)
            {
                // Any exception shows the same text as a refused registration.
                Message = AppResources.message_signup_incorrect;
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
