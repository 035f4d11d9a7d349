/*
 * Base for API services: every subclass shares one static client, so setting or clearing the
 * authorization header in one service affects all of them.
 */
using Garlarel.Mobile.Interfaces;
using Garlarel.SDK;
using Xamarin.Forms;

namespace Garlarel.Mobile.Services.Implementations
{
    public abstract class ServiceBase
    {
        public static GarlarelClient Client;

        public ServiceBase()
        {
            if (Client == null)
            {
                // Created only while still null, with the first two letters of the current culture
                // name, e.g. fr-FR gives fr.
                Client = new GarlarelClient(DependencyService.Get<ILocalize>().GetCurrentCultureInfo().Name.Substring(0, 2));
            }
        }

        protected void OnAuthentication(string accessToken)
        {
            Client.SetAuthorizationHeader(accessToken);
        }

        protected void OnLogout()
        {
            Client.ClearAuthorizationHeader();
        }
    }
}
