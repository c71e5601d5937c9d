/*
 * Runs group synchronisation over every profit and loss, balance sheet and cash flow statement of
 * one database. The statements come from the statements service. Each statement gets its own
 * SynchroniseGroupsForStatement, with an entity fetcher chosen by statement type. All the fetchers
 * share the same connection, and the statements are processed one after another.
 */
using System.Linq;
using Dorlavex.Database.Metadata;
using Dorlavex.FS.Handlers.GetStatementsByDatabaseID;
using Dorlavex.FS.StatementStructure.DimensionEntities;
using Shared.CQS;
using Shared.Sql.Connection;

namespace Dorlavex.FS.StatementStructure
{
	public class SynchroniseGroupsForEachStatement : ICommandHandler<SynchroniseGroupsForEachStatementCommand>
	{
		public SynchroniseGroupsForEachStatement(IWrappedDBConnection wrappedSqlConnection, IStatementsService statementsService)
		{
			WrappedSqlConnection = wrappedSqlConnection;
			StatementsService = statementsService;
		}

		public IWrappedDBConnection WrappedSqlConnection { get; }

		private IStatementsService StatementsService { get; }

		public void Handle(SynchroniseGroupsForEachStatementCommand command)
		{
			var statements = StatementsService.GetStatementsByDatabaseID.Handle(
				new GetStatementsByDatabaseIDQuery
				{
					DatabaseID = command.DatabaseID
				});

			// Statement types here are spaced names such as Balance Sheet, unlike the stream types
			// matched in Queries.DimensionEntities; statements of any other type are skipped.
			foreach (var statement in statements.Where(s => s.Type == "Profit and Loss" || s.Type == "Balance Sheet" || s.Type == "Cash Flow"))
			{
				new SynchroniseGroupsForStatement(StatementsService, GetEntityFetcher(statement)).Handle(
					new SynchroniseGroupsForStatement.SynchroniseGroupsForStatementCommand
					{
						Statement = statement,
						DatabaseMetadata = command.DatabaseMetadata,
						DatabaseID = command.DatabaseID,
					});
			}
		}

		/// <summary>
		/// Maps a statement type to the fetcher whose stream filter fits it; the filter in Handle
		/// lets only the three listed types arrive, and any other type throws
		/// NotSupportedException.
		/// </summary>
		private IEntityFetcher GetEntityFetcher(Models.Statement statement)
		{
			switch(statement.Type)
			{
				case "Profit and Loss":
					return new FetchDistinctProfitAndLossEntitiesForDimension(WrappedSqlConnection);

				case "Balance Sheet":
					return new FetchDistinctBalanceSheetEntitiesForDimension(WrappedSqlConnection);

				case "Cash Flow":
					return new FetchDistinctCashFlowEntitiesForDimension(WrappedSqlConnection);

				default:
					throw new System.NotSupportedException("Unsupported Statement Type");
			}
		}
	}
}
