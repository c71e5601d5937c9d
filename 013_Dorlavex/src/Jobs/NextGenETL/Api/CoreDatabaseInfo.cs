/*
 * Immutable record grouping a database size, several counts and a build time.
 */
namespace Dorlavex.Jobs.NextGenETL.Api;

public record CoreDatabaseInfo(
	long DatabaseSize,
	int TransactionCount,
	int StreamCount,
	int DimensionCount,
	int BuildTime
);
