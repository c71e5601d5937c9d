/*
 * Input for GetSummaryViewQueryForMonthToDate: the period whose intervals select the indexes, and
 * the regular summary view, whose name with _MTD appended names the MTD view. It also carries the
 * database that qualifies both views.
 */
using QueryFragment = Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.IQueryFragment;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.QueryStructure;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments;
using Shared.CQS;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.SqlBuilders.MonthToDate
{
    internal class GetSummaryViewQueryForMonthToDateQuery : IQuery<QueryFragment>
    {
        internal OverallQueryPeriod Period { get; set; }

        internal QuotedIdentifier SummaryView { get; set; }

        internal QuotedIdentifier DatabaseName { get; set; }
    }
}
