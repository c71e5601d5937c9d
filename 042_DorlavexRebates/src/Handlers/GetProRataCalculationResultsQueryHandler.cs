/*
 * Calculates pro-rata retrospective rebate results for each cumulative period, keyed by period. A
 * period's total comes from the matching parent period when parent periods are given, otherwise
 * from the period itself. That total, plus any carried-in partial previous period total, is
 * annualised by AdjustForProRata. The bracket covering the annualised figure prices the period's
 * transactions. When the previous period's annualised figure falls in another bracket, its
 * transactions also receive the difference in rebate. Only the first period takes the carry-in.
 */
using Dorlavex.Rebates.Helpers;
using Dorlavex.Rebates.Models;
using Shared.CQS;
using Shared.Extensions;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.Rebates.Handlers
{
    public class GetProRataCalculationResultsQueryHandler : IQueryHandler<GetProRataCalculationResultsQuery, Dictionary<CumulativePeriod, CalculationPeriodResult>>
    {
        /// <summary>
        /// Parent periods are matched to own periods by position once partial previous periods are
        /// removed, so a parent list must hold at least as many entries as the own list.
        /// </summary>
        public Dictionary<CumulativePeriod, CalculationPeriodResult> Handle(GetProRataCalculationResultsQuery query)
        {
            var results = new Dictionary<CumulativePeriod, CalculationPeriodResult>();

            // First below throws if no bracket covers an amount, so this array must cover every
            // pro-rata total that can arise.
            var brackets = query.Brackets.AddCoveringBrackets().ToArray();
            var retrospectiveThreshold = query.RetrospectiveThreshold;

            (CumulativePeriod prevPeriod, CumulativePeriodTransactions prevPeriodTransactions) = query.Periods
                .FirstOrDefault(period => period.Key.IsPartialPreviousPeriod);
            (CumulativePeriod parentPrevPeriod, CumulativePeriodTransactions parentPrevPeriodTransactions) = query.ParentPeriods?
                .FirstOrDefault(period => period.Key.IsPartialPreviousPeriod) ?? default;

            // The parent's partial previous period takes precedence over the period's own; with
            // neither, the carry-in is zero.
            CumulativePeriodTransactions prevCumulativeTransactions = parentPrevPeriodTransactions ?? prevPeriodTransactions;
            decimal cumulativeTotal = prevCumulativeTransactions?.GetCalculatedTotal(query.BracketBasis)?.Value ?? 0M;

            var allPeriodTransactions = query.Periods.Where(period => !period.Key.IsPartialPreviousPeriod).ToList();
            var allParentPeriodTransactions = query.ParentPeriods?.Where(period => !period.Key.IsPartialPreviousPeriod).ToList();

            for (int index = 0; index < allPeriodTransactions.Count; index++)
            {
                (CumulativePeriod period, CumulativePeriodTransactions periodTransactions) = allParentPeriodTransactions?[index] ?? default;
                CumulativePeriodTransactions parentPeriodTransactions = periodTransactions;

                (period, periodTransactions) = allPeriodTransactions[index];
                CumulativePeriod proRataPeriod = period;
                CumulativePeriodTransactions proRataPeriodTransactions = periodTransactions;

                parentPeriodTransactions ??= proRataPeriodTransactions;

                decimal originalPeriodOrParentPeriodTotal = parentPeriodTransactions?.GetCalculatedTotal(query.BracketBasis)?.Value ?? 0M;

                // The carry-in is annualised over the previous period's own months; with no
                // calendar, 1000 over three months gives about 4000.
                decimal proRataPartialPreviousPeriodTotal = prevPeriod != null ? AdjustForProRata(cumulativeTotal, prevPeriod.Start, prevPeriod.End, query.SeasonalCalendar) : 0M;
                // The span starts at the previous period's start, so the figure covers both the
                // carry-in months and this period's months.
                decimal proRataCurrentPeriodTotal = AdjustForProRata(originalPeriodOrParentPeriodTotal + cumulativeTotal, 
                                                                        prevPeriod?.Start ?? proRataPeriod.Start, proRataPeriod.End, query.SeasonalCalendar);

                CalculationBracket proRataPartialPreviousPeriodBracket = brackets.First(bracket => bracket.CoversCumulativeAmount(proRataPartialPreviousPeriodTotal));
                CalculationBracket proRataCurrentPeriodBracket = brackets.First(bracket => bracket.CoversCumulativeAmount(proRataCurrentPeriodTotal));

                var proRataBracketResult = new CalculationBracketResult
                {
                    Retrospective = true,
                    ProRata = true,
                    Bracket = proRataCurrentPeriodBracket
                };

                // Shared by both loops below and not reset between them, so the threshold test in
                // the second loop also counts every split measure from the first.
                decimal transactionCumulative = 0M;

                // Top-ups are needed only when the carry-in and the current figure land in
                // different brackets.
                if (proRataPartialPreviousPeriodBracket != proRataCurrentPeriodBracket && prevPeriod != null)
                {
                    decimal prevPeriodCumulative = 0M;

                    foreach (var transaction in prevPeriodTransactions.TransactionDetails)
                    {
                        decimal transactionBasis = transaction.BracketBasis(query.BracketBasis);

                        // Each yielded ratio produces its own result transaction, sized from the
                        // running cumulative before this transaction, its basis and the threshold.
                        foreach (decimal splitRatio in YieldSplitRatios.CalculateYieldSplitRatios(prevPeriodCumulative, transactionBasis, retrospectiveThreshold))
                        {
                            CalculationResultTransaction splitResultTransaction = transaction.CreateResultTransaction(proRataPartialPreviousPeriodBracket, splitRatio, query.CalculationMethod,
                                                                                                                        query.ValueMeasure, query.QuantityMeasure, query.Scalars, query.CalculationPrecision);
                            transactionCumulative += splitResultTransaction.GetMeasure(query.BracketBasis);
                            decimal transactionCumulativeRounded = decimal.Round(transactionCumulative, query.CalculationPrecision, System.MidpointRounding.AwayFromZero);

                            // A split counts only once the rounded running measure passes the
                            // threshold: strictly above it for a non-negative basis, at or above
                            // for a negative one. With threshold 100 and rounded 100, a positive
                            // split is skipped and a negative one kept.
                            if ((transactionBasis >= 0M && transactionCumulativeRounded <= retrospectiveThreshold)
                                || (transactionBasis < 0M && transactionCumulativeRounded < retrospectiveThreshold))
                                continue;

                            var proRataTransaction = transaction.CreateResultTransaction(proRataCurrentPeriodBracket, splitRatio, query.CalculationMethod,
                                                                                            query.ValueMeasure, query.QuantityMeasure, query.Scalars, query.CalculationPrecision);

                            // The previous-period transaction carries only the extra rebate the
                            // current bracket gives over the earlier bracket; amount and quantity
                            // are not added for it.
                            proRataTransaction.FixedRebateAmount = proRataTransaction.FixedRebateAmount - splitResultTransaction.FixedRebateAmount;
                            proRataTransaction.PercentageRebateAmount = proRataTransaction.PercentageRebateAmount - splitResultTransaction.PercentageRebateAmount;

                            proRataBracketResult.FixedAmount += proRataTransaction.FixedRebateAmount ?? 0M;
                            proRataBracketResult.PercentageAmount += proRataTransaction.PercentageRebateAmount ?? 0M;
                            proRataBracketResult.TransactionDetails.Add(proRataTransaction);
                        }

                        prevPeriodCumulative += transactionBasis;
                    }
                }

                // Starts from the annualised carry-in, not the raw one.
                decimal proRataPeriodCumulative = proRataPartialPreviousPeriodTotal;

                if (proRataPeriodTransactions != null)
                {
                    // Order matters because each threshold test depends on the cumulative built up
                    // in this sequence.
                    foreach (var transaction in proRataPeriodTransactions.TransactionDetails.InDateAndBracketBasisOrder(query.BracketBasis))
                    {
                        decimal transactionBasis = transaction.BracketBasis(query.BracketBasis);

                        foreach (decimal splitRatio in YieldSplitRatios.CalculateYieldSplitRatios(proRataPeriodCumulative, transactionBasis, retrospectiveThreshold))
                        {
                            CalculationResultTransaction splitResultTransaction = transaction.CreateResultTransaction(proRataCurrentPeriodBracket, splitRatio, query.CalculationMethod,
                                                                                                                        query.ValueMeasure, query.QuantityMeasure, query.Scalars, query.CalculationPrecision);
                            transactionCumulative += splitResultTransaction.GetMeasure(query.BracketBasis);
                            decimal transactionCumulativeRounded = decimal.Round(transactionCumulative, query.CalculationPrecision, System.MidpointRounding.AwayFromZero);

                            if ((transactionBasis >= 0M && transactionCumulativeRounded <= retrospectiveThreshold)
                                || (transactionBasis < 0M && transactionCumulativeRounded < retrospectiveThreshold))
                                continue;

                            proRataBracketResult.FixedAmount += splitResultTransaction.FixedRebateAmount ?? 0M;
                            proRataBracketResult.PercentageAmount += splitResultTransaction.PercentageRebateAmount ?? 0M;
                            proRataBracketResult.TransactionAmount += splitResultTransaction.GetMeasure(query.ValueMeasure);
                            proRataBracketResult.TransactionQuantity += splitResultTransaction.GetMeasure(query.QuantityMeasure);
                            proRataBracketResult.TransactionDetails.Add(splitResultTransaction);
                        }

                        proRataPeriodCumulative += transaction.BracketBasis(query.BracketBasis);
                    }
                }

                // Add throws on a duplicate period key.
                results.Add(proRataPeriod, new CalculationPeriodResult
                {
                    BracketResults = new List<CalculationBracketResult> { proRataBracketResult },
                    FinalBracket = proRataCurrentPeriodBracket
                });

                // Clearing these limits the carry-in and top-up loop to the first period.
                cumulativeTotal = 0M;
                prevPeriod = null;
            }

            return results;
        }

        /// <summary>
        /// Annualises a value by dividing it by the fraction of the year its whole months, counted
        /// inclusively, make up. Each month adds its seasonal calendar percentage divided by 100,
        /// or one twelfth without a calendar.
        /// </summary>
        private static decimal AdjustForProRata(decimal actualsValue, System.DateTime actualsStart, System.DateTime actualsEnd, CalendarData seasonalCalendar)
        {
            decimal apportionValue = 0M;

            for (int monthIndex = (actualsStart.Year * 12) + actualsStart.Month;
                        monthIndex <= (actualsEnd.Year * 12) + actualsEnd.Month;
                        monthIndex++)
            {
                // December gives a multiple of 12; for 2023, 24288 leaves remainder 0, corrected
                // to 12.
                int monthOfYear = monthIndex % 12;

                if (monthOfYear == 0)
                    monthOfYear = 12;

                apportionValue += seasonalCalendar != null ? seasonalCalendar.GetValueForMonth(monthOfYear) / 100 : 0.0833333333333333333333333333M;
            }

            // A zero fraction, from an end month before the start month or zero calendar values,
            // returns zero instead of dividing by zero.
            if (apportionValue == 0M)
                return 0M;

            // Three months at 10 percent each give 0.3, so 600 becomes 2000.
            return actualsValue / apportionValue;
        }
    }
}
