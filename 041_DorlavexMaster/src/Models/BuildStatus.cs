namespace Dorlavex.Master.Models
{
    /// <summary>
    /// Results and states a database build can report.
    /// </summary>
    public enum BuildStatus
    {
        Success,
        Failure,
        Cancelled,
        SyncPending,
        AlreadyBuilding,
        Verified,
        Suspended,

        /// <summary>The build finished and its log holds warnings.</summary>
        SuccessWithWarnings,

        Warning = SuccessWithWarnings
    }
}
