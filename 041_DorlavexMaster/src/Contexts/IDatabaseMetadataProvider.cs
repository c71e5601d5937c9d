/*
 * Declares one lookup returning DatabaseMetadata for a given database id.
 */
using Dorlavex.Database.Metadata;

namespace Dorlavex.Master.Contexts
{
    public interface IDatabaseMetadataProvider
    {
        DatabaseMetadata GetMetadata(int databaseID);
    }
}
