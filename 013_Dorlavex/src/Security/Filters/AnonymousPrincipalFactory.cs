/*
 * Builds a principal holding one identity with a single anonymous claim.
 */
using System.Security.Claims;
using System.Security.Principal;

namespace Dorlavex.Security.Filters
{
  public class AnonymousPrincipalFactory
  {
    public static IPrincipal? Create()
    {
      // The non-empty authentication type makes this identity report IsAuthenticated as true.
      var anonIdentity = new ClaimsIdentity(new[] { new Claim(ClaimTypes.Anonymous, "Anonymous") }, "Anonymous");
      var anonPrinciple = new ClaimsPrincipal(anonIdentity);
      return anonPrinciple;
    }
  }
}
