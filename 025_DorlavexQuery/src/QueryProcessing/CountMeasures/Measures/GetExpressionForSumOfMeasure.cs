/*
 * Produces the aggregate SQL fragment for one measure, looked up by name. A scalar measure becomes
 * a Sum over the summary-view column of its matching scalar. Other measures go through
 * GetExpressionForCalculatedMeasure, which is built here with this handler's own metadata and
 * placeholder replacer. Either result is rounded to six decimals and wrapped by
 * IsNull.ReturningDefaultZero.
 */
using Dorlavex.Database.Metadata;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.Expressions.Functions;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.DorlavexCube;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations;
using Shared.CQS;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.Measures
{
    internal class GetExpressionForSumOfMeasure : IQueryHandler<GetExpressionForSumOfMeasureQuery, IQueryFragment>
    {
        public GetExpressionForSumOfMeasure(IQueryHandler<ReplacePeriodBasedPlaceholdersQuery, string> periodBasedPlaceholderReplacer,
            DatabaseMetadata databaseMetadata)
        {
            PeriodBasedPlaceholderReplacer = periodBasedPlaceholderReplacer;
            DatabaseMetadata = databaseMetadata;
        }

        private IQueryHandler<ReplacePeriodBasedPlaceholdersQuery, string> PeriodBasedPlaceholderReplacer { get; }
        private DatabaseMetadata DatabaseMetadata { get; }

        public IQueryFragment Handle(GetExpressionForSumOfMeasureQuery query)
        {
            var measure = new MetadataLookupHelper(DatabaseMetadata).GetMeasure(query.MeasureName);
            IQueryFragment expression;

            if (measure.IsScalar)
            {
                expression = GetExpressionForScalarMeasure(DatabaseMetadata, measure);
            }
            else
            {
                // A new calculated-measure handler is created on each call with the same
                // DatabaseMetadata and replacer, so its period placeholders resolve against the
                // same range.
                expression = new GetExpressionForCalculatedMeasure(DatabaseMetadata, PeriodBasedPlaceholderReplacer)
                    .Handle(new GetExpressionForCalculatedMeasureQuery {Measure = measure});
            }

            return IsNull.ReturningDefaultZero(new Round(expression, 6));
        }

        /// <summary>
        /// GetExpressionForCalculatedMeasure also calls this for each measure named in a formula,
        /// so the terms inside a formula are plain sums without the six-decimal rounding applied in
        /// Handle.
        /// </summary>
        public static IQueryFragment GetExpressionForScalarMeasure(DatabaseMetadata databaseMetadata, Measure scalarMeasure)
        {
            return new Sum(SummaryView.Columns.ForMeasureId(new MetadataLookupHelper(databaseMetadata).GetMatchingScalar(scalarMeasure)
                .ID));
        }
    }
}
