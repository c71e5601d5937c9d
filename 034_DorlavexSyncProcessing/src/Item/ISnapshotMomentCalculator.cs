/*
 * Computes a snapshot moment from a UTC end moment and an optional day end. One overload also
 * takes an IANA time zone override.
 */
using CSharpFunctionalExtensions;
using Dorlavex.ETL.SyncSources.Snapshots;
using Dorlavex.ETL.Time;
using System;

namespace Dorlavex.Sync.Processing.Item
{
    public interface ISnapshotMomentCalculator
    {
        DateTime CalculateMoment(DateTime endMomentUtc, TimeSpan? snapShotDayEnd);

        DateTime CalculateMoment(DateTime endMomentUtc, Maybe<SnapshotDayEnd> snapShotDayEnd, IanaTimeZoneInfo overrideTz);
    }
}
