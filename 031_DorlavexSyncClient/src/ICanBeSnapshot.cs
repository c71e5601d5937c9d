/*
 * Snapshot settings. The day end and retention days are nullable, so either may be absent.
 */
using System;

namespace Dorlavex.Sync.Client
{
    public interface ICanBeSnapshot
    {
        string SnapshotPeriod { get; set; }

        TimeSpan? SnapshotDayEnd { get; set; }

        int? SnapshotRetentionDays { get; set; }
    }
}
