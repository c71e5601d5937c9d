/*
 * Sets a cookie's SameSite value through reflection, so the same code runs whether or not
 * HttpCookie exposes a SameSite property. SetCookieProperties first writes the configured default
 * onto the cookie. If that value is None and IsBrowserBrokenForSameSiteNone.CheckUserAgent returns
 * true for the request's User-Agent header, the value is replaced with Unspecified.
 */
using System.Web;
using System.Web.Configuration;
using Shared.Web.Utilities;

namespace Dorlavex.Security
{
  public static class EnsureCookiePropertiesAreValid
  {
    private const string SameSiteCookiePropertyName = "SameSite";
    private const string UserAgentHeaderName = "User-Agent";

    public static void SetCookieProperties(HttpRequest currentRequest, HttpCookie cookie)
    {
      // The default overwrites whatever SameSite the cookie already carried, so the None check
      // below sees the configured value.
      EnsureDefaultSameSiteIsSet(cookie);

      if (IsSameSiteNone(cookie) && IsBrowserBrokenForSameSiteNone.CheckUserAgent(currentRequest.Headers[UserAgentHeaderName]!))
      {
        SetSameSiteValueByReflectionBecauseWeSupportNetFramework462(cookie, SystemWebSameSite.Unspecified);
      }
    }

    private static void EnsureDefaultSameSiteIsSet(HttpCookie cookie)
    {
      SetSameSiteValueByReflectionBecauseWeSupportNetFramework462(cookie, DefaultCookieSameSiteValue.GetValue());
    }

    private static int GetSameSiteValueByReflectionBecauseWeSupportNetFramework462(HttpCookie cookie)
    {
      var sameSiteProperty = cookie.GetType().GetProperty(SameSiteCookiePropertyName);

      if (sameSiteProperty == null)
      {
        // SameSite property does not exist (older .NET Framework)
        return SystemWebSameSite.Unspecified;
      }

      // The property's value is cast to its integer code so it can be compared with the
      // SystemWebSameSite constants.
      return (int)sameSiteProperty.GetValue(cookie);
    }

    private static bool IsSameSiteNone(HttpCookie cookie)
    {
      return (GetSameSiteValueByReflectionBecauseWeSupportNetFramework462(cookie) == SystemWebSameSite.None);
    }

    private static void SetSameSiteValueByReflectionBecauseWeSupportNetFramework462(HttpCookie cookie, int value)
    {
      var sameSiteProperty = cookie.GetType().GetProperty(SameSiteCookiePropertyName);

      // When the property is missing, the null-conditional call leaves the cookie unchanged.
      sameSiteProperty?.SetValue(cookie, value);
    }
  }
}
