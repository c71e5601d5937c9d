// Stand-in for Syncfusion.Licensing.SyncfusionLicenseProvider: the stand-in libraries carry no licence check,
// so registration only records the key it was given.
namespace Syncfusion.Licensing
{
    public static class SyncfusionLicenseProvider
    {
        internal static string RegisteredKey { get; private set; }

        public static void RegisterLicense(string licenseKey)
        {
            RegisteredKey = licenseKey;
        }
    }
}
