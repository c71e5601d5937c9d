/*
 * Bundles a measure selection's identifier and its comparisons with the summary view and the join
 * statements needed to reach it. This is the input to MeasureSelectionEntityIDResolver, which
 * returns the IDs of the matching entities.
 */
using System.Collections.Generic;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.Expressions.Conditions;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.References;
using Shared.CQS;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.Selections.Measures
{
    internal class MeasureSelectionEntityIDResolverQuery : IQuery<ISet<int>>
    {
        public MeasureSelectionIdentifier MeasureSelectionIdentifier { get; set; }
        public IEnumerable<MeasureSelection> Selections { get; set; }
        public AndConditionList RequiredJoinStatements { get; set; }
        public FullyQualifiedDataEntityReference SummaryView { get; set; }
    }
}
