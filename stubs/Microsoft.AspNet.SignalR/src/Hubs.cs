// Stand-in for Microsoft.AspNet.SignalR's hub API (Hub, IHub, HubCallerContext, IGroupManager, IHubContext and
// GlobalHost.ConnectionManager.GetHubContext<T>), which no registry here serves. Group membership is kept in
// process per hub; a message sent to a group is serialized with the resolver's JsonSerializer, as the real
// library does, for each member connection. This stand-in has no transport (MapSignalR answers 404), so no
// client connects and a group has members only when server code adds them.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNet.SignalR.Hubs;
using Microsoft.AspNet.SignalR.Infrastructure;
using Newtonsoft.Json;

namespace Microsoft.AspNet.SignalR.Hubs
{
    public interface IHub : IDisposable
    {
        HubCallerContext Context { get; set; }

        IHubCallerConnectionContext<dynamic> Clients { get; set; }

        IGroupManager Groups { get; set; }
    }

    public interface IHubConnectionContext<T>
    {
        T All { get; }

        T Client(string connectionId);

        T Group(string groupName, params string[] excludeConnectionIds);
    }

    public interface IHubCallerConnectionContext<T> : IHubConnectionContext<T>
    {
        T Caller { get; }
    }

    public class HubCallerContext
    {
        public HubCallerContext(string connectionId, System.Security.Principal.IPrincipal user, IDictionary<string, string> headers, Uri url)
        {
            ConnectionId = connectionId;
            User = user;
            Headers = headers ?? new Dictionary<string, string>();
            Url = url;
        }

        public string ConnectionId { get; }

        public IDictionary<string, string> Headers { get; }

        public Uri Url { get; }

        public System.Security.Principal.IPrincipal User { get; }
    }
}

namespace Microsoft.AspNet.SignalR
{
    public interface IGroupManager
    {
        Task Add(string connectionId, string groupName);

        Task Remove(string connectionId, string groupName);
    }

    public interface IHubContext
    {
        IHubConnectionContext<dynamic> Clients { get; }

        IGroupManager Groups { get; }
    }

    public abstract class Hub : IHub
    {
        public HubCallerContext Context { get; set; }

        public IHubCallerConnectionContext<dynamic> Clients { get; set; }

        public IGroupManager Groups { get; set; }

        public virtual Task OnConnected() => Task.FromResult<object>(null);

        public virtual Task OnDisconnected(bool stopCalled) => Task.FromResult<object>(null);

        public virtual Task OnReconnected() => Task.FromResult<object>(null);

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}

namespace Microsoft.AspNet.SignalR.Infrastructure
{
    public interface IConnectionManager
    {
        IHubContext GetHubContext<T>() where T : IHub;

        IHubContext GetHubContext(string hubName);
    }

    /// <summary>
    /// A connection's messages; in the real library the transport reads them.
    /// </summary>
    public class Connection
    {
        public Connection(string connectionId)
        {
            ConnectionId = connectionId;
        }

        public string ConnectionId { get; }

        public ConcurrentQueue<string> Messages { get; } = new ConcurrentQueue<string>();
    }

    public class ConnectionManager : IConnectionManager
    {
        private readonly ConcurrentDictionary<string, HubContext> _hubs = new ConcurrentDictionary<string, HubContext>(StringComparer.OrdinalIgnoreCase);
        private readonly IDependencyResolver _resolver;

        public ConnectionManager(IDependencyResolver resolver)
        {
            _resolver = resolver;
        }

        /// <summary>
        /// Uses the class name as it stands; SignalR instead takes the hub name from a [HubName]
        /// attribute when the hub class has one.
        /// </summary>
        public IHubContext GetHubContext<T>() where T : IHub => GetHubContext(typeof(T).Name);

        /// <summary>
        /// Any name gets a context here, made on first use and shared afterwards; SignalR looks the
        /// name up among the hubs it found and throws for an unknown one.
        /// </summary>
        public IHubContext GetHubContext(string hubName) => _hubs.GetOrAdd(hubName, name => new HubContext(name, _resolver));
    }

    internal class HubContext : IHubContext, IHubConnectionContext<object>, IGroupManager
    {
        private readonly ConcurrentDictionary<string, Connection> _connections = new ConcurrentDictionary<string, Connection>();
        private readonly ConcurrentDictionary<string, ConcurrentDictionary<string, byte>> _groups = new ConcurrentDictionary<string, ConcurrentDictionary<string, byte>>();
        private readonly IDependencyResolver _resolver;

        public HubContext(string hubName, IDependencyResolver resolver)
        {
            HubName = hubName;
            _resolver = resolver;
        }

        public string HubName { get; }

        public IHubConnectionContext<dynamic> Clients => this;

        public IGroupManager Groups => this;

        // IHubConnectionContext<object> is IHubConnectionContext<dynamic> at run time (a class may not name dynamic there).
        public dynamic All => new ClientProxy(this, () => _connections.Keys);

        public dynamic Client(string connectionId) => new ClientProxy(this, () => new[] { connectionId });

        public dynamic Group(string groupName, params string[] excludeConnectionIds)
        {
            return new ClientProxy(this, () => _groups.TryGetValue(groupName, out var members) ? members.Keys.Except(excludeConnectionIds ?? new string[0]) : Enumerable.Empty<string>());
        }

        public Task Add(string connectionId, string groupName)
        {
            _connections.GetOrAdd(connectionId, id => new Connection(id));
            _groups.GetOrAdd(groupName, _ => new ConcurrentDictionary<string, byte>())[connectionId] = 0;
            return Task.FromResult<object>(null);
        }

        public Task Remove(string connectionId, string groupName)
        {
            if (_groups.TryGetValue(groupName, out var members))
            {
                members.TryRemove(connectionId, out _);
            }
            return Task.FromResult<object>(null);
        }

        internal Task Send(IEnumerable<string> connectionIds, string method, object[] args)
        {
            var serializer = _resolver.GetService(typeof(JsonSerializer)) as JsonSerializer ?? JsonSerializer.CreateDefault();
            foreach (var connectionId in connectionIds.ToList())
            {
                // A connection exists here only once Groups.Add has named it, so a message for any
                // other id is dropped; SignalR publishes it on its message bus whatever the id.
                if (!_connections.TryGetValue(connectionId, out var connection))
                {
                    continue;
                }
                using (var writer = new System.IO.StringWriter())
                {
                    serializer.Serialize(writer, new { H = HubName, M = method, A = args });
                    connection.Messages.Enqueue(writer.ToString());
                }
            }
            return Task.FromResult<object>(null);
        }
    }

    /// <summary>
    /// Turns a dynamic call such as Clients.Group(name).notify(message) into a message to each connection.
    /// </summary>
    internal class ClientProxy : DynamicObject
    {
        private readonly HubContext _hub;
        private readonly Func<IEnumerable<string>> _connectionIds;

        public ClientProxy(HubContext hub, Func<IEnumerable<string>> connectionIds)
        {
            _hub = hub;
            _connectionIds = connectionIds;
        }

        public Task Invoke(string method, params object[] args) => _hub.Send(_connectionIds(), method, args);

        public override bool TryInvokeMember(InvokeMemberBinder binder, object[] args, out object result)
        {
            result = Invoke(binder.Name, args);
            return true;
        }
    }
}
