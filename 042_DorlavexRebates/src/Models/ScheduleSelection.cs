namespace Dorlavex.Rebates.Models
{
    /// <summary>
    /// Values of RBTSchedule.Selection: which rebates of the project a schedule calculates.
    /// </summary>
    public enum ScheduleSelection
    {
        ActiveValidNonParent = 0
    }
}
