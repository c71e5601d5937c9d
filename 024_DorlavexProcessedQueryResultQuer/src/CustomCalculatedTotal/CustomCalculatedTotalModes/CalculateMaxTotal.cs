/*
 * Tracks the largest value added and reports it under the localized max prefix. Before any value
 * arrives, both the display and raw values are null.
 */
using Dorlavex.MultiLingual.LanguageResources;

namespace Dorlavex.ProcessedQueryResult.QueryResultProcessing.CustomCalculatedTotal.CustomCalculatedTotalModes
{
    public class CalculateMaxTotal : ICustomTotalHeaderCalculator
    {
        private double? _maxValue;

        public void AddValue(double value)
        {
            // The first value always becomes the maximum.
            if (!_maxValue.HasValue || value > _maxValue)
            {
                _maxValue = value;
            }
        }

        public CalculatedTotalResult GetTotal()
        {
            return new CalculatedTotalResult
            {
                Prefix = Language.Max,
                DisplayValue = _maxValue?.ToString(),
                RawValue = _maxValue
            };
        }
    }
}
