/*
 * Backs an account options view: it loads the current profile into a bindable Profile, opens the
 * payment plans page and logs the user out. InitializeAsync and LoadProfileCommand both run
 * ExecuteLoadProfile, which catches every failure and only writes the exception type name to debug
 * output. Logout is refused while the in-app service reports a pending purchase.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Garlarel.SDK.Models;
using Garlarel.Mobile.Views;
using Garlarel.Mobile.Resx;
using Garlarel.Mobile.Services;
using Rg.Plugins.Popup.Services;
using System.Diagnostics;
using Garlarel.SDK.Exceptions.Requests;

namespace Garlarel.Mobile.ViewModels
{
    public class ProfileOptionsViewModel : BaseViewModel
    {
        private UserProfile _profile;
        private readonly IInAppService _inAppService;
        private readonly IUserService _userService;

        public UserProfile Profile
        {
            get => _profile;
            set
            {
                // Skips the notification when the new profile compares equal to the current one.
                if (_profile == value)
                    return;

                _profile = value;
                OnPropertyChanged(nameof(Profile));
            }
        }

        public Command LoadProfileCommand { get; }
        public Command DisconnectCommand { get; }
        public Command OpenPayementsCommand { get; set; }

        public ProfileOptionsViewModel() : base(AppResources.title_myaccount)
        {
            _inAppService = DependencyService.Get<IInAppService>();
            _userService = DependencyService.Get<IUserService>();

            LoadProfileCommand = new Command(async () => await ExecuteLoadProfile());
            DisconnectCommand = new Command(async () => await Disconnect());
            OpenPayementsCommand = new Command(async () => await OpenPayements());
        }

        public override async Task InitializeAsync(params object[] parameters)
        {
            await ExecuteLoadProfile();
        }

        public async Task ExecuteLoadProfile()
        {
            try
            {
                // On any failure Profile keeps its previous value, which is null if no load has
                // succeeded.
                Profile = await DataService.GetUserProfileAsync(false);
            }
            catch (NoConnectionOnRequestException)
            {
                Debug.Write(nameof(NoConnectionOnRequestException));
            }
            catch (LostConnectionOnRequestException)
            {
                Debug.Write(nameof(LostConnectionOnRequestException));
            }
            catch (OperationCanceledException)
            {
                Debug.Write(nameof(OperationCanceledException));
            }
            catch (Exception)
            {
                Debug.Write(nameof(Exception));
            }
        }

        private async Task OpenPayements()
        {
            // Pushes the plans page first, then removes the top popup from the Rg.Plugins.Popup
            // stack.
            await NavigationService.NavigateToAsync<PaymentPlansViewModel>();
            await PopupNavigation.Instance.PopAsync();
        }

        private async Task Disconnect()
        {
            // A pending purchase blocks logout; instead a French alert tells the user to validate
            // their purchases first.
            if (!_inAppService.CheckForPendingPurchase())
            {
                await DependencyService.Get<IUserService>().LogoutAsync();
                // After logout the main page is reset to the introduction view model, and the
                // popup is closed last.
                await NavigationService.NavigateToMainAsync<IntroductionViewModel>();
                await PopupNavigation.Instance.PopAsync();
            }
            else
            {
                await Application.Current.MainPage.DisplayAlert("Tu as des achats en cours", "Tu dois valider tes achats avant de pouvoir te déconnecter.", "D'accord");
            }
        }
    }
}
