/*
 * Read-only extraction settings: the SQL database host and the extraction type.
 */
namespace Dorlavex.Jobs.NextGenETL.Api
{
    public interface IExtractionParameters
    {
        string SqlDatabaseHost { get; }
        ExtractionType ExtractionType { get; }
    }
}
