// Stand-in for Kentor.AuthServices.Configuration.Options' global switch to SHA-256 XML signatures.
namespace Kentor.AuthServices.Configuration
{
    public class Options
    {
        public static bool Sha256XmlSignaturesEnabled { get; private set; }

        public static void GlobalEnableSha256XmlSignatures()
        {
            Sha256XmlSignaturesEnabled = true;
        }
    }
}
