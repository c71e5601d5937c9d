/*
 * Extraction parameters naming a SQL host and database; ExtractionType always reports C2M.
 */
namespace Dorlavex.Jobs.NextGenETL.Api;

public record ExtractionC2M(string SqlDatabaseHost, string DatabaseName, CoreDatabaseInfo CoreDatabaseInfo, UpdateParameters UpdateParameters) : IExtractionParameters
{
	public ExtractionType ExtractionType => ExtractionType.C2M;
}
