/*
 * Returns a fixed cloud console connection string given at construction, for consumers of
 * ICloudConsoleConnectionStringProvider such as CloudSqlConnectionCache.
 */
using JetBrains.Annotations;
using Dorlavex.Master.Contexts;

namespace Dorlavex.Master.Connections
{
    [PublicAPI]
    public class ExplicitConnectionStringProvider : ICloudConsoleConnectionStringProvider
    {
        public ExplicitConnectionStringProvider(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public string ConnectionString { get; }
    }
}
