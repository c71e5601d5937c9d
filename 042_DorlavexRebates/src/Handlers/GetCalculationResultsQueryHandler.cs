/*
 * Splits each period's transactions across rebate brackets using a running cumulative
 * bracket-basis total. It returns one result per period, holding per-bracket sums and the bracket
 * that covers the cumulative total. If a partial previous period exists, it seeds the running
 * total for the first period enumerated. In retrospective mode, that partial period's transactions
 * may also be re-priced before the first period's own transactions. In retrospective mode, split
 * parts placed below the final bracket after the rounded cumulative total passes the threshold get
 * difference entries in one retrospective result per period.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Rebates.Helpers;
using Dorlavex.Rebates.Models;
using Shared.CQS;
using Shared.Extensions;

namespace Dorlavex.Rebates.Handlers
{
	public class GetCalculationResultsQueryHandler : IQueryHandler<GetCalculationResultsQuery, Dictionary<CumulativePeriod, CalculationPeriodResult>>
	{
		public Dictionary<CumulativePeriod, CalculationPeriodResult> Handle(GetCalculationResultsQuery query)
		{
			var results = new Dictionary<CumulativePeriod, CalculationPeriodResult>();

			// Bracket lookups below use First, so the order of this array decides which covering
			// bracket wins.
			var brackets = query.Brackets
				.AddCoveringBrackets()
				.ToArray();

			// With no partial previous period, FirstOrDefault returns a default pair whose Value
			// is null.
			var partialPreviousPeriod = query
				.Periods
				.FirstOrDefault(period => period.Key.IsPartialPreviousPeriod)
				.Value;

			var periods = query
				.Periods
				.Where(period => !period.Key.IsPartialPreviousPeriod)
				.ToList();

			var partialPreviousPeriodTotal = GetPartialPreviousPeriodTotal(query, partialPreviousPeriod);

			var retrospectiveThreshold = query.RetrospectiveThreshold;

			// Periods run in the dictionary's enumeration order, and only the first one sees the
			// partial previous period.
			foreach (var (period, periodTransactions) in periods)
			{
				var calculationResults = new List<CalculationBracketResult>();

				var currentPeriodTotal = GetCurrentPeriodTotal(periodTransactions, query.BracketBasis);
				var partialPreviousPeriodHighestBracket = GetPartialPreviousPeriodHighestBracket(partialPreviousPeriodTotal, brackets);
				var currentPeriodHighestBracket = GetCurrentPeriodHighestBracket(brackets, partialPreviousPeriodTotal, currentPeriodTotal);
				// Starts from the partial period's total so that bracket placement continues where
				// that period ended.
				var cumulativeBracketBasis = partialPreviousPeriodTotal ?? 0;

				HandlePartialPreviousPeriodRetrospective(
					query,
					currentPeriodHighestBracket,
					partialPreviousPeriodHighestBracket,
					calculationResults,
					partialPreviousPeriod,
					cumulativeBracketBasis,
					retrospectiveThreshold);

				foreach (var transaction in periodTransactions.TransactionDetails.InDateAndBracketBasisOrder(query.BracketBasis))
				{
					// The running total grows by the whole transaction amount, which the method
					// returns, not by its split parts.
					cumulativeBracketBasis += SplitTransactionAndFindBracket(
						transaction,
						brackets,
						cumulativeBracketBasis,
						query,
						retrospectiveThreshold,
						(resultTransaction, currentBracket, cumulativeWithSplitAmounts) =>
						{
							calculationResults
								.GetOrAddCalculationResultForBracket(currentBracket)
								.AddTransaction(query, resultTransaction);

							// Only parts priced below the period's final bracket can earn a
							// retrospective top-up.
							if (!query.Retrospective || currentBracket >= currentPeriodHighestBracket)
								return;

							var previouslyBilled = decimal.Round(cumulativeWithSplitAmounts, query.CalculationPrecision, MidpointRounding.AwayFromZero);

							var bracketBasisValue = resultTransaction.BracketBasis(query.BracketBasis);

							// Negative amounts qualify once the rounded cumulative total reaches
							// the threshold, but non-negative ones only once it exceeds it. For
							// example, with a threshold of 1000 and previouslyBilled at 1000, a
							// negative amount gets a retro entry and a non-negative one does not.
							if ((bracketBasisValue < 0 && previouslyBilled < retrospectiveThreshold)
							    || (0 <= bracketBasisValue && previouslyBilled <= retrospectiveThreshold))
								return;

							// Re-prices the same transaction and split ratio at the final bracket;
							// AddRetroTransaction then keeps only the difference from the original
							// part.
							AddRetroTransaction(
								transaction.CreateResultTransaction(
									currentPeriodHighestBracket,
									resultTransaction.SplitRatio ?? 1,
									query.CalculationMethod,
									query.ValueMeasure,
									query.QuantityMeasure,
									query.Scalars,
									query.CalculationPrecision),
								resultTransaction,
								calculationResults,
								currentPeriodHighestBracket);
						});
				}

				results.Add(period, new CalculationPeriodResult { BracketResults = calculationResults, FinalBracket = currentPeriodHighestBracket });

				// Clears the partial previous period so later periods start from zero and skip its
				// retrospective pass.
				partialPreviousPeriodTotal = 0;
				partialPreviousPeriod = null;
			}

			return results;
		}

		private static void HandlePartialPreviousPeriodRetrospective(
			GetCalculationResultsQuery query,
			CalculationBracket currentPeriodHighestBracket,
			CalculationBracket partialPreviousPeriodHighestBracket,
			ICollection<CalculationBracketResult> calculationResults,
			CumulativePeriodTransactions partialPreviousPeriodTransactions,
			decimal cumulativeBracketBasis,
			decimal retrospectiveThreshold)
		{
			// There is nothing to re-price unless retrospective mode is on and the current period
			// has climbed above the bracket the partial period ended in.
			if (!query.Retrospective || currentPeriodHighestBracket <= partialPreviousPeriodHighestBracket || partialPreviousPeriodTransactions?.TransactionDetails == null)
				return;

			// Counts only the split parts yielded here, starting at zero rather than at
			// cumulativeBracketBasis.
			var yieldedCumulativeAmount = 0m;

			foreach (var transaction in partialPreviousPeriodTransactions.TransactionDetails)
			{
				var transactionAmount = transaction.BracketBasis(query.BracketBasis);

				foreach (var splitRatio in YieldSplitRatios.CalculateYieldSplitRatios(cumulativeBracketBasis, transactionAmount, retrospectiveThreshold))
				{
					var resultTransaction = transaction.CreateResultTransaction(
						partialPreviousPeriodHighestBracket,
						splitRatio,
						query.CalculationMethod,
						query.ValueMeasure,
						query.QuantityMeasure,
						query.Scalars,
						query.CalculationPrecision);

					yieldedCumulativeAmount += resultTransaction.GetMeasure(query.BracketBasis);

					var previouslyBilled = decimal.Round(yieldedCumulativeAmount, query.CalculationPrecision, MidpointRounding.AwayFromZero);

					if ((transactionAmount < 0 && previouslyBilled < retrospectiveThreshold)
					    || (0 <= transactionAmount && previouslyBilled <= retrospectiveThreshold))
						continue;

					AddRetroTransaction(
						transaction.CreateResultTransaction(
							currentPeriodHighestBracket,
							splitRatio,
							query.CalculationMethod,
							query.ValueMeasure,
							query.QuantityMeasure,
							query.Scalars,
							query.CalculationPrecision),
						resultTransaction,
						calculationResults,
						currentPeriodHighestBracket);
				}
			}
		}

		private static void AddRetroTransaction(
			CalculationResultTransaction retroTransaction,
			CalculationResultTransaction originalTransaction,
			ICollection<CalculationBracketResult> calculationResults,
			CalculationBracket currentPeriodHighestBracket)
		{
			// Nullable subtraction gives null if either amount is null, and the sums below then
			// count that as zero. Example: a retro amount of 50 minus an original of 30 adds 20.
			retroTransaction.FixedRebateAmount -= originalTransaction.FixedRebateAmount;
			retroTransaction.PercentageRebateAmount -= originalTransaction.PercentageRebateAmount;

			var retroResult = calculationResults.GetOrAddRetrospectiveResult(currentPeriodHighestBracket);
			retroResult.FixedAmount += retroTransaction.FixedRebateAmount ?? 0;
			retroResult.PercentageAmount += retroTransaction.PercentageRebateAmount ?? 0;

			retroResult.TransactionDetails.Add(retroTransaction);
		}

		/// <summary>
		/// First throws if no bracket covers the combined total of both periods.
		/// </summary>
		private static CalculationBracket GetCurrentPeriodHighestBracket(IEnumerable<CalculationBracket> brackets, decimal? partialPreviousPeriodTotal, decimal currentPeriodTotal) =>
			brackets.First(bracket => bracket.CoversCumulativeAmount((partialPreviousPeriodTotal ?? 0) + currentPeriodTotal, false));

		private static CalculationBracket GetPartialPreviousPeriodHighestBracket(decimal? partialPreviousPeriodTotal, IEnumerable<CalculationBracket> brackets) =>
			brackets.First(bracket => bracket.CoversCumulativeAmount(partialPreviousPeriodTotal ?? 0, false));

		/// <summary>
		/// Returns null when there is no partial previous period or it has no calculated total,
		/// unlike GetCurrentPeriodTotal, which falls back to 0.
		/// </summary>
		private static decimal? GetPartialPreviousPeriodTotal(GetCalculationResultsQuery query, CumulativePeriodTransactions partialPreviousPeriod) =>
			partialPreviousPeriod?.GetCalculatedTotal(query.BracketBasis)?.Value;

		private static decimal GetCurrentPeriodTotal(CumulativePeriodTransactions transactions, string bracketBasis) =>
			transactions.GetCalculatedTotal(bracketBasis)?.Value ?? 0;

		private static decimal SplitTransactionAndFindBracket(
			CalculationTransaction transaction,
			IReadOnlyCollection<CalculationBracket> brackets,
			decimal cumulativeBracketBasis,
			GetCalculationResultsQuery query,
			decimal retrospectiveThreshold,
			Action<CalculationResultTransaction, CalculationBracket, decimal> perTransactionCallback)
		{
			var transactionAmount = transaction.BracketBasis(query.BracketBasis);
			var cumulative = cumulativeBracketBasis;

			foreach (var (currentBracket, splitRatio) in brackets.YieldApplicableBracketsWithSplitRatio(
				         cumulativeBracketBasis,
				         transactionAmount,
				         retrospectiveThreshold))
			{
				var resultTransaction = transaction.CreateResultTransaction(
					currentBracket,
					splitRatio,
					query.CalculationMethod,
					query.ValueMeasure,
					query.QuantityMeasure,
					query.Scalars,
					query.CalculationPrecision);

				// The running total includes the current part, so the callback sees the total
				// after this part is placed.
				cumulative += resultTransaction.GetMeasure(query.BracketBasis);

				perTransactionCallback(resultTransaction, currentBracket, cumulative);
			}

			return transactionAmount;
		}
	}
}
