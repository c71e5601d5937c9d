/*
 * One calculator's result: the optional number, its display text and its label prefix.
 */
namespace Dorlavex.ProcessedQueryResult.QueryResultProcessing.CustomCalculatedTotal.CustomCalculatedTotalModes
{
    public class CalculatedTotalResult
    {
        public double? RawValue { get; set; }
        public string DisplayValue { get; set; }
        public string Prefix { get; set; }
    }
}
