using System;

namespace Dorlavex.SharedModels.Sync
{
    /// <summary>
    /// A snapshot load. SnapshotPeriod is "Daily", "Monthly" or "Custom - ..."; the other
    /// settings are optional.
    /// </summary>
    public class LoadTypeSnapshotConfigDto : LoadTypeConfigDto
    {
        public string SnapshotPeriod { get; set; }

        public string SnapshotTimezone { get; set; }

        public TimeSpan? SnapshotDayEndOffset { get; set; }

        public int? SnapshotRetentionDays { get; set; }
    }
}
