/*
 * Builds the SQL for a count-measure query as fragment objects: one CTE named BaseCTE, then an
 * outer SELECT that reads from it. BaseCTE joins the dimension's entity table in the structure's
 * database to a source statement, computes each required scalar and groups by the property column
 * expressions. Handle calls GenerateBaseCTE first and appends the CTE list before the outer
 * select, so the WITH clause comes first. Both stages build property-column names with
 * BuilderHelpers.GeneratePropertyColumnSqlName: the inner query uses them as aliases, and the
 * outer query selects them and renames each to the column's SqlName.
 */
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments;
using DorlavexCube = Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.DorlavexCube;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.Collections;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.Expressions;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.References;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.QueryStructure;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.SqlBuilders.Expressions;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.SqlBuilders.MonthToDate;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.SqlBuilders
{
    internal class MainSqlBuilder
    {
        /// <summary>
        /// The CTE is defined under this name, and the outer SELECT in Handle reads from the same
        /// name, so the two stay equal.
        /// </summary>
        internal const string BASE_CTE = "BaseCTE";

        internal IQueryFragment Handle(OverallQueryStructure structure)
        {
            // Holds the statement parts in the order they are emitted: the CTE list first, then
            // the outer select.
            var expressionCollection = new ExpressionCollection();

            var baseCTE = GenerateBaseCTE(structure);

            var commonTableExpressions = new CommonTableExpressions();

            commonTableExpressions.Add(baseCTE);

            expressionCollection.Append(commonTableExpressions);

            var referencedFragment = new QuotedIdentifier(BASE_CTE);

            var selectColumnCollection = new FragmentCollection();

            // Each property column is read back from BaseCTE by the alias GenerateBaseCTE gave it.
            // The name is rebuilt here from the same DimensionID, PropertyID and IsCode so the two
            // match, and then exposed under propertyColumn.SqlName.
            foreach (var propertyColumn in structure.PropertyColumns)
            {
                var dimensionPropertySqlName = BuilderHelpers.GeneratePropertyColumnSqlName(
                                                propertyColumn.DimensionID,
                                                propertyColumn.PropertyID,
                                                propertyColumn.IsCode);

                selectColumnCollection.Append(
                    new AliasedExpression(
                        dimensionPropertySqlName,
                        new QuotedIdentifier(propertyColumn.SqlName)));
            }

            foreach (var measureColumn in structure.MeasureColumns)
            {
                // applyMtd is false here, while TotalSqlBuilder passes true to the same call. In
                // this builder the month-to-date flag only reaches the source statement chosen in
                // GenerateBaseCTE.
                var measureColumnExpression = CommonExpressions.GenerateMeasureColumnExpression(
                                                            measureColumn.BaseExpression,
                                                            measureColumn.ReferencedScalars,
                                                            false); //applyMtd=false for mainSqlBuilder

                var aliasedFragment = new QuotedIdentifier(measureColumn.SqlName);

                selectColumnCollection.Append(new AliasedExpression(measureColumnExpression, aliasedFragment));
            }

            var selectExpression = new Select(selectColumnCollection);
                                                
            // The outer query has no join or GROUP BY of its own; all joining and grouping happens
            // once inside BaseCTE.
            var outerSelectQuery = new StructuredSelect(referencedFragment)
                                    .WithSelect(selectExpression);

            expressionCollection.Append(outerSelectQuery);

            return expressionCollection;
        }

        private CommonTableExpression GenerateBaseCTE(OverallQueryStructure structure)
        {
            var entityTable = DorlavexCube.EntityTable.ForDimensionId(structure.DimensionID);

            var quotedDatabaseName = new QuotedIdentifier(structure.DatabaseName);

            // Month-to-date is decided from the current date time against the overall query
            // period, and the result is passed to whichever source statement is picked below.
            var applyMonthToDate = new ShouldMonthToDateBeApplied(structure.CurrentDateTime)
                                    .ForPeriod(structure.OverallQueryPeriod);

            var shouldAvoidSummaryView = structure.QueryFlags.ShouldAvoidSummaryViews;

            // Both this choice and the period column below test ShouldAvoidSummaryViews, so they
            // stay paired. When the flag is set, the GetQuantaAllStatement source is used with
            // QuotedPeriodColumn for the period type; otherwise the summary view is used with
            // QuotedPeriodIndex.
            var summaryViewExpression = shouldAvoidSummaryView
                                            ? BuilderHelpers.GetQuantaAllStatement(structure, applyMonthToDate)
                                            : BuilderHelpers.GetSummaryViewStatement(structure, applyMonthToDate);

            var periodColumn = shouldAvoidSummaryView
                                ? DorlavexCube.SummaryView.Columns.QuotedPeriodColumn(structure.OverallQueryPeriod.PeriodTypeId)
                                : DorlavexCube.SummaryView.Columns.QuotedPeriodIndex;

            var basePropertyColumnExpressions = new FragmentCollection();

            var innerSelectColumnCollection = new FragmentCollection();

            // Each property expression is used twice: aliased into the SELECT list and, unaliased,
            // into the GROUP BY list. The grouping is built from the expressions themselves rather
            // than from the aliases.
            foreach (var propertyColumn in structure.PropertyColumns)
            {
                var columnExpression = CommonExpressions.GeneratePropertyColumnExpression(propertyColumn);

                var columnIdentifier =
                    BuilderHelpers.GeneratePropertyColumnSqlName(
                            propertyColumn.DimensionID,
                            propertyColumn.PropertyID,
                            propertyColumn.IsCode);

                innerSelectColumnCollection.Append(new AliasedExpression(columnExpression, columnIdentifier));

                basePropertyColumnExpressions.Append(columnExpression);
            }

            // The scalars come from RequiredScalars and are computed against the chosen period
            // column; each one is exposed under its SqlName.
            foreach (var scalar in structure.RequiredScalars.Scalars)
            {
                var scalarExpression = CommonExpressions.GenerateScalarSqlExpression(scalar, periodColumn);

                innerSelectColumnCollection.Append(
                    new AliasedExpression(scalarExpression, new QuotedIdentifier(scalar.SqlName)));
            }

            var fromFragment = new FullyQualifiedDataEntityReference(quotedDatabaseName, entityTable);

            // The join and its conditions are built from the same source statement and period
            // column that the scalar expressions use.
            var joinExpression = BuilderHelpers.GenerateJoinAndConditions(structure, summaryViewExpression, entityTable, periodColumn);

            var groupByExpression = new GroupBy(basePropertyColumnExpressions);

            var selectExpression = new Select(innerSelectColumnCollection);

            var structuredSelect = new StructuredSelect(fromFragment)
                .WithSelect(selectExpression)
                .WithJoin(joinExpression)
                .WithGroupBy(groupByExpression);

            var commonTableExpression = new CommonTableExpression(BASE_CTE)
                                            .WithExpression(structuredSelect);

            return commonTableExpression;
        }
    }
}
