namespace Dorlavex.Rebates.Models
{
    /// <summary>
    /// Values of RBTSchedule.CalculationDate: the date a scheduled calculation posts under.
    /// </summary>
    public enum CalculationDate
    {
        Yesterday = 0,
        Fixed = 1
    }
}
