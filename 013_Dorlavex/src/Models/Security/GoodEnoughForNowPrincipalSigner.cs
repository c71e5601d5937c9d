using System;
using System.Security.Cryptography;
using System.Text;

namespace Dorlavex.Models.Security
{
    /// <summary>
    /// Signs principal names with HMAC-SHA256 keyed by the organisation ID, so a signature made for
    /// one organisation does not pass in another. Signatures are Base64.
    /// </summary>
    public class GoodEnoughForNowPrincipalSigner
    {
        private readonly byte[] _key;

        public GoodEnoughForNowPrincipalSigner(Guid organisationID)
        {
            _key = organisationID.ToByteArray();
        }

        public string Sign(string principalName)
        {
            using (var hmac = new HMACSHA256(_key))
            {
                return Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(principalName)));
            }
        }

        /// <summary>
        /// Compares in constant time; a signature that is not Base64 fails.
        /// </summary>
        public bool Verify(string principalName, string signature)
        {
            byte[] given;
            try
            {
                given = Convert.FromBase64String(signature);
            }
            catch (FormatException)
            {
                return false;
            }

            var expected = Convert.FromBase64String(Sign(principalName));
            if (given.Length != expected.Length)
            {
                return false;
            }

            var difference = 0;
            for (var i = 0; i < expected.Length; i++)
            {
                difference |= given[i] ^ expected[i];
            }
            return difference == 0;
        }
    }
}
