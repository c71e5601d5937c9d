using Dorlavex.Sync.Entities;
using System.Collections.Generic;

namespace Dorlavex.Sync.Processing.Coordination
{
    /// <summary>
    /// Provider for UploadSession that contains information about current Ordered Upload Session list and nextToProcess.
    /// </summary>
    public interface IOrderedSessionsProvider
    {
        /// <returns>
        /// An "Ordered Session List" contains orderedUnprocessedUploadSessions ordered by UploadSession.Date, but it may not include the Session set as order_processing_pointer.nextToProcess.
        /// And "sessionSetAsPointer" is the orderProcessingPointer.nextToProcess value (the matching Session,not part of list).
        /// </returns>
        (IList<EFUploadSession> OrderedUnprocessedUploadSessions, EFUploadSession SessionSetAsPointer) GetNextEligibleSessionToProcess(int sourceID);
    }
}
