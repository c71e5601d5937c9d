/*
 * Request carrying the period type and dimension ids that GetSummaryView turns into a view name.
 */
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments;
using Shared.CQS;
using System.Collections.Generic;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.SqlBuilders;

internal class GetSummaryViewQuery : IQuery<QuotedIdentifier>
{
    internal IEnumerable<int> DimensionIds { get; set; }
    internal int PeriodTypeId { get; set; }
}
