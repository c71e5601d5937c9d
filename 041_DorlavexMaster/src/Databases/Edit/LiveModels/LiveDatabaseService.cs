/*
 * Builds an ILiveDatabase for a named database. One connection from the factory is shared by the
 * LiveDatabase and both facades given to it, so all of them work over the same connection.
 */
using Dorlavex.Database.Options;
using Dorlavex.Master.BuiltDatabase;
using Dorlavex.Master.Connections;
using Shared.Sql.Connection;

namespace Dorlavex.Master.Databases.Edit.LiveModels
{
    public class LiveDatabaseService : ILiveDatabaseService
    {
        public LiveDatabaseService(IAnyDbConnectionFactory anyDbConnectionFactory)
        {
            AnyDbConnectionFactory = anyDbConnectionFactory;
        }

        IAnyDbConnectionFactory AnyDbConnectionFactory { get; }

        public ILiveDatabase GetDatabase(string databaseName)
        {
            // A new connection is created on every call, so each returned LiveDatabase has its
            // own.
            var connection = AnyDbConnectionFactory.CreateSqlConnection(databaseName);
            var postBuildModifiedOnFacade = new DatabasePostBuildModifiedOnFacade(connection);
            var projectVersionFacade = new DatabaseProjectVersionFacade(connection);

            return new LiveDatabase(connection, postBuildModifiedOnFacade, projectVersionFacade);
        }
    }
}
