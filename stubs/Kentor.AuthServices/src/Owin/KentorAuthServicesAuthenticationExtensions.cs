// Stand-in for Kentor.AuthServices' UseKentorAuthServicesAuthentication. Plain: the middleware passes every request
// on; it answers no SAML request and signs nobody in.
using System;
using System.Threading.Tasks;
using Kentor.AuthServices.Owin;
using Microsoft.Owin;

namespace Owin
{
    public static class KentorAuthServicesAuthenticationExtensions
    {
        public static IAppBuilder UseKentorAuthServicesAuthentication(this IAppBuilder app, KentorAuthServicesAuthenticationOptions options)
        {
            if (app == null)
            {
                throw new ArgumentNullException(nameof(app));
            }
            if (options == null)
            {
                throw new ArgumentNullException(nameof(options));
            }
            options.SignInAsAuthenticationType = options.SignInAsAuthenticationType ?? app.GetDefaultSignInAsAuthenticationType();
            return app.Use(typeof(KentorAuthServicesAuthenticationMiddleware), options);
        }
    }
}

namespace Kentor.AuthServices.Owin
{
    public class KentorAuthServicesAuthenticationMiddleware : OwinMiddleware
    {
        public KentorAuthServicesAuthenticationMiddleware(OwinMiddleware next, KentorAuthServicesAuthenticationOptions options)
            : base(next)
        {
            Options = options;
        }

        public KentorAuthServicesAuthenticationOptions Options { get; }

        public override Task Invoke(IOwinContext context)
        {
            return Next.Invoke(context);
        }
    }
}
