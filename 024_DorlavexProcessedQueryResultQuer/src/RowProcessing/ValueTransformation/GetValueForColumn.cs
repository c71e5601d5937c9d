/*
 * Turns a raw cell value into the value to show. Numbers are first rounded to six decimals, and
 * for finance queries a percentage measure beyond the limit is replaced by "+∞" or "-∞", with
 * ValueHasBeenReplaced set.
 */
namespace Dorlavex.ProcessedQueryResult.QueryResultProcessing.RowProcessing.ValueTransformation
{
    using Shared.CQS;
    
    internal class GetValueForColumn : IQueryHandler<GetValueForColumnQuery, ValueForColumn>
    {
        public ValueForColumn Handle(GetValueForColumnQuery query)
        {
            object valueForColumn = NumericValueToMaximumPrecisionDouble.Transform(query.Column, query.Value);
            // The infinity check sees the rounded value, which is a double for Number columns.
            if (query.Query.IsFinance())
            {
                var handler = new IsInfinityPercentageValue();
                var result = handler.Handle(new IsInfinityPercentageValueQuery { Column = query.Column, Value = valueForColumn });
                // A Finite result leaves the switch and returns the rounded value unchanged.
                switch(result)
                {
                    case InfinityValue.PositiveInfinity:
                        return new ValueForColumn { Value = "+∞", ValueHasBeenReplaced = true };
                    case InfinityValue.NegativeInfinity:
                        return new ValueForColumn { Value = "-∞", ValueHasBeenReplaced = true };
                }
            }
            return new ValueForColumn { Value = valueForColumn };
        }
    }
}
