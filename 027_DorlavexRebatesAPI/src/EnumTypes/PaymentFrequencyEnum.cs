/*
 * Converts a rule's payment frequency between the domain RebatePaymentFrequencyType and the enum
 * clients see, which the PaymentFrequency graph type exposes.
 */
using Dorlavex.Rebates.Domain.Entities;

namespace Dorlavex.Rebates.API.EnumTypes
{
    /// <summary>
    /// A rule's payment frequency as clients see it.
    /// </summary>
    public enum PaymentFrequencyEnum
    {
        Monthly,
        Quarterly,
        HalfYearly,
        Yearly
    }

    public static class PaymentFrequencyEnumExtensions
    {
        /// <summary>
        /// A rule saved without a payment frequency is paid yearly.
        /// </summary>
        public static PaymentFrequencyEnum FromEntityEnum(this RebatePaymentFrequencyType? value) =>
            value switch
            {
                RebatePaymentFrequencyType.Monthly => PaymentFrequencyEnum.Monthly,
                RebatePaymentFrequencyType.Quarterly => PaymentFrequencyEnum.Quarterly,
                RebatePaymentFrequencyType.HalfYearly => PaymentFrequencyEnum.HalfYearly,
                _ => PaymentFrequencyEnum.Yearly
            };

        /// <summary>
        /// Null stays null here, while FromEntityEnum turns null into Yearly. A stored null
        /// therefore reads out as Yearly, and it is saved back as the domain Yearly only if the
        /// client sends Yearly.
        /// </summary>
        public static RebatePaymentFrequencyType? ToEntityEnum(this PaymentFrequencyEnum? value) =>
            value switch
            {
                PaymentFrequencyEnum.Monthly => RebatePaymentFrequencyType.Monthly,
                PaymentFrequencyEnum.Quarterly => RebatePaymentFrequencyType.Quarterly,
                PaymentFrequencyEnum.HalfYearly => RebatePaymentFrequencyType.HalfYearly,
                PaymentFrequencyEnum.Yearly => RebatePaymentFrequencyType.Yearly,
                _ => null
            };
    }
}
