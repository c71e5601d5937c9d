using System.Collections.Generic;

namespace Dorlavex.Models.Security
{
    /// <summary>
    /// A principal name posted with a sign-in, with the signature that vouches for it.
    /// </summary>
    public class SignedPrincipal
    {
        public string Name { get; set; }
        public string Signature { get; set; }

        /// <summary>
        /// Null when no name was posted.
        /// </summary>
        public Dorlavex.Master.Security.Principal? Principal =>
            string.IsNullOrWhiteSpace(Name) ? null : new Dorlavex.Master.Security.Principal(Name);

        /// <summary>
        /// Empty when the name is present and the signature is the signer's for it.
        /// </summary>
        public IEnumerable<string> GetValidationErrors(GoodEnoughForNowPrincipalSigner signer)
        {
            if (string.IsNullOrWhiteSpace(Name))
            {
                yield return "Name is required";
                yield break;
            }

            if (string.IsNullOrWhiteSpace(Signature))
            {
                yield return "Signature is required";
            }
            else if (!signer.Verify(Name, Signature))
            {
                yield return "Signature is not valid";
            }
        }
    }
}
