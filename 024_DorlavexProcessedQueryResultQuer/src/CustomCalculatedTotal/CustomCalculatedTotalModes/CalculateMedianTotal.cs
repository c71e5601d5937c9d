/*
 * Collects every added value and reports their median, or null display and raw values when none
 * were added.
 */
using System.Collections.Generic;
using System.Linq;
using Dorlavex.MultiLingual.LanguageResources;

namespace Dorlavex.ProcessedQueryResult.QueryResultProcessing.CustomCalculatedTotal.CustomCalculatedTotalModes
{
    public class CalculateMedianTotal : ICustomTotalHeaderCalculator
    {
        private IList<double> _numberList = new List<double>();

        public void AddValue(double value)
        {
            _numberList.Add(value);
        }

        public CalculatedTotalResult GetTotal()
        {
            double? median = null;
            if (_numberList.Count > 0)
            {
                // A single value is its own median, so no sorting is needed.
                if (_numberList.Count == 1)
                {
                    median = _numberList[0];
                }
                else
                {
                    // Sorting a copy leaves the stored list in insertion order.
                    var orderedList = _numberList.OrderBy(d => d).ToList();
                    // An even count averages the two middle values; for example, 1, 3, 5, 9 gives
                    // (3 + 5) / 2 = 4.
                    if (_numberList.Count % 2 == 0)
                    {
                        var firstMiddleNumber = orderedList[(_numberList.Count / 2) - 1];
                        var secondMiddleNumber = orderedList[(_numberList.Count / 2)];
                        median = (firstMiddleNumber + secondMiddleNumber) / 2;
                    }
                    else
                    {
                        // An odd count takes the middle element; for five values the index is (5 +
                        // 1) / 2 - 1 = 2.
                        var count = ((orderedList.Count + 1) / 2) - 1;
                        median = orderedList[count];
                    }
                }
            }
            return new CalculatedTotalResult
            {
                Prefix = Language.Median,
                DisplayValue = median.HasValue ? median.ToString() : null,
                RawValue = median
            };
        }
    }
}
