/*
 * Classifies a value of a percentage measure column as positive or negative infinity when it lies
 * beyond plus or minus PERCENTAGE_LIMIT; any other column or value is Finite.
 */
namespace Dorlavex.ProcessedQueryResult.QueryResultProcessing.RowProcessing.ValueTransformation
{
    using Dorlavex.Models.ProcessedQueryResult;
    using Shared.CQS;

    internal class IsInfinityPercentageValue : IQueryHandler<IsInfinityPercentageValueQuery, InfinityValue>
    {
        const double ONE_CENT = 0.01;
        const double ONE_MILLION = 1000000;
        const double PERCENTAGE_LIMIT = 100000000; // Maximum Percentage value

        public InfinityValue Handle(IsInfinityPercentageValueQuery query)
        {
            if (query.Column is IMeasureColumn measureColumn 
                && measureColumn.IsPercentage)
            {
                return IsValueBeyondInfinityPercentage(query.Value);
            }
            return InfinityValue.Finite;
        }

        InfinityValue IsValueBeyondInfinityPercentage(object value)
        {
            // Only a boxed double is checked, so ints, decimals and strings are Finite; the
            // comparisons are strict, so 150000000 is PositiveInfinity while exactly 100000000 is
            // Finite.
            if (value is double)
            {
                double val = (double)value;
                if (val > PERCENTAGE_LIMIT)
                {
                    return InfinityValue.PositiveInfinity;
                }
                else if (val < -PERCENTAGE_LIMIT)
                {
                    return InfinityValue.NegativeInfinity;
                }
            }
            return InfinityValue.Finite;
        }
    }
}
