/*
 * Master pane of the root page, offering two actions: a help button that opens a prefilled support
 * email and a web button that opens the site in a browser. The help email body gathers the stored
 * account name, app version, device details and licence settings at the moment of the click. The
 * constructor resolves the navigation service from DependencyService once, after the XAML is
 * loaded.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using Garlarel.Mobile.Services;
using Microsoft.AppCenter.Crashes;
using Plugin.Settings.Abstractions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Garlarel.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RootPageMaster : ContentPage
    {
        public ListView ListView;

        public INavigationService NavigationService { get; private set; }

        public RootPageMaster()
        {
            InitializeComponent();
            // Resolved after InitializeComponent; the private setter means only this class can
            // replace it.
            NavigationService = DependencyService.Get<INavigationService>();
        }

        #region Action buttons
        private void ButtonHelp_Clicked(object sender, EventArgs e)
        {
            string username = Helpers.Settings.Username;
            // The length test runs before the prefix test, so the Substring calls below can never
            // run past the end of the name.
            if (username.Length >= 26 && username.StartsWith("anonymous_", StringComparison.Ordinal)) {   //it's not a really username
                // The first slice starts right after the 10-character "anonymous_" prefix (chars
                // 10–14), the second takes chars 21–25, so the name needs at least 26 characters.
                username = "Non connecté (" + username.Substring(10,5) + "|" + username.Substring(21,5) + ")";
            }

            string recipient = "support@drivingtheory.example";
            string subject_mail = "Je souhaite signaler un problème";
            // The body is HTML, so mail clients that honour it render the details as a bulleted
            // list, with the description prompt at the end.
            string body = @"<html><body><p>Je rencontre un problème avec l'application Permis-B.</p><ul>" +
                $"<li>Compte : {username}</li>" +
                $"<li>Version de l'application : {VersionTracking.CurrentVersion}</li>" +
                $"<li>Modèle du téléphone : {DeviceInfo.Manufacturer} {DeviceInfo.Model}</li>" +
                $"<li>OS : {DeviceInfo.Platform}</li>" +
                $"<li>Version de l'OS : {DeviceInfo.VersionString}</li>" +
                $"<li>Divers : {Helpers.Settings.UserLicenceId} | {Helpers.Settings.IsOldPremiumUser} </li>" +
                "</ul><p>Description du problème :</p></body></html>";
            // The mailto URI carries the subject and body as query parameters, which the mail app
            // opened by Device.OpenUri uses to prefill the message.
            Uri uri_mail = new Uri("mailto:" + recipient + "?subject=" + subject_mail + "&body=" + body);
            Device.OpenUri(uri_mail);
        }

        /// <summary>
        /// An async void method is the form an event handler must take; when there is no network
        /// access it returns without opening anything.
        /// </summary>
        private async void ButtonWeb_Clicked(object sender, EventArgs e)
        {
            // If no internet : cancel activity
            if (Connectivity.NetworkAccess == NetworkAccess.None) return;

            var uri = new Uri("http://www.drivingtheory.example");
            await OpenBrowser(uri);
        }
        #endregion

        #region Navigate to URL
        /// <summary>
        /// SystemPreferred lets Xamarin.Essentials use the platform's in-app browser view where one
        /// exists, rather than switching to a separate browser app.
        /// </summary>
        private async Task OpenBrowser(Uri uri)
        {
            await Browser.OpenAsync(uri, BrowserLaunchMode.SystemPreferred);
        }
        #endregion
    }
}
