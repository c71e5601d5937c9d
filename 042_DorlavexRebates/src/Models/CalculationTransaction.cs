/*
 * Wraps one transaction row as a name-to-value dictionary and turns it into a result transaction
 * for a rebate bracket. ConvertFromDataRow builds Properties from a DataRow.
 * CreateResultTransaction then reads the value or quantity measure, scales it by the split ratio,
 * applies the bracket's percentage or fixed amount and rounds. It also copies the properties, with
 * the scalar fields scaled by the same ratio.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using Dorlavex.Rebates.Helpers;

namespace Dorlavex.Rebates.Models
{
    public class CalculationTransaction
    {
        /// <summary>
        /// Adjust the properties, where scalars are allowed to be adjusted, by a given split ratio.
        /// If the ratio is 0 or 1, the values are unchanged.
        /// </summary>
        /// <param name="splitRatio"></param>
        /// <param name="scalars"></param>
        /// <returns></returns>
        public IDictionary<string, object> AdjustPropertiesByRatio(decimal? splitRatio, ISet<string> scalars)
        {
            // Builds a new dictionary, so Properties itself keeps its original values; each entry
            // is passed through AdjustVal.
            return Properties.ToDictionary(prop => prop.Key, prop => AdjustVal(prop, splitRatio, scalars));
        }

        private static object AdjustVal(KeyValuePair<string, object> keyVal, decimal? splitRatio, [AllowNull] ISet<string> scalars)
        {
            // A value passes through untouched when there is no effective ratio or its key is not
            // a listed scalar; a null scalar set means nothing is scaled.
            if (splitRatio == null || splitRatio == 0 || splitRatio == 1
                || scalars == null || !scalars.Contains(keyVal.Key))
            {
                return keyVal.Value;
            }

            // The value is parsed from its string form with the invariant culture, so "200" with a
            // ratio of 0.25 becomes 50.
            if (decimal.TryParse(keyVal.Value.ToString(), NumberStyles.Any, CultureInfo.InvariantCulture, out var parsedPropVal))
            {
                return parsedPropVal * splitRatio;
            }

            // A listed scalar whose value does not parse as a decimal becomes 0 rather than
            // keeping its original value.
            return 0;
        }

        public decimal GetMeasure(string measure)
        {
            // Throws if the measure key is absent; the value is not scaled, unlike the private
            // overload that multiplies by the split ratio.
            return Convert.ToDecimal(Properties[measure]);
        }

        public static CalculationTransaction ConvertFromDataRow(DataRow transactionDataRow)
        {
            return new CalculationTransaction
            {
                Properties = Helpers.DataRowExtensions.ToDictionary(transactionDataRow),
            };
        }

        /// <summary>
        /// Expects the row to carry a Date column holding a DateTime; the cast throws otherwise.
        /// </summary>
        public DateTime Date => (DateTime)Properties["Date"];

        public IDictionary<string, object> Properties { get; set; }

        public CalculationResultTransaction CreateResultTransaction(CalculationBracket bracket, decimal splitRatio, BracketCalculationMethod calculationMethod, string valueMeasure, string quantityMeasure, ISet<string> scalars, int calculationPrecision)
        {
            var result = new CalculationResultTransaction();

            // Percentage methods take a share of the value measure, fixed methods pay per unit of
            // the quantity measure, and the combined method gets both; any part that does not
            // apply is 0.
            result.PercentageRebateAmount = calculationMethod is BracketCalculationMethod.Percentage or BracketCalculationMethod.FixedAmountPlusPercentage
                ? GetPercentageRebateAmount(bracket, splitRatio, valueMeasure, calculationPrecision)
                : 0;

            result.FixedRebateAmount = calculationMethod is BracketCalculationMethod.FixedAmount or BracketCalculationMethod.FixedAmountPlusPercentage
                ? GetFixedRebateAmount(bracket, splitRatio, quantityMeasure, calculationPrecision)
                : 0;

            // A ratio of 1 is stored as null; any other ratio, including 0, is kept.
            result.SplitRatio = splitRatio == 1 ? null : splitRatio;

            result.Properties = AdjustPropertiesByRatio(splitRatio, scalars);

            return result;
        }

        private decimal GetFixedRebateAmount(CalculationBracket bracket, decimal splitRatio, string fixedAmountMeasure, int calculationPrecision)
        {
            // For example, quantity 40 at ratio 0.5 with a fixed amount of 2 gives 20 × 2 = 40; a
            // null fixed amount yields 0.
            var result = GetMeasure(splitRatio, fixedAmountMeasure) * bracket.FixedAmount.GetValueOrDefault();
            return decimal.Round(result, calculationPrecision, MidpointRounding.AwayFromZero);
        }

        private decimal GetPercentageRebateAmount(CalculationBracket bracket, decimal splitRatio, string percentageOfMeasure, int calculationPrecision)
        {
            // The percentage is a whole-number percent, hence the 0.01: value 1000, ratio 1 and
            // percentage 2.5 give 25. Midpoints round away from zero, so 0.125 at precision 2
            // becomes 0.13.
            var result = GetMeasure(splitRatio, percentageOfMeasure) * bracket.Percentage.GetValueOrDefault() * 0.01M;
            return decimal.Round(result, calculationPrecision, MidpointRounding.AwayFromZero);
        }

        private decimal GetMeasure(decimal splitRatio, string measure)
        {
            return Convert.ToDecimal(Properties[measure]) * splitRatio;
        }
    }
}
