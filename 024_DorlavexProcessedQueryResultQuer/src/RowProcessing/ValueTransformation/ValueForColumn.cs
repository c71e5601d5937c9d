/*
 * Result of GetValueForColumn: the value to show, and whether it was replaced by an infinity
 * marker.
 */
namespace Dorlavex.ProcessedQueryResult.QueryResultProcessing.RowProcessing.ValueTransformation
{
    internal class ValueForColumn
    {
        public object Value { get; set; }

        public bool ValueHasBeenReplaced { get; set; }
    }
}
