/*
 * Builds a RestrictedDatabase for a database ID from the streams in its metadata plus the shared
 * restrictions provider.
 */
using Dorlavex.Database.Metadata;
using Dorlavex.Master.Contexts;

namespace Dorlavex.Master.BuiltDatabase
{
    public class RestrictedDatabaseFactory : IRestrictedDatabaseFactory
    {
        public RestrictedDatabaseFactory(IDatabaseMetadataProvider metadataProvider, SharedModels.IRestrictionsProvider restrictionsProvider)
        {
            DatabaseMetadataProvider = metadataProvider;
            RestrictionsProvider = restrictionsProvider;
        }

        private IDatabaseMetadataProvider DatabaseMetadataProvider { get; }
        private SharedModels.IRestrictionsProvider RestrictionsProvider { get; }

        public IRestrictedDatabase CreateFromDatabaseID(int databaseID)
        {
            DatabaseMetadata databaseMetadata = DatabaseMetadataProvider.GetMetadata(databaseID);

            // A null restrictions provider is rejected here, by the RestrictedDatabase
            // constructor, not when the factory is built.
            return new RestrictedDatabase(databaseID, databaseMetadata.Streams, RestrictionsProvider);
        }
    }
}
