/*
 * Builds the source query for month-to-date reporting by splitting the required period indexes
 * between the regular summary view and its _MTD counterpart in the same database. The month comes
 * from the end of the overall period. Intervals ending in that month read their end index from the
 * MTD view, and every interval also adds indexes, computed up to that month, for the regular view.
 * The two selects are unioned, or the MTD select stands alone when the regular view needs no
 * indexes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.Expressions;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.Expressions.Conditions;
using SummaryView = Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.DorlavexCube.SummaryView;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.References;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.QueryStructure;
using Dorlavex.Query.QueryProcessing.CountMeasures.PeriodRange;
using QueryFragment = Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.IQueryFragment;
using Shared.CQS;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.SqlBuilders.MonthToDate
{
    internal class GetSummaryViewQueryForMonthToDate : IQueryHandler<GetSummaryViewQueryForMonthToDateQuery, QueryFragment>
    {
        public QueryFragment Handle(GetSummaryViewQueryForMonthToDateQuery query)
        {
            var currentMonth = GetCurrentMonthForOverallPeriod(query.Period);
            var allPeriodIndexesForNonMonthToDatePeriods = GetPeriodIndexesForNonMTDView(query.Period, currentMonth);
            var mtdPeriodIndexes = GetPeriodIndexesForMTDView(query.Period, currentMonth);

            var mtdSummaryView = new QuotedIdentifier(query.SummaryView.Name.Content + "_MTD");

            var mtdPart = new StructuredSelect(new FullyQualifiedDataEntityReference(query.DatabaseName, mtdSummaryView))
                .WithSelect(Select.GetSelectStar())
                .WithWhere(new Where(new In(SummaryView.Columns.QuotedPeriodIndex, mtdPeriodIndexes)));

            // Also reached when the period has no intervals, which leaves an MTD select with an
            // empty IN list.
            if (allPeriodIndexesForNonMonthToDatePeriods.Count() == 0) // If no regular period data is required, we will be reading only from the MTD view
                return mtdPart;

            // The MTD select is wrapped in a union and attached to the regular select, so the
            // regular-view select carries the MTD select unioned onto it.
            var regularPart = new Union(mtdPart);

            var full = new StructuredSelect(new FullyQualifiedDataEntityReference(query.DatabaseName, query.SummaryView))
                .WithSelect(Select.GetSelectStar())
                .WithWhere(new Where(new In(SummaryView.Columns.QuotedPeriodIndex, allPeriodIndexesForNonMonthToDatePeriods)))
                .WithUnion(regularPart);

            return full;
        }

        /// <summary>
        /// Only the month number, 1 to 12, is kept; the year is dropped.
        /// </summary>
        private int GetCurrentMonthForOverallPeriod(OverallQueryPeriod period)
        {
            var end = GetEndMomentForOverallQueryPeriod.ForPeriod(period);
            return end.Month;
        }

        IEnumerable<int> GetPeriodIndexesForNonMTDView(OverallQueryPeriod period, int endMonthNumber)
        {
            // A set, so indexes shared by overlapping intervals appear only once in the IN list.
            var PeriodIndexesExcludingMTDIndexes = new HashSet<int>();
            var getRequiredPeriodIndexes = new GetPeriodIndexesUpToMonthForPeriodInterval(endMonthNumber);

            foreach (var requiredInterval in period.RequiredPeriodIntervals)
            {
                PeriodIndexesExcludingMTDIndexes.UnionWith(getRequiredPeriodIndexes.ForInterval(requiredInterval));
            }

            return PeriodIndexesExcludingMTDIndexes;
        }

        IEnumerable<int> GetPeriodIndexesForMTDView(OverallQueryPeriod period, int endMonthNumber)
        {
            // Matches on month number only, so an interval ending in the same month of another
            // year is also read from the MTD view. The end IDs are not deduplicated.
            var periodsEndingInCurrentMonth = period.RequiredPeriodIntervals
                .Where<PeriodStartAndEnd>(
                    interval => interval.End.Moment.Month == endMonthNumber);

            return periodsEndingInCurrentMonth.Select<PeriodStartAndEnd, int>(interval => interval.End.Id);
        }
    }
}
