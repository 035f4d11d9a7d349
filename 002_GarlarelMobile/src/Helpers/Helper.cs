using Garlarel.SDK.Models;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Garlarel.Mobile.Helpers
{
    public static class Helper
    {
        /// <summary>
        /// Alerts must be shown on the UI thread, so a call from another thread is marshalled
        /// there.
        /// </summary>
        public static Task DisplayAlert(string title, string message)
        {
            if (MainThread.IsMainThread)
            {
                return Application.Current?.MainPage?.DisplayAlert(title, message, "OK");
            }
            return MainThread.InvokeOnMainThreadAsync(async () =>
            {
                await Application.Current?.MainPage?.DisplayAlert(title, message, "OK");
            });
        }

        /// <summary>
        /// Anything other than Android or iOS is reported as Web; None is never returned.
        /// </summary>
        public static PlatformOrigin GetPlatformOrigin()
        {
            PlatformOrigin platformOrigin = PlatformOrigin.None;
            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                    platformOrigin = PlatformOrigin.Android;
                    break;

                case Device.iOS:
                    platformOrigin = PlatformOrigin.Ios;
                    break;

                default:
                    platformOrigin = PlatformOrigin.Web;
                    break;
            }

            return platformOrigin;
        }
    }
}
