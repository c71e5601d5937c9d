namespace Dorlavex.Rebates.Domain.Entities
{
    /// <summary>
    /// The previous period a growth rule compares against. The values are the
    /// RBTBracketHeader.CalculationTypeID stored for a growth rule with that basis.
    /// </summary>
    public enum PreviousPeriodType
    {
        Custom = 1,
        ValidationDate = 2,
        TransactionStartEnd = 3
    }
}
