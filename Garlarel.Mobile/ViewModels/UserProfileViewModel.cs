/*
 * Backs the account screen: it loads the user profile and current licence category through
 * DataService and turns them into visibility flags and a list of label/value rows. Loading runs
 * from InitializeAsync, from LoadProfileCommand, after a successful premium-state update and when
 * PaymentPlansViewModel sends "IsUserProfileUpdated". The other commands navigate to registration,
 * login, licence selection, payment plans or an options popup; most of them first check for
 * network access.
 */
using Garlarel.Mobile.Helpers;
using Garlarel.Mobile.Models;
using Garlarel.Mobile.Resx;
using Garlarel.Mobile.Services;
using Garlarel.Mobile.Views;
using Garlarel.SDK.Exceptions.Requests;
using Garlarel.SDK.Models;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Garlarel.Mobile.ViewModels
{
    /// <summary>
    /// Every load rebuilds UserInfos and the Show* flags from a fresh profile fetch, so the view
    /// must bind to these members rather than keep its own copies.
    /// </summary>
    public class UserProfileViewModel : BaseViewModel
    {
        #region Members

        private UserProfile _profile;
        private LicenceCategoryDto _licence;
        private bool _showConnectionBloc;
        private bool _showPremiumBloc;
        private bool _showPendingPurchaseBloc;
        private bool _showLoginButton;
        private IInAppService _inAppService;
        private IUserService _userService;

        #endregion

        #region Properties

        public ObservableCollection<SimpleListElement> UserInfos { get; set; }

        /// <summary>
        /// Raises PropertyChanged only when the value differs by reference equality, unlike the
        /// Show* flags below, which notify on every set.
        /// </summary>
        public UserProfile Profile
        {
            get { return _profile; }
            set
            {
                if (_profile != value)
                {
                    _profile = value;
                    OnPropertyChanged("Profile");
                }
            }
        }

        public LicenceCategoryDto Licence
        {
            get { return _licence; }
            set
            {
                if (_licence != value)
                {
                    _licence = value;
                    OnPropertyChanged("Licence");
                }
            }
        }

        public bool ShowConnectionBloc
        {
            get { return _showConnectionBloc; }
            set
            {
                _showConnectionBloc = value;
                OnPropertyChanged("ShowConnectionBloc");
            }
        }

        public bool ShowPremiumBloc
        {
            get { return _showPremiumBloc; }
            set
            {
                _showPremiumBloc = value;
                OnPropertyChanged("ShowPremiumBloc");
            }
        }

        public bool ShowPendingPurchaseBloc
        {
            get { return _showPendingPurchaseBloc; }
            set
            {
                _showPendingPurchaseBloc = value;
                OnPropertyChanged("ShowPendingPurchaseBloc");
            }
        }

        public bool ShowLoginButton
        {
            get { return _showLoginButton; }
            set
            {
                _showLoginButton = value;
                OnPropertyChanged("ShowLoginButton");
            }
        }

        #endregion

        #region Commands

        public Command LoadProfileCommand { get; }
        public Command RegisterAnonymousCommand { get; set; }
        public Command LoginCommand { get; set; }
        public Command ChangeLicenceCommand { get; set; }
        public Command OpenPayementsCommand { get; set; }
        public Command UpdateUserPremiumStateCommand { get; set; }
        public Command OpenProfileOptionsCommand { get; set; }

        #endregion

        public UserProfileViewModel()
            : base(AppResources.title_myaccount)
        {
            _inAppService = DependencyService.Get<IInAppService>();
            _userService = DependencyService.Get<IUserService>();
            UserInfos = new ObservableCollection<SimpleListElement>();

            LoadProfileCommand = new Command(async () => await ExecuteLoadProfileCommand());
            RegisterAnonymousCommand = new Command(async () => await RegisterAnonymous());
            LoginCommand = new Command(async () => await GoToLogin());
            ChangeLicenceCommand = new Command(async () => await GoToLicenceList());
            OpenPayementsCommand = new Command(async () => await OpenPayements());
            UpdateUserPremiumStateCommand = new Command(async () => await UpdateUserPremiumState());
            OpenProfileOptionsCommand = new Command(async () => await OpenOptions());

            // Reloads the whole screen whenever PaymentPlansViewModel publishes this message, so a
            // completed purchase is reflected without leaving the page.
            MessagingCenter.Subscribe<PaymentPlansViewModel>(this, "IsUserProfileUpdated", async (sender) =>
            {
                await ExecuteLoadProfileCommand();
            });
        }

        /// <summary>
        /// IsBusy is always reset, because ExecuteLoadProfileCommand catches every exception
        /// itself.
        /// </summary>
        public override async Task InitializeAsync(params object[] parameters)
        {
            IsBusy = true;
            await ExecuteLoadProfileCommand();
            IsBusy = false;
        }

        public async Task ExecuteLoadProfileCommand()
        {
            try
            {
                // Cleared first so that repeated loads do not pile up duplicate rows.
                UserInfos.Clear();
                Profile = await DataService.GetUserProfileAsync();
                // A pending in-app purchase hides both the premium and the connection blocks,
                // whatever the profile says.
                ShowPendingPurchaseBloc = _inAppService.CheckForPendingPurchase();
                ShowPremiumBloc = !Profile.IsPremium && !ShowPendingPurchaseBloc;
                ShowConnectionBloc = Profile.IsAnonymous && !ShowPendingPurchaseBloc;
                // The login button is hidden only when the user is both premium and anonymous.
                ShowLoginButton = !Profile.IsPremium || !Profile.IsAnonymous;
                var licence = await DataService.GetCurrentLicenceCategoryAsync();
                if (licence != null)
                {
                    // Rewrites every "web" substring in the picture path to "app", for example
                    // "img/web/a.png" becomes "img/app/a.png". This changes the object returned by
                    // DataService.
                    licence.PictureUrl = licence.PictureUrl.Replace("web", "app");
                    Licence = licence;
                    UserInfos.Add(new SimpleListElement("Catégorie", Licence.Title));
                }
                if (Profile.IsAnonymous)
                {
                    UserInfos.Add(new SimpleListElement("Compte", "Non connecté"));
                }
                else
                {
                    UserInfos.Add(new SimpleListElement("Email", Profile.Email));
                }
                if (Profile.IsPremium)
                {
                    var payementPlan = Profile.PayementPlan;
                    // Strips "TEST", trims and upper-cases the plan name before matching. For
                    // example, "Gold TEST" becomes "GOLD" and is shown as "Réussir rapidement".
                    // Unmatched plans are shown under their original, unnormalised name.
                    switch (Profile.PayementPlan.Replace("TEST", "").Trim().ToUpper())
                    {
                        case "GOLD":
                            payementPlan = "Réussir rapidement";
                            break;

                        case "ÉTUDIANTS":
                            payementPlan = "Réussir tranquillement";
                            break;

                        default:
                            break;
                    }
                    UserInfos.Add(new SimpleListElement("Forfait", payementPlan));
                    var remainingMessage = GetRemainingMessage();
                    UserInfos.Add(new SimpleListElement("Jours restants", remainingMessage));
                }
                else
                {
                    UserInfos.Add(new SimpleListElement("Forfait", "Gratuit"));
                }
            }
            catch (NoConnectionOnRequestException nocoex)
            {
                //probleme de connection internet
            }
            catch (LostConnectionOnRequestException locoex)
            {
                //probleme de connection internet
            }
            catch (OperationCanceledException ocex)
            {
                //probleme de connection client.GetXXX()
            }
            catch (Exception ex)
            {
                //probleme on server, id unauthorized, etc.
            }
        }

        /// <summary>
        /// Runs only when the in-app service reports an update. It then refetches the profile and
        /// rebuilds the screen. A user who is still anonymous while Settings marks them premium is
        /// sent on to registration.
        /// </summary>
        async Task UpdateUserPremiumState()
        {
            if (await _inAppService.UpdateUserPremiumState())
            {
                Profile = await DataService.GetUserProfileAsync();
                await ExecuteLoadProfileCommand();
                if (Profile.IsAnonymous && Settings.IsPremiumUser)
                {
                    await RegisterAnonymous();
                }
            }
        }

        #region Actions

        /// <summary>
        /// Registration needs network access, and the current Profile is passed to
        /// RegisterViewModel as its navigation parameter.
        /// </summary>
        async Task RegisterAnonymous()
        {
            if (Connectivity.NetworkAccess == NetworkAccess.None)
            {
                await Application.Current.MainPage.DisplayAlert("Pas d'internet", "Tu dois être connecté pour t'enregistrer.", "Ok");
                return;
            }

            await NavigationService.NavigateToAsync<RegisterViewModel>(Profile);
        }

        async Task GoToLogin()
        {
            if (Connectivity.NetworkAccess == NetworkAccess.None)
            {
                await Application.Current.MainPage.DisplayAlert("Pas d'internet", "Tu dois être connecté pour t'identifier.", "Ok");
                return;
            }

            await NavigationService.NavigateToAsync<LoginViewModel>(Profile);
        }

        async Task OpenPayements()
        {
            await NavigationService.NavigateToAsync<PaymentPlansViewModel>();
        }

        async Task GoToLicenceList()
        {
            if (Connectivity.NetworkAccess == NetworkAccess.None)
            {
                await Application.Current.MainPage.DisplayAlert("Pas d'internet", "Tu dois être connecté pour changer de permis.", "Ok");
                return;
            }

            await NavigationService.NavigateToAsync<LicencesListViewModel>();
        }

        async Task OpenOptions()
        {
            await PopupNavigation.Instance.PushAsync(new ProfileOptionsPopup());
        }

        /// <summary>
        /// Logout is refused while an in-app purchase is pending. Otherwise the user is logged out
        /// and the main page is replaced by the introduction.
        /// </summary>
        async Task Disconnect()
        {
            if (!_inAppService.CheckForPendingPurchase())
            {
                await DependencyService.Get<IUserService>().LogoutAsync();
                await NavigationService.NavigateToMainAsync<IntroductionViewModel>();
            }
            else
            {
                await Application.Current.MainPage.DisplayAlert("Tu as des achats en cours", "Tu dois valider tes achats avant de pouvoir te déconnecter.", "D'accord");
            }
        }

        #endregion

        /// <summary>
        /// When the premium expiry falls on today's date, it shows zero days with the expiry time,
        /// for example "0 (18:30)". Otherwise it uses Profile.RemainingDays.
        /// </summary>
        String GetRemainingMessage()
        {
            var endDate = Profile.PremiumExpirationDate.Value;
            var remainingMessage = "";
            if (endDate.Date == DateTime.Today)
            {
                remainingMessage = $"0 ({endDate.ToString("HH:mm")})";
            }
            else
            {
                remainingMessage = Profile.RemainingDays.ToString();
            }
            return remainingMessage;
        }
    }
}
