namespace Dorlavex.Rebates.Models
{
    /// <summary>
    /// Values of RBTSchedule.Frequency: when a scheduled calculation runs.
    /// </summary>
    public enum ScheduleFrequency
    {
        AfterDatabaseBuild = 0
    }
}
