/*
 * Defines the three names that the market mode descriptors use both as column names and as group
 * labels.
 */
namespace Dorlavex.Query.QueryProcessing.SortColumn.ColumnDescriptions.Descriptors.MarketMode
{
    public class ColumnNames
    {
        public const string MARKET = "Market";
        public const string SEGMENT = "Segment";
        public const string PERCENTAGE_OF_MARKET = "% of Market";
    }
}
