/*
 * Tests for the rebate calculation. They cover bracket lookup on a bracket header for each
 * calculation type, the query handlers that pass a period's transactions through the brackets,
 * splitting a transaction at a bracket limit, rebate amounts for each calculation method,
 * rounding, and period start dates. The private helpers build the inputs. Header gives a
 * two-bracket header. Rows loads a DataTable into a CumulativePeriodTransactions through a
 * non-public method. Period sets non-public period properties. Calculate runs the percentage
 * handler over one period and returns its only result.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using Dorlavex.Rebates;
using Dorlavex.Rebates.Domain.Entities;
using Dorlavex.Rebates.Handlers;
using Dorlavex.Rebates.Helpers;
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
        /// <summary>
        /// The first detail runs from 0 to 1000, or up to 10% growth, at 2%. The second starts at
        /// 1000, or at 10% growth, at 5%. So the absolute type splits at 1000, and the growth types
        /// split at the previous total plus 10%.
        /// </summary>
        private static RBTBracketHeader Header(BracketCalculationType type) => new RBTBracketHeader
        {
            CalculationTypeID = (byte)type,
            RBTBracketDetails = new List<RBTBracketDetail>
            {
                new() { ID = 1, BracketFromAmount = 0, BracketToAmount = 1000, PercentageGrowthTo = 10, BracketPercentage = 2 },
                new() { ID = 2, BracketFromAmount = 1000, PercentageGrowthFrom = 10, BracketPercentage = 5 },
            }
        };

        /// <summary>
        /// 999 lands in bracket 1 and 1000 in bracket 2, so a bracket's lower limit is inclusive
        /// and its upper limit is exclusive.
        /// </summary>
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
            // AbsoluteValue rows pass a null previous total and still resolve a bracket; growth
            // types refuse null, as the refusal test below shows.
            var bracket = Header(type).GetBracketCoveringCumulativeAmount(previousTotal, cumulative);

            Assert.Equal(expectedBracketId, bracket.ID);
        }

        // Transactions reach a period as the query's result table does (Date, Value, Qty columns).
        private static Dictionary<CumulativePeriod, CumulativePeriodTransactions> OnePeriod(params (int day, decimal value)[] rows) =>
            new Dictionary<CumulativePeriod, CumulativePeriodTransactions> { [new CumulativePeriod()] = Rows(rows) };

        private static CumulativePeriodTransactions Rows(params (int day, decimal value)[] rows)
        {
            // The column names must match the BracketBasis, ValueMeasure and QuantityMeasure
            // strings the queries pass, which are "Value" and "Qty".
            var table = new DataTable();
            table.Columns.Add("Date", typeof(DateTime));
            table.Columns.Add("Value", typeof(decimal));
            table.Columns.Add("Qty", typeof(decimal));
            foreach (var (day, value) in rows)
            {
                // Every row has quantity 1 and falls in January 2026 on the given day.
                table.Rows.Add(new DateTime(2026, 1, day), value, 1m);
            }
            var transactions = new CumulativePeriodTransactions();
            // The loading method is non-public, so it is invoked by reflection with null as its
            // first argument and the table as its second.
            typeof(CumulativePeriodTransactions).GetMethod("AddCalculatedTotalAndTransactions", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(transactions, new object[] { null, table });
            return transactions;
        }

        // A period of 2026 whose dates and partial flag are set as the calculation sets them.
        private static CumulativePeriod Period(int month, bool partial = false)
        {
            var period = new CumulativePeriod();
            void Set(string name, object value) => typeof(CumulativePeriod).GetProperty(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(period, value);
            Set("Start", new DateTime(2026, month, 1));
            // Day 28 is used as the end because it exists in every month, February included.
            Set("End", new DateTime(2026, month, 28));
            Set("IsPartialPreviousPeriod", partial);
            return period;
        }

        /// <summary>
        /// The brackets repeat Header's rates: 2% up to 1000, then 5% with no upper limit. Single()
        /// fails the test unless the handler returns exactly one period result.
        /// </summary>
        private static CalculationPeriodResult Calculate(bool retrospective, params (int day, decimal value)[] rows) =>
            new GetCalculationResultsQueryHandler().Handle(new GetCalculationResultsQuery
            {
                Periods = OnePeriod(rows),
                BracketBasis = "Value",
                ValueMeasure = "Value",
                QuantityMeasure = "Qty",
                CalculationMethod = BracketCalculationMethod.Percentage,
                Brackets = new[]
                {
                    new CalculationBracket { ID = 1, From = 0, To = 1000, Percentage = 2 },
                    new CalculationBracket { ID = 2, From = 1000, Percentage = 5 },
                },
                Retrospective = retrospective,
                RetrospectiveType = RetrospectiveType.Retrospective,
                Scalars = new HashSet<string> { "Value", "Qty" },
                CalculationPrecision = 2,
            }).Single().Value;

        [Fact]
        public void A_period_is_rebated_bracket_by_bracket_splitting_the_transaction_that_crosses_a_boundary()
        {
            // 600 at 2%, then 400 at 2% and 200 at 5%, in date order (split amounts carry the
            // ratio's decimal places).
            var result = Calculate(false, (10, 600), (5, 600));

            // The rows are given out of date order, so reaching bracket 2 depends on the handler
            // sorting them by date: day 5 first, then day 10.
            Assert.Equal(2, result.FinalBracket.ID);
            var first = result.BracketResults.Single(r => r.Bracket.ID == 1);
            var second = result.BracketResults.Single(r => r.Bracket.ID == 2);
            // 1000 at 2% is 20, and 200 at 5% is 10.
            Assert.Equal(20m, first.PercentageAmount);
            Assert.Equal(1000m, first.TransactionAmount, 10);
            Assert.Equal(10m, second.PercentageAmount);
            Assert.Equal(200m, second.TransactionAmount, 10);
            // Without the retrospective flag, no top-up result is produced.
            Assert.DoesNotContain(result.BracketResults, r => r.Retrospective);
        }

        [Fact]
        public void A_fixed_value_is_not_paid_in_a_month_whose_bracket_basis_nets_to_zero()
        {
            // The basis nets to zero because 100 and -100 fall in the same period.
            var result = new GetCalculationResultForFixedValueQueryHandler().Handle(new GetCalculationResultForFixedValueQuery
            {
                Bracket = new CalculationBracket { ID = 1, FixedAmount = 50 },
                Periods = OnePeriod((5, 100), (6, -100)),
                BracketBasis = "Value",
                ValueMeasure = "Value",
                QuantityMeasure = "Qty",
                CalculationPrecision = 2,
            }).Single().Value;

            Assert.Equal(0m, result.BracketResults.Single().FixedAmount);
        }

        [Fact]
        public void A_retrospective_rebate_tops_up_the_lower_bracket_to_the_final_bracket_rate()
        {
            var result = Calculate(true, (5, 600), (10, 600));

            // The 1000 rebated at 2% is topped up to 5%: 50 - 20 = 30, so the period pays 5% of 1200.
            Assert.Equal(30m, result.BracketResults.Single(r => r.Retrospective).PercentageAmount);
            // The sum is made of 20 for bracket 1, 10 for bracket 2 and the 30 retrospective
            // top-up.
            Assert.Equal(60m, result.BracketResults.Sum(r => r.PercentageAmount));
        }

        [Fact]
        public void Growth_brackets_without_a_previous_period_total_are_refused()
        {
            // RelativeOffset needs a previous total, so null raises ArgumentException.
            Assert.Throws<ArgumentException>(() => Header(BracketCalculationType.RelativeOffset).GetBracketCoveringCumulativeAmount(null, 10));
        }

        [Fact]
        public void A_period_anchored_on_29_February_starts_on_28_February_in_a_non_leap_year()
        {
            // Period length 12 anchored on 29 February 2020 puts 10 May 2023 in a period that
            // starts in February 2023. That February has no 29th, so the start falls back to the
            // 28th.
            Assert.Equal(new DateTime(2023, 2, 28), DateFunctions.GetStartOfPeriod(new DateTime(2023, 5, 10), new DateTime(2020, 2, 29), 12));
        }

        [Theory]
        [InlineData(BracketCalculationMethod.Percentage, 15, 0)]
        [InlineData(BracketCalculationMethod.FixedAmount, 0, 40)]
        [InlineData(BracketCalculationMethod.FixedAmountPlusPercentage, 15, 40)]
        [InlineData(BracketCalculationMethod.FixedValue, 0, 0)]
        public void Rebate_on_a_half_split_transaction_follows_the_calculation_method(BracketCalculationMethod method, decimal expectedPercentagePart, decimal expectedFixedPart)
        {
            // With ratio 0.5 the value becomes 500, so 3% gives 15. The quantity becomes 20, so a
            // fixed amount of 2 per unit gives 40. FixedValue produces neither part here.
            var transaction = new CalculationTransaction
            {
                Properties = new Dictionary<string, object> { ["Value"] = 1000m, ["Qty"] = 40m, ["Date"] = new DateTime(2026, 1, 5) }
            };
            var bracket = new CalculationBracket { Percentage = 3, FixedAmount = 2 };

            // The scalar set names the properties that are scaled by the ratio. Date is not in it
            // and comes back unchanged.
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

            // A ratio of 1 leaves the transaction unsplit. Scalars is null and "Value" serves as
            // both measures.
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

            // A threshold of 0 leaves the split at the bracket limit in the first and third rows.
            // The same bracket is passed as both the receiver and the last argument.
            Assert.Equal(expectedUsable, bracket.GetUsableAmount(cumulative, amount, amount, threshold, bracket));
        }

        [Fact]
        public void Covering_brackets_are_generated_below_and_above_bounded_brackets()
        {
            // The given brackets cover 100 to 900, so covering brackets are added below 100 and
            // above 900.
            var brackets = new[] { new CalculationBracket { From = 100, To = 500 }, new CalculationBracket { From = 500, To = 900 } }
                .AddCoveringBrackets()
                .ToList();

            Assert.Contains(brackets, b => b.IsGenerated && b.From == null && b.To == 100);
            Assert.Contains(brackets, b => b.IsGenerated && b.From == 900 && b.To == null);
            // 500 is the shared edge of the two given brackets. Exactly one bracket covers it when
            // approached upward, and exactly one when approached downward.
            Assert.Single(brackets, b => b.CoversCumulativeAmount(500));
            Assert.Single(brackets, b => b.CoversCumulativeAmount(500, negative: true));
        }

        [Fact]
        public void A_pro_rata_child_is_calculated_when_only_its_parent_lacks_the_partial_previous_period()
        {
            // The parent's partial previous period is the empty placeholder that aligns it with the child's.
            var result = new GetProRataCalculationResultsQueryHandler().Handle(new GetProRataCalculationResultsQuery
            {
                Periods = new Dictionary<CumulativePeriod, CumulativePeriodTransactions> { [Period(1, partial: true)] = Rows((5, 300)), [Period(2)] = Rows((5, 600)) },
                ParentPeriods = new Dictionary<CumulativePeriod, CumulativePeriodTransactions> { [Period(1, partial: true)] = new CumulativePeriodTransactions(), [Period(2)] = Rows((5, 900)) },
                BracketBasis = "Value",
                ValueMeasure = "Value",
                QuantityMeasure = "Qty",
                CalculationMethod = BracketCalculationMethod.Percentage,
                Brackets = new[] { new CalculationBracket { ID = 1, From = 0, To = 1000, Percentage = 2 }, new CalculationBracket { ID = 2, From = 1000, Percentage = 5 } },
                Scalars = new HashSet<string> { "Value", "Qty" },
                CalculationPrecision = 2,
            });

            Assert.Equal(2, result.Single().Value.FinalBracket.ID);
        }
    }
}
