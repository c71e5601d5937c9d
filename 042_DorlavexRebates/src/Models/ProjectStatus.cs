namespace Dorlavex.Rebates.Models
{
    /// <summary>
    /// State of a project's latest calculation.
    /// </summary>
    public enum ProjectStatus
    {
        Queued = 0,
        Running = 1,
        Success = 2,
        Failed = 3,
        Canceled = 4
    }
}
