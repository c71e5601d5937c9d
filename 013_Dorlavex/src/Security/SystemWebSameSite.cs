/*
 * Integer SameSite codes that the cookie helpers compare and assign through reflection.
 */
namespace Dorlavex.Security
{
  // https://referencesource.microsoft.com/#System.Web/Configuration/web_enums.cs,99
  public class SystemWebSameSite
  {
    public const int Lax = 1;
    public const int None = 0;
    public const int Strict = 2;
    public const int Unspecified = -1;
  }
}
