/*
 * Links a column's id, its cell index in the data rows, its number format and the calculator that
 * accumulates its total.
 */
using Dorlavex.ProcessedQueryResult.QueryResultProcessing.CustomCalculatedTotal.CustomCalculatedTotalModes;

namespace Dorlavex.ProcessedQueryResult.QueryResultProcessing.CustomCalculatedTotal
{
    public class CustomColumnTotal
    {
        public int ColumnIndex { get; set; }
        public string ColumnId { get; set; }
        public string Format { get; set; }
        public ICustomTotalHeaderCalculator Calculator { get; set; }
    }
}
