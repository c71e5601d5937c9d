using System;
using CSharpFunctionalExtensions;

namespace Dorlavex.Sync.DataLoad.Item
{
    /// <summary>
    /// Start of the snapshot period that a snapshot moment falls in.
    /// </summary>
    public interface ISnapshotPeriodCalculator
    {
        Maybe<DateTime> GetStartOfPeriod(string snapshotPeriod, DateTime snapshotMoment);
    }
}
