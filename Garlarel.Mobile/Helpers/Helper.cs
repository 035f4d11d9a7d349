/*
 * Small app-wide helpers: one shows an OK alert on the main page from any thread, the other maps
 * the runtime platform to the SDK's PlatformOrigin value.
 */
using Garlarel.SDK.Models;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Garlarel.Mobile.Helpers
{
    public static class Helper
    {
        public static Task DisplayAlert(string title, string message)
        {
            // On the main thread the alert task is returned directly, and it is null when there is
            // no current application or main page. From other threads the call is marshalled
            // through MainThread.
            if (MainThread.IsMainThread)
            {
                return Application.Current?.MainPage?.DisplayAlert(title, message, "OK");
            }
            return MainThread.InvokeOnMainThreadAsync(async () =>
            {
                await Application.Current?.MainPage?.DisplayAlert(title, message, "OK");
            });
        }

        public static PlatformOrigin GetPlatformOrigin()
        {
            PlatformOrigin platformOrigin = PlatformOrigin.Unknown;
            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                    platformOrigin = PlatformOrigin.MobileAndroid;
                    break;

                case Device.iOS:
                    platformOrigin = PlatformOrigin.MobileiOS;
                    break;

                default:
                    platformOrigin = PlatformOrigin.WebGarlarel;
                    break;
            }

            return platformOrigin;
        }
    }
}
