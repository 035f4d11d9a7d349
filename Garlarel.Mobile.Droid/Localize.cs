/*
 * Turns the Android default locale into a .NET culture and applies a chosen culture to the calling
 * thread.
 */
using System.Globalization;
using System.Threading;
using Garlarel.Mobile.Interfaces;

namespace Garlarel.Mobile.Droid
{
    public class Localize : ILocalize
    {
        public CultureInfo GetCurrentCultureInfo()
        {
            return new CultureInfo(Java.Util.Locale.Default.ToLanguageTag());
        }

        public void SetLocale(CultureInfo ci)
        {
            // Only the calling thread changes; other threads keep their culture.
            Thread.CurrentThread.CurrentCulture = ci;
            Thread.CurrentThread.CurrentUICulture = ci;
        }
    }
}
