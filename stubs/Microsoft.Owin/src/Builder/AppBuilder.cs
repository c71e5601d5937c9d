// Stand-in for Microsoft.Owin.Builder.AppBuilder: collects middleware and builds the chain into one OWIN app
// function. Middleware may be an OwinMiddleware type, a type with an (AppFunc next, ...) constructor and an
// Invoke(IDictionary) method, or a Func<AppFunc, AppFunc>.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Owin;

namespace Microsoft.Owin.Builder
{
    using AppFunc = Func<IDictionary<string, object>, Task>;

    public class AppBuilder : IAppBuilder
    {
        private readonly List<Func<AppFunc, AppFunc>> _middleware = new List<Func<AppFunc, AppFunc>>();

        public AppBuilder()
            : this(new Dictionary<string, object>(StringComparer.Ordinal))
        {
        }

        private AppBuilder(IDictionary<string, object> properties)
        {
            Properties = properties;
        }

        public IDictionary<string, object> Properties { get; }

        public IAppBuilder New()
        {
            return new AppBuilder(Properties);
        }

        public IAppBuilder Use(object middleware, params object[] args)
        {
            if (middleware == null)
            {
                throw new ArgumentNullException(nameof(middleware));
            }
            _middleware.Add(ToFactory(middleware, args ?? new object[0]));
            return this;
        }

        public object Build(Type returnType)
        {
            // Katana's AppBuilder ends the chain with a 404 response; here the end of the chain
            // completes without touching the response.
            AppFunc app = environment => Task.FromResult<object>(null);
            for (var index = _middleware.Count - 1; index >= 0; index--)
            {
                app = _middleware[index](app);
            }
            // returnType is ignored and an AppFunc is always returned, whereas Katana converts the
            // app to the requested type.
            return app;
        }

        private static Func<AppFunc, AppFunc> ToFactory(object middleware, object[] args)
        {
            if (middleware is Func<AppFunc, AppFunc> factory)
            {
                return factory;
            }
            if (middleware is Type type)
            {
                if (typeof(OwinMiddleware).IsAssignableFrom(type))
                {
                    return next =>
                    {
                        var instance = (OwinMiddleware)Activator.CreateInstance(type, new object[] { new AppFuncMiddleware(next) }.Concat(args).ToArray());
                        return environment => instance.Invoke(new OwinContext(environment));
                    };
                }
                var invoke = type.GetMethod("Invoke", new[] { typeof(IDictionary<string, object>) });
                if (invoke != null)
                {
                    return next =>
                    {
                        var instance = Activator.CreateInstance(type, new object[] { next }.Concat(args).ToArray());
                        return environment => (Task)invoke.Invoke(instance, new object[] { environment });
                    };
                }
            }
            if (middleware is OwinMiddleware)
            {
                // Katana also accepts middleware instances; this stub takes only types and
                // Func<AppFunc, AppFunc> delegates.
                throw new NotSupportedException("Middleware instances are not supported; pass the middleware type.");
            }
            throw new NotSupportedException("The middleware " + middleware + " has no supported form.");
        }

        // Lets an OwinMiddleware call on into the rest of the chain.
        private class AppFuncMiddleware : OwinMiddleware
        {
            private readonly AppFunc _next;

            public AppFuncMiddleware(AppFunc next)
                : base(null)
            {
                _next = next;
            }

            public override Task Invoke(IOwinContext context)
            {
                return _next(context.Environment);
            }
        }
    }
}
