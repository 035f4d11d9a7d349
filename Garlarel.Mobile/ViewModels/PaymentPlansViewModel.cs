/*
 * Drives the premium plans screen: each of four pack commands sets its own loading flag and passes
 * a plan id and a message key to StartPack. StartPack reloads the profile. An anonymous user is
 * sent to registration, with subscriptions that restart a pack when RegisterViewModel sends back
 * its key; a registered user buys the fetched plan through IInAppService. A purchase that also
 * leaves the settings flagged premium broadcasts "IsUserProfileUpdated" and navigates back.
 * UpdateUserPremiumState uses the profile cached by an earlier OnAppearing or StartPack.
 */
using Garlarel.Mobile.Resx;
using Garlarel.Mobile.Services;
using Garlarel.SDK.Exceptions.Requests;
using Garlarel.SDK.Models;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Garlarel.Mobile.ViewModels
{
    partial class PaymentPlansViewModel : BaseViewModel
    {
        /// <summary>
        /// Null until OnAppearing, StartPack or RegisterUserAfterPurchase assigns it;
        /// UpdateUserPremiumState reads it without reloading.
        /// </summary>
        private UserProfile _profile;
        /// <summary>
        /// One busy flag per pack; while any of them is true, all four pack commands' can-execute
        /// predicates return false.
        /// </summary>
        private bool _onedayLoading;
        private bool _fastLoading;
        private bool _slowLoading;
        private bool _ultimateLoading;
        private bool _showPendingPurchaseButton;
        private readonly IInAppService _inAppService;

        public bool OneDayLoading
        {
            get { return _onedayLoading; }
            set
            {
                if (_onedayLoading == value) return;
                _onedayLoading = value;
                OnPropertyChanged(nameof(OneDayLoading));
            }
        }

        public bool FastLoading
        {
            get { return _fastLoading; }
            set
            {
                if (_fastLoading == value) return;
                _fastLoading = value;
                OnPropertyChanged(nameof(FastLoading));
            }
        }

        public bool SlowLoading
        {
            get { return _slowLoading; }
            set
            {
                if (_slowLoading == value) return;
                _slowLoading = value;
                OnPropertyChanged(nameof(SlowLoading));
            }
        }

        public bool UltimateLoading
        {
            get { return _ultimateLoading; }
            set
            {
                if (_ultimateLoading == value) return;
                _ultimateLoading = value;
                OnPropertyChanged(nameof(UltimateLoading));
            }
        }

        /// <summary>
        /// Unlike the loading flags, this setter raises PropertyChanged even when the value is
        /// unchanged.
        /// </summary>
        public bool ShowPendingPurchaseButton
        {
            get => _showPendingPurchaseButton;
            set
            {
                _showPendingPurchaseButton = value;
                OnPropertyChanged(nameof(ShowPendingPurchaseButton));
            }
        }

        public ObservableCollection<PaymentPlanDto> Plans { get; set; }

        public Command LoadPlansCommand { get; set; }
        public Command StartOneDayPackCommand { get; set; }
        public Command StartSlowPackCommand { get; set; }
        public Command StartFastPackCommand { get; set; }
        public Command StartUltimatePackCommand { get; set; }
        public Command UpdateUserPremiumStateCommand { get; set; }

        public PaymentPlansViewModel() : base(AppResources.title_premium)
        {
            _inAppService = DependencyService.Get<IInAppService>();
            Plans = new ObservableCollection<PaymentPlanDto>();

            // All four pack commands share one predicate, so a purchase in progress for any pack
            // reports every pack as not executable.
            StartOneDayPackCommand = new Command(async () => { await StartOneDayPack(); }
                , () => !OneDayLoading && !SlowLoading && !FastLoading && !UltimateLoading);

            StartFastPackCommand = new Command(async () => { await StartFastPack(); }
                , () => !OneDayLoading && !SlowLoading && !FastLoading && !UltimateLoading);

            StartSlowPackCommand = new Command(async () => { await StartSlowPack(); }
                , () => !OneDayLoading && !SlowLoading && !FastLoading && !UltimateLoading);

            StartUltimatePackCommand = new Command(async () => { await StartUltimatePack(); }
                , () => !OneDayLoading && !SlowLoading && !FastLoading && !UltimateLoading);

            // Has no can-execute predicate, so it is not tied to the loading flags.
            UpdateUserPremiumStateCommand = new Command(async () => { await UpdateUserPremiumState(); });
        }

        public override async Task OnAppearing()
        {
            _profile = await DataService.GetUserProfileAsync(false);
            // True when the in-app service reports an unfinished purchase.
            ShowPendingPurchaseButton = _inAppService.CheckForPendingPurchase();
        }

        /// <summary>
        /// Each wrapper raises its own flag, then passes a plan id for GetPaymentPlanAsync and the
        /// MessagingCenter key that lets registration resume this same pack.
        /// </summary>
        private async Task StartOneDayPack() { OneDayLoading = true; await StartPack(29, "RegisterForPurchaseOneDay"); }
        private async Task StartFastPack() { FastLoading = true; await StartPack(32, "RegisterForPurchaseFast"); }
        private async Task StartSlowPack() { SlowLoading = true; await StartPack(33, "RegisterForPurchaseSlow"); }
        private async Task StartUltimatePack() { UltimateLoading = true; await StartPack(36, "RegisterForPurchaseUltimate"); }

        /// <summary>
        /// All four keys are subscribed whichever pack started, and message only goes to the
        /// registration page. For example, if RegisterViewModel later sends
        /// "RegisterForPurchaseFast", StartFastPack reruns, and if the reloaded profile is no
        /// longer anonymous, plan 32 is bought.
        /// </summary>
        private void RegisterUserBeforePurchase(string message)
        {
            MessagingCenter.Subscribe<RegisterViewModel>(this, "RegisterForPurchaseOneDay",
                async (sender) => { await StartOneDayPack(); });

            MessagingCenter.Subscribe<RegisterViewModel>(this, "RegisterForPurchaseFast",
                async (sender) => { await StartFastPack(); });

            MessagingCenter.Subscribe<RegisterViewModel>(this, "RegisterForPurchaseSlow",
                async (sender) => { await StartSlowPack(); });

            MessagingCenter.Subscribe<RegisterViewModel>(this, "RegisterForPurchaseUltimate",
                async (sender) => { await StartUltimatePack(); });

            NavigationService.NavigateToAsync<RegisterViewModel>(_profile, message);
        }

        /// <summary>
        /// Reloads the profile and opens registration with no purchase key, so no pack is set to
        /// resume.
        /// </summary>
        private async Task RegisterUserAfterPurchase()
        {
            _profile = await DataService.GetUserProfileAsync(false);
            await NavigationService.NavigateToAsync<RegisterViewModel>(_profile);
        }

        private async Task UpdateUserPremiumState()
        {
            try
            {
                // False leaves the page as it is; only a true result leads to registration or back
                // navigation.
                var UPDATED_STATE = await _inAppService.UpdateUserPremiumState();
                if (UPDATED_STATE)
                {
                    // An anonymous user who is now premium goes to registration; everyone else
                    // gets the profile broadcast and returns to the previous page.
                    if (_profile.IsAnonymous && Helpers.Settings.IsPremiumUser) await RegisterUserAfterPurchase();
                    else
                    {
                        MessagingCenter.Send(this, "IsUserProfileUpdated");
                        await NavigationService.NavigateBackAsync();
                    }
                }
            }
            catch (Exception) { }
        }

        private async Task StartPack(int planId, string message)
        {
            try
            {
                // Reloaded on every attempt, so a user who registered since the last load is no
                // longer treated as anonymous.
                _profile = await DataService.GetUserProfileAsync(false);
                // Anonymous users never reach the purchase. Otherwise the plan is fetched by id
                // and bought, and the broadcast and back navigation happen only when the purchase
                // returns true and the premium setting is true.
                if (_profile.IsAnonymous)
                {
                    RegisterUserBeforePurchase(message);
                }
                else if (await _inAppService.PurshaseAccess(await DataService.GetPaymentPlanAsync(planId)) && Helpers.Settings.IsPremiumUser)
                {
                    MessagingCenter.Send(this, "IsUserProfileUpdated");
                    await NavigationService.NavigateBackAsync();
                }
            }
            catch (Exception) { }
            finally
            {
                // Runs after success, failure or a swallowed exception. On the registration route
                // it clears the flags once navigation has started, not when registration ends.
                EndLoading();
            }
        }

        /// <summary>
        /// Clears all four flags rather than tracking which one was set; flags that are already
        /// false raise no notification.
        /// </summary>
        private async void EndLoading()
        {
            OneDayLoading = false;
            FastLoading = false;
            SlowLoading = false;
            UltimateLoading = false;
        }
    }
}
