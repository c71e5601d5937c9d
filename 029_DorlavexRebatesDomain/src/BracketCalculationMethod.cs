namespace Dorlavex.Rebates
{
    /// <summary>
    /// How a bracket's rebate is worked out; stored as a byte in RBTBracketHeader.CalculationMethodID.
    /// Percentage reads the bracket's Percentage, FixedAmountPlusPercentage both fields, and the
    /// fixed-amount methods (FixedAmount, FixedValue, Tiered, AsProgressive) its FixedAmount.
    /// </summary>
    public enum BracketCalculationMethod
    {
        Percentage = 1,
        FixedAmount = 2,
        FixedAmountPlusPercentage = 3,
        FixedValue = 4,
        Tiered = 5,
        AsProgressive = 6
    }
}
