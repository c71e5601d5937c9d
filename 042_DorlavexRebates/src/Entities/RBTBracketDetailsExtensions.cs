/*
 * Builds a display label for a bracket row from its lower and upper bounds, taking the
 * percentage-growth bound over the amount bound whenever the growth bound has a value.
 */
using Dorlavex.Rebates.Models;

namespace Dorlavex.Rebates.Entities
{
    public static class RBTBracketDetailsExtensions
    {
        /// <summary>
        /// Returns the formatted name of the Bracket, a string like "0.00 - 100.00" or "MIN - MAX"
        /// </summary>
        public static string GetFormattedBracketName(this RBTBracketDetail bracket)
        {
            // A null bracket gives a null label.
            string brName = null;
            if (bracket != null)
            {
                // With neither a lower amount nor a lower growth bound, the label reads "Baseline"
                // for the RelativeFixed and RelativeOffset types and "MIN" otherwise. A growth of
                // 5 shows as "5%" and 12.5 as "12.5%". Amounts use the decimal's plain ToString,
                // without the 0.## format.
                var from = !bracket.BracketFromAmount.HasValue && !bracket.PercentageGrowthFrom.HasValue
                    ? ((BracketCalculationType)bracket.RBTBracketHeader.CalculationTypeID == BracketCalculationType.RelativeFixed || (BracketCalculationType)bracket.RBTBracketHeader.CalculationTypeID == BracketCalculationType.RelativeOffset ? "Baseline" : "MIN")
                    : bracket.PercentageGrowthFrom.HasValue
                        ? $"{bracket.PercentageGrowthFrom:0.##}%"
                        : bracket.BracketFromAmount.ToString();
                // An upper bound of 100 with no lower bound, under a non-relative type, gives "MIN
                // - 100".
                var to = !bracket.BracketToAmount.HasValue && !bracket.PercentageGrowthTo.HasValue
                    ? "MAX"
                    : bracket.PercentageGrowthTo.HasValue
                        ? $"{bracket.PercentageGrowthTo:0.##}%"
                        : bracket.BracketToAmount.ToString();
                brName = $"{from} - {to}";
            }

            return brName;
        }
    }
}
