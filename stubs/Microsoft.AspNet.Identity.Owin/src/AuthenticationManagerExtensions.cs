// Stand-in for Microsoft.AspNet.Identity.Owin's GetExternalLoginInfoAsync: the external login carried by the external
// cookie (its name identifier claim is the provider key), or null when there is none.
using System;
using System.Security.Claims;
using System.Threading.Tasks;
using Microsoft.Owin.Security;

namespace Microsoft.AspNet.Identity.Owin
{
    public static class AuthenticationManagerExtensions
    {
        public static async Task<ExternalLoginInfo> GetExternalLoginInfoAsync(this IAuthenticationManager manager)
        {
            if (manager == null)
            {
                throw new ArgumentNullException(nameof(manager));
            }
            var result = await manager.AuthenticateAsync(DefaultAuthenticationTypes.ExternalCookie);
            var identity = result?.Identity;
            var idClaim = identity?.FindFirst(ClaimTypes.NameIdentifier);
            if (idClaim == null)
            {
                return null;
            }
            var name = identity.Name?.Replace(" ", string.Empty);
            return new ExternalLoginInfo
            {
                ExternalIdentity = identity,
                Login = new UserLoginInfo(idClaim.Issuer, idClaim.Value),
                DefaultUserName = name,
                Email = identity.FindFirstValue(ClaimTypes.Email)
            };
        }
    }

    public class ExternalLoginInfo
    {
        public UserLoginInfo Login { get; set; }

        public string DefaultUserName { get; set; }

        public string Email { get; set; }

        public ClaimsIdentity ExternalIdentity { get; set; }
    }
}
