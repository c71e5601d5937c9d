/*
 * Creates SQL connections to a given SqlServer, either to its master database or to a named one.
 * Each call builds a new SqlConnection from that server's connection string for the requested
 * database and wraps it.
 */
using Dorlavex.Cloud.Entities;
using System.Data.SqlClient;
using Dorlavex.Master.Helpers.Installation;
using Dorlavex.Master.Connections;
using Shared.Sql.Connection;

namespace Dorlavex.Cloud.Contexts.OrganisationContextHelpers
{
    internal class SqlServerAdminDbConnectionFactory : IPrivilegedDbConnectionFactory, IAnyDbConnectionFactory
    {
        public SqlServerAdminDbConnectionFactory(SqlServer sqlServer)
        {
            SqlServer = sqlServer;
        }

        private SqlServer SqlServer { get; }

        public IWrappedSqlConnection CreateServerMasterSqlConnection()
        {
            return new WrappedSqlConnection(new SqlConnection(SqlServer.ConnectionString("master")));
        }

        public IWrappedSqlConnection CreateSqlConnection(string databaseName)
        {
            return new WrappedSqlConnection(new SqlConnection(SqlServer.ConnectionString(databaseName)));
        }
    }
}
