/*
 * A staging template for a snapshot item. It holds the target source and item names, the required
 * snapshot period and timezone, and an optional day end and retention in days as Maybe values that
 * may be None. The constructor stores every value as given, with no checks.
 */
using CSharpFunctionalExtensions;
using Dorlavex.ETL;
using Dorlavex.ETL.SyncSources;
using Dorlavex.ETL.SyncSources.Snapshots;
using Dorlavex.ETL.Time;

namespace Dorlavex.Master.PostSyncActions.StagingItemTemplates
{
    public class SnapshotStagingItemTemplate : StagingItemTemplate
    {
        public SnapshotPeriod SnapshotPeriod { get; }
        public IanaTimeZoneInfo SnapshotTimezone { get; }
        public Maybe<SnapshotDayEnd> SnapshotDayEnd { get; }
        public Maybe<SnapshotRetentionDays> SnapshotRetentionDays { get; }

        public SnapshotStagingItemTemplate(SyncSourceName targetSourceName, SyncItemName targetItemName, SnapshotPeriod snapshotPeriod, IanaTimeZoneInfo snapshotTimezone, Maybe<SnapshotDayEnd> snapshotDayEnd, Maybe<SnapshotRetentionDays> snapshotRetentionDays)
            : base(targetSourceName, targetItemName)
        {
            SnapshotPeriod = snapshotPeriod;
            SnapshotTimezone = snapshotTimezone;
            SnapshotDayEnd = snapshotDayEnd;
            SnapshotRetentionDays = snapshotRetentionDays;
        }
    }
}
