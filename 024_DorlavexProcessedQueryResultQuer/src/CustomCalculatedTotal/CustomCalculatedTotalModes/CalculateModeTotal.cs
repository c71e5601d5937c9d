/*
 * Counts how often each value is added and keeps the most frequent one up to date as values
 * arrive, reporting it as the mode.
 */
using System.Collections.Generic;
using Dorlavex.MultiLingual.LanguageResources;

namespace Dorlavex.ProcessedQueryResult.QueryResultProcessing.CustomCalculatedTotal.CustomCalculatedTotalModes
{
    public class CalculateModeTotal : ICustomTotalHeaderCalculator
    {
        private IDictionary<double, int> _numberFrequency = new Dictionary<double, int>();
        private KeyValuePair<double, int> _top = new KeyValuePair<double, int>(0, 0);

        public void AddValue(double value)
        {
            if (_numberFrequency.TryGetValue(value, out var frequency))
            {
                frequency++;
                _numberFrequency[value] = frequency;

                // The test is strictly greater, so on a tie the value that reached the top count
                // first stays the mode; for example, 2, 5, 5, 2 gives 5.
                if (frequency > _top.Value)
                {
                    _top = new KeyValuePair<double, int>(value, frequency);
                }
            }
            else
            {
                _numberFrequency[value] = 1;

                // A new value becomes the top only when nothing has been counted yet.
                if (_top.Value == 0)
                {
                    _top = new KeyValuePair<double, int>(value, 1);
                }
            }
        }

        public CalculatedTotalResult GetTotal()
        {
            var modeResult = new CalculatedTotalResult
            {
                Prefix = Language.Mode_Average
            };

            // With no values, or when the top count is still 1 because no value repeated, there is
            // no mode. The display shows the not-applicable text and the raw value stays null.
            if (_numberFrequency.Count == 0 || _top.Value == 1)
            {
                modeResult.DisplayValue = Language.NotApplicable;
            }
            else
            {
                modeResult.DisplayValue = _top.Key.ToString();
                modeResult.RawValue = _top.Key;
            }
            return modeResult;
        }
    }
}
