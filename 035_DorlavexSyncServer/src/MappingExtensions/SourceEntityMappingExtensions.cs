/*
 * Maps a source entity and its item entities into domain models, converting each item through the
 * entity mapping, so one item with an unknown type makes the whole conversion throw.
 */
using Dorlavex.ETL.SyncSources;
using Dorlavex.Sync.Entities;
using System.Linq;

namespace Dorlavex.Sync.Server.MappingExtensions
{
    public static class SourceEntityMappingExtensions
    {
        public static SyncSourceForItemManagement ToSyncSourceForItemManagement(this EFSource sourceEntity)
        {
            return new SyncSourceForItemManagement(
                (SyncSourceId)sourceEntity.ID,
                sourceEntity.ToSyncItemCollection());
        }

        public static SyncItemCollection ToSyncItemCollection(this EFSource sourceEntity)
        {
            return new SyncItemCollection(
                sourceEntity.Items
                    .Select(entity => entity.ToModel())
                    .ToList());
        }
    }
}
