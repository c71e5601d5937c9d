/*
 * Carries the read-write connection string and optional query-user credentials into
 * SQLConnectionStringForQueriesProvider.
 */
using Shared.CQS;

namespace Dorlavex.Master.Contexts.Query
{
	internal class SQLConnectionStringForQueriesProviderQuery : IQuery<string>
	{
		internal string ReadWriteSQLConnectionString { get; set; }
		internal string QuerySQLUserUsername { get; set; }
		internal string QuerySQLUserPassword { get; set; }
	}
}
