/*
 * Extraction parameters holding only a SQL host; ExtractionType always reports DESIGNER_BUILD.
 */
namespace Dorlavex.Jobs.NextGenETL.Api;

public record ExtractionDesignerBuild(string SqlDatabaseHost) : IExtractionParameters
{
	public ExtractionType ExtractionType => ExtractionType.DESIGNER_BUILD;
}
