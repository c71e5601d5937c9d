// Stand-in for Microsoft.Owin's IAppBuilder extensions: Use<T> for middleware types and Use with an inline handler.
using System;
using System.Threading.Tasks;
using Microsoft.Owin;

namespace Owin
{
    public static class AppBuilderUseExtensions
    {
        public static IAppBuilder Use<T>(this IAppBuilder app, params object[] args)
        {
            return app.Use(typeof(T), args);
        }

        public static IAppBuilder Use(this IAppBuilder app, Func<IOwinContext, Func<Task>, Task> handler)
        {
            return app.Use(typeof(InlineMiddleware), handler);
        }

        public static void Run(this IAppBuilder app, Func<IOwinContext, Task> handler)
        {
            app.Use(typeof(InlineMiddleware), new Func<IOwinContext, Func<Task>, Task>((context, next) => handler(context)));
        }

        private class InlineMiddleware : OwinMiddleware
        {
            private readonly Func<IOwinContext, Func<Task>, Task> _handler;

            public InlineMiddleware(OwinMiddleware next, Func<IOwinContext, Func<Task>, Task> handler)
                : base(next)
            {
                _handler = handler;
            }

            public override Task Invoke(IOwinContext context)
            {
                return _handler(context, () => Next.Invoke(context));
            }
        }
    }
}
