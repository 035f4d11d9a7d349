/*
 * Root page view model that shows the app version as "Version x" and, on initialization, asks the
 * user service whether the licence category changed, reloading the root page when it did.
 */
using System;
using System.Threading.Tasks;
using Garlarel.Mobile.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Garlarel.Mobile.ViewModels
{
    public class RootViewModel : BaseViewModel
    {
        public string VersionNumber { get; }

        public RootViewModel() : base(string.Empty)
        {
            VersionNumber = $"Version {VersionTracking.CurrentVersion}";
        }

        public override async Task InitializeAsync(params object[] parameters)
        {
            // Any failure of the check is swallowed, so the root page stays as it is.
            try
            {
                // A category chosen elsewhere (web, other device) becomes the current one here.
                if (await DependencyService.Get<IUserService>().CheckIfLicenceCategoryHasChanged())
                    await NavigationService.NavigateToAsync<RootViewModel>();
            }
            catch (Exception)
            {
            }
        }
    }
}
