/*
 * Decides whether month-to-date data applies. It does only for month-type periods flagged as
 * month-to-date whose end falls in the current date's month. Only the month numbers are compared,
 * so the year is not checked.
 */
using System;
using NodaTime;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.QueryStructure;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.SqlBuilders.MonthToDate
{
    internal class ShouldMonthToDateBeApplied
    {
        internal ShouldMonthToDateBeApplied(DateTime currentDateTime)
        {
            CurrentDateTime = currentDateTime;
        }

        DateTime CurrentDateTime { get; set; }

        public bool ForPeriod(OverallQueryPeriod period)
        {
            if (period.PeriodTypeId != PeriodRange.PeriodTypes.Month)
                return false;

            if (!period.IsMonthToDate)
                return false;

            // For example, a current date in March with a period ending in March passes, while a
            // period ending in February returns false.
            if (CurrentDateTime.Month != GetEndForCurrentPeriod(period).Month)
                return false;

            return true; // We are in the current month of the required query period. MTD is required
        }

        LocalDate GetEndForCurrentPeriod(OverallQueryPeriod period)
        {
            return GetEndMomentForOverallQueryPeriod.ForPeriod(period);
        }
    }
}
