/*
 * Backs the introduction screen, which offers two choices. One opens the login page. The other
 * starts anonymously: it needs a connection, calls the user service's anonymous login, and on
 * success opens the licence list. IsBusy guards both actions against repeated taps, and request
 * failures become alerts.
 */
using Garlarel.Mobile.Helpers;
using Garlarel.Mobile.Resx;
using Garlarel.Mobile.Services;
using Garlarel.SDK.Exceptions.Requests;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Garlarel.Mobile.ViewModels
{
    internal class IntroductionViewModel : BaseViewModel
    {
        public IUserService _userService { get; set; }
        public ICommand GoToLoginCommand { get; set; }

        public ICommand GoToLicencesListCommand { get; set; }

        public IntroductionViewModel() : base(string.Empty)
        {
            _userService = DependencyService.Get<IUserService>();
            GoToLoginCommand = new Command(async () => await GoToLogin());
            GoToLicencesListCommand = new Command(async () => await AnonymousLogin());
        }

        private async Task GoToLogin()
        {
            // Blocks repeated taps while the navigation is in progress.
            if (IsBusy)
                return;

            IsBusy = true;
            await NavigationService.NavigateToAsync<LoginViewModel>();
            IsBusy = false;
        }

        public async Task AnonymousLogin()
        {
            if (IsBusy)
                return;

            // The connection is checked before IsBusy is set, so tapping while offline leaves the
            // screen usable.
            if (Connectivity.NetworkAccess == NetworkAccess.None)
            {
                await Application.Current.MainPage.DisplayAlert("Pas d'internet", "Nous avons besoin d'une connexion pour démarrer.", "Ok");
                return;
            }

            try
            {
                IsBusy = true;

                // A false result, as opposed to an exception, shows a generic startup error and
                // leaves the user on this screen.
                if (await _userService.AnonymousLoginAsync())
                {
                    await NavigationService.NavigateToAsync<LicencesListViewModel>();
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert("Une erreur est survenue", "Impossible de démarrer l'application", "Ok");
                }
            }
            catch (NoConnectionOnRequestException)
            {
                // Both connection exceptions show the same lost-connection alert. A cancellation
                // shows nothing, and any other exception shows an unknown-error alert.
                await Helper.DisplayAlert("Connexion perdue", "Impossible de démarrer l'application");
            }
            catch (LostConnectionOnRequestException)
            {
                await Helper.DisplayAlert("Connexion perdue", "Impossible de démarrer l'application");
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                await Helper.DisplayAlert("Erreur inconnue", "Une erreur inconnue est survenue... Merci de la signaler pour que nous puissions y remédier !");
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
