/*
 * Reads the DorlavexSameSite app setting once, when the class is first used, and maps it to a
 * SystemWebSameSite integer code; GetValue then hands every caller that same cached value.
 */
using System.Configuration;
using System.Web.Configuration;

namespace Dorlavex.Security
{
  public static class DefaultCookieSameSiteValue
  {
    private static readonly int DefaultSameSiteValue = GetSameSiteValueFromWebConfiguration();

    private const string SameSitePropertyName = "DorlavexSameSite";

    public static int GetValue() => DefaultSameSiteValue;

    private static int GetSameSiteEnumValueForString(string? sameSiteString)
    {
      // Matching ignores case and surrounding spaces, so " Lax " gives 1; any text other than
      // none, lax or strict falls through to Unspecified (-1).
      var sameSiteStringLower = sameSiteString!.Trim().ToLowerInvariant();

      if (sameSiteStringLower == "none")
        return SystemWebSameSite.None;
      if (sameSiteStringLower == "lax")
        return SystemWebSameSite.Lax;
      else if (sameSiteStringLower == "strict")
        return SystemWebSameSite.Strict;

      return SystemWebSameSite.Unspecified;
    }

    private static int GetSameSiteValueFromWebConfiguration()
    {
      return GetSameSiteEnumValueForString(ConfigurationManager.AppSettings[SameSitePropertyName]);
    }
  }
}
