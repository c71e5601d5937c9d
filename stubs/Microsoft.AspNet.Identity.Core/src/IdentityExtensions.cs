// Stand-in for Microsoft.AspNet.Identity.IdentityExtensions: the user name and id claims of an identity.
using System;
using System.Security.Claims;
using System.Security.Principal;

namespace Microsoft.AspNet.Identity
{
    public static class IdentityExtensions
    {
        public static string GetUserName(this IIdentity identity)
        {
            if (identity == null)
            {
                throw new ArgumentNullException(nameof(identity));
            }
            return identity is ClaimsIdentity claimsIdentity ? claimsIdentity.FindFirstValue(claimsIdentity.NameClaimType) : null;
        }

        public static string GetUserId(this IIdentity identity)
        {
            if (identity == null)
            {
                throw new ArgumentNullException(nameof(identity));
            }
            return identity is ClaimsIdentity claimsIdentity ? claimsIdentity.FindFirstValue(ClaimTypes.NameIdentifier) : null;
        }

        public static string FindFirstValue(this ClaimsIdentity identity, string claimType)
        {
            if (identity == null)
            {
                throw new ArgumentNullException(nameof(identity));
            }
            return identity.FindFirst(claimType)?.Value;
        }
    }
}
