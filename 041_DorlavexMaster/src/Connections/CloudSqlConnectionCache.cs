/*
 * A SqlConnectionCache whose connection string is read once, at construction, from the cloud
 * console provider. Later changes on the provider do not reach it.
 */
using JetBrains.Annotations;
using Shared.Sql.Connection;

namespace Dorlavex.Master.Connections
{
    [PublicAPI]
    public class CloudSqlConnectionCache : SqlConnectionCache, ICloudSqlConnectionCache
    {
        public CloudSqlConnectionCache(ICloudConsoleConnectionStringProvider cloudConsoleConnectionStringProvider, IWrappedSqlConnectionFactory sqlConnectionFactory) :
            base(cloudConsoleConnectionStringProvider.ConnectionString, sqlConnectionFactory)
        {
        }
    }
}
