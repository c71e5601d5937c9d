namespace Dorlavex.Rebates.Models
{
    /// <summary>
    /// Values of RBTSchedule.TransactionRange: how a schedule sets its transaction start and end.
    /// </summary>
    public enum TransactionRange
    {
        Static = 0,
        Fixed = 1,
        Custom = 2,
        MonthOfCalculationDate = 3
    }
}
