/*
 * Turns flattened load configuration fields into either a domain load-type config or its DTO. Both
 * public conversions first derive the load type through the same priority chain, then pass on only
 * the fields that type needs. The domain path splits the incremental types into a key-or-real-time
 * config and a by-date config. The DTO path puts all three incremental types into one incremental
 * DTO.
 */
using Dorlavex.ETL.SyncSources;
using Dorlavex.ETL.SyncSources.Incrementals;
using Dorlavex.ETL.SyncSources.Snapshots;
using Dorlavex.Sync.Entities;
using Dorlavex.Sync.Server.Item;
using Dorlavex.SharedModels.Sync;
using System;
using System.Linq;

namespace Dorlavex.Sync.Server.MappingExtensions
{
    /// <summary>
    /// A class that provides handy methods for FlattenedLoadConfigData and Its derived types
    /// </summary>
    public static class FlattenedLoadConfigDataExtensions
    {
        /// <summary>
        /// Convert the flattened data into <see cref="ILoadTypeConfig"/>
        /// </summary>
        public static ILoadTypeConfig GetLoadTypeConfig(this IFlattenedLoadConfigData data)
        {
            var loadType = data.DecideLoadType();

            return loadType switch
            {
                LoadType.IncrementalByKey
                or LoadType.IncrementalByRealTime =>
                    IncrementalByKeyOrRealTimeConfig.FromDtoFields(
                        data.IncrementalProcessType,
                        data.GetIncrementalDataColumnNamesAsEnumerable().ToList(),
                        data.HwmColumn
                    ),
                LoadType.IncrementalByDate =>
                    IncrementalByDateConfig.FromDtoField(
                        data.GetIncrementalDataColumnNamesAsEnumerable()
                    ),
                LoadType.Snapshot =>
                    SnapshotConfig.FromDtoFields(
                        data.SnapshotPeriod,
                        data.SnapshotTimezone,
                        data.SnapshotDayEnd,
                        data.SnapshotRetentionDays
                    ),
                LoadType.Full =>
                    new FullLoadConfig(),
                _ => throw new NotImplementedException($"LoadType '{loadType}' has not been implemented."),
            };
        }

        /// <summary>
        /// Convert the flattened data into its DTO representation <see cref="LoadTypeConfigDto"/>
        /// </summary>
        public static LoadTypeConfigDto GetLoadTypeConfigDto(this IFlattenedLoadConfigData data)
        {
            var loadType = data.DecideLoadType();

            // Unlike the domain conversion, a by-date source here also carries its process type
            // and HwmColumn into the DTO.
            return loadType switch
            {
                LoadType.IncrementalByKey
                or LoadType.IncrementalByRealTime
                or LoadType.IncrementalByDate =>
                    new LoadTypeIncrementalConfigDto
                    {
                        IncrementalDataColumnNames = data.GetIncrementalDataColumnNamesAsEnumerable().ToList(),
                        IncrementalProcessType = data.IncrementalProcessType,
                        HwmColumn = data.HwmColumn
                    },
                LoadType.Snapshot =>
                    new LoadTypeSnapshotConfigDto
                    {
                        SnapshotDayEndOffset = data.SnapshotDayEnd,
                        SnapshotPeriod = data.SnapshotPeriod,
                        SnapshotRetentionDays = data.SnapshotRetentionDays,
                        SnapshotTimezone = data.SnapshotTimezone
                    },
                LoadType.Full =>
                    new LoadTypeFullConfigDto(),
                _ => throw new NotImplementedException($"LoadType '{loadType}' has not been implemented."),
            };
        }

        /// <summary>
        /// Returns LoadType based on the passed in IFlattenedLoadConfigData. Sometimes load type is not explicitly defined and must be decided based on it's
        /// properties.
        /// </summary>
        private static LoadType DecideLoadType(this IFlattenedLoadConfigData data)
        {
            // The order of checks sets the priority: data that satisfies several predicates takes
            // the first match, so by key wins over real time, by date and snapshot, and real time
            // wins over by date and snapshot.
            if (data.IsIncrementalByKey())
            {
                return LoadType.IncrementalByKey;
            }
            if (data.IsRealTime())
            {
                return LoadType.IncrementalByRealTime;
            }
            if (data.IsIncrementalByDate())
            {
                return LoadType.IncrementalByDate;
            }
            if (data.IsSnapshot())
            {
                return LoadType.Snapshot;
            }
            // Full is the fallback when none of the four predicates match. Because of this, both
            // switches above can only reach their throwing arm if this method changes.
            return LoadType.Full;
        }
    }
}
