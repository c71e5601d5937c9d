/*
 * Turns a calculated measure's formula into a SQL fragment. The formula is upper-cased, and every
 * measure name it contains is swapped for that measure's summed-column expression. The injected
 * replacer then fills the period placeholders, and the divide operator is passed to
 * SQLUtilities.EscapeDivideByZero before the text is wrapped as StringContent. A formula starting
 * with the raw SQL marker names its measures only inside braces.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NCalc;
using Dorlavex.Database.Metadata;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.Expressions.Functions;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations;
using Shared.CQS;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.Measures
{
    internal class GetExpressionForCalculatedMeasure : IQueryHandler<GetExpressionForCalculatedMeasureQuery, IQueryFragment>
    {
        /// <summary>
        /// A formula that begins with this character is raw SQL: the character is stripped and only
        /// {NAME} tokens are substituted.
        /// </summary>
        private const string RAW_SQL_MARKER = "^";

        public GetExpressionForCalculatedMeasure(DatabaseMetadata databaseMetadata,
            IQueryHandler<ReplacePeriodBasedPlaceholdersQuery, string> periodBasedPlaceholderReplacer)
        {
            DatabaseMetadata = databaseMetadata;
            PeriodBasedPlaceholderReplacer = periodBasedPlaceholderReplacer;
        }

        private DatabaseMetadata DatabaseMetadata { get; }
        private IQueryHandler<ReplacePeriodBasedPlaceholdersQuery, string> PeriodBasedPlaceholderReplacer { get; }

        public IQueryFragment Handle(GetExpressionForCalculatedMeasureQuery query)
        {
            return GetExpression(query.Measure);
        }

        private IQueryFragment GetExpression(Measure calculatedMeasure)
        {
            // Upper-casing first lets measure names and the uppercase period tokens match however
            // the formula was typed, because every later replacement is case-sensitive.
            var expression = calculatedMeasure.Source.ToUpperInvariant();
            expression = GetExpressionWithMeasuresFilledIn(DatabaseMetadata, expression);
            expression = PeriodBasedPlaceholderReplacer.Handle(new ReplacePeriodBasedPlaceholdersQuery
            {
                StringWithPotentialPlaceholders = expression
            }); 
            expression = SQLUtilities.EscapeDivideByZero(expression, '/');

            return new StringContent(expression);
        }

        /// <summary>
        /// Example with measures SALES and UNITS: in 'SALES/UNITS' both bare names are replaced,
        /// while '^{SALES}/UNITS' loses the marker, has only {SALES} replaced and keeps UNITS as
        /// literal text. The expression must already be upper-case, because the map keys are
        /// upper-cased names.
        /// </summary>
        public static string GetExpressionWithMeasuresFilledIn(DatabaseMetadata databaseMetadata, string expression)
        {
            var modifiedExpression = expression;
            var isRawSQL = modifiedExpression.StartsWith(RAW_SQL_MARKER);
            var measureToExpressionMap = GetMeasureToExpressionMap(databaseMetadata, modifiedExpression);

            if (isRawSQL)
            {
                modifiedExpression = modifiedExpression.Remove(0, 1);
            }

            foreach (var pair in measureToExpressionMap)
            {
                // In raw mode a name outside braces is left alone, so SQL text that happens to
                // equal a measure name is not touched.
                var measureNameToLookFor = isRawSQL ? ("{" + pair.Key + "}") : pair.Key;

                modifiedExpression = modifiedExpression
                    .Replace(measureNameToLookFor, ConvertQueryFragmentToString.ForQueryFragment(pair.Value));
            }

            return modifiedExpression;
        }

        private static IReadOnlyDictionary<string, IQueryFragment> GetMeasureToExpressionMap(
            DatabaseMetadata databaseMetadata, string measureFormula)
        {
            var measureToExpressionMap = new Dictionary<string, IQueryFragment>();

            // Longer names are visited first, so a name that contains a shorter one, such as
            // NETSALES holding SALES, gets its entry ahead of the shorter name.
            var measuresOrderedFromLongestToShortestName = databaseMetadata.Measures
                .OrderByDescending(measure => measure.Name.Length);

            foreach (var measure in measuresOrderedFromLongestToShortestName)
            {
                var measureName = measure.Name.ToUpperInvariant();

                if (measureFormula.Contains(measureName))
                {
                    // Two measures whose names differ only by case share one key, and Add throws
                    // for the second.
                    measureToExpressionMap.Add(measureName, IsNull.ReturningDefaultZero(GetExpressionForSumOfMeasure
                        .GetExpressionForScalarMeasure(databaseMetadata, measure)));
                }
            }

            return measureToExpressionMap;
        }
    }
}
