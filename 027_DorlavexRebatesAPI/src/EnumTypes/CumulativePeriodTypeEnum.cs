/*
 * Converts a rule's bracket period between the domain BracketPeriodType and the enum clients see,
 * in both directions, for the CumulativePeriodType graph type.
 */
using Dorlavex.Rebates.Domain.Entities;

namespace Dorlavex.Rebates.API.EnumTypes
{
    /// <summary>
    /// A rule's bracket period under the names clients use: the calculation period is the monthly
    /// bracket period.
    /// </summary>
    public enum CumulativePeriodTypeEnum
    {
        CalculationPeriod,
        Quarter,
        Year
    }

    public static class CumulativePeriodTypeEnumExtensions
    {
        /// <summary>
        /// Null, or any domain value besides Month, Quarter and Year, gives null, so the period
        /// reads as unset rather than as a default.
        /// </summary>
        public static CumulativePeriodTypeEnum? FromEntityEnum(this BracketPeriodType? value) =>
            value switch
            {
                BracketPeriodType.Month => CumulativePeriodTypeEnum.CalculationPeriod,
                BracketPeriodType.Quarter => CumulativePeriodTypeEnum.Quarter,
                BracketPeriodType.Year => CumulativePeriodTypeEnum.Year,
                _ => null
            };

        /// <summary>
        /// This is the inverse of FromEntityEnum: CalculationPeriod goes back to Month, so each
        /// value round-trips unchanged.
        /// </summary>
        public static BracketPeriodType? ToEntityEnum(this CumulativePeriodTypeEnum? value) =>
            value switch
            {
                CumulativePeriodTypeEnum.CalculationPeriod => BracketPeriodType.Month,
                CumulativePeriodTypeEnum.Quarter => BracketPeriodType.Quarter,
                CumulativePeriodTypeEnum.Year => BracketPeriodType.Year,
                _ => null
            };
    }
}
