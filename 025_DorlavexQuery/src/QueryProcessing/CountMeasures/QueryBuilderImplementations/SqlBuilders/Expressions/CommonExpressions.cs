/*
 * Builds SQL fragments for output columns and for the scalar aggregates behind them. Property
 * columns read the dimension's entity table, and their totals either sum the named property column
 * or emit a placeholder. Measure columns start as text whose scalar keys are swapped for scalar
 * SQL names. GenerateScalarSqlExpression builds the aggregate behind each such name.
 */
using System.Collections.Generic;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.Expressions;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.Expressions.Conditions;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.Expressions.Functions;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.DorlavexCube;
using SummaryView = Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.DorlavexCube.SummaryView;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.References;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.QueryStructure.QueryColumns;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.QueryStructure.QueryScalars;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.SqlBuilders.Expressions
{
    internal static class CommonExpressions
    {
        const string
            RAW_SQL_CARET = "^",
            NULL = "NULL";

        internal static IQueryFragment GeneratePropertyColumnExpression(PropertyColumn column)
        {
            var dimensionTable = EntityTable.ForDimensionId(column.DimensionID);
            var columnName = column.IsCode ? EntityTable.Columns.ForCode() : EntityTable.Columns.ForPropertyId(column.PropertyID);

            var entityTableReference = new ColumnReference(dimensionTable, columnName);

            // Numeric properties are cast to float, and a null result is replaced with 0.
            if (column.IsNumeric)
                return new IsNull(TryCast.CastToFloat(entityTableReference), 0);

            return entityTableReference;
        }

        internal static IQueryFragment GenerateTotalPropertyColumnExpression(PropertyColumn column)
        {
            // Only numeric non-code properties get a real total, summed over the column's
            // generated SQL name, so a numeric code column falls through like text. Date columns
            // total to NULL and all others to an empty string literal.
            if (column.IsNumeric && !column.IsCode)
                return new Sum(BuilderHelpers.GeneratePropertyColumnSqlName(column.DimensionID, column.PropertyID, column.IsCode));

            return new StringContent(column.IsDate ? NULL : "''");
        }

        /// <summary>
        /// Handle a measure expression. Replace each scalar within the string with a column reference and clean up the expression so it is valid SQL
        /// </summary>
        /// <param name="expression">An expression for a measure column containing a scalars, arithmetic operators and constant values</param>
        /// <param name="referencedScalars">A mapping of scalar identifier (from expression) to database scalar</param>
        /// <param name="forTotal"> True if this represents a total measure </param>
        internal static IQueryFragment GenerateMeasureColumnExpression(string expression, Dictionary<string, Scalar> referencedScalars, bool forTotal)
        {
            // Keys are replaced by plain substring matching in the dictionary's order, so text
            // inserted for one key is searched again for every later key. Count scalars are used
            // as they are even for totals, while measure scalars get sum() when forTotal is set.
            // For example, {Sales}/{Units} with forTotal becomes sum(Scalar_7_2_5)/Count_3_2_5.
            foreach (var referencedScalar in referencedScalars)
            {
                string columnExpression;
                if (referencedScalar.Value.Type == Scalar.ScalarType.Count)
                {
                    columnExpression = referencedScalar.Value.SqlName;
                }
                else
                {
                    columnExpression = forTotal
                        ? $"sum({referencedScalar.Value.SqlName})"
                        : referencedScalar.Value.SqlName;
                }

                expression = expression.Replace(referencedScalar.Key, columnExpression);
            }

            // Runs after substitution so it works on the final SQL operands.
            expression = SQLUtilities.EscapeDivideByZero(expression, '/');

            // A leading caret marks raw SQL: the caret is stripped and the result is only
            // defaulted to zero, skipping the rounding. The check runs after substitution, so the
            // caret must still be the first character at that point.
            if (expression.StartsWith(RAW_SQL_CARET))
            {
                expression = expression.Remove(0, 1); // Remove the starting ^ marking it as 'Raw'
                return IsNull.ReturningDefaultZero(new StringContent(expression));
            }

            return IsNull.ReturningDefaultZero(Round.WithMaximumPrecision(new StringContent(expression)));
        }

        internal static IQueryFragment GenerateScalarSqlExpression(Scalar scalar, IQueryFragment periodColumn)
        {
            // A row counts toward the scalar only when its period index is in range and its stream
            // matches.
            var periodCondition = GenerateScalarWhenCondition(scalar.PeriodStartIndex,
                scalar.PeriodEndIndex, periodColumn);

            var streamCondition = new Equals(SummaryView.Columns.QuotedStreamId, new SingleValue(scalar.StreamID));

            var condition = new AndConditionList(periodCondition, streamCondition);

            switch (scalar.Type)
            {
                case Scalar.ScalarType.Count:
                    // Non-matching rows yield NULL, which the distinct count ignores, while
                    // measure sums add 0 for them. Any type other than Count is treated as a
                    // measure.
                    return new Count(new Distinct(new BracketedExpression(new Case(condition, SummaryView.Columns.ForDimensionId(scalar.DimensionID), null))));
                case Scalar.ScalarType.Measure:
                default:
                    return new Sum(new Case(condition, SummaryView.Columns.ForMeasureId(scalar.DatabaseScalarID), new SingleValue(0)));
            }
        }

        /// <summary>
        /// A single index uses equality and a range uses BETWEEN, which includes both ends, so 4 to
        /// 6 matches indexes 4, 5 and 6.
        /// </summary>
        internal static IQueryFragment GenerateScalarWhenCondition(int startIndex, int endIndex, IQueryFragment periodColumn)
        {
            if (startIndex == endIndex)
            {
                return new Equals(periodColumn, new SingleValue(startIndex));
            }

            return new Between(periodColumn, new SingleValue(startIndex), new SingleValue(endIndex));
        }
    }
}
