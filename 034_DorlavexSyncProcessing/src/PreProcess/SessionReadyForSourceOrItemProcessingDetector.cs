/*
 * Two adapters let the generic pre-processing check reach the upload session behind a task. Item
 * tasks go through their item upload session, source tasks hold the session directly, and both
 * delegate to the session's termination and readiness methods.
 */
using Dorlavex.Sync.Entities;

namespace Dorlavex.Sync.Processing.PreProcess
{
    internal class SessionReadyForItemProcessingDetector : ISessionReadyForProcessingDetector<EFItemProcessingTask>
    {
        public bool HasProcessingBeenTerminatedForSession(EFItemProcessingTask processingTask)
        {
            // Two navigations: from the task to its item upload session, then to that session's
            // upload session.
            return processingTask.ItemUploadSession.UploadSession.HasProcessingTerminated();
        }

        public bool IsSessionReadyForProcessing(EFItemProcessingTask processingTask)
        {
            return processingTask.ItemUploadSession.UploadSession.IsReadyForProcessing();
        }
    }

    internal class SessionReadyForSourceProcessingDetector : ISessionReadyForProcessingDetector<EFSourceProcessingTask>
    {
        public bool HasProcessingBeenTerminatedForSession(EFSourceProcessingTask processingTask)
        {
            return processingTask.UploadSession.HasProcessingTerminated();
        }

        public bool IsSessionReadyForProcessing(EFSourceProcessingTask processingTask)
        {
            return processingTask.UploadSession.IsReadyForProcessing();
        }
    }
}
