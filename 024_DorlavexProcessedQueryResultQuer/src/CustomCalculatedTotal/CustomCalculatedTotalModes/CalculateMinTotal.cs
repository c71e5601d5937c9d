/*
 * Tracks the smallest value added and reports it under the localized min prefix. Before any value
 * arrives, both the display and raw values are null.
 */
using Dorlavex.MultiLingual.LanguageResources;

namespace Dorlavex.ProcessedQueryResult.QueryResultProcessing.CustomCalculatedTotal.CustomCalculatedTotalModes
{
    public class CalculateMinTotal : ICustomTotalHeaderCalculator
    {
        private double? _minValue;

        public void AddValue(double value)
        {
            // The first value always becomes the minimum.
            if (!_minValue.HasValue || value < _minValue)
            {
                _minValue = value;
            }
        }

        public CalculatedTotalResult GetTotal()
        {
            return new CalculatedTotalResult
            {
                Prefix = Language.Min,
                DisplayValue = _minValue?.ToString(),
                RawValue = _minValue
            };
        }
    }
}
