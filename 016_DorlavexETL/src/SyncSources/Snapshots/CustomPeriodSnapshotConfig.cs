/*
 * Snapshot configuration limited to custom periods. The base stores the period, timezone, day-end
 * offset and retention, and the constructor then rejects any period whose value does not start
 * with "Custom - ".
 */
using System;

namespace Dorlavex.ETL.SyncSources.Snapshots
{
    public class CustomPeriodSnapshotConfig : SnapshotConfig
    {
        public CustomPeriodSnapshotConfig(
            SnapshotPeriod snapshotPeriod,
            CSharpFunctionalExtensions.Maybe<Time.IanaTimeZoneInfo> snapshotTimezone,
            CSharpFunctionalExtensions.Maybe<SnapshotDayEnd> snapshotDayEndOffset,
            CSharpFunctionalExtensions.Maybe<SnapshotRetentionDays> snapshotRetentionDays)
            : base(snapshotPeriod, snapshotTimezone, snapshotDayEndOffset, snapshotRetentionDays)
        {
            if (!snapshotPeriod.IsCustomPeriod())
            {
                throw new ArgumentException($"{nameof(snapshotPeriod)} '{snapshotPeriod}' is not a custom period type.");
            }
        }

        /// <summary>
        /// Removes every "Custom - " occurrence, e.g. "Custom - Weekly" gives "Weekly".
        /// </summary>
        public string CustomPeriodTypeName => SnapshotPeriod.Value.Replace("Custom - ", string.Empty);
    }
}
