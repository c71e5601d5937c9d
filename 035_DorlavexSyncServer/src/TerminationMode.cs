namespace Dorlavex.Sync.Server;

/// <summary>
/// How far a sync end or sync fail command goes. The session log is always closed; the item's or source's own
/// status is set only when no more processing for it is in flight (see TerminationCommandFactory).
/// </summary>
public enum TerminationMode
{
    /// <summary>
    /// Closes the session log only; the status is left to the processing still in flight.
    /// </summary>
    SessionOnly,

    /// <summary>
    /// Closes the session log and sets the status.
    /// </summary>
    SessionAndStatus,

    /// <summary>
    /// The item handlers' name for SessionAndStatus.
    /// </summary>
    TerminateAllSyncingSession = SessionAndStatus,

    /// <summary>
    /// The source handlers' name for SessionAndStatus.
    /// </summary>
    RetainPendingTasks = SessionAndStatus
}
