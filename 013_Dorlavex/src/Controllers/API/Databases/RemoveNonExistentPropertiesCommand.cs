/*
 * Input for RemoveNonExistentProperties: the sync item to prune and the metadata listing the
 * properties to keep.
 */
using Dorlavex.Database.Metadata;

namespace Dorlavex.Controllers.API.Databases
{
    public class RemoveNonExistentPropertiesCommand
    {
        public DatabaseMetadata DatabaseMetadata { get; set; }

        public string SyncItemName { get; set; }

        public string SyncSourceName { get; set; }
    }
}
