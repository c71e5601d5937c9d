/*
 * Adds up every value it receives. With none added it reports zero rather than null, so an empty
 * column still shows a sum of 0.
 */
using Dorlavex.MultiLingual.LanguageResources;

namespace Dorlavex.ProcessedQueryResult.QueryResultProcessing.CustomCalculatedTotal.CustomCalculatedTotalModes
{
    public class CalculateSumTotal : ICustomTotalHeaderCalculator
    {
        private double _sumTotal;

        public void AddValue(double value)
        {
            _sumTotal += value;
        }

        public CalculatedTotalResult GetTotal()
        {
            return new CalculatedTotalResult
            {
                Prefix = Language.Sum,
                DisplayValue = _sumTotal.ToString(),
                RawValue = _sumTotal
            };
        }
    }
}
