/*
 * Converts a load-type config DTO back into the domain config by switching on the DTO's runtime
 * class. Incremental DTOs are then split by their process-type string into a key-or-real-time
 * config or a by-date config, and any other string is rejected.
 */
using Dorlavex.ETL.SyncSources;
using Dorlavex.ETL.SyncSources.Incrementals;
using Dorlavex.ETL.SyncSources.Snapshots;
using Dorlavex.SharedModels.Sync;
using System;

namespace Dorlavex.Sync.Server.MappingExtensions
{
    public static class LoadTypeConfigDtoMappingExtensions
    {
        public static ILoadTypeConfig ToModel(this LoadTypeConfigDto loadTypeConfigDto)
        {
            switch (loadTypeConfigDto)
            {
                case LoadTypeFullConfigDto _:
                    return new FullLoadConfig();
                case LoadTypeIncrementalConfigDto incrementalConfigDto:
                    // ByKey and RealTime share one factory, which is given the process-type string
                    // itself; for ByDate the HwmColumn is dropped.
                    if (incrementalConfigDto.IncrementalProcessType == "ByKey" || incrementalConfigDto.IncrementalProcessType == "RealTime")
                    {
                        return IncrementalByKeyOrRealTimeConfig.FromDtoFields(
                            incrementalConfigDto.IncrementalProcessType,
                            incrementalConfigDto.IncrementalDataColumnNames,
                            incrementalConfigDto.HwmColumn);
                    }
                    if (incrementalConfigDto.IncrementalProcessType == "ByDate")
                    {
                        return IncrementalByDateConfig.FromDtoField(incrementalConfigDto.IncrementalDataColumnNames);
                    }
                    throw new ArgumentException("Unknown IncrementalProcessType '" + incrementalConfigDto.IncrementalProcessType + "'.");
                case LoadTypeSnapshotConfigDto snapshotConfigDto:
                    return SnapshotConfig.FromDtoFields(
                        snapshotConfigDto.SnapshotPeriod,
                        snapshotConfigDto.SnapshotTimezone,
                        snapshotConfigDto.SnapshotDayEndOffset,
                        snapshotConfigDto.SnapshotRetentionDays);
                default:
                    // A null DTO matches no case and fails at GetType with a
                    // NullReferenceException instead of this exception.
                    throw new NotImplementedException("LoadType '" + loadTypeConfigDto.GetType().Name + "' has not been implemented.");
            }
        }
    }
}
