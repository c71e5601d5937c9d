/*
 * Converts item DTOs from the web API into domain sync items. The type string picks the model:
 * View and Standard are accepted, and a missing type is treated as Standard, while SplitView and
 * any other value throw. For standard items the load config is inferred from which DTO fields are
 * filled, and the app-generated data ID is always None.
 */
using CSharpFunctionalExtensions;
using Dorlavex.ETL.SyncSources;
using Dorlavex.ETL.SyncSources.Incrementals;
using Dorlavex.ETL.SyncSources.Snapshots;
using Dorlavex.Sync.CrossRuntime.WebApi;
using System;

namespace Dorlavex.Sync.Server.MappingExtensions
{
    public static class ItemWebApiDtoMappingExtensions
    {
        public static SyncItem ToModel(this ItemDto webApiDto)
        {
            // An ID of 0 maps to SyncItemId.None instead of being cast.
            var itemId = webApiDto.ID == 0
                ? SyncItemId.None
                : (SyncItemId)webApiDto.ID;

            if (webApiDto.Type == "View")
            {
                return new SyncView(
                    itemId,
                    (SyncItemName)webApiDto.Name,
                    (SyncViewSql)webApiDto.SQL);
            }
            if (webApiDto.Type == null || webApiDto.Type == "Standard")
            {
                return new SyncItemStandard(
                    itemId,
                    (SyncItemName)webApiDto.Name,
                    webApiDto.GetLoadTypeConfig(),
                    ClientMetadataDtoMappingExtensions.ToModel(webApiDto.ClientMetadata),
                    Maybe<int>.None);
            }
            if (webApiDto.Type == "SplitView")
            {
                throw new InvalidOperationException("Split views cannot be directly managed by the Web API.");
            }
            throw new InvalidOperationException("Unknown item type '" + webApiDto.Type + "'.");
        }

        private static ILoadTypeConfig GetLoadTypeConfig(this ItemDto webApiDto)
        {
            // A process type takes priority over snapshot fields, so a DTO with both ByKey and a
            // snapshot period becomes a key config. Whitespace-only values count as empty.
            if (!string.IsNullOrWhiteSpace(webApiDto.IncrementalProcessType))
            {
                if (webApiDto.IncrementalProcessType == "ByDate")
                {
                    return IncrementalByDateConfig.FromDtoField(webApiDto.IncrementalDataColumnNames);
                }
                if (webApiDto.IncrementalProcessType == "ByKey" || webApiDto.IncrementalProcessType == "RealTime")
                {
                    return IncrementalByKeyOrRealTimeConfig.FromDtoFields(
                        webApiDto.IncrementalProcessType,
                        webApiDto.IncrementalDataColumnNames,
                        webApiDto.HwmColumn);
                }
                // Matching is case-sensitive, so a value such as bykey ends up here.
                throw new ArgumentException("Unknown IncrementalProcessType '" + webApiDto.IncrementalProcessType + "'.");
            }
            if (!string.IsNullOrWhiteSpace(webApiDto.SnapshotPeriod))
            {
                return SnapshotConfig.FromDtoFields(
                    webApiDto.SnapshotPeriod,
                    webApiDto.SnapshotTimezone,
                    webApiDto.SnapshotDayEnd,
                    webApiDto.SnapshotRetentionDays);
            }
            // With neither field filled, this falls back to a full-load config.
            return new FullLoadConfig();
        }
    }
}
