/*
 * Adapts the application-wide connection string provider to the rebates interface by wrapping its
 * rebates connection string in a new ConnectionString on every call, with nothing cached.
 */
using Shared.App;

namespace Dorlavex.Rebates.CoreServices
{
    internal class ConnectionStringProvider : IConnectionStringProvider
    {
        public ConnectionStringProvider(Shared.App.IConnectionStringProvider appConnectionStringProvider)
        {
            AppConnectionStringProvider = appConnectionStringProvider;
        }

        private Shared.App.IConnectionStringProvider AppConnectionStringProvider { get; }

        public ConnectionString GetConnectionString()
        {
            return new ConnectionString(AppConnectionStringProvider.RebatesConnectionString);
        }
    }
}
