/*
 * Backs a screen with two actions: one opens an app-store listing through the Xamarin.Essentials
 * Launcher, and the other goes back through the navigation service.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Garlarel.Mobile.ViewModels
{
    internal class DistancesTrainingViewModel : BaseViewModel
    {
        public ICommand GoToAppCommand { get; set; }
        public ICommand BackCommand { get; }

        public DistancesTrainingViewModel() : base(string.Empty)
        {
            GoToAppCommand = new Command(async () => await GoToApp());
            BackCommand = new Command(async () => await Back());
        }

        async Task GoToApp()
        {
            // The launch task is discarded, so the command finishes without waiting for the store
            // to open.
            _ = Launcher.OpenAsync(new Uri("market://details?id=com.example.trainingapp"));
        }

        public async Task Back()
        {
            await NavigationService.NavigateBackAsync();
        }
    }
}
