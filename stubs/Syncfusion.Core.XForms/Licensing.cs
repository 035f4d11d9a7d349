// Stand-in for Syncfusion.Licensing: no key is accepted as valid.
using System;

namespace Syncfusion.Licensing
{
    public static class SyncfusionLicenseProvider
    {
        public static void RegisterLicense(string licenseKey)
        {
            Console.Error.WriteLine("Syncfusion licence key not accepted: no key is valid in this stand-in.");
        }
    }
}
