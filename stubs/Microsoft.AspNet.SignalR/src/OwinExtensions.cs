// Stand-in for Microsoft.AspNet.SignalR's MapSignalR and HubConfiguration. The stand-in has no transport, so requests
// under the mapped path are answered 404; other requests pass on.
using System;
using System.Threading.Tasks;
using Microsoft.AspNet.SignalR;
using Microsoft.Owin;

namespace Microsoft.AspNet.SignalR
{
    public class HubConfiguration
    {
        public bool EnableJavaScriptProxies { get; set; } = true;

        public bool EnableDetailedErrors { get; set; }

        public IDependencyResolver Resolver { get; set; } = GlobalHost.DependencyResolver;
    }

    public class HubDispatcherMiddleware : OwinMiddleware
    {
        private readonly PathString _path;

        public HubDispatcherMiddleware(OwinMiddleware next, string path, HubConfiguration configuration)
            : base(next)
        {
            _path = new PathString(path);
            // Stored but never read, so no setting changes what this stub answers; in SignalR
            // these settings shape the hub dispatcher.
            Configuration = configuration;
        }

        public HubConfiguration Configuration { get; }

        public override Task Invoke(IOwinContext context)
        {
            if (!context.Request.Path.StartsWithSegments(_path))
            {
                return Next.Invoke(context);
            }
            context.Response.StatusCode = 404;
            return Task.FromResult<object>(null);
        }
    }
}

namespace Owin
{
    public static class OwinExtensions
    {
        public static IAppBuilder MapSignalR(this IAppBuilder builder, string path, HubConfiguration configuration)
        {
            if (builder == null)
            {
                throw new ArgumentNullException(nameof(builder));
            }
            return builder.Use(typeof(HubDispatcherMiddleware), path, configuration ?? throw new ArgumentNullException(nameof(configuration)));
        }
    }
}
