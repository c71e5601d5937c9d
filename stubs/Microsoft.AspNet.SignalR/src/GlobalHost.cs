// Stand-in for Microsoft.AspNet.SignalR's GlobalHost and DefaultDependencyResolver: services by type, each from the
// last factory registered for it; the hubs' connection manager (Hubs.cs).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.AspNet.SignalR
{
    public static class GlobalHost
    {
        private static readonly Lazy<IDependencyResolver> DefaultResolver = new Lazy<IDependencyResolver>(() => new DefaultDependencyResolver());
        private static IDependencyResolver _resolver;

        /// <summary>
        /// Made once, from the resolver current at first use; SignalR's ConnectionManager property
        /// instead resolves IConnectionManager from the current resolver on each read.
        /// </summary>
        private static readonly Lazy<Infrastructure.IConnectionManager> DefaultConnectionManager =
            new Lazy<Infrastructure.IConnectionManager>(() => new Infrastructure.ConnectionManager(DependencyResolver));

        public static IDependencyResolver DependencyResolver
        {
            get => _resolver ?? DefaultResolver.Value;
            set => _resolver = value;
        }

        public static Infrastructure.IConnectionManager ConnectionManager => DefaultConnectionManager.Value;
    }

    public interface IDependencyResolver : IDisposable
    {
        object GetService(Type serviceType);

        IEnumerable<object> GetServices(Type serviceType);

        void Register(Type serviceType, Func<object> activator);

        void Register(Type serviceType, IEnumerable<Func<object>> activators);
    }

    public class DefaultDependencyResolver : IDependencyResolver
    {
        /// <summary>
        /// Starts empty, so GetService gives null for any type not registered; SignalR's resolver
        /// registers its default services in its constructor.
        /// </summary>
        private readonly Dictionary<Type, IList<Func<object>>> _resolvers = new Dictionary<Type, IList<Func<object>>>();

        public virtual object GetService(Type serviceType)
        {
            lock (_resolvers)
            {
                return _resolvers.TryGetValue(serviceType, out var activators) && activators.Count > 0 ? activators[activators.Count - 1]() : null;
            }
        }

        public virtual IEnumerable<object> GetServices(Type serviceType)
        {
            lock (_resolvers)
            {
                return _resolvers.TryGetValue(serviceType, out var activators) ? activators.Select(a => a()).ToList() : null;
            }
        }

        public virtual void Register(Type serviceType, Func<object> activator)
        {
            lock (_resolvers)
            {
                _resolvers[serviceType] = new List<Func<object>> { activator };
            }
        }

        public virtual void Register(Type serviceType, IEnumerable<Func<object>> activators)
        {
            lock (_resolvers)
            {
                _resolvers[serviceType] = activators.ToList();
            }
        }

        public void Dispose()
        {
        }
    }
}
