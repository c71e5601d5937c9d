// Stand-in for Spire.License.LicenseProvider: the stand-in libraries carry no licence check, so setting the key only
// records the key it was given.
namespace Spire.License
{
    public static class LicenseProvider
    {
        internal static string LicenseKey { get; private set; }

        public static void SetLicenseKey(string key)
        {
            LicenseKey = key;
        }
    }
}
