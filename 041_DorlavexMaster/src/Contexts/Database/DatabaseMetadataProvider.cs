/*
 * Builds the metadata for one database from its name and the master's cached SQL connection. If
 * constructing the metadata throws, it returns the unavailable-database placeholder instead.
 */
using System;
using Dorlavex.Database.Metadata;
using Dorlavex.Master.Handlers;
using Shared.Sql.Connection;

namespace Dorlavex.Master.Contexts.Database
{
    public class DatabaseMetadataProvider : IDatabaseMetadataProvider
    {
        public DatabaseMetadataProvider(IMasterSqlConnectionCache masterSqlConnectionCache, IDatabaseRepository databaseRepository)
        {
            MasterSqlConnectionCache = masterSqlConnectionCache;
            DatabaseRepository = databaseRepository;
        }

        private IMasterSqlConnectionCache MasterSqlConnectionCache { get; }

        private IDatabaseRepository DatabaseRepository { get; }

        public DatabaseMetadata GetMetadata(int databaseID)
        {
            var database = DatabaseRepository.GetByID(databaseID);

            // Only the metadata construction is guarded. An exception from the repository lookup
            // above reaches the caller.
            try
            {
                return new DatabaseMetadata(database.Name, MasterSqlConnectionCache.WrappedSqlConnection);
            }
            catch (Exception)
            {
                // Any exception type gives the same placeholder, so callers cannot tell why the
                // database was unavailable.
                return DatabaseMetadata.UnavailableDatabase();
            }
        }
    }
}
