/*
 * Copies domain sync items back onto stored item entities, the reverse of the entity-to-model
 * mapping. The general UpdateEntity dispatches on the item's runtime class to a per-type overload,
 * and each overload writes name and type before its own fields. For standard items, the
 * load-config overwrite clears every load-related column and then writes only the ones the config
 * uses. The entity's ID is never written here.
 */
using CSharpFunctionalExtensions;
using Dorlavex.ETL.SyncSources;
using Dorlavex.ETL.SyncSources.Incrementals;
using Dorlavex.ETL.SyncSources.Snapshots;
using Dorlavex.Sync.Entities;
using System;
using System.Linq;

namespace Dorlavex.Sync.Server.MappingExtensions
{
    public static class SyncItemMappingExtensions
    {
        public static void UpdateEntity(this SyncItem syncItem, EFItem itemEntity)
        {
            switch (syncItem)
            {
                case SyncItemStandard standardItem:
                    standardItem.UpdateEntity(itemEntity);
                    return;
                case SyncView syncView:
                    syncView.UpdateEntity(itemEntity);
                    return;
                case SplitView splitView:
                    splitView.UpdateEntity(itemEntity);
                    return;
                default:
                    // A null item also falls through to here and throws a NullReferenceException
                    // from GetType.
                    throw new NotImplementedException($"{nameof(SyncItem)} '{syncItem.GetType()}' has not been implemented.");
            }
        }

        public static void UpdateEntity(this SyncItemStandard standardItem, EFItem itemEntity)
        {
            itemEntity.Name = (string)standardItem.Name;
            itemEntity.Type = (string)standardItem.Type;
            // Metadata is written only when present; when it is None, the existing
            // ClientMetadataJSON is left as it was rather than cleared.
            standardItem.ClientMetadata.Execute(clientMetadata =>
            {
                itemEntity.ClientMetadataJSON = clientMetadata.ToJson();
            });
            standardItem.LoadTypeConfig.UpdateEntity(itemEntity);
        }

        public static void UpdateEntity(this SyncView syncView, EFItem itemEntity)
        {
            itemEntity.Name = (string)syncView.Name;
            itemEntity.Type = (string)syncView.Type;
            itemEntity.SQL = (string)syncView.Sql;
        }

        /// <summary>
        /// Split views only have name and type to write, so their SQL column is not touched.
        /// </summary>
        public static void UpdateEntity(this SplitView splitView, EFItem itemEntity)
        {
            itemEntity.Name = (string)splitView.Name;
            itemEntity.Type = (string)splitView.Type;
        }

        public static void UpdateEntity(this ILoadTypeConfig loadTypeConfig, EFItem itemEntity)
        {
            // Every load column is reset first so that, for example, moving from a snapshot config
            // to a by-key config leaves no snapshot period behind.
            itemEntity.IncrementalProcessType = null;
            itemEntity.IncrementalDataColumnNamesJSON = null;
            itemEntity.HwmColumn = null;
            itemEntity.SnapshotPeriod = null;
            itemEntity.SnapshotTimezone = null;
            itemEntity.SnapshotDayEnd = null;
            itemEntity.SnapshotRetentionDays = null;

            switch (loadTypeConfig)
            {
                case SnapshotConfig snapshotConfig:
                    // The four values come out in the same order that SnapshotConfig.FromDtoFields
                    // takes them when the flattened data is read back.
                    var (period, timezone, dayEnd, retentionDays) = snapshotConfig.ToDtoFields();
                    itemEntity.SnapshotPeriod = period;
                    itemEntity.SnapshotTimezone = timezone;
                    itemEntity.SnapshotDayEnd = dayEnd;
                    itemEntity.SnapshotRetentionDays = retentionDays;
                    break;
                case IncrementalByDateConfig byDateConfig:
                    itemEntity.IncrementalProcessType = "ByDate";
                    // By date stores its single date column as a one-element list and leaves
                    // HwmColumn null.
                    itemEntity.SetIncrementalDataColumnNames(new[] { byDateConfig.DateColumnName.Value });
                    break;
                case IncrementalByKeyConfig byKeyConfig:
                    itemEntity.IncrementalProcessType = "ByKey";
                    itemEntity.SetIncrementalDataColumnNames(
                        byKeyConfig.IncrementalKeyColumnNames
                            .Select(colName => colName.Value)
                            .ToList());
                    // A missing HWM column is stored as null through GetValueOrDefault.
                    itemEntity.HwmColumn = byKeyConfig.HwmColumn.Map(colName => colName.Value).GetValueOrDefault();
                    break;
                case IncrementalByRealTimeConfig realTimeConfig:
                    itemEntity.IncrementalProcessType = "RealTime";
                    itemEntity.SetIncrementalDataColumnNames(
                        realTimeConfig.IncrementalKeyColumnNames
                            .Select(colName => colName.Value)
                            .ToList());
                    itemEntity.HwmColumn = realTimeConfig.HwmColumn.Map(colName => colName.Value).GetValueOrDefault();
                    break;
                // Full load needs no columns, so all of them stay null after the reset.
                case FullLoadConfig _:
                    break;
                default:
                    throw new NotImplementedException("LoadType '" + loadTypeConfig.GetType().Name + "' has not been implemented.");
            }
        }
    }
}
