/*
 * Decides, from a task message and an attempt number, whether processing may go ahead.
 */
using Dorlavex.Sync.Processing.Contracts;

namespace Dorlavex.Sync.Processing.PreProcess
{
    public interface IPreProcessingCheck
    {
        PreProcessingCheckResult GetResult(IProcessingTask message, int processingAttempt);
    }
}
