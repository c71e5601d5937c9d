// Stand-in for Microsoft.Owin.Host.SystemWeb's GetOwinContext extensions: the OWIN context of a System.Web request.
using System.Collections.Generic;
using Microsoft.Owin;
using Microsoft.Owin.Host.SystemWeb;

namespace System.Web
{
    public static class HttpContextExtensions
    {
        public static IOwinContext GetOwinContext(this HttpContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException(nameof(context));
            }
            // Builds and stores the environment when the request has none; Katana's version throws
            // InvalidOperationException in that case instead.
            return new OwinContext(OwinHttpModule.GetOrCreateEnvironment(context));
        }

        public static IOwinContext GetOwinContext(this HttpContextBase context)
        {
            if (context == null)
            {
                throw new ArgumentNullException(nameof(context));
            }
            if (context.Items[OwinHttpModule.EnvironmentKey] is IDictionary<string, object> environment)
            {
                return new OwinContext(environment);
            }
            var httpContext = context.GetService(typeof(HttpContext)) as HttpContext
                ?? throw new InvalidOperationException("No owin.Environment item was found in the context.");
            return httpContext.GetOwinContext();
        }
    }
}
