using System.Collections.Generic;

namespace Dorlavex.Sync.Processing.PreProcess
{
    /// <summary>
    /// Implementation of this interface detects any in-progress entity tasks (currently only source tasks are considered, ignoring items).
    /// </summary>
    public interface IProcessingTaskInProgressDetector
    {
        /// <summary>
        /// Takes source IDs; item tasks are not considered.
        /// </summary>
        bool IsAnyProcessingTaskInProgress(IEnumerable<int> sourceIDs);
    }
}
