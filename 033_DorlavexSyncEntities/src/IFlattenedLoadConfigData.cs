/*
 * Load settings for incremental and snapshot syncs, exposed as flat properties; only
 * SnapshotDayEnd is settable through this interface.
 */
using System;

namespace Dorlavex.Sync.Entities
{
    public interface IFlattenedLoadConfigData
    {
        string IncrementalProcessType { get; }
        string HwmColumn { get; }
        string IncrementalDataColumnNamesJSON { get; }
        TimeSpan? SnapshotDayEnd { get; set; }
        string SnapshotPeriod { get; }
        int? SnapshotRetentionDays { get; }
        string SnapshotTimezone { get; }
    }
}
