/*
 * Code-behind for a popup with profile options: closing the popup, reporting a problem, and asking
 * for account deletion. Both email handlers read the stored username from settings and build an
 * HTML body. Each passes that body with a one-address recipient list to SendEmail, which opens the
 * device mail composer through Xamarin.Essentials. The deletion path composes only after the user
 * confirms the alert. SendEmail swallows every exception, so its callers never see a failure.
 */
using Garlarel.Mobile.ViewModels;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Garlarel.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfileOptionsPopup
    {
        public ProfileOptionsPopup()
        {
            InitializeComponent();
            // Each popup instance gets its own new view model.
            BindingContext = new ProfileOptionsViewModel();
        }
        
        async void Button_Clicked(object sender, EventArgs e)
        {
            // Pops the top popup with animation, which assumes this popup is the topmost one.
            await PopupNavigation.Instance.PopAsync(true);
        }

        private async void ButtonHelp_Clicked(object sender, EventArgs e)
        {
            // A null username skips the masking below, and interpolation then leaves the account
            // field empty.
            string strUsername = Helpers.Settings.Username;
            if (strUsername != null && strUsername.Length >= 26 && strUsername.StartsWith("anonymous_")) { 
                // Both substrings need at least 26 characters, so the length check keeps them in
                // range. The first skips the 10-character "anonymous_" prefix; on a 26-character
                // name this keeps characters 10–14 and 21–25, so the full identifier is not shown.
                strUsername = "Non connecté (" + strUsername.Substring(10, 5) + "|" + strUsername.Substring(21, 5) +")";
            }

            List<string> recipients = new List<string>();
            recipients.Add("support@helpdesk.example");
            
            string subject = $"Je souhaite signaler un problème";

            // The HTML markup matches the Html body format that SendEmail sets. The app version,
            // device and settings values are filled in here so the user does not have to type
            // them.
            string body = "<html><body><p>Je rencontre un problème avec l'application Permis-B.</p>"
                + $"&bull; Compte : {strUsername} <br/>"
                + $"&bull; Version de l'application : {VersionTracking.CurrentVersion} <br/>"
                + $"&bull; Modèle du téléphone : {DeviceInfo.Manufacturer} {DeviceInfo.Model} <br/>"
                + $"&bull; OS : {DeviceInfo.Platform} Version : {DeviceInfo.VersionString}<br/>"
                + $"&bull; Divers : {Helpers.Settings.IsPremiumUser} | {Helpers.Settings.InAppPendingPurchaseToken} | {Helpers.Settings.UserLicenceId} <br/>"
                + "<p><b>Ajoutez ici une description complète de votre problème :</b></p>"
                + "</body></html>";

            await SendEmail(subject, body, recipients);
        }

        private async void ButtonDelete_Clicked(object sender, EventArgs e)
        {
            // DisplayAlert returns true only for the "J'ai compris" button, so cancelling sends
            // nothing.
            if (await DisplayAlert("Cette opération est irreversible !",
                "En faisant une demande de suppression, votre compte sera supprimé définitivement et il vous sera impossible d'accéder à nouveau à vos statistiques.",
                "J'ai compris",
                "Annuler"))
            {
                // Unlike the help path, the username is sent unmasked.
                string strUsername = Helpers.Settings.Username;

                List<string> recipients = new List<string>();
                recipients.Add("support@helpdesk.example");

                string subject = $"Je souhaite supprimer mon compte";

                string body = "<html><body><p>Je souhaiterais supprimer mon compte Permis-B</p>"
                    + $"&bull; Compte : {strUsername} <br/>"
                    + "<p><b>Remarques éventuelles : </b></p>"
                    + "</body></html>";

                await SendEmail(subject, body, recipients);
            }
        }

        /// <summary>
        /// Returns a Task so that the async void handlers can await it.
        /// </summary>
        public async Task SendEmail(string subject, string body, List<string> recipients)
        {
            try
            {
                var message = new EmailMessage
                {
                    Subject = subject,
                    Body = body,
                    BodyFormat = EmailBodyFormat.Html,
                    To = recipients
                };
                // Opens the device's mail composer already filled in; the user still decides
                // whether to send.
                await Email.ComposeAsync(message);
            }
            catch (FeatureNotSupportedException)
            {
                // Email is not supported on this device
            }
            catch (Exception)
            {
                // Some other exception occurred
            }
        }
    }
}
