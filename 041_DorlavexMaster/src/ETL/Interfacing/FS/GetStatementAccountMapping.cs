/*
 * Looks up the mapping value stored for one account code in a sync table whose name is built from
 * the query's database and statement IDs. A connection is created for each call and disposed when
 * the lookup finishes, and the account code travels as a SQL parameter.
 */
namespace Dorlavex.Master.ETL.Interfacing.FS
{
	using System.Data.SqlClient;
	using Dorlavex.FS.Handlers;
    using Dorlavex.Master.Abstractions.Connection;
    using Dorlavex.Master.Contexts.FinancialStatements;
	using Shared.Sql;

	public class GetStatementAccountMapping : IGetStatementAccountMappingHandler
	{
		private readonly IIsolatedReadCommittedSyncSqlConnectionFactory _syncSqlConnectionFactory;

		public GetStatementAccountMapping(IIsolatedReadCommittedSyncSqlConnectionFactory syncSqlConnectionFactory)
		{
			_syncSqlConnectionFactory = syncSqlConnectionFactory;
		}

		public string Handle(GetStatementAccountMappingQuery query)
		{
			using (var connection = _syncSqlConnectionFactory.CreateSqlConnection())
			{
				var sourceName = AccountMappingSyncDetails.GetAccountMappingSyncSourceName(query.DatabaseID);
				var itemName = AccountMappingSyncDetails.GetAccountMappingSyncSourceItemName(query.StatementID);

				// The table name is put together as [sync].[source_item], so source name "S" and
				// item name "T" give [sync].[S_T].
				var sql = $"SELECT Mapping FROM [sync].[{sourceName}_{itemName}] WHERE AccountId = @AccountCode";

				// A null AccountCode is sent as an empty string, so the parameter always carries a
				// value.
				return connection.StringOrDefault(sql, null, new SqlParameter("@AccountCode", query.AccountCode ?? string.Empty));
			}
		}
	}
}
