/*
 * Computes how close a rebate total is to its next bracket. It reports progress through the final
 * bracket reached, the distance to that bracket's upper limit, the rebate earned so far, the most
 * the current bracket can pay and the least the next bracket would pay. Handle computes each
 * figure independently from the query. Nullable arithmetic means a missing total or limit usually
 * yields null, while an absent bracket yields zero or null depending on the figure.
 */
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Rebates.Models;
using Shared.CQS;

namespace Dorlavex.Rebates.Handlers.NearMissResultsQueryHandler
{
    public class NearMissResultsQueryHandler : IQueryHandler<NearMissResultsQuery, NearMissResults>
    {
        public NearMissResults Handle(NearMissResultsQuery query)
        {
            var percentageOfBracket = GetPercentageOfBracket(query);
            var minRebateOnNextBracket = GetMinRebateOnNextBracket(query);
            var distanceToNextBracket = GetDistanceToNextBracket(query);
            var currentRebateAmount = GetCurrentRebateAmount(query);
            var maxRebateOnCurrentBracket = GetMaxRebateOnCurrentBracket(query.IsRetrospective, query.FinalBracket);

            return new NearMissResults
            {
                PercentageOfBracket = percentageOfBracket,
                MinRebateOnNextBracket = minRebateOnNextBracket,
                DistanceToNextBracket = distanceToNextBracket,
                CurrentRebateAmount = currentRebateAmount,
                MaxRebateOnCurrentBracket = maxRebateOnCurrentBracket
            };
        }

        /// <summary>
        /// The null-conditional makes this false, not an exception, when the bracket is null.
        /// </summary>
        static bool DoesFinalBracketExistAndHaveUpperLimit(CalculationBracket finalBracket) => finalBracket?.To.HasValue == true;

        static bool DoesFinalBracketExistAndHaveLimits(CalculationBracket finalBracket) => finalBracket?.To.HasValue == true && finalBracket.From.HasValue;

        /// <summary>
        /// Callers must ensure FinalBracket is not null; a missing From counts as 0, and a null
        /// CalculatedTotal yields null.
        /// </summary>
        static decimal? GetCalculatedTotalWithinFinalBracket(NearMissResultsQuery query)
        {
            var calculatedTotalWithBracket = query.CalculatedTotal;
            var finalBracketFrom = query.FinalBracket.From.GetValueOrDefault();
            return calculatedTotalWithBracket - finalBracketFrom;
        }

        /// <summary>
        /// The period-to-date amount wins. Otherwise the fixed and percentage amounts of the
        /// unposted results are summed, and a null sequence falls through to zero.
        /// </summary>
        static decimal? GetCurrentRebateAmount(NearMissResultsQuery query)
        {

            return query.CumulativePeriodToDateAmount
                ?? query.UnpostedTransactions?.Sum(unpostedTransaction => unpostedTransaction.FixedAmount + unpostedTransaction.PercentageAmount)
                ?? decimal.Zero;
        }

        static decimal? GetDistanceToNextBracket(NearMissResultsQuery query)
        {
            if (!DoesFinalBracketExistAndHaveUpperLimit(query.FinalBracket)) return null;
            // With To 10000 and a total of 8500 this gives 1500; it turns negative once the total
            // passes To.
            return query.FinalBracket.To - query.CalculatedTotal;
        }

        static decimal? GetFinalBracketSpan(CalculationBracket finalBracket)
        {
            // A missing From or To counts as 0, so a bracket without From spans 0 to To.
            return finalBracket.To.GetValueOrDefault() - finalBracket.From.GetValueOrDefault();
        }
        

        static decimal? GetMaxRebateOnCurrentBracket(bool isRetrospective, CalculationBracket finalBracket)
        {
            // A null bracket yields zero; a null To yields null through the nullable sums below.
            if (finalBracket == null) return decimal.Zero;

            return GetMaxRebateOnCurrentBracketPercentage(isRetrospective, finalBracket) + GetMaxRebateOnCurrentBracketFixedAmount(isRetrospective, finalBracket);
        }

