// Stand-in for Microsoft.AspNet.Identity.DefaultAuthenticationTypes: the authentication type names ASP.NET Identity uses.
namespace Microsoft.AspNet.Identity
{
    public static class DefaultAuthenticationTypes
    {
        public const string ApplicationCookie = "ApplicationCookie";

        public const string ExternalCookie = "ExternalCookie";

        public const string ExternalBearer = "ExternalBearer";

        public const string TwoFactorCookie = "TwoFactorCookie";

        public const string TwoFactorRememberBrowserCookie = "TwoFactorRememberBrowser";
    }
}
