using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;

namespace Shared.Security.Signing
{
    /// <summary>
    /// An X.509 certificate given as PEM text ("-----BEGIN CERTIFICATE----- ... -----END CERTIFICATE-----")
    /// or as bare base64, e.g. a SAML identity provider's signing certificate pasted into settings.
    /// </summary>
    public class PEMEncodedX509Cert
    {
        private static readonly Regex Armour = new Regex(@"-----(BEGIN|END) CERTIFICATE-----", RegexOptions.Compiled);

        public PEMEncodedX509Cert(string pem)
        {
            PEM = pem;
            try
            {
                var base64 = Regex.Replace(Armour.Replace(pem ?? string.Empty, string.Empty), @"\s", string.Empty);
                X509Cert = base64.Length == 0 ? null : new X509Certificate2(Convert.FromBase64String(base64));
            }
            catch (FormatException)
            {
                X509Cert = null;
            }
            catch (CryptographicException)
            {
                X509Cert = null;
            }
        }

        public string PEM { get; }

        /// <summary>
        /// The certificate, or null when the text isn't one.
        /// </summary>
        public X509Certificate2 X509Cert { get; }

        public bool IsValid => X509Cert != null;
    }
}
