// Stand-in for Microsoft.AspNet.SignalR.SqlServer's UseSqlServer: records the backplane's connection in the resolver.
// With no hubs there are no messages to share between servers.
using System;

namespace Microsoft.AspNet.SignalR
{
    public class SqlScaleoutConfiguration
    {
        public SqlScaleoutConfiguration(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public string ConnectionString { get; }
    }

    public static class DependencyResolverExtensions
    {
        public static IDependencyResolver UseSqlServer(this IDependencyResolver resolver, string connectionString)
        {
            if (resolver == null)
            {
                throw new ArgumentNullException(nameof(resolver));
            }
            var configuration = new SqlScaleoutConfiguration(connectionString);
            resolver.Register(typeof(SqlScaleoutConfiguration), () => configuration);
            return resolver;
        }
    }
}
