/*
 * Six response states: started, not found, in progress, failed, canceled and completed.
 */
namespace Dorlavex.Jobs.NextGenETL.Api
{
    public enum ResponseStatus
    {
        STARTED,
        NOT_FOUND,
        IN_PROGRESS,
        FAILED,
        CANCELED,
        COMPLETED
    }
}
