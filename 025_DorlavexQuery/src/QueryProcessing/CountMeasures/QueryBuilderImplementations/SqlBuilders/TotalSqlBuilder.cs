/*
 * Builds the total-row SQL for a count-measure query. Handle picks the entity table, month-to-date
 * flag, source statement and period column once and passes them to both CTE builders, so BaseCTE
 * and the optional CountCTE read the same joined source. BaseCTE groups the measure scalars by the
 * property column expressions. The outer SELECT reads BaseCTE and builds measures with
 * month-to-date applied. When count scalars exist, CountCTE computes them without grouping, it is
 * joined on 1 = 1, and the outer query is grouped by the count columns; otherwise the outer query
 * is a plain select from BaseCTE.
 */
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments;
using DorlavexCube = Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.DorlavexCube;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.Collections;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.Expressions;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.Expressions.Conditions;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.References;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.QueryStructure;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.SqlBuilders.Expressions;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.SqlBuilders.MonthToDate;
using System.Linq;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.SqlBuilders
{
    internal class TotalSqlBuilder
    {
        /// <summary>
        /// Each CTE name is used both where the CTE is defined and where the outer query reads or
        /// joins it. This BASE_CTE is a separate constant from MainSqlBuilder.BASE_CTE, with the
        /// same text.
        /// </summary>
        const string BASE_CTE = "BaseCTE";
        const string COUNT_CTE = "CountCTE";

        public IQueryFragment Handle(OverallQueryStructure structure)
        {
            var entityTable = DorlavexCube.EntityTable.ForDimensionId(structure.DimensionID);

            var quotedDatabaseName = new QuotedIdentifier(structure.DatabaseName);

            // Computed once and passed into the source statement, which both CTEs then share
            // through summaryViewExpression.
            var applyMonthToDate = new ShouldMonthToDateBeApplied(structure.CurrentDateTime)
                                        .ForPeriod(structure.OverallQueryPeriod);

            // This choice and periodColumn both test ShouldAvoidSummaryViews, so the source
            // statement and its period column stay paired. The period column also feeds every
            // scalar expression and the join conditions in both CTEs.
            var summaryViewExpression = structure.QueryFlags.ShouldAvoidSummaryViews
                        ? BuilderHelpers.GetQuantaAllStatement(structure, applyMonthToDate)
                        : BuilderHelpers.GetSummaryViewStatement(structure, applyMonthToDate);

            var periodColumn = structure.QueryFlags.ShouldAvoidSummaryViews
                                    ? DorlavexCube.SummaryView.Columns.QuotedPeriodColumn(structure.OverallQueryPeriod.PeriodTypeId)
                                    : DorlavexCube.SummaryView.Columns.QuotedPeriodIndex;

            // With an empty CountScalars, no CountCTE, count join or outer GROUP BY is generated.
            bool shouldWeJoinCountCTE = structure.CountScalars.Any();

            var expressionCollection = new ExpressionCollection();

            //base CTE
            var baseCTE = GenerateBaseCTE(structure, quotedDatabaseName, summaryViewExpression, entityTable, periodColumn);

            // BaseCTE is added first; CountCTE, when built, is added after it.
            var commonTableExpressions = new CommonTableExpressions();

            commonTableExpressions.Add(baseCTE);

            var selectColumnCollection = new FragmentCollection();

            // Property columns here come from GenerateTotalPropertyColumnExpression, not from the
            // generated aliases BaseCTE gives them; each is exposed under its SqlName.
            foreach (var propertyColumn in structure.PropertyColumns)
            {
                var unaliasedPropertyColumnExpression = CommonExpressions.GenerateTotalPropertyColumnExpression(propertyColumn);

                selectColumnCollection.Append(new AliasedExpression(unaliasedPropertyColumnExpression, new QuotedIdentifier(propertyColumn.SqlName)));
            }

            foreach (var measureColumn in structure.MeasureColumns)
            {
                // applyMtd is true here, unlike in MainSqlBuilder, so the measure expressions get
                // the month-to-date handling of GenerateMeasureColumnExpression.
                var measureColumnExpression = CommonExpressions.GenerateMeasureColumnExpression(
                                                            measureColumn.BaseExpression,
                                                            measureColumn.ReferencedScalars,
                                                            true); //applyMtd=true for totalSqlBuilder

                var aliasedColumnExpression = new QuotedIdentifier(measureColumn.SqlName);

                selectColumnCollection.Append(new AliasedExpression(measureColumnExpression, aliasedColumnExpression));
            }

            var selectExpression = new Select(selectColumnCollection);

            var totalQuery = new StructuredSelect(new QuotedIdentifier(BASE_CTE))
                .WithSelect(selectExpression);

            //Count CTE
            if (shouldWeJoinCountCTE)
            {
                var countCTE = GenerateCountCTE(structure, quotedDatabaseName, summaryViewExpression, entityTable, periodColumn, applyMonthToDate);

                // The 1 = 1 condition matches every pair of rows, so each BaseCTE row is paired
                // with every CountCTE row; for example, 3 BaseCTE rows and 1 CountCTE row give 3
                // joined rows.
                var conditions = new FragmentCollection(new Equals(new SingleValue(1), new SingleValue(1)));

                var countJoin = new Join(new QuotedIdentifier(COUNT_CTE))
                                        .WithConditionalList(conditions);

                var countColumns = new FragmentCollection();

                // The outer query groups by each count scalar's SqlName, which must equal the
                // alias GenerateCountCTE gives the same scalar.
                foreach (var scalar in structure.CountScalars)
                    countColumns.Append(new QuotedIdentifier(scalar.SqlName));

                var countGroupBy = new GroupBy(countColumns);
                
                totalQuery.WithJoin(countJoin)
                          .WithGroupBy(countGroupBy);

                commonTableExpressions.Add(countCTE);
            }

            // Appended after the count branch, so CountCTE is already in the list when present.
            // The whole WITH list is placed ahead of the total query that reads it.
            expressionCollection.Append(commonTableExpressions);
            expressionCollection.Append(totalQuery);

            return expressionCollection;
        }

        /// <summary>
        /// Same shape as MainSqlBuilder's BaseCTE, except that only MeasureScalars are computed
        /// here, because count scalars belong to CountCTE. Property expressions are selected under
        /// generated aliases and reused, unaliased, as the GROUP BY list.
        /// </summary>
        private CommonTableExpression GenerateBaseCTE(OverallQueryStructure structure,
                                                        QuotedIdentifier databaseName,
                                                        IQueryFragment summaryViewExpression,
                                                        QuotedIdentifier entityTable,
                                                        IQueryFragment periodColumn)
        {
            var basePropertyColumnExpressions = new FragmentCollection();

            var innerSelectColumnCollection = new FragmentCollection();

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

            foreach (var scalar in structure.MeasureScalars)
            {
                var scalarExpression = CommonExpressions.GenerateScalarSqlExpression(scalar, periodColumn);

                innerSelectColumnCollection.Append(
                    new AliasedExpression(scalarExpression, new QuotedIdentifier(scalar.SqlName)));
            }

            var fromFragment = new FullyQualifiedDataEntityReference(databaseName, entityTable);
            // The join is built from the same arguments as in GenerateCountCTE, so both CTEs use
            // the same source statement, entity table and period column.
            var joinExpression = BuilderHelpers.GenerateJoinAndConditions(structure, summaryViewExpression, entityTable, periodColumn);
            var groupByExpression = new GroupBy(basePropertyColumnExpressions);
            var selectExpression = new Select(innerSelectColumnCollection);

            var structuredSelect = new StructuredSelect(fromFragment)
                                        .WithSelect(selectExpression)
                                        .WithJoin(joinExpression)
                                        .WithGroupBy(groupByExpression);

            return new CommonTableExpression(BASE_CTE).WithExpression(structuredSelect);
        }

        /// <summary>
        /// Selects only the count scalars from the entity table and its join, with no property
        /// columns and no GROUP BY, so its rows are not split by property values.
        /// </summary>
        private CommonTableExpression GenerateCountCTE(OverallQueryStructure structure,
                                                        QuotedIdentifier databaseName,
                                                        IQueryFragment summaryViewExpression,
                                                        QuotedIdentifier entityTable,
                                                        IQueryFragment periodColumn,
                                                        bool applyMtd)
        {
            var innerSelectColumnCollection = new FragmentCollection();

            // Each count scalar is aliased to its SqlName, the name the outer GROUP BY in Handle
            // refers to.
            foreach (var scalar in structure.CountScalars)
            {
                var scalarExpression = CommonExpressions.GenerateScalarSqlExpression(scalar, periodColumn);

                innerSelectColumnCollection.Append(
                    new AliasedExpression(scalarExpression, new QuotedIdentifier(scalar.SqlName)));
            }

            var fromFragment = new FullyQualifiedDataEntityReference(databaseName, entityTable);

            var joinExpression = BuilderHelpers.GenerateJoinAndConditions(structure, summaryViewExpression, entityTable, periodColumn);

            var selectExpression = new Select(innerSelectColumnCollection);

            var structuredSelect = new StructuredSelect(fromFragment)
                                        .WithSelect(selectExpression)
                                        .WithJoin(joinExpression);

            var commonTableExpression = new CommonTableExpression(COUNT_CTE)
                                        .WithExpression(structuredSelect);
            return commonTableExpression;
        }
    }
}
