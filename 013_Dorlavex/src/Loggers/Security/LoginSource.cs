/*
 * Three sign-in routes: the sign-in page, basic auth and SAML.
 */
namespace Dorlavex.Loggers.Security
{
    public enum LoginSource
    {
        SignInPage,

        BasicAuth,

        SAML,
    }
}
