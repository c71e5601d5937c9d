/*
 * Nine designer build states covering start, extraction, ingestion, outcome, cancellation and
 * lookup failure.
 */
namespace Dorlavex.EventHandlers.DatabaseBuildStarted
{
    public enum DesignerBuildStatus
    {
        STARTING,
        EXTRACTING,
        INGESTING,
        SUCCEEDED,
        FAILED,
        UNSUPPORTED_DESIGN,
        CANCELLING,
        CANCELLED,
        NOT_FOUND
    }
}
