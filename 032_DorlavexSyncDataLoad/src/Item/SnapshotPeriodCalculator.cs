/*
 * Maps a snapshot period name and a moment to the start of the period containing that moment.
 * "Daily" gives the start of the day, and "Monthly" gives the start of the month. Names with the
 * "Custom - " prefix are resolved through the custom period types from ICustomPeriodTypeProvider.
 * Any other name gives None.
 */
using System;
using CSharpFunctionalExtensions;
using Dorlavex.Master.Abstractions;
using Dorlavex.Sync.CrossRuntime;
using Shared.Extensions;

namespace Dorlavex.Sync.DataLoad.Item
{
    public class SnapshotPeriodCalculator : ISnapshotPeriodCalculator
    {
        private readonly ICustomPeriodTypeProvider _customPeriodTypeProvider;
        private const string CUSTOM_PERIOD_PREFIX = "Custom - ";

        public SnapshotPeriodCalculator(ICustomPeriodTypeProvider customPeriodTypeProvider)
        {
            _customPeriodTypeProvider = customPeriodTypeProvider;
        }

        /// <summary>
        /// The comparisons are exact and case-sensitive, so "daily" falls through to None. A null
        /// name passes both equality checks and then throws at StartsWith.
        /// </summary>
        public Maybe<DateTime> GetStartOfPeriod(string snapshotPeriod, DateTime snapshotMoment)
        {
            if (snapshotPeriod == "Daily")
                return snapshotMoment.StartOfDay();
            if (snapshotPeriod == "Monthly")
                return snapshotMoment.StartOfMonth();
            if (snapshotPeriod.StartsWith(CUSTOM_PERIOD_PREFIX))
                return GetStartOfCustomPeriod(snapshotPeriod, snapshotMoment);
            return Maybe<DateTime>.None;
        }

        /// <summary>
        /// Replace removes every occurrence of the prefix, not only the leading one; "Custom -
        /// Fiscal" becomes "Fiscal". The chain takes the first type with that name, then the first
        /// of its periods whose inclusive StartAt..EndAt range contains the moment. A miss at
        /// either lookup gives None.
        /// </summary>
        private Maybe<DateTime> GetStartOfCustomPeriod(string snapshotPeriod, DateTime snapshotMoment)
        {
            var customPeriodName = snapshotPeriod.Replace(CUSTOM_PERIOD_PREFIX, string.Empty);
            return _customPeriodTypeProvider.GetCustomPeriodTypes()
                .TryFirst(cpt => cpt.Name == customPeriodName)
                .Map(cpt => cpt.CustomPeriods)
                .Bind(cpCollection => cpCollection
                    .TryFirst(cp => cp.StartAt <= snapshotMoment && cp.EndAt >= snapshotMoment))
                .Map(cp => cp.StartAt);
        }
    }
}
