// Stand-in for Microsoft.Owin.Security's IAppBuilder extensions: the authentication type external sign-ins use.
using System;

namespace Owin
{
    public static class AppBuilderSecurityExtensions
    {
        private const string SignInAsAuthenticationType = "Microsoft.Owin.Security.Constants.DefaultSignInAsAuthenticationType";

        public static string GetDefaultSignInAsAuthenticationType(this IAppBuilder app)
        {
            if (app == null)
            {
                throw new ArgumentNullException(nameof(app));
            }
            return app.Properties.TryGetValue(SignInAsAuthenticationType, out var value) && value is string type
                ? type
                : throw new InvalidOperationException("No default sign-in-as authentication type was set.");
        }

        public static void SetDefaultSignInAsAuthenticationType(this IAppBuilder app, string authenticationType)
        {
            if (app == null)
            {
                throw new ArgumentNullException(nameof(app));
            }
            app.Properties[SignInAsAuthenticationType] = authenticationType ?? throw new ArgumentNullException(nameof(authenticationType));
        }
    }
}
