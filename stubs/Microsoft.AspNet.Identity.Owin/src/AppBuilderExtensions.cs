// Stand-in for Microsoft.AspNet.Identity.Owin's CreatePerOwinContext: a middleware that creates the object for each
// request, stores it in the OWIN context, and disposes it when the rest of the pipeline is done.
using System;
using System.Threading.Tasks;
using Microsoft.AspNet.Identity.Owin;
using Microsoft.Owin;

namespace Owin
{
    public static class AppBuilderExtensions
    {
        public static IAppBuilder CreatePerOwinContext<T>(this IAppBuilder app, Func<T> createCallback)
            where T : class, IDisposable
        {
            if (app == null)
            {
                throw new ArgumentNullException(nameof(app));
            }
            if (createCallback == null)
            {
                throw new ArgumentNullException(nameof(createCallback));
            }
            return app.Use(typeof(IdentityFactoryMiddleware<T>), createCallback);
        }
    }
}

namespace Microsoft.AspNet.Identity.Owin
{
    public class IdentityFactoryMiddleware<TResult> : OwinMiddleware
        where TResult : class, IDisposable
    {
        private readonly Func<TResult> _create;

        public IdentityFactoryMiddleware(OwinMiddleware next, Func<TResult> create)
            : base(next)
        {
            _create = create;
        }

        public override async Task Invoke(IOwinContext context)
        {
            var instance = _create();
            try
            {
                context.Set(instance);
                if (Next != null)
                {
                    await Next.Invoke(context);
                }
            }
            finally
            {
                instance?.Dispose();
            }
        }
    }
}
