/*
 * Rounds values of Number columns to six decimal places as a double, and leaves property columns,
 * DBNull values and other data types unchanged.
 */
namespace Dorlavex.ProcessedQueryResult.QueryResultProcessing.RowProcessing.ValueTransformation
{
    using System;
    using Dorlavex.Models.ProcessedQueryResult;

    public static class NumericValueToMaximumPrecisionDouble
    {
        const int MAXIMUM_NUMERIC_PRECISION = 6;

        public static object Transform(IColumn columnDefinition, object rawValue)
        {
            if (columnDefinition.IsProperty || rawValue == DBNull.Value)
            {
                return rawValue;
            }
            else if("Number".Equals(columnDefinition.DataType))
            {
                // Math.Round uses banker's rounding at the midpoint by default; for example,
                // 0.12345678 becomes 0.123457.
                return Math.Round(Convert.ToDouble(rawValue), MAXIMUM_NUMERIC_PRECISION);
            }

            return rawValue;
        }
    }
}
