/*
 * Reports a value computed elsewhere under the given prefix. Each AddValue replaces the stored
 * total instead of adding to it, and when no value is added the total is zero.
 */
namespace Dorlavex.ProcessedQueryResult.QueryResultProcessing.CustomCalculatedTotal.CustomCalculatedTotalModes
{
    public class StaticTotal : ICustomTotalHeaderCalculator
    {
        private readonly string _prefix;
        private double _total;

        public StaticTotal(string prefix)
        {
            _prefix = prefix;
        }

        public void AddValue(double value)
        {
            _total = value;
        }

        public CalculatedTotalResult GetTotal()
        {
            return new CalculatedTotalResult
            {
                Prefix = _prefix,
                DisplayValue = _total.ToString(),
                RawValue = _total
            };
        }
    }
}
