/*
 * Helpers for the rebate bracket calculation. They read a transaction's bracket-basis value, sort
 * transactions by date and then by that value, and split one transaction's amount across
 * consecutive brackets as lazily yielded (bracket, ratio) pairs. They also find or create the
 * per-bracket and retrospective result entries that the split parts are summed into.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Rebates.Models;

namespace Dorlavex.Rebates.Handlers
{
    internal static class GetCalculationResultsExtensions
    {
        /// <summary>
        /// Looks up the property named by the bracket-basis key and converts it to decimal, so that
        /// property must hold a value Convert.ToDecimal accepts.
        /// </summary>
        public static decimal BracketBasis(this CalculationTransaction transaction, string bracketBasis)
        {
            return Convert.ToDecimal(transaction.Properties[bracketBasis]);
        }

        public static void AddTransaction(this CalculationBracketResult currentResult, GetCalculationResultsQuery query, CalculationResultTransaction resultTransaction)
        {
            // Null fixed or percentage rebate amounts count as zero, so a part with no rebate
            // still adds its value and quantity to the bracket totals.
            currentResult.FixedAmount += resultTransaction.FixedRebateAmount ?? 0;
            currentResult.PercentageAmount += resultTransaction.PercentageRebateAmount ?? 0;
            currentResult.TransactionAmount += resultTransaction.GetMeasure(query.ValueMeasure);
            currentResult.TransactionQuantity += resultTransaction.GetMeasure(query.QuantityMeasure);
            currentResult.TransactionDetails.Add(resultTransaction);
        }

        public static CalculationBracketResult GetOrAddCalculationResultForBracket(this ICollection<CalculationBracketResult> results, CalculationBracket bracket)
        {
            // Retrospective entries are skipped, so a bracket can have an ordinary entry alongside
            // a retrospective entry for the same bracket.
            var calculationResult = results.FirstOrDefault(existing => existing.Bracket == bracket && !existing.Retrospective);

            if (calculationResult != null)
                return calculationResult;

            calculationResult = new CalculationBracketResult { Bracket = bracket };
            results.Add(calculationResult);

            return calculationResult;
        }

        public static CalculationBracketResult GetOrAddRetrospectiveResult(this ICollection<CalculationBracketResult> results, CalculationBracket finalBracket)
        {
            // Any existing retrospective entry is reused whatever its bracket is; finalBracket
            // only matters when a new entry is created.
            var calculationResult = results.FirstOrDefault(existing => existing.Retrospective);

            if (calculationResult != null)
                return calculationResult;

            calculationResult = new CalculationBracketResult
            {
                Bracket = finalBracket,
                Retrospective = true,
            };

            results.Add(calculationResult);

            return calculationResult;
        }

        public static IEnumerable<CalculationTransaction> InDateAndBracketBasisOrder(this IEnumerable<CalculationTransaction> transactions, string bracketBasis) =>
            transactions
                .OrderBy(t => t.Date)
                .ThenBy(t => t.BracketBasis(bracketBasis));

        public static IEnumerable<(CalculationBracket bracket, decimal splitRatio)> YieldApplicableBracketsWithSplitRatio(
            this IReadOnlyCollection<CalculationBracket> brackets,
            decimal cumulativeAmount,
            decimal transactionAmount,
            decimal retrospectiveThreshold
        )
        {
            var remainingTransactionAmount = transactionAmount;

            // The do-while yields at least once, so a zero amount still produces one pair with
            // ratio 1. Example: for an amount of 100, where the first covering bracket allows 30,
            // the pair is (bracket, 0.3), 70 remains and the cumulative total rises by 30. The
            // next covering bracket then takes the rest.
            do
            {
                var bracket = brackets.First(bracket => bracket.CoversCumulativeAmount(cumulativeAmount, transactionAmount < 0));

                var allocatableAmount = bracket.GetUsableAmount(
                    cumulativeAmount,
                    remainingTransactionAmount,
                    transactionAmount,
                    retrospectiveThreshold,
                    bracket
                );

                yield return (bracket, transactionAmount != 0 ? allocatableAmount / transactionAmount : 1);

                remainingTransactionAmount -= allocatableAmount;
                cumulativeAmount += allocatableAmount;
            }
            while (remainingTransactionAmount != 0);
        }
    }
}
