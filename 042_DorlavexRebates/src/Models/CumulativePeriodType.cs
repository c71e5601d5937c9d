namespace Dorlavex.Rebates.Models
{
    /// <summary>
    /// Values of RBTBracketHeader.BracketPeriodID: the span over which bracket amounts accumulate.
    /// </summary>
    public enum CumulativePeriodType
    {
        CalculationPeriod = 1,
        Year = 2,
        Quarter = 3,
        ActualYear = 4
    }
}
