/*
 * Drives the account screen. It loads the profile and current licence, fills UserInfos with
 * label/value rows and sets the flags that choose which blocks and buttons the page shows.
 * ExecuteLoadProfileCommand is the single refresh path: it runs on first appearance, after
 * restored in-app purchases, after the debug purchase reset, and whenever a PaymentPlansViewModel
 * sends "IsUserProfileUpdated". The login and registration commands need network access and are
 * refused while a pending purchase is flagged. Disconnect logs out through the auth service and
 * then makes the introduction screen the main page.
 */
using Garlarel.Mobile.Helpers;
using Garlarel.Mobile.Models;
using Garlarel.Mobile.Resx;
using Garlarel.Mobile.Services;
using Garlarel.SDK.Exceptions.Requests;
using Microsoft.AppCenter.Crashes;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Garlarel.Mobile.ViewModels
{
    public class UserAccountViewModel : BaseViewModel
    {
		#region Services

		private IInAppService _inAppService;

		#endregion Services

		#region Public Properties

		private Garlarel.SDK.Models.UserProfile _profile;
		public ObservableCollection<SimpleListElement> UserInfos { get; set; }

		public Garlarel.SDK.Models.UserProfile Profile
		{
			get => _profile;
			set
			{
				// Assigning the same value again raises no change notification.
				if (_profile == value)
					return;

				_profile = value;

				OnPropertyChanged(nameof(Profile));
			}
		}

		private Garlarel.SDK.Models.LicenceCategoryDto _licence;
		public Garlarel.SDK.Models.LicenceCategoryDto Licence
		{
			get => _licence;
			set
			{
				if (_licence == value)
					return;

				_licence = value;

				OnPropertyChanged(nameof(Licence));
			}
		}

		private bool _showConnectionBloc;

		public bool ShowConnectionBloc
		{
			get => _showConnectionBloc;
			set
			{
				// Unlike Profile and Licence, these flags raise PropertyChanged on every set, even
				// when the value is unchanged.
				_showConnectionBloc = value;
				OnPropertyChanged(nameof(ShowConnectionBloc));
			}
		}

		private bool _showPremiumBloc;

		public bool ShowPremiumBloc
		{
			get => _showPremiumBloc;
			set
			{
				_showPremiumBloc = value;
				OnPropertyChanged(nameof(ShowPremiumBloc));
			}
		}

		private bool _showReactivateButton;

		public bool ShowReactivateButton
		{
			get => _showReactivateButton;
			set
			{
				_showReactivateButton = value;
				OnPropertyChanged(nameof(ShowReactivateButton));
			}
		}

		private bool _showDebugButton;

		public bool ShowDebugButton
		{
			get => _showDebugButton;
			set
			{
				_showDebugButton = value;
				OnPropertyChanged(nameof(ShowDebugButton));
			}
		}


		#endregion  Public Properties

		#region Command

		public Command LoadProfileCommand { get; }
		public Command RegisterAnonymousCommand { get; set; }
		public Command LoginCommand { get; set; }
		public Command ChangeLicenceCommand { get; set; }
		public Command OpenPayementsCommand { get; set; }
		public Command ReactivateInAppCommand { get; set; }
		public Command DisconnectCommand { get; set; }
		public Command DebugDeleteInAppCommand { get; set; }

		#endregion Command

		#region Constructor

		public UserAccountViewModel() : base(AppResources.title_myaccount)
		{
			_inAppService = DependencyService.Get<IInAppService>();

			UserInfos = new ObservableCollection<SimpleListElement>();

			LoadProfileCommand = new Command(async () => await ExecuteLoadProfileCommand());
			RegisterAnonymousCommand = new Command(async () => await RegisterAnonymous());
			LoginCommand = new Command(async () => await GoToLogin());
			ChangeLicenceCommand = new Command(async () => await GoToLicenceList());
			OpenPayementsCommand = new Command(async () => await OpenPayements());
			ReactivateInAppCommand = new Command(async () => await ReactivatePlanFromInApp());
			DisconnectCommand = new Command(async () => await Disconnect());
			DebugDeleteInAppCommand = new Command(async () => await DebugDeleteInApp());

			// Any PaymentPlansViewModel sending this message makes this screen reload the profile.
			MessagingCenter.Subscribe<PaymentPlansViewModel>(this, "IsUserProfileUpdated", async (sender) =>
			{
				await ExecuteLoadProfileCommand();
			});
		}

		#endregion Constructor

		#region Methods

		public override async Task OnAppearing()
		{
			// An empty list means no load has added rows yet, or the last one failed before adding
			// any, so it reloads; otherwise the existing rows are kept.
			if (UserInfos.Count == 0)
				await ExecuteLoadProfileCommand();
		}

		public async Task ExecuteLoadProfileCommand()
		{
			try
			{
				// Clearing first keeps rows from piling up across reloads.
				UserInfos.Clear();

				// Updating user profile
				Profile = await DataService.GetUserProfileAsync(false);
				// This must be set before ShowConnectionBloc, which reads it in the else branch.
				ShowReactivateButton = _inAppService.CheckForPendingPurchase();

				// Old premium users see neither block, whatever the profile says.
				if (Settings.IsOldPremiumUser)
				{
					ShowConnectionBloc = false;
					ShowPremiumBloc = false;
				}
				else
				{
					// A null Profile throws here; the general catch below reports it.
					ShowPremiumBloc = !Profile.IsPremium;
					ShowConnectionBloc = Profile.IsAnonymous && !ShowReactivateButton;
				}

				var licenceResource = await DataService.GetCurrentLicenceCategoryAsync();

				if (licenceResource != null)
				{
					// Replace rewrites every "web" in the URL as "app"; a null PictureUrl would
					// throw.
					licenceResource.PictureUrl = licenceResource.PictureUrl.Replace("web", "app");
					Licence = licenceResource;

					// Row order is licence, then account, then plan rows.
					UserInfos.Add(new SimpleListElement("Licence", Licence.Title));
				}

				if (!Settings.IsOldPremiumUser)
				{
					// Email
					if (Profile.IsAnonymous)
						UserInfos.Add(new SimpleListElement("Compte", "Non connecté"));
					else
						UserInfos.Add(new SimpleListElement("Email", Profile.Email));

					// Is Premium ?
					if (Profile.IsPremium)
					{
						string correctedPlanName = Profile.PayementPlan;

						// Before matching, "TEST" is removed and the name is trimmed and
						// upper-cased, so "Gold TEST" becomes "GOLD" and gets the first label. Any
						// unmatched name keeps the raw plan name.
						switch (Profile.PayementPlan.Replace("TEST", "").Trim().ToUpper())
						{
							case "GOLD":
								correctedPlanName = "Réussir rapidement";
								break;

							case "ÉTUDIANTS":
								correctedPlanName = "Réussir tranquillement";
								break;
						}

						UserInfos.Add(new SimpleListElement("Forfait", correctedPlanName));
						UserInfos.Add(new SimpleListElement("Jours restant", Profile.RemainingDays.ToString()));
						// This return skips the "Gratuit" row below.
						return;
					}

					UserInfos.Add(new SimpleListElement("Forfait", "Gratuit"));
				}
				else
				{
					UserInfos.Add(new SimpleListElement("Forfait", "Accès complet"));
				}
			}
			catch (NoConnectionOnRequestException) { }
			catch (LostConnectionOnRequestException) { }
			catch (OperationCanceledException) { }
			catch (Exception ex)
			{
				// Only errors other than connection loss and cancellation get here; those three
				// end the load silently and leave any rows already added.
				Crashes.TrackError(ex, new Dictionary<string, string> { { "Method", "ExecuteLoadProfileCommand" } });
			}
		}

		private async Task ReactivatePlanFromInApp()
		{
			// The profile is reloaded only when the premium state update reports success.
			if (await _inAppService.UpdateUserPremiumState())
			{
				await ExecuteLoadProfileCommand();
			}
		}

		private async Task RegisterAnonymous()
		{
			if (Connectivity.NetworkAccess == NetworkAccess.None)
			{
				await App.Current.MainPage.DisplayAlert("Pas d'internet", "Vous devez être connecté pour vous enregistrer.", "Ok");
				return;
			}

			// While a pending purchase is flagged, the user is told to reactivate purchases
			// instead of being taken to registration; otherwise the current Profile is passed as
			// the navigation parameter.
			if (!ShowReactivateButton)
			{
				await NavigationService.NavigateToAsync<RegisterViewModel>(Profile);
			}
			else
			{
				await App.Current.MainPage.DisplayAlert("Réactivez d'abord vos achats", "Il est impossible de vous créer un compte si vous avez des achats en cours de récupération.", "Ok");
			}
		}

		private async Task GoToLogin()
		{
			if (Connectivity.NetworkAccess == NetworkAccess.None)
			{
				await App.Current.MainPage.DisplayAlert("Pas d'internet", "Vous devez être connecté pour vous identifier.", "Ok");
				return;
			}

			// Same guard as for registration: a flagged pending purchase blocks login.
			if (!ShowReactivateButton)
			{
				await NavigationService.NavigateToAsync<LoginViewModel>(Profile);
			}
			else
			{
				await App.Current.MainPage.DisplayAlert("Réactivez d'abord vos achats", "Il est impossible de vous identifier si vous avez des achats en cours de récupération.", "Ok");
			}
		}

		private async Task OpenPayements()
		{
			// Unlike the other navigation commands, this one opens without a network check.
			await NavigationService.NavigateToAsync<PaymentPlansViewModel>();
		}

		private async Task GoToLicenceList()
		{
			if (Connectivity.NetworkAccess == NetworkAccess.None)
			{
				await App.Current.MainPage.DisplayAlert("Pas d'internet", "Vous devez être connecté pour changer de permis.", "Ok");
				return;
			}

			await NavigationService.NavigateToAsync<LicencesListViewModel>();
		}

		private async Task Disconnect()
		{
			// Logout must finish first, so the session is cleared before the introduction screen
			// becomes the main page.
			await DependencyService.Get<IAuthService>().LogoutAsync();
			await NavigationService.NavigateToMainAsync<IntroductionViewModel>();
		}

		private async Task DebugDeleteInApp()
		{
			bool answer = await Application.Current.MainPage.DisplayAlert("Supprimer vos achats ?", "Vos achats InApp seront supprimés définitivement.", "D'accord", "Non");
			if (answer)
			{
				// The profile is refreshed and the pending-purchase flag re-read only if consuming
				// succeeded; a false result shows no message.
				if (await InAppBillingHelper.ConsumeAllStandardItems())
				{
					await ExecuteLoadProfileCommand();
					var shouldShow = _inAppService.CheckForPendingPurchase();
					ShowReactivateButton = shouldShow;
					await Application.Current.MainPage.DisplayAlert("Suppression réussie", "Vos achats InApp ont été supprimés", "Ok");
				}
			}
		}

		#endregion Methods
	}
}
