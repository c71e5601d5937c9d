namespace Dorlavex.Rebates
{
    /// <summary>
    /// Values of RBTBracketHeader.CalculationTypeID. 0 is an absolute (standard) rule; a growth rule
    /// stores its previous-period basis: 1 custom reference months (fixed), 2 the year before the
    /// bracket period start (offset), 3 the calculation span one year back.
    /// </summary>
    public enum BracketCalculationType : byte
    {
        Standard = 0,
        AbsoluteValue = Standard,
        RelativeFixed = 1,
        RelativeOffset = 2,
        RelativeCalculation = 3,
        GrowthOnSales = 4,
        GrowthOnPurchases = 5,
        ValueBasesAmount = RelativeFixed,
        BasedVolumePercentage = RelativeOffset,
        ValuePeriodOverPeriod = RelativeCalculation
    }
}
