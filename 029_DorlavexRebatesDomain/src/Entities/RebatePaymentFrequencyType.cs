namespace Dorlavex.Rebates.Domain.Entities
{
    /// <summary>
    /// How often a rule's rebate is paid; stored as a byte in RBTMasterHeader.PaymentFrequency.
    /// </summary>
    public enum RebatePaymentFrequencyType
    {
        Monthly = 1,
        Quarterly = 2,
        HalfYearly = 3,
        Yearly = 4
    }
}
