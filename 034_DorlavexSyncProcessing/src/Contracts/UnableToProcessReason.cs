/*
 * Why a task can't be processed yet; requeue delays are chosen by this value.
 */
namespace Dorlavex.Sync.Processing.Contracts
{
    public enum UnableToProcessReason
    {
        RelatedDatabaseBuildInProgress,
        UploadSessionNotReadyForProcessing,
    }
}
