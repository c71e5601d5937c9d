/*
 * Builds the optional Quanta join and HAVING clause that narrow an entity listing by activity. The
 * list-entities handler calls PopulateFilterComponents. When the activity filter is
 * "Opportunities" it returns two nulls and adds nothing. Otherwise it left-joins Quanta on the
 * entity ID and counts qualifying Quanta rows per grouped entity. The HAVING clause keeps entities
 * whose count is zero for "NoSales", and above zero for any other filter value, including null.
 */
using Dorlavex.Database.Metadata;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.Expressions;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.Expressions.Conditions;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.Expressions.Functions;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.DorlavexCube;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.References;
using System.Linq;

namespace Dorlavex.Query.ListEntities
{
    internal static class FilterHandler
    {
        internal static (Join, Having) PopulateFilterComponents(
            ListEntitiesForGivenDimensionQuery query,
            QuotedIdentifier entityTable,
            Dimension dimension,
            string databaseName,
            int measureID)
        {
            // "Opportunities" disables activity filtering, so callers must accept a null join and
            // a null having.
            if (query.ActivityFilter == "Opportunities")
            {
                return (null, null);
            }

            var quantaTable = new QuotedIdentifier("Quanta");

            // A left join keeps entities that have no Quanta rows at all. SQL leaves their Quanta
            // columns null, so they add 0 to the sum and can still pass the "NoSales" test.
            var join = CreateJoinFragment(quantaTable, entityTable, dimension.ID, databaseName);
            var having = CreateHavingFragment(query, quantaTable, measureID);

            return (join, having);
        }

        private static Join CreateJoinFragment(QuotedIdentifier quantaTable, IQueryFragment entityTable, int dimensionID, string databaseName)
        {

            var summaryColumn = SummaryView.Columns.ForDimensionId(dimensionID);

            var summaryViewJoinConditions = new AndConditionList();
            summaryViewJoinConditions.Append(
                new Equals(
                    new ColumnReference(entityTable, "ID"),
                    new ColumnReference(quantaTable, summaryColumn)
                )
            );

            return new Join(
                new FullyQualifiedDataEntityReference(new QuotedIdentifier(databaseName), quantaTable),
                Join.JoinType.LeftJoin
            ).WithConditionalList(summaryViewJoinConditions);
        }
        private static Having CreateHavingFragment(
            ListEntitiesForGivenDimensionQuery query,
            IQueryFragment quantaTable,
            int measureID)
        {
            var summaryMeasureIdColumn = SummaryView.Columns.ForMeasureId(measureID);

            var streamCondition = new In(new ColumnReference(quantaTable, "StreamsId"), query.StreamIds);
            // A row counts only when its measure column is not "0". The caller passes measureID 0
            // when the query names no measure.
            var measureCondition = new NumericComparison(NumericComparisonType.NotEqualTo, new ColumnReference(quantaTable, summaryMeasureIdColumn), new StringContent("0"));
            var comparison = query.ActivityFilter == "NoSales" ? NumericComparisonType.EqualTo : NumericComparisonType.GreaterThan;
            // This builds SUM(CASE WHEN stream in list AND measure <> '0' THEN 1 ELSE 0 END). For
            // example, three joined rows, two of them in listed streams with nonzero measure, sum
            // to 2. That passes GreaterThan 0 but fails EqualTo 0.
            var sumCondition = new Sum(new Case(new AndConditionList(new IQueryFragment[] { streamCondition, measureCondition }), new SingleValue(1), new SingleValue(0)));

            return new Having(
                new NumericComparison(comparison, sumCondition, new SingleValue(0))
            );
        }
    }
}
