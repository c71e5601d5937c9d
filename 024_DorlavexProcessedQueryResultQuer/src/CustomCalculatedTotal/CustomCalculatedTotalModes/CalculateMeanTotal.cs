/*
 * Keeps a running sum and count and reports their quotient as the average. With no values added,
 * the count stays zero, the division is skipped and the result carries only the prefix.
 */
using Dorlavex.MultiLingual.LanguageResources;

namespace Dorlavex.ProcessedQueryResult.QueryResultProcessing.CustomCalculatedTotal.CustomCalculatedTotalModes
{
    public class CalculateMeanTotal : ICustomTotalHeaderCalculator
    {
        private double _sum;
        private int _divisor;

        public void AddValue(double value)
        {
            _divisor++;
            _sum += value;
        }

        public CalculatedTotalResult GetTotal()
        {
            var result = new CalculatedTotalResult
            {
                Prefix = Language.Average
            };

            if (_divisor != 0)
            {
                result.RawValue = _sum / _divisor;
                // The display text uses the current culture's default double formatting.
                result.DisplayValue = result.RawValue.ToString();
            }

            return result;
        }
    }
}
