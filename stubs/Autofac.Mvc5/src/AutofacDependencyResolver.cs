// Stand-in for Autofac.Integration.Mvc.AutofacDependencyResolver: MVC resolves from a lifetime scope tagged
// "AutofacWebRequest" that lives for one request (ended by RequestLifetimeHttpModule).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Autofac.Core.Lifetime;

namespace Autofac.Integration.Mvc
{
    public class AutofacDependencyResolver : IDependencyResolver
    {
        private static readonly object ScopeKey = typeof(AutofacDependencyResolver);
        private readonly ILifetimeScope _container;

        public AutofacDependencyResolver(ILifetimeScope container)
        {
            _container = container ?? throw new ArgumentNullException(nameof(container));
        }

        public ILifetimeScope ApplicationContainer => _container;

        public ILifetimeScope RequestLifetimeScope
        {
            get
            {
                var httpContext = HttpContext.Current;
                if (httpContext == null)
                {
                    throw new InvalidOperationException("The request lifetime scope cannot be created because the HttpContext is not available.");
                }
                if (!(httpContext.Items[ScopeKey] is ILifetimeScope scope))
                {
                    scope = _container.BeginLifetimeScope(MatchingScopeLifetimeTags.RequestLifetimeScopeTag);
                    httpContext.Items[ScopeKey] = scope;
                }
                return scope;
            }
        }

        public object GetService(Type serviceType)
        {
            return RequestLifetimeScope.ResolveOptional(serviceType);
        }

        public IEnumerable<object> GetServices(Type serviceType)
        {
            var enumerableType = typeof(IEnumerable<>).MakeGenericType(serviceType);
            return ((IEnumerable<object>)RequestLifetimeScope.Resolve(enumerableType)).ToArray();
        }

        internal static void EndRequestLifetimeScope(HttpContext httpContext)
        {
            if (httpContext?.Items[ScopeKey] is ILifetimeScope scope)
            {
                httpContext.Items.Remove(ScopeKey);
                scope.Dispose();
            }
        }
    }
}
