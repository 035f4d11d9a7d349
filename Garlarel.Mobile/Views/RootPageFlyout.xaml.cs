/*
 * Code-behind for the side menu, with three button handlers. Help composes an HTML support email
 * carrying the account name, app version, device details and purchase settings. Web opens a site
 * in the system browser, but only when there is network access. Settings closes the menu pane and
 * navigates to the user profile through a navigation service, which the constructor resolves
 * before any handler can run.
 */
using Garlarel.Mobile.Services;
using Garlarel.Mobile.ViewModels;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Syncfusion.XForms.Chat;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Application = Xamarin.Forms.Application;

namespace Garlarel.Mobile.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class RootPageFlyout
	{
		public ListView ListView;

		public INavigationService NavigationService { get; private set; }

		/// <summary>
		/// Anonymous account names are shortened in the report: the 5 characters after the prefix
		/// and the last 5 of a 26-character name become "Non connecté (xxxxx|yyyyy)".
		/// </summary>
		async void ButtonHelp_Clicked(System.Object sender, System.EventArgs e)
		{
			string username = Helpers.Settings.Username;
            // Length 26 or more is what keeps both substrings in range: "anonymous_" fills indices
            // 0–9, the first piece takes 10–14 and the second 21–25. A shorter name would throw
            // ArgumentOutOfRangeException.
            if (username.Length >= 26 && username.StartsWith("anonymous_", StringComparison.Ordinal))
			{
				username = "Non connecté ("+username.Substring(10,5)+"|"+ username.Substring(21,5)+")";
			}

			var recipients = new System.Collections.Generic.List<string>(new[]
			{
				"support@drivingapp.example"
			});
			
			string subject = "Je souhaite signaler un problème";
			// The body is raw HTML, matching the Html body format set in SendEmail, and embeds the
			// premium flag, pending purchase token and licence id so support sees the account
			// state.
			string body = "<html>"+
				"<body>" +
				"<p>Je rencontre un problème avec l'application Permis-B.</p>" +
				string.Format("&bull; Compte : {0} ", username) +
				"<br/>" +
				string.Format("&bull; Version de l'application : {0} ", VersionTracking.CurrentVersion) +
				"<br/>" +
				string.Format("&bull; Modèle du téléphone : {0} {1} ", DeviceInfo.Manufacturer, DeviceInfo.Model) +
				"<br/>" +
				string.Format("&bull; OS : {0} Version : {1}<br/>", DeviceInfo.Platform, DeviceInfo.VersionString) +
				string.Format("&bull; Divers : {0} | {1} | {2} ", Helpers.Settings.IsPremiumUser, Helpers.Settings.InAppPendingPurchaseToken, Helpers.Settings.UserLicenceId)+
				"<br/>" +
				"<p>" +
				string.Format("<b>Ajoutez ici une description complète de votre problème :</b>") +
				"</p>" +
				"</body>"+
				"</html>";
			await SendEmail(subject, body, recipients);
		}

		// Open the browser
		async void ButtonWeb_Clicked(System.Object sender, System.EventArgs e)
		{
			// Without network access the tap is silently ignored, with no message shown.
			if (Connectivity.NetworkAccess == NetworkAccess.None)
			{
				return;
			}
			
			await OpenBrowser(new Uri("http://www.drivingapp.example"));
		}

		async Task OpenBrowser(Uri uri)
		{
			await Browser.OpenAsync(uri, BrowserLaunchMode.SystemPreferred);
		}

		async void ButtonSettings_Clicked(System.Object sender, System.EventArgs e)
		{
			// On cache le volet latéral
			(Application.Current.MainPage as FlyoutPage).IsPresented = false;

            // Hiding the pane first lets the pushed profile page appear uncovered.
            await NavigationService.NavigateToAsync<UserProfileViewModel>();
        }

        async Task SendEmail(string subject, string body, List<string> recipients)
		{
            try
            {
                // Both catches swallow failures such as a missing mail client, so the tap just
                // ends quietly instead of letting the exception escape the async void handler.
                await Email.ComposeAsync(new EmailMessage
                {
                    Subject = subject,
                    Body = body,
                    BodyFormat = EmailBodyFormat.Html,
                    To = recipients
                });
            }
            catch (FeatureNotSupportedException) { }
            catch (Exception) { }
        }

        public RootPageFlyout()
		{
			InitializeComponent();
			// The service is resolved once here and reused by every Settings tap.
			NavigationService = DependencyService.Get<INavigationService>();
		}
	}
}
