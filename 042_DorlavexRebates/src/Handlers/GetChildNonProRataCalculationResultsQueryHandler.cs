/*
 * Computes a child's non-pro-rata rebates for each cumulative period, grading each month by its
 * parent's running volume rather than its own. Handle pairs each child period with the parent
 * period at the same position and walks the parent's months oldest first. For each month it picks
 * the bracket that covers the cumulative parent total and charges the child's transactions in that
 * month at that bracket, spreading the month's amount over its transactions. A retrospective query
 * gets one extra line that regrades the child's months at the last bracket reached. The partial
 * previous period feeds only the first period processed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Rebates.Models;
using Shared.CQS;
using Shared.Extensions;

namespace Dorlavex.Rebates.Handlers
{
    public class GetChildNonProRataCalculationResultsQueryHandler : IQueryHandler<GetChildNonProRataCalculationResultsQuery, Dictionary<CumulativePeriod, CalculationPeriodResult>>
    {
        public Dictionary<CumulativePeriod, CalculationPeriodResult> Handle(GetChildNonProRataCalculationResultsQuery query)
        {
            Dictionary<CumulativePeriod, CalculationPeriodResult> results = new();

            // FirstOrDefault on a dictionary yields a default pair when nothing matches, so Value
            // is null when there is no partial previous period.
            CumulativePeriodTransactions? partialPreviousPeriodTransactions = query.Periods.FirstOrDefault(period => period.Key.IsPartialPreviousPeriod).Value;
            CumulativePeriodTransactions? partialPreviousPeriodParentTransactions = query.ParentPeriods.FirstOrDefault(period => period.Key.IsPartialPreviousPeriod).Value;

            // Child and parent periods are matched by position in enumeration order, not by key.
            // The parent dictionary therefore needs at least as many non-partial periods as the
            // child, or the parent lookup below throws.
            List<KeyValuePair<CumulativePeriod, CumulativePeriodTransactions>> periodsWithoutPartialPreviousPeriod = query.Periods.Where(period => !period.Key.IsPartialPreviousPeriod).ToList();
            List<CumulativePeriodTransactions> parentPeriodsWithoutPartialPreviousPeriod = query.ParentPeriods.Where(period => !period.Key.IsPartialPreviousPeriod).Select(period => period.Value).ToList();

            for (int i = 0; i < periodsWithoutPartialPreviousPeriod.Count; i++) 
            {
                (var period, var childTransactions) = periodsWithoutPartialPreviousPeriod[i];
                var parentTransactions = parentPeriodsWithoutPartialPreviousPeriod[i];

                List<CalculationBracketResult> childResults = new();
                decimal cumulativeParentVolume = 0;
                CalculationBracket? finalParentBracket = null;

                List<CalculationTransaction> parentTransactionDetails = parentTransactions.TransactionDetails.ToList();

                // Parent transactions from the partial previous period join the first period's
                // parent months. Their volume then counts toward the running total and can lift
                // that period into a higher bracket.
                if (partialPreviousPeriodParentTransactions?.TransactionDetails != null)
                {
                    parentTransactionDetails.AddRange(partialPreviousPeriodParentTransactions.TransactionDetails);
                }

                List<CalculationTransaction> childTransactionDetails = childTransactions.TransactionDetails.ToList();

                IList<IGrouping<DateTime, CalculationTransaction>> parentTransactionDetailsGroupedByMonth = parentTransactionDetails.GroupByCalendarMonth();

                foreach (IGrouping<DateTime, CalculationTransaction> parentTransactionGroup in parentTransactionDetailsGroupedByMonth)
                {
                    cumulativeParentVolume += parentTransactionGroup.Sum(transaction => transaction.GetMeasure(query.BracketBasisMeasure));
                    // The running total grows month by month. For example, parent months of 400
                    // and 700 give totals of 400 and then 1,100, so the second month is graded by
                    // the first bracket in the given order that covers 1,100.
                    CalculationBracket? currentParentBracket = query.Brackets.FirstOrDefault(bracket => bracket.CoversCumulativeAmount(cumulativeParentVolume));

                    // A month that no bracket covers earns the child nothing and leaves the final
                    // bracket unchanged, but its volume stays in the running total for later
                    // months.
                    if (currentParentBracket == null)
                    {
                        continue;
                    }

                    finalParentBracket = currentParentBracket;

                    List<CalculationTransaction> childTransactionsInParentMonth = childTransactionDetails
                        .Where(transaction => transaction.Date.Year == parentTransactionGroup.Key.Year && transaction.Date.Month == parentTransactionGroup.Key.Month)
                        .ToList();

                    // Parent months with no child transactions are skipped only after the final
                    // bracket is updated, so they can still raise the bracket used for
                    // retrospective regrading.
                    if (!childTransactionsInParentMonth.Any())
                    {
                        continue;
                    }

                    // Months graded at the same bracket share one result line, matched by bracket
                    // ID. SingleOrDefault never sees two matches, because a line is added only
                    // when no line with that ID exists.
                    CalculationBracketResult? childResultLine = childResults.SingleOrDefault(exitingResultLine => exitingResultLine.Bracket.ID == currentParentBracket.ID);
                    if (childResultLine == null)
                    {
                        childResultLine = new CalculationBracketResult
                        {
                            Bracket = currentParentBracket,
                            FixedAmount = 0,
                            PercentageAmount = 0,
                            TransactionQuantity = 0,
                            TransactionAmount = 0,
                        };
                        childResults.Add(childResultLine);
                    }

                    decimal month_parentBasisTransactionsMeasureValue = childTransactionsInParentMonth.Sum(transaction => transaction.GetMeasure(query.PercentageMeasure));
                    decimal month_parentBasisTransactionsMeasureQuantity = childTransactionsInParentMonth.Sum(transaction => transaction.GetMeasure(query.QuantityMeasure));
                    // These hold the month's totals, not per-transaction values. For example,
                    // quantity 50 at a fixed amount of 2 gives 100, and a value of 1,000 at 5
                    // percent gives 50.
                    decimal fixedRebatePerTransaction = GetRebateFixedAmountForTransactions(currentParentBracket, childTransactionsInParentMonth, query);
                    decimal percentageRebatePerTransaction = GetRebatePercentageAmountForTransactions(currentParentBracket, childTransactionsInParentMonth, query);

                    childResultLine.FixedAmount += fixedRebatePerTransaction;
                    childResultLine.PercentageAmount += percentageRebatePerTransaction;
                    childResultLine.TransactionQuantity += month_parentBasisTransactionsMeasureQuantity;
                    childResultLine.TransactionAmount += month_parentBasisTransactionsMeasureValue;

                    foreach (CalculationTransaction transaction in childTransactionsInParentMonth)
                    {
                        decimal percentageMeasureValue = transaction.GetMeasure(query.PercentageMeasure);
                        decimal quantityMeasureValue = transaction.GetMeasure(query.QuantityMeasure);

                        // Each transaction gets a share in proportion to its own measure. A
                        // percentage rebate of 50 over a month value of 1,000 gives a transaction
                        // worth 200 a share of 10. A zero or negative month total gives every
                        // transaction 0.
                        childResultLine.TransactionDetails.Add(new CalculationResultTransaction
                        {
                            PercentageRebateAmount = month_parentBasisTransactionsMeasureValue > 0 ? percentageRebatePerTransaction * (percentageMeasureValue / month_parentBasisTransactionsMeasureValue) : 0,
                            FixedRebateAmount = month_parentBasisTransactionsMeasureQuantity > 0 ? fixedRebatePerTransaction * (quantityMeasureValue / month_parentBasisTransactionsMeasureQuantity) : 0,
                            Properties = transaction.Properties,
                        });
                    }
                }

                // The retrospective line uses the last bracket any parent month reached, which
                // stays null if no month matched a bracket.
                if (query.IsRetrospective)
                {
                    childResults.Add(CalculateRetrospective(
                        query,
                        finalParentBracket,
                        parentTransactionDetailsGroupedByMonth,
                        childTransactionDetails.GroupByCalendarMonth(),
                        partialPreviousPeriodTransactions?.TransactionDetails)
                    );
                }

                results.Add(period, new CalculationPeriodResult
                {
                    BracketResults = childResults,
                    FinalBracket = finalParentBracket
                });
                partialPreviousPeriodTransactions = null;
                partialPreviousPeriodParentTransactions = null;
            }
            return results;
        }

        /// <summary>
        /// Charges the gap between the final bracket and the bracket a month was actually graded
        /// at; the gap is negative when the final bracket pays less. The line's totals always move,
        /// but transaction details are written only when a difference is non-zero.
        /// </summary>
        private static void AddDifferenceToRetro(
            IGrouping<DateTime,
            CalculationTransaction> transactionsInMonth,
            CalculationBracketResult retro,
            CalculationBracket bracket,
            CalculationBracket finalBracket,
            GetChildNonProRataCalculationResultsQuery query)
        {
            // For example, a month quantity of 100 at a graded fixed amount of 1 and a final
            // amount of 2 gives 200 − 100 = 100. A transaction with quantity 30 then receives 30.
            decimal fixedDifference = GetRebateFixedAmountForTransactions(finalBracket, transactionsInMonth, query) - GetRebateFixedAmountForTransactions(bracket, transactionsInMonth, query);
            decimal percentageDifference = GetRebatePercentageAmountForTransactions(finalBracket, transactionsInMonth, query) - GetRebatePercentageAmountForTransactions(bracket, transactionsInMonth, query);

            retro.FixedAmount += fixedDifference;
            retro.PercentageAmount += percentageDifference;

            decimal totalMonthsTransactionsMeasureValue = transactionsInMonth.Sum(transaction => transaction.GetMeasure(query.PercentageMeasure));
            decimal totalMonthsTransactionsMeasureQuantity = transactionsInMonth.Sum(transaction => transaction.GetMeasure(query.QuantityMeasure));

            if (fixedDifference == 0 && percentageDifference == 0)
            {
                return;
            }

            foreach (CalculationTransaction transaction in transactionsInMonth)
            {
                decimal percentageMeasureValue = transaction.GetMeasure(query.PercentageMeasure);
                decimal quantityMeasureValue = transaction.GetMeasure(query.QuantityMeasure);
                retro.TransactionDetails.Add(new CalculationResultTransaction
                {
                    FixedRebateAmount = totalMonthsTransactionsMeasureQuantity > 0 ? fixedDifference * (quantityMeasureValue / totalMonthsTransactionsMeasureQuantity) : 0,
                    PercentageRebateAmount = totalMonthsTransactionsMeasureValue > 0 ? percentageDifference * (percentageMeasureValue / totalMonthsTransactionsMeasureValue) : 0,
                    Properties = transaction.Properties,
                });
            }
        }

        private static void AddValuesToRetro(
            IGrouping<DateTime,
                CalculationTransaction> month,
            CalculationBracketResult retro,
            GetChildNonProRataCalculationResultsQuery query)
        {
            retro.TransactionQuantity += month.Sum(transaction => transaction.GetMeasure(query.QuantityMeasure));
            retro.TransactionAmount += month.Sum(transaction => transaction.GetMeasure(query.PercentageMeasure));
        }

        /// <summary>
        /// Builds a single line, marked retrospective and holding the final bracket, that tops up
        /// child months to the final bracket's rates. It first replays the parent months to rebuild
        /// the bracket each month was graded at. It then charges the differences for each child
        /// month and for the partial previous period.
        /// </summary>
        private static CalculationBracketResult CalculateRetrospective(
            GetChildNonProRataCalculationResultsQuery query,
            CalculationBracket finalBracket,
            IList<IGrouping<DateTime, CalculationTransaction>> parentTransactionsGroupedByMonth,
            IList<IGrouping<DateTime, CalculationTransaction>> childTransactionsGroupedByMonth,
            IEnumerable<CalculationTransaction>? partialPreviousPeriodTransactions)
        {
            CalculationBracketResult retro = new()
            {
                Retrospective = true,
                Bracket = finalBracket,
                FixedAmount = 0,
                PercentageAmount = 0,
                TransactionQuantity = 0,
                TransactionAmount = 0,
            };

            decimal cumulativeParentVolume = 0;
            CalculationBracket? lastBracketBeforeCurrent = null;

            // The null-forgiving ! only silences the compiler, so a month that no bracket covers
            // is stored here as null.
            Dictionary<DateTime, CalculationBracket> bracketsByMonth = new();

            foreach (IGrouping<DateTime, CalculationTransaction> month in parentTransactionsGroupedByMonth)
            {
                cumulativeParentVolume += month.Sum(transaction => transaction.GetMeasure(query.BracketBasisMeasure));
                bracketsByMonth.Add(month.Key, query.Brackets.FirstOrDefault(bracket => bracket.CoversCumulativeAmount(cumulativeParentVolume))!);
            }

            foreach (IGrouping<DateTime, CalculationTransaction> childTransactionGroup in childTransactionsGroupedByMonth)
            {
                // A child month with no parent transactions has no graded bracket. A null bracket
                // prices at 0, so the whole final-bracket amount becomes the difference.
                CalculationBracket? childBracketInMonth = bracketsByMonth.ContainsKey(childTransactionGroup.Key) ? bracketsByMonth[childTransactionGroup.Key] : null;
                if (childBracketInMonth != finalBracket)
                {
                    AddDifferenceToRetro(childTransactionGroup, retro, childBracketInMonth!, finalBracket, query);
                }

                AddValuesToRetro(childTransactionGroup, retro, query);
            }

            // Partial months are walked newest first, and the lookup runs only while the
            // remembered bracket is still null. The newest partial month that has a graded parent
            // month therefore sets the bracket for itself and every older partial month.
            partialPreviousPeriodTransactions
                .IterateByMonthDescending(month =>
                {
                    // A partial month with no parent entry in the grouped months is treated as
                    // graded at null.
                    lastBracketBeforeCurrent ??= bracketsByMonth.ContainsKey(month.Key) ? bracketsByMonth[month.Key] : null;

                    if (lastBracketBeforeCurrent != finalBracket)
                    {
                        AddDifferenceToRetro(
                            month,
                            retro,
                            lastBracketBeforeCurrent!,
                            finalBracket,
                            query);
                    }

                    AddValuesToRetro(month, retro, query);
                });

            return retro;
        }

        private static decimal GetRebateFixedAmountForTransactions(CalculationBracket bracket, IEnumerable<CalculationTransaction> transactions, GetChildNonProRataCalculationResultsQuery query)
        {
            // Multiplication binds tighter than ??, so a null bracket makes the lifted product
            // null and the result 0. For example, quantity 40 at a fixed amount of 1.5 gives 60.
            return transactions.Sum(transaction => transaction.GetMeasure(query.QuantityMeasure)) * bracket?.FixedAmount ?? 0;
        }

        private static decimal GetRebatePercentageAmountForTransactions(CalculationBracket bracket, IEnumerable<CalculationTransaction> transactions, GetChildNonProRataCalculationResultsQuery query)
        {
            // Percentage is a whole percent, hence the 0.01: a value of 2,000 at 3 gives 60. A
            // null bracket gives 0.
            return transactions.Sum(transaction => transaction.GetMeasure(query.PercentageMeasure)) * (bracket?.Percentage ?? 0) * 0.01M;
        }
    }
}
