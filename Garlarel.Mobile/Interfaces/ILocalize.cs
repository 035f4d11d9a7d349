/*
 * Contract for reading and changing the culture the app runs under.
 */
using System.Globalization;

namespace Garlarel.Mobile.Interfaces
{
    public interface ILocalize
    {
        CultureInfo GetCurrentCultureInfo();
        void SetLocale(CultureInfo ci);
    }
}
