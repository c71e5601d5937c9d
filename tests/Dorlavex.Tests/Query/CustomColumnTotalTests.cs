/*
 * Checks the column total calculators that CustomTotalHelper builds for each ColumnTotalOption: a
 * calculator is created for one option, fed values one at a time through AddValue, and then read
 * once through GetTotal and its RawValue.
 */
using Dorlavex.ProcessedQueryResult.QueryResultProcessing.CustomCalculatedTotal;
using Dorlavex.QueryModels;
using Xunit;

namespace Dorlavex.Tests.Query
{
    public class CustomColumnTotalTests
    {
        [Theory]
        [InlineData(ColumnTotalOption.Sum, 12.0)]
        [InlineData(ColumnTotalOption.Mean, 2.0)]
        [InlineData(ColumnTotalOption.Median, 2.5)]
        [InlineData(ColumnTotalOption.Min, -3.0)]
        [InlineData(ColumnTotalOption.Max, 6.0)]
        [InlineData(ColumnTotalOption.Mode, 3.0)]
        public void TotalOverColumnValues(ColumnTotalOption option, double expected)
        {
            var calculator = CustomTotalHelper.GenerateCustomColumnTotalCalculator(option);
            // Sorted, the six values are -3, 1, 2, 3, 3, 6, so they sum to 12 and the mean is 12 /
            // 6 = 2. The median averages the middle pair, 2 and 3, to give 2.5, and 3 is the only
            // value seen twice, which makes it the mode.
            foreach (var value in new[] { 6.0, 3.0, 1.0, 2.0, 3.0, -3.0 })
            {
                calculator.AddValue(value);
            }

            Assert.Equal(expected, calculator.GetTotal().RawValue);
        }

        [Fact]
        public void ModeWithoutRepeatsHasNoValue()
        {
            var calculator = CustomTotalHelper.GenerateCustomColumnTotalCalculator(ColumnTotalOption.Mode);
            calculator.AddValue(1);
            calculator.AddValue(2);

            // When no value repeats there is no mode, and the total is expected to carry a null
            // RawValue rather than a number.
            Assert.Null(calculator.GetTotal().RawValue);
        }
    }
}
