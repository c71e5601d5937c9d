/*
 * Reports whether a source has any source or item processing task whose status is outside
 * ProcessingStatus.EndStates. Both checks run as queries over the injected sets and look at every
 * upload session of the source, not only the current one.
 */
using System.Data.Entity;
using System.Linq;
using Dorlavex.Constants.Sync;
using Dorlavex.Sync.Entities;

namespace Dorlavex.Sync.Processing.Coordination.Sources
{
    internal class InflightProcessingForSourceInspector : IInflightProcessingForSourceInspector
    {
        public InflightProcessingForSourceInspector(IDbSet<EFUploadSession> uploadSessions, IDbSet<EFSourceProcessingTask> sourceProcessingTasks)
        {
            UploadSessions = uploadSessions;
            SourceProcessingTasks = sourceProcessingTasks;
        }

        private IDbSet<EFUploadSession> UploadSessions { get; }
        private IDbSet<EFSourceProcessingTask> SourceProcessingTasks { get; }
        
        public bool HasMoreInFlightProcessing(int sourceID)
        {
            // The item query runs only when no source task is in flight.
            return HasMoreSourceProcessingInFlightForSameSource(sourceID) || HasMoreItemProcessingInFlightForSameSource(sourceID);
        }

        /// <summary>
        /// Null item tasks are skipped. A task counts as in flight when its status is not one of
        /// the end states.
        /// </summary>
        private bool HasMoreItemProcessingInFlightForSameSource(int sourceID) => 
            UploadSessions.Where(session => session.SourceID == sourceID)
                .SelectMany(session => session.ItemUploadSessions)
                .Select(itemSession => itemSession.ItemProcessingTask)
                .Any(itemTask => itemTask != null && !ProcessingStatus.EndStates.Contains(itemTask.Status));

        private bool HasMoreSourceProcessingInFlightForSameSource(int sourceID) => 
            SourceProcessingTasks.Any(sourceTask => sourceTask.SourceID == sourceID && !ProcessingStatus.EndStates.Contains(sourceTask.Status));
    }
}
