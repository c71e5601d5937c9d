/*
 * Resolves database placeholders in an input string by wrapping it in a new PlaceholderReplacedSQL
 * on every call, so no result is reused across calls.
 */
namespace Dorlavex.Master.ETL.Interfacing.SqlEnrichment
{
	using Dorlavex.Master.Abstractions;

	internal class CoreDatabasePlaceholderResolver : ICoreDatabasePlaceholderResolver
	{
		public CoreDatabasePlaceholderResolver(ICoreDatabaseNames coreDatabaseNames) => CoreDatabaseNames = coreDatabaseNames;

		private ICoreDatabaseNames CoreDatabaseNames { get; }

		public string GetPlaceholderResolvedString(string input) => new PlaceholderReplacedSQL(input, this.CoreDatabaseNames).Value();
	}
}
