/*
 * Derives a summary view name from a period type and dimension ids. The ids are sorted and
 * de-duplicated by the SortedSet, then joined with underscores when there are at most three, or
 * replaced by All when there are more.
 */
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.DorlavexCube;
using Shared.CQS;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.SqlBuilders;

internal class GetSummaryView
    : IQueryHandler<GetSummaryViewQuery, QuotedIdentifier>
{
    private const string SummaryViewPrefix = "Summary_";
    public QuotedIdentifier Handle(GetSummaryViewQuery query)
    {
        return new QuotedIdentifier(ConstructSummaryViewName(query.PeriodTypeId, new SortedSet<int>(query.DimensionIds)));
    }
    private string ConstructSummaryViewName(int periodTypeId, SortedSet<int> dimensionIds)
    {
        var periodNamePart = SummaryView.GetPeriodNamePart(periodTypeId);

        var dimensionString = "All";
        // For example, ids {7, 2, 2} become "2_7", giving Summary_ plus the period part plus _2_7;
        // four distinct ids give _All.
        if (dimensionIds.Count <= 3)
        {
            dimensionString = string.Join("_", dimensionIds);
        }

        var summaryViewName = SummaryViewPrefix + periodNamePart + "_" + dimensionString;
        return summaryViewName;
    }
}
