/*
 * Chooses between the two ingestion modes, UPDATE and FULL.
 */
namespace Dorlavex.Jobs.NextGenETL.Models
{
    public enum IngestionType
    {
        UPDATE,
        FULL
    }
}
