/*
 * Picks the connection string for read queries. When both a query-user name and password are set,
 * it rewrites the read-write string with those credentials, tests it, and returns the rewritten
 * string only if the test passes. Missing credentials fall back to the read-write string with a
 * logged warning, and a failed test falls back with a logged exception.
 */
using System.Data.SqlClient;
using Dorlavex.Master.Contexts.Logging.Unified;
using Shared.CQS;
using Shared.Sql.Connection;

namespace Dorlavex.Master.Contexts.Query
{
	internal class SQLConnectionStringForQueriesProvider : IQueryHandler<SQLConnectionStringForQueriesProviderQuery, string>
	{
		public SQLConnectionStringForQueriesProvider(IUnifiedLogger logger, IQueryHandler<ConnectionStringTesterQuery, ConnectionStringTester.Result> connectionTester)
		{
			Logger = logger;
			ConnectionTester = connectionTester;
		}

		private IUnifiedLogger Logger { get; }
		private IQueryHandler<ConnectionStringTesterQuery, ConnectionStringTester.Result> ConnectionTester { get; }

		public string Handle(SQLConnectionStringForQueriesProviderQuery query)
		{
			if (string.IsNullOrWhiteSpace(query.QuerySQLUserUsername) ||
				string.IsNullOrWhiteSpace(query.QuerySQLUserPassword))
			{
				Logger.LogWarning(
					"No query SQL user configured, falling back to application SQL user.");
				return query.ReadWriteSQLConnectionString;
			}

			// Server, database and other options come from the read-write string; only the
			// credentials are replaced. Integrated security is switched off so the supplied user
			// and password are used.
			var queryUserConnectionStringBuilder = new SqlConnectionStringBuilder(query.ReadWriteSQLConnectionString)
			{
				UserID = query.QuerySQLUserUsername,
				Password = query.QuerySQLUserPassword,
				IntegratedSecurity = false
			};

			var queryUserConnectionString = queryUserConnectionStringBuilder.ToString();

			if (IsQueryUserConnectionPossible(queryUserConnectionString))
			{
				return queryUserConnectionString;
			}

			return query.ReadWriteSQLConnectionString;
		}

		private bool IsQueryUserConnectionPossible(string connectionString)
		{
			var connectionTestResult = ConnectionTester.Handle(new ConnectionStringTesterQuery { ConnectionString = connectionString });

			if (!connectionTestResult.Passed)
			{
				Logger.LogException(
					"Unable to use configured query SQL user, falling back to application SQL user.",
					connectionTestResult.Error);
			}

			return connectionTestResult.Passed;
		}
	}
}
