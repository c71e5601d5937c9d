/*
 * Input to IsInfinityPercentageValue: the column, which must be a percentage measure for the check
 * to apply, and the value to test.
 */
namespace Dorlavex.ProcessedQueryResult.QueryResultProcessing.RowProcessing.ValueTransformation
{
    using Dorlavex.Models.ProcessedQueryResult;
    using Shared.CQS;

    internal class IsInfinityPercentageValueQuery : IQuery<InfinityValue>
    {
        public IColumn Column { get; set; }

        public object Value { get; set; }
    }
}
