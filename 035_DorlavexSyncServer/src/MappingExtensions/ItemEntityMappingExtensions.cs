/*
 * Builds domain sync items from stored item entities, choosing the model class by the entity's
 * type string and throwing on an unknown type.
 */
using CSharpFunctionalExtensions;
using Newtonsoft.Json;
using Dorlavex.Sync.Entities;
using Dorlavex.ETL.SyncSources;
using System;

namespace Dorlavex.Sync.Server.MappingExtensions
{
    public static class ItemEntityMappingExtensions
    {
        public static SyncItem ToModel(this EFItem itemEntity)
        {
            // Only standard items carry a load config, client metadata and the optional
            // app-generated data ID; views keep their SQL, and split views keep only ID and name.
            return itemEntity.Type switch
            {
                "Standard" =>
                    new SyncItemStandard(
                        (SyncItemId)itemEntity.ID,
                        (SyncItemName)itemEntity.Name,
                        itemEntity.GetLoadTypeConfig(),
                        itemEntity.GetClientMetadata(),
                        itemEntity.AppGeneratedDataId.HasValue
                            ? Maybe.From(itemEntity.AppGeneratedDataId.Value)
                            : Maybe<int>.None
                        ),
                "View" =>
                    new SyncView(
                        (SyncItemId)itemEntity.ID,
                        (SyncItemName)itemEntity.Name,
                        (SyncViewSql)itemEntity.SQL
                        ),
                "SplitView" =>
                    new SplitView(
                        (SyncItemId)itemEntity.ID,
                        (SyncItemName)itemEntity.Name
                        ),
                _ =>
                    throw new NotImplementedException("Unknown item type '" + itemEntity.Type + "'."),
            };
        }

        public static Maybe<ClientMetadata> GetClientMetadata(this EFItem item)
        {
            // Both a null column and JSON that deserialises to null, such as the literal null,
            // give None rather than an exception.
            if (item.ClientMetadataJSON == null)
            {
                return Maybe.None;
            }
            var maydeClientMetadata = JsonConvert.DeserializeObject<ClientMetadata>(item.ClientMetadataJSON);

            return maydeClientMetadata == null
                ? Maybe.None
                : Maybe.From(maydeClientMetadata);
        }
    }
}
