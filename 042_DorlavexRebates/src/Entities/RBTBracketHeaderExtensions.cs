/*
 * Finds the calculated bracket that holds a cumulative amount for a bracket header. It builds a
 * query from the header's bracket rows, its calculation type and the previous-period basis total.
 * It passes that query to GetCalculationBracketsQueryHandler and keeps the first resulting bracket
 * whose range contains the amount.
 */
using System.Linq;
using Dorlavex.Rebates.Handlers;
using Dorlavex.Rebates.Models;

namespace Dorlavex.Rebates.Entities
{
    public static class RBTBracketHeaderExtensions
    {
        public static CalculationBracket GetBracketCoveringCumulativeAmount(this RBTBracketHeader bracketHeader, decimal? growthPreviousPeriodBracketBasisTotal, decimal cumulativeAmount)
        {
            // FirstOrDefault gives the default when no bracket covers the amount. If ranges
            // overlap, the order the handler returns them in decides which bracket wins.
            return new GetCalculationBracketsQueryHandler()
                .Handle(new GetCalculationBracketsQuery
                {
                    Brackets = bracketHeader.RBTBracketDetails,
                    CalculationType = (BracketCalculationType)bracketHeader.CalculationTypeID,
                    GrowthPreviousPeriodBracketBasisTotal = growthPreviousPeriodBracketBasisTotal,
                })
                .FirstOrDefault(b => IsAmountBetweenBracketFromAndBracketTo(b.From, b.To, cumulativeAmount));
        }

        /// <summary>
        /// Ranges are half-open: From is inclusive, To is exclusive, and a null bound is open. With
        /// From 100 and To 200, the amount 100 matches and 200 does not, so adjacent brackets meet
        /// without overlapping.
        /// </summary>
        private static bool IsAmountBetweenBracketFromAndBracketTo(decimal? bracketFrom, decimal? bracketTo, decimal cumulativeAmount)
        {
            return IsBracketFromLessThanOrEqualToAmount(bracketFrom, cumulativeAmount) && IsBracketToMoreThanAmount(bracketTo, cumulativeAmount);
        }

        private static bool IsBracketFromLessThanOrEqualToAmount(decimal? bracketFrom, decimal cumulativeAmount)
        {
            return !bracketFrom.HasValue || (bracketFrom <= cumulativeAmount);
        }

        private static bool IsBracketToMoreThanAmount(decimal? bracketTo, decimal cumulativeAmount)
        {
            return !bracketTo.HasValue || (bracketTo > cumulativeAmount);
        }
    }
}
