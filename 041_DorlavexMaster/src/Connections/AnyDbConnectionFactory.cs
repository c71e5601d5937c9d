/*
 * Opens a wrapped connection to any named database on the organisation's master server. It copies
 * the master connection string, replaces only the initial catalog and hands the result to the
 * wrapped factory, so server, credentials and other settings are unchanged. For example,
 * databaseName "Sales" gives the master string with Initial Catalog=Sales.
 */
using System.Data.SqlClient;
using JetBrains.Annotations;
using Dorlavex.Identity;
using Shared.App.Session;
using Shared.Sql.Connection;

namespace Dorlavex.Master.Connections
{
    [PublicAPI]
    public class AnyDbConnectionFactory : IAnyDbConnectionFactory
    {
        public AnyDbConnectionFactory(IOrganisationProvider organisationProvider,
                                              IWrappedSqlConnectionFactory wrappedSqlConnectionFactory)
        {
            OrganisationProvider = organisationProvider;
            WrappedSqlConnectionFactory = wrappedSqlConnectionFactory;
        }

        private IOrganisationProvider OrganisationProvider { get; }
        private IWrappedSqlConnectionFactory WrappedSqlConnectionFactory { get; }

        public IWrappedSqlConnection CreateSqlConnection(string databaseName)
        {
            var connStringBuilder = new SqlConnectionStringBuilder(OrganisationProvider.Organisation.MasterConnectionString)
            {
                InitialCatalog = databaseName
            };
            return WrappedSqlConnectionFactory.CreateSqlConnection(connStringBuilder.ConnectionString);
        }
    }
}
