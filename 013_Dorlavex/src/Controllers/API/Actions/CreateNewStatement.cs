/*
 * Creates a financial statement for a database, choosing between a detailed creation seeded with
 * accounts read live from that database and a default creation. Handle loads the database, its
 * dimension names and the child dimension names of "Account" from cached metadata. It then passes
 * these with the statement to one of two handlers on the statements service.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using Dorlavex.FS;
using Dorlavex.FS.Handlers;
using Dorlavex.FS.Handlers.CreateStatementWithDetails;
using Dorlavex.FS.Models;
using Dorlavex.FS.Queries;
using Dorlavex.MultiLingual.LanguageResources;
using Dorlavex.Controllers.API.Databases;

using Dorlavex.Models.CachedMetadataReading;
using Shared.CQS;
using Shared.Sql.Connection;

namespace Dorlavex.Controllers.API.Actions
{
	public class CreateNewStatement : ICommandHandler<CreateNewStatementCommand>
	{
		public CreateNewStatement(AppContext appContext, IStatementsService statementsService)
		{
			AppContext = appContext;
			StatementsService = statementsService;
		}

		public AppContext AppContext { get; }
		public IStatementsService StatementsService { get; }

		public void Handle(CreateNewStatementCommand command)
		{
			var database = AppContext.Master.DatabaseRepository.GetByID(command.Statement.DatabaseID);
			var cachedMetadata = new CachedDatabaseMetadata(database, AppContext.Cache.DatabaseMetadataCache);
			var dimensionNames = new GetDimensionNamesForDatabase(AppContext).GetDimensionNames(command.Statement.DatabaseID);
			var accountNames = cachedMetadata.GetChildDimensionNamesOf("Account");
			
			// When the statement uses an existing top-level dimension, its type selects SQL that
			// lists the accounts under that dimension, run over the database's own connection
			// string.
			if (command.Statement.UsesExistingTLD)
			{
				var metadata = AppContext.Cache.DatabaseMetadataCache.GetOrGenerateValue(database.Name);

				IEnumerable<string> accounts = null;

				try
				{
					var querySQL = GetQuerySQL(command.Statement.Type, metadata, command.Statement.TopLevelDimension);

					using (var connection = new WrappedSqlConnection(new SqlConnection(AppContext.Master.Databases.GetConnectionString(database.Name))))
						accounts = connection.List<string>(querySQL);
				}
				catch (Exception)
				{
					// Any failure is swallowed here, including an unsupported statement type
					// thrown by GetQuerySQL or a query error, so the statement is still created
					// with an empty account list.
					accounts = new List<string>();
				}

				this.StatementsService.CreateStatementWithDetails.Handle(new CreateStatementWithDetailsCommand(command.Statement, accounts, dimensionNames, accountNames));
			}
			else
			{
				this.StatementsService.CreateStatementWithDefaultDetails.Handle(new CreateStatementCommand(command.Statement, dimensionNames, accountNames));
			}
		}

		/// <summary>
		/// Maps the three recognised statement type strings to a DimensionEntities predicate and
		/// builds SQL from the metadata and top-level dimension; any other string, such as "Trial
		/// Balance", throws NotSupportedException.
		/// </summary>
		private static string GetQuerySQL(string statementType, Database.Metadata.DatabaseMetadata metadata, string topLevelDimension)
		{
			switch (statementType)
			{
				case "Profit and Loss":
					return DimensionEntities.GetSql(metadata, topLevelDimension, DimensionEntities.IsProfitAndLossStream);
				case "Balance Sheet":
					return DimensionEntities.GetSql(metadata, topLevelDimension, DimensionEntities.IsBalanceSheetStream);
				case "Cash Flow":
					return DimensionEntities.GetSql(metadata, topLevelDimension, DimensionEntities.IsCashFlowStream);
				default:
					throw new NotSupportedException(Language.UnsupportedStatementType);
			}
		}
	}
}
