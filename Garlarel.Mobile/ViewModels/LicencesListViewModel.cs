/*
 * Loads the licence categories once per page instance and lists them. Picking one saves the choice
 * through the data service, stores its id in settings, starts a sync and opens the root page.
 */
using Garlarel.Mobile.Helpers;
using Garlarel.Mobile.Resx;
using Garlarel.Mobile.Services;
using Garlarel.SDK.Models;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Garlarel.Mobile.ViewModels
{
    internal class LicencesListViewModel : BaseViewModel
    {
        public ObservableCollection<LicenceCategoryDto> Licences { get; set; }
        public Command LoadLicencesCommand { get; set; }
        public Command GoToRootCommand { get; set; }

        public LicencesListViewModel() : base(AppResources.title_licenceslist)
        {
            Licences = new ObservableCollection<LicenceCategoryDto>();
            LoadLicencesCommand = new Command(async () => await ExecuteLoadLicencesCommand());
            GoToRootCommand = new Command<LicenceCategoryDto>(async (licence) => await GoToRoot(licence));
        }

        public override async Task OnAppearing()
        {
            // Loads only while the list is empty, so returning to the page keeps the existing
            // list; an empty result is fetched again on the next appearance.
            if (Licences.Count == 0)
                await ExecuteLoadLicencesCommand();
        }

        private async Task ExecuteLoadLicencesCommand()
        {
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                Licences.Clear();

                var licences = await DataService.GetLicencesAsync();

                foreach (var licence in licences)
                {
                    // Replace swaps every occurrence of the substring, so a path such as
                    // .../web/b.png becomes .../app/b.png before the view binds to it.
                    licence.PictureUrl = licence.PictureUrl.Replace("web", "app");
                    Licences.Add(licence);
                }
            }
            catch (Exception ex)
            {
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async Task GoToRoot(LicenceCategoryDto licence)
        {
            // Settings and navigation change only after the data service reports success; on
            // failure the user stays on the list and sees an alert.
            bool success = await DataService.SetCurrentLicenceCategoryAsync(licence);
            if(success)
            {
                // Storing the id here is what makes LoginViewModel skip this page on later logins,
                // because it checks UserLicenceId > 0.
                Settings.UserLicenceId = licence.Id;
                DataService.Sync();
                await NavigationService.NavigateToAsync<RootViewModel>();
            }
            else
            {
                await Helper.DisplayAlert("Une erreur est survenue", "Assure-toi d'être connecté à internet et de disposer de la dernière version de l'app");
            }
        }
    }
}
