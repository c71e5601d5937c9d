/*
 * Signs a principal name with GoodEnoughForNowPrincipalSigner for a fixed organisation and checks
 * SignedPrincipal.GetValidationErrors against that signer. A matching name and signature give no
 * errors and expose a Principal with that name. A signature from another organisation, one made
 * for another name, a missing one, or one that is not base64 each give errors.
 */
using System;
using System.Linq;
using Dorlavex.Models.Security;
using Xunit;

namespace Dorlavex.Tests.Web.Security
{
    /// <summary>
    /// On the cloud, SecurityController.SignIn refuses (bad request) a posted principal whose
    /// validation errors are not empty: the principal must be signed for this organisation.
    /// </summary>
    public class SignInPrincipalTests
    {
        /// <summary>
        /// One fixed organisation, so the same value both signs and verifies within each test.
        /// </summary>
        private static readonly Guid Organisation = new Guid("6f1c2a4e-9b1d-4c55-8e37-1f0a2b3c4d5e");

        [Fact]
        public void A_principal_signed_for_the_organisation_passes()
        {
            var signer = new GoodEnoughForNowPrincipalSigner(Organisation);
            var principal = new SignedPrincipal { Name = "operator@console", Signature = signer.Sign("operator@console") };

            Assert.Empty(principal.GetValidationErrors(signer));
            Assert.Equal("operator@console", principal.Principal?.Name);
        }

        [Theory]
        [InlineData("operator@console", "other-org")]
        [InlineData("someone-else", "same-org")]
        [InlineData("operator@console", "missing")]
        [InlineData("operator@console", "not-base64")]
        [InlineData("", "same-org")]
        public void A_principal_not_signed_for_the_organisation_is_refused(string postedName, string signatureKind)
        {
            var signer = new GoodEnoughForNowPrincipalSigner(Organisation);
            // Only other-org uses a newly generated organisation. same-org signs the expected
            // name, so posting someone-else or an empty name pairs a valid signature with the
            // wrong name. Any other kind, such as missing, gives a null signature.
            var signature = signatureKind switch
            {
                "other-org" => new GoodEnoughForNowPrincipalSigner(Guid.NewGuid()).Sign("operator@console"),
                "same-org" => signer.Sign("operator@console"),
                "not-base64" => "%%%",
                _ => null
            };
            var principal = new SignedPrincipal { Name = postedName, Signature = signature };

            Assert.NotEmpty(principal.GetValidationErrors(signer).ToList());
        }
    }
}
