/*
 * Reports whether any upload session with ProcessFlag Ready for the given sources has a source
 * task or an item task that has left the Queued status. Source tasks are checked first, and item
 * tasks only if no source task qualifies.
 */
using Dorlavex.Sync.Entities;
using Shared.Extensions;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

namespace Dorlavex.Sync.Processing.PreProcess
{
    public class ProcessingTaskInProgressDetector : IProcessingTaskInProgressDetector
    {
        public ProcessingTaskInProgressDetector(System.Data.Entity.IDbSet<EFUploadSession> uploadSessions)
        {
            UploadSessions = uploadSessions;
        }

        private System.Data.Entity.IDbSet<EFUploadSession> UploadSessions { get; }

        /// <inheritdoc cref="IProcessingTaskInProgressDetector.IsAnyProcessingTaskInProgress"/>
        public bool IsAnyProcessingTaskInProgress(IEnumerable<int> sourceIDs)
        {
            // An empty ID list returns false without querying.
            if (!sourceIDs.Any())
                return false;

            // The query is built once and reused by both checks below; Include eager-loads each
            // session's source task.
            var uploadSessionsWithReadyStatusForSourceIDs = UploadSessions
                .Where(uploadSession => sourceIDs.Contains(uploadSession.SourceID) && uploadSession.ProcessFlag == "Ready")
                .Include(nameof(EFUploadSession.SourceProcessingTask));

            // Any status other than Queued counts as in progress, and sessions with no task are
            // dropped by WhereNotNull.
            if (uploadSessionsWithReadyStatusForSourceIDs
                .Select(session => session.SourceProcessingTask)
                .WhereNotNull()
                .Any(task => task.Status != "Queued"))
            {
                return true;
            }

            // Item tasks are reached through every item upload session of the same Ready sessions.
            if (uploadSessionsWithReadyStatusForSourceIDs
                .SelectMany(uploadSession => uploadSession.ItemUploadSessions)
                .Select(itemUploadSession => itemUploadSession.ItemProcessingTask)
                .WhereNotNull()
                .Any(task => task.Status != "Queued"))
            {
                return true;
            }

            return false;
        }
    }
}
