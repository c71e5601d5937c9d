/*
 * Returns cached metadata, or a metadata view, for a database name, generating it when it is not
 * yet cached.
 */
using Dorlavex.Database.Metadata;

namespace Dorlavex.Master.Caches
{
    public interface IDatabaseMetadataCache
    {
        DatabaseMetadata GetOrGenerateValue(string databaseName);
        DatabaseMetadataView GetOrGenerateView(string databaseName);
    }
}
