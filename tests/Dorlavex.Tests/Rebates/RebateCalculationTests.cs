using System;
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Rebates;
using Dorlavex.Rebates.Entities;
using Dorlavex.Rebates.Models;
using Xunit;

namespace Dorlavex.Tests.Rebates
{
    /// <summary>
    /// The rebates part's own calculation classes (042): bracket resolution per calculation type,
    /// splitting a transaction across brackets, and the rebate per calculation method.
    /// </summary>
    public class RebateCalculationTests
    {
        private static RBTBracketHeader Header(BracketCalculationType type) => new RBTBracketHeader
        {
            CalculationTypeID = (byte)type,
            RBTBracketDetails = new List<RBTBracketDetail>
            {
                new() { ID = 1, BracketFromAmount = 0, BracketToAmount = 1000, PercentageGrowthTo = 10, BracketPercentage = 2 },
                new() { ID = 2, BracketFromAmount = 1000, PercentageGrowthFrom = 10, BracketPercentage = 5 },
            }
        };

        [Theory]
        [InlineData(BracketCalculationType.AbsoluteValue, null, 999, 1)]
        [InlineData(BracketCalculationType.AbsoluteValue, null, 1000, 2)]
        // Growth types: the limits are percentages of the previous period, 2000 + 10% = 2200.
        [InlineData(BracketCalculationType.RelativeFixed, 2000, 2199, 1)]
        [InlineData(BracketCalculationType.RelativeOffset, 2000, 2200, 2)]
        [InlineData(BracketCalculationType.RelativeCalculation, 2000, 1000, 1)]
        // A negative previous period grows towards zero: -2000 + 10% of 2000 = -1800.
        [InlineData(BracketCalculationType.RelativeCalculation, -2000, -1800, 2)]
        public void Bracket_covering_the_cumulative_amount_follows_the_calculation_type(BracketCalculationType type, int? previousTotal, int cumulative, int expectedBracketId)
        {
            var bracket = Header(type).GetBracketCoveringCumulativeAmount(previousTotal, cumulative);

            Assert.Equal(expectedBracketId, bracket.ID);
        }

        [Fact]
        public void Growth_brackets_without_a_previous_period_total_are_refused()
        {
            Assert.Throws<ArgumentException>(() => Header(BracketCalculationType.RelativeOffset).GetBracketCoveringCumulativeAmount(null, 10));
        }

        [Theory]
        [InlineData(BracketCalculationMethod.Percentage, 15, 0)]
        [InlineData(BracketCalculationMethod.FixedAmount, 0, 40)]
        [InlineData(BracketCalculationMethod.FixedAmountPlusPercentage, 15, 40)]
        [InlineData(BracketCalculationMethod.FixedValue, 0, 0)]
        public void Rebate_on_a_half_split_transaction_follows_the_calculation_method(BracketCalculationMethod method, decimal expectedPercentagePart, decimal expectedFixedPart)
        {
            var transaction = new CalculationTransaction
            {
                Properties = new Dictionary<string, object> { ["Value"] = 1000m, ["Qty"] = 40m, ["Date"] = new DateTime(2026, 1, 5) }
            };
            var bracket = new CalculationBracket { Percentage = 3, FixedAmount = 2 };

            var result = transaction.CreateResultTransaction(bracket, 0.5m, method, "Value", "Qty", new HashSet<string> { "Value", "Qty" }, 2);

            Assert.Equal(expectedPercentagePart, result.PercentageRebateAmount);
            Assert.Equal(expectedFixedPart, result.FixedRebateAmount);
            Assert.Equal(0.5m, result.SplitRatio);
            Assert.Equal(500m, result.Properties["Value"]);
            Assert.Equal(new DateTime(2026, 1, 5), result.Properties["Date"]);
        }

        [Fact]
        public void Rebate_amounts_round_half_away_from_zero_at_the_calculation_precision()
        {
            var transaction = new CalculationTransaction { Properties = new Dictionary<string, object> { ["Value"] = 78.5m } };

            var result = transaction.CreateResultTransaction(new CalculationBracket { Percentage = 3 }, 1, BracketCalculationMethod.Percentage, "Value", "Value", null, 2);

            // 78.5 * 3% = 2.355 -> 2.36; an unsplit transaction keeps no split ratio.
            Assert.Equal(2.36m, result.PercentageRebateAmount);
            Assert.Null(result.SplitRatio);
        }

        [Theory]
        // 900 already in the 0-1000 bracket: 100 of a 300 transaction fits, the rest goes on.
        [InlineData(900, 300, 0, 100)]
        // A retrospective threshold of 950 inside the transaction stops the first part there.
        [InlineData(900, 300, 950, 50)]
        // A negative transaction falls back to the bracket's lower bound.
        [InlineData(100, -300, 0, -100)]
        public void Transaction_is_split_at_the_bracket_boundary(decimal cumulative, decimal amount, decimal threshold, decimal expectedUsable)
        {
            var bracket = new CalculationBracket { From = 0, To = 1000 };

            Assert.Equal(expectedUsable, bracket.GetUsableAmount(cumulative, amount, amount, threshold, bracket));
        }

        [Fact]
        public void Covering_brackets_are_generated_below_and_above_bounded_brackets()
        {
            var brackets = new[] { new CalculationBracket { From = 100, To = 500 }, new CalculationBracket { From = 500, To = 900 } }
                .AddCoveringBrackets()
                .ToList();

            Assert.Contains(brackets, b => b.IsGenerated && b.From == null && b.To == 100);
            Assert.Contains(brackets, b => b.IsGenerated && b.From == 900 && b.To == null);
            Assert.Single(brackets, b => b.CoversCumulativeAmount(500));
            Assert.Single(brackets, b => b.CoversCumulativeAmount(500, negative: true));
        }
    }
}
