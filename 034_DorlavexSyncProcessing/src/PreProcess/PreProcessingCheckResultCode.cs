/*
 * The outcome of a pre-processing check. The suffix after the underscore names the action: Abort,
 * AbortWithCancel, CannotProcessYet, ProcessAnyway or Process.
 */
namespace Dorlavex.Sync.Processing.PreProcess
{
    public enum PreProcessingCheckResultCode
    {
        TaskInNonProcessableStatus_Abort,
        UploadSessionProcessingTerminated_AbortWithCancel,
        RelatedDatabaseBuildInProgress_CannotProcessYet,
        UploadSessionNotReadyForProcessing_CannotProcessYet,
        TaskAlreadyProcessing_ProcessAnyway,
        TaskAlreadyProcessing_LikelyDuplicate,
        AllChecksPassed_Process,
    }
}
