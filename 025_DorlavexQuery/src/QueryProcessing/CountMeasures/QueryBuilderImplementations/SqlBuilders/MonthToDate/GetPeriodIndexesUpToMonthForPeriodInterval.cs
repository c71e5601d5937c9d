/*
 * Lists the period ids an interval covers for month-to-date use. When the interval ends in the
 * given month, the range stops one id earlier, so that final period is left out.
 */
using Dorlavex.Query.QueryProcessing.CountMeasures.PeriodRange;
using System.Collections.Generic;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.SqlBuilders.MonthToDate
{
    internal class GetPeriodIndexesUpToMonthForPeriodInterval
    {
        public GetPeriodIndexesUpToMonthForPeriodInterval(int monthNumber)
        {
            MonthNumber = monthNumber;
        }

        private int MonthNumber { get; set; }

        public IEnumerable<int> ForInterval(PeriodStartAndEnd interval)
        {
            // Example: with Start.Id 10 and End.Id 14, an interval ending in MonthNumber gives
            // GetNumbersInRange(10, 13); any other interval gives (10, 14).
            if (interval.End.Moment.Month == MonthNumber)
            {
                return ExpandStartAndEndIntoCommaSeparatedRangeString.GetNumbersInRange(interval.Start.Id, interval.End.Id - 1);
            } else
            {
                return ExpandStartAndEndIntoCommaSeparatedRangeString.GetNumbersInRange(interval.Start.Id, interval.End.Id);
            }
        }
    }
}
