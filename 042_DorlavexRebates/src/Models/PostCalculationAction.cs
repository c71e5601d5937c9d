namespace Dorlavex.Rebates.Models
{
    /// <summary>
    /// Values of RBTSchedule.PostCalculationAction: what follows a scheduled calculation.
    /// </summary>
    public enum PostCalculationAction
    {
        None = 0
    }
}
