/*
 * Splits a transaction into the fractions that fall below and above a retrospective threshold,
 * given the cumulative amount before it. The fractions sum to one.
 */
using System.Collections.Generic;

namespace Dorlavex.Rebates.Helpers
{
    public static class YieldSplitRatios
    {
        public static IEnumerable<decimal> CalculateYieldSplitRatios(decimal cumulativeAmount, decimal transactionAmount, decimal retrospectiveThreshold)
        {
            decimal remainingTransactionAmount = transactionAmount;

            do
            {
                decimal allocatableAmount = remainingTransactionAmount;

                // The transaction is split only when it crosses the threshold. With cumulative 80,
                // transaction 50 and threshold 100, the first fraction is 20/50 = 0.4. The
                // cumulative amount then equals the threshold, so the remaining 30 yields 0.6. A
                // zero transaction yields a single 1.
                if (transactionAmount < 0 && retrospectiveThreshold < cumulativeAmount && retrospectiveThreshold > cumulativeAmount + remainingTransactionAmount ||
                    transactionAmount >= 0 && retrospectiveThreshold > cumulativeAmount && retrospectiveThreshold < cumulativeAmount + remainingTransactionAmount
                    )
                {
                    allocatableAmount = retrospectiveThreshold - cumulativeAmount;
                }

                yield return transactionAmount != 0 ? allocatableAmount / transactionAmount : 1;

                remainingTransactionAmount -= allocatableAmount;
                cumulativeAmount += allocatableAmount;
            } while (remainingTransactionAmount != 0);
        }
    }
}
