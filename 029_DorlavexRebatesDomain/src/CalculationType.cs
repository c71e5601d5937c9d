namespace Dorlavex.Rebates
{
    /// <summary>
    /// Whether brackets are bounded by amounts (Absolute) or by percentage growth over a previous
    /// period (Growth). RBTBracketHeader.CalculationTypeID stores Absolute as 0 and a growth rule as
    /// the number of its previous-period basis (1, 2 or 3).
    /// </summary>
    public enum CalculationType
    {
        Absolute = 0,
        Growth = 1
    }
}