        static decimal? GetMaxRebateOnCurrentBracketFixedAmount(bool isRetrospective, CalculationBracket finalBracket)
        {
            // Retrospective rebates pay on the whole amount up to To; otherwise only the part
            // above From is paid. FixedAmount is applied per unit of that amount.
            var amountBeyondLowerLimit = isRetrospective ? finalBracket.To : finalBracket.To - finalBracket.From.GetValueOrDefault();

            if (finalBracket.FixedAmount == null) return decimal.Zero;

            return amountBeyondLowerLimit * finalBracket.FixedAmount;
        }

        static decimal? GetMaxRebateOnCurrentBracketPercentage(bool isRetrospective, CalculationBracket finalBracket)
        {
            var amountBeyondLowerLimit = isRetrospective ? finalBracket.To : finalBracket.To - finalBracket.From.GetValueOrDefault();
            // Percentage is held as a whole number: with To 10000 and Percentage 2, retrospective
            // gives 200, while a From of 5000 non-retrospective gives 100.
            var bracketPercentage = finalBracket.Percentage == null ? decimal.Zero : finalBracket.Percentage / 100;

            return amountBeyondLowerLimit * bracketPercentage;
        }

        private static decimal GetMinFixedAmountOnNextRebate(CalculationBracket nextBracket)
        {
            // A null From or FixedAmount makes the product null, which falls back to zero.
            decimal? minFixedAmountOnNextRebate = nextBracket.From * nextBracket.FixedAmount;

            return minFixedAmountOnNextRebate ?? decimal.Zero;
        }

        private static decimal? GetMinPercentageOnNextRebate(CalculationBracket nextBracket)
        {
            // Unlike the fixed part, a null From still yields null here.
            decimal? minPercentageOnNextRebate = nextBracket.Percentage == null ? decimal.Zero : nextBracket.Percentage / 100;

            return nextBracket.From * minPercentageOnNextRebate;
        }

        static decimal? GetMinRebateOnNextBracket(NearMissResultsQuery query)
        {
            // Only retrospective rules with a next bracket get a minimum; with From 10000,
            // Percentage 3 and no FixedAmount it is 300.
            if (!query.IsRetrospective || query.NextBracket == null) return decimal.Zero;

            var minPercentageOnNextRebate = GetMinPercentageOnNextRebate(query.NextBracket);
            var minFixedAmountOnNextRebate = GetMinFixedAmountOnNextRebate(query.NextBracket);

            return minPercentageOnNextRebate + minFixedAmountOnNextRebate;
        }


        static decimal? GetPercentageOfBracket(NearMissResultsQuery query)
        {
            // The capped formula is used directly only for a bracket with both limits that is not
            // generated; every other case goes through the uncapped path.
            return !DoesFinalBracketExistAndHaveLimits(query.FinalBracket) || query.FinalBracket.IsGenerated
                            ? GetPercentageOfBracketForUncappedBracket(query)
                            : GetPercentageOfBracketForCappedBracket(query);
        }

        static decimal? GetPercentageOfBracketForCappedBracket(NearMissResultsQuery query)
        {
            var calculatedTotalWithinBracket = GetCalculatedTotalWithinFinalBracket(query);

            var finalBracketSpan = GetFinalBracketSpan(query.FinalBracket);

            // With From 5000, To 10000 and a total of 8500: 3500 / 5000 * 100 = 70.
            return calculatedTotalWithinBracket / finalBracketSpan * 100;
        }

        static decimal? GetPercentageOfBracketForUncappedBracket(NearMissResultsQuery query)
        {
            // A positive To still uses the capped formula with a missing From as 0, so To 10000
            // and a total of 8500 give 85; with no bracket or no positive To the result is null.
            return query.FinalBracket?.To != null && query.FinalBracket?.To > decimal.Zero
                            ? GetPercentageOfBracketForCappedBracket(query)
                            : null;
        }


    }
}
