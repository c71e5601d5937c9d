/*
 * Spreads a single bracket's fixed amount over each period's transactions. For every period it
 * totals the bracket-basis measure per month and finds the first month whose running sum reaches
 * the bracket's From. Only that month's transactions get a share of the fixed amount, in
 * proportion to their basis. It also sums the value and quantity measures over all transactions
 * and returns one bracket result per period.
 */
using Shared.CQS;
using System;
using System.Collections.Generic;
using Dorlavex.Rebates.Models;
using Dorlavex.Rebates.Domain.Entities;
using System.Linq;
using Shared.Extensions;

namespace Dorlavex.Rebates.Handlers
{
    public class GetCalculationResultForFixedValueQueryHandler : IQueryHandler<GetCalculationResultForFixedValueQuery, Dictionary<CumulativePeriod, CalculationPeriodResult>>
    {
        public Dictionary<CumulativePeriod, CalculationPeriodResult> Handle(GetCalculationResultForFixedValueQuery query)
        {
            var results = new Dictionary<CumulativePeriod, CalculationPeriodResult>();

            foreach (var (period, periodTransactions) in query.Periods)
            {
                // Monthly totals are rebuilt for each period, so no month carries over from one
                // period to the next.
                var totalsByMonth = new Dictionary<int, decimal>();
                var transactions = periodTransactions.TransactionDetails;

                // Iterate over transactions and aggregate into totals per month
                IterateTransactions(transactions, (monthKey, transaction) =>
                {
                    if (!totalsByMonth.ContainsKey(monthKey))
                    {
                        totalsByMonth[monthKey] = 0;
                    }
                    totalsByMonth[monthKey] += transaction.GetMeasure(query.BracketBasis);
                });

                // A null From becomes -1, so the first month with a non-zero total qualifies as soon
                // as its running sum is at least -1.
                var firstMonthToHitTarget = FindFirstMonthToExceedTarget(totalsByMonth, query.Bracket.From ?? -1);
                // in a bracket calc in fixed value mode, there is only ever a "first bracket", so the entire
                // bracket is in one aggregate bracket result

                var bracketResult = new CalculationBracketResult();

                // Second pass over the same transactions, now that the month totals and the
                // qualifying month are known.
                IterateTransactions(transactions, (monthKey, transaction) =>
                {
                    // The month total used as the divisor below is never zero, because only a
                    // month with a non-zero total can be chosen. For example, FixedAmount 100, a
                    // month total of 400 and a transaction basis of 100 give a share of 25 before
                    // rounding.
                    var transactionBracketBasisAmount = transaction.GetMeasure(query.BracketBasis);

                    bracketResult.TransactionAmount += transaction.GetMeasure(query.ValueMeasure);
                    bracketResult.TransactionQuantity += transaction.GetMeasure(query.QuantityMeasure);

                    // the portion of this transaction's basisAmount determined out of the entire month's basisAmount
                    var transactionFixedValue = monthKey == firstMonthToHitTarget
                        ? decimal.Round(query.Bracket.FixedAmount.GetValueOrDefault() * (transactionBracketBasisAmount / totalsByMonth[monthKey]), query.CalculationPrecision, MidpointRounding.AwayFromZero)
                        : 0;

                    bracketResult.FixedAmount += transactionFixedValue;
                    bracketResult.TransactionDetails.Add(new CalculationResultTransaction()
                    {
                        PercentageRebateAmount = 0m,
                        FixedRebateAmount = transactionFixedValue,
                        Properties = transaction.Properties
                    });
                    // Bracket is assigned inside the loop, so a period with no transactions keeps
                    // the result's default Bracket.
                    bracketResult.Bracket = query.Bracket;
                });

                results.Add(period, new CalculationPeriodResult()
                {
                    BracketResults = new List<CalculationBracketResult>()
                        {
                            bracketResult
                        },
                    FinalBracket = query.Bracket,
                });
            }

            return results;
        }

        /// <summary>
        /// Walks the months in ascending key order, keeping a running sum that negative months can
        /// lower. Returns null when the target is never reached, which leaves every fixed share at
        /// zero.
        /// </summary>
        private static int? FindFirstMonthToExceedTarget(Dictionary<int, decimal> totalsByMonth, decimal target)
        {
            decimal runningSum = 0;

            foreach (var monthKey in totalsByMonth.Keys.OrderBy(key => key))
            {
                // add total to running sum
                runningSum += totalsByMonth[monthKey];
                // A month whose own total is zero is skipped even if the sum already qualifies:
                // with target 500 and totals 200, 0, 400, the sums are 200, 200, 600 and the third
                // month is returned.
                if (runningSum >= target && totalsByMonth[monthKey] != 0)
                {
                    return monthKey;
                }
            }

            return null;
        }

        private static void IterateTransactions(IEnumerable<CalculationTransaction> transactions, Action<int, CalculationTransaction> rowCallback)
        {
            foreach (var transaction in transactions)
            {
                // Month M of year Y maps to 12Y+M, so December (12Y+12) is followed directly by
                // January of the next year (12Y+13), and key order matches calendar order.
                var monthKey = transaction.Date.Year * 12 + transaction.Date.Month;
                rowCallback(monthKey, transaction);
            }
        }
    }
}
