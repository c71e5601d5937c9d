/*
 * Converts a growth rule's previous period between the domain PreviousPeriodType and the enum
 * clients see, in both directions, with null and unmatched values giving null.
 */
namespace Dorlavex.Rebates.API.EnumTypes
{
    /// <summary>
    /// The previous period of a growth rule as clients see it.
    /// </summary>
    public enum PreviousPeriodTypeEnum
    {
        Custom,
        ValidationDate,
        TransactionStartEnd
    }

    public static class PreviousPeriodTypeEnumExtensions
    {
        /// <summary>
        /// The domain type is written out in full because this namespace has its own
        /// PreviousPeriodType graph type, which the short name would resolve to.
        /// </summary>
        public static PreviousPeriodTypeEnum? FromEntityEnum(this Domain.Entities.PreviousPeriodType? value) =>
            value switch
            {
                Domain.Entities.PreviousPeriodType.Custom => PreviousPeriodTypeEnum.Custom,
                Domain.Entities.PreviousPeriodType.ValidationDate => PreviousPeriodTypeEnum.ValidationDate,
                Domain.Entities.PreviousPeriodType.TransactionStartEnd => PreviousPeriodTypeEnum.TransactionStartEnd,
                _ => null
            };

        /// <summary>
        /// Custom, ValidationDate and TransactionStartEnd map one to one, so each value round-trips
        /// unchanged.
        /// </summary>
        public static Domain.Entities.PreviousPeriodType? ToEntityEnum(this PreviousPeriodTypeEnum? value) =>
            value switch
            {
                PreviousPeriodTypeEnum.Custom => Domain.Entities.PreviousPeriodType.Custom,
                PreviousPeriodTypeEnum.ValidationDate => Domain.Entities.PreviousPeriodType.ValidationDate,
                PreviousPeriodTypeEnum.TransactionStartEnd => Domain.Entities.PreviousPeriodType.TransactionStartEnd,
                _ => null
            };
    }
}
