/*
 * Serves HTTP endpoints under api/statements to clone, create, delete, read and rename statements
 * and to replace their details. Create, Delete and GetStatementByID authorise against the
 * statement's database themselves, while cloning and detail updates hand the authoriser to their
 * handlers. Work goes to handler objects reached through AppContext. Reads convert the service
 * statement into an ApiStatement, optionally with its ordered details, and add dimension names and
 * global IDs from cached database metadata.
 */
using System.Linq;
using System.Net.Http;
using System.Web.Http;
using Dorlavex.Controllers.API.Actions;
using Dorlavex.Extensions;
using Dorlavex.Master.Models;
using Dorlavex.Models;
using Dorlavex.Models.API;
using Dorlavex.Models.Mappers;
using Shared.Exceptions;
using Shared.Extensions;
using Shared.Security;
using Shared.Validation;
using Dorlavex.Models.WebApi.Mediator;
using Dorlavex.Master.Authorisers.Databases;
using Dorlavex.Master.Contexts;
using Dorlavex.FS.Models;
using Dorlavex.FS.Handlers.GetStatementByID;
using Dorlavex.FS.Handlers;
using Dorlavex.FS.Handlers.GetAllDetailsByStatementNameAndDatabaseID;
using Dorlavex.Controllers.API.Databases;
using Dorlavex.FS.Handlers.GetStatementByNameAndDatabaseID;
using Dorlavex.Master.Handlers.RenameStatement;
using Dorlavex.Controllers.API.StatementsControllerUtilities.Renaming;
using Dorlavex.Controllers.API.StatementsControllerUtilities.Cloning;
using Dorlavex.Controllers.API.StatementsControllerUtilities;
using Dorlavex.Database.Metadata;
using Dorlavex.Identity;
using System.Collections.Generic;
using System;
using Dorlavex.Master;

namespace Dorlavex.Controllers.API
{
	[RoutePrefix("api/statements")]
	public class StatementsController : BaseApiController
	{
		private IDatabaseAuthoriser DatabaseAuthoriser { get; }
		private IDatabaseRepository DatabaseRepository { get; }

		public StatementsController(IDatabaseAuthoriser databaseAuthoriser, IDatabaseRepository databaseRepository)
		{
			DatabaseAuthoriser = databaseAuthoriser;
			DatabaseRepository = databaseRepository;
		}

		[Route("{statementID}/clone")]
		[HttpPost]
		public Statement CloneStatement(int statementID, Statement clonedStatement)
		{
			var cloneStatementQuery = new CreateNewClonedStatementQuery
			{
				StatementID = statementID,
				CloneStatement = clonedStatement
			};

			// The clone handler gets the authoriser and repository, so any access check for the
			// source statement happens inside it.
			return new CreateNewClonedStatement(AppContext, DatabaseAuthoriser, DatabaseRepository).Handle(cloneStatementQuery);
		}

		[Route("")]
		[HttpPost]
		public Statement Create(Statement model)
		{
			// Authorisation uses the DatabaseID sent in the request body, before anything is
			// written.
			DatabaseAuthoriser.AuthoriseManageFinanceCustomStatementsByID(model.DatabaseID);

			var command = new CreateNewStatementCommand { Statement = model };
			new CreateNewStatement(AppContext, AppContext.StatementsService).Handle(command);

			// The statement is read back by name and database ID so the caller gets the stored
			// record, including values set during creation, rather than its own request model.
			var getStatementByNameAndDatabaseIdQuery = new GetStatementByNameAndDatabaseIDQuery(model.Name, model.DatabaseID);
			return AppContext.StatementsService.GetStatementByNameAndDatabaseID.Handle(getStatementByNameAndDatabaseIdQuery);
		}

		[Route("{statementID}")]
		[HttpDelete]
		public void Delete(int statementID)
		{
			// The statement is loaded first because the authorisation check needs its DatabaseID.
			var statement = AppContext.StatementsService.GetStatementByID.Handle(new GetStatementByIDQuery(statementID));
			DatabaseAuthoriser.AuthoriseManageFinanceCustomStatementsByID(statement.DatabaseID);

			var deleteStatementCommand = new DeleteStatementCommand(statement);
			AppContext.StatementsService.DeleteStatement.Handle(deleteStatementCommand);

			// The account mapping for sync is removed after the statement, using the statement
			// object loaded before deletion.
			var deleteMappingCommand = new DeleteAccountMappingForSyncItemCommand
			{
				Master = AppContext.Master,
				Statement = statement
			};
			new DeleteAccountMappingForSyncItem().Handle(deleteMappingCommand);
		}

		[Route("{statementID}")]
		[HttpGet]
		public ApiStatement GetStatementByID(Identifier<StatementId, StatementGuid> statementID, bool includeDetails = false)
		{
			// The route value can identify the statement in more than one form;
			// LookupStatementOrdinalId turns it into the integer ID the query needs.
			var statement = AppContext.StatementsService.GetStatementByID.Handle(new GetStatementByIDQuery(LookupStatementOrdinalId(statementID).Value));
			DatabaseAuthoriser.AuthoriseReadByID(statement.DatabaseID);

			var result = ServiceToApi(statement, includeDetails);

			var master = DatabaseRepository.GetByID(statement.DatabaseID);

			var databaseMetadata = AppContext.Cache.DatabaseMetadataCache.GetOrGenerateValue(master.Name);

			// If the metadata or its custom-statement map is null, the dimension lists keep
			// whatever value ServiceToApi left.
			if (databaseMetadata?.AdditionalDimensionsDataForCustomStatement != null)
			{
				// The map is keyed by statement name. When the name is absent,
				// additionalDimensions stays null and both lists below become null.
				databaseMetadata.AdditionalDimensionsDataForCustomStatement.TryGetValue(result.Name, out var additionalDimensions);
				result.AdditionalDimensions = additionalDimensions?.Select(dim => dim.Name).ToList();
				result.AdditionalDimensionGlobalIds = additionalDimensions?.Select(dim => dim.GlobalId).ToList();
			}

			result.DatabaseGlobalId = master.GlobalID;

			return result;
		}

		[Route("{statementID}/rename")]
		[HttpPost]
		public Statement RenameStatement(int statementID, RenameStatementRequest renameRequest)
		{
			var statement = AppContext.Master.Databases.GetRenameStatementsHandler().Handle(new RenameStatementQuery { StatementID = statementID, StatementName = renameRequest.NewStatementName});
			// The current user's cached metadata for this database is cleared once the rename has
			// finished, so later reads rebuild it.
			AppContext.Cache.UserDatabaseMetadataCache.Clear(statement.DatabaseID, AppContext.Cache.UserID);
			return statement;
		}

		[Route("{statementID}/details")]
		[HttpPut]
		public IEnumerable<StatementDetail> UpdateDetails(int statementID, IEnumerable<StatementDetail> details)
		{
			var updateDetailsQuery = new UpdateStatementDetailsQuery()
			{
				StatementID = statementID,
				StatementDetails = details,
			};

			// The handler gets the authoriser and returns the details it saved.
			return new UpdateStatementDetails(AppContext, DatabaseAuthoriser).Handle(updateDetailsQuery);
		}

		private ApiStatement ServiceToApi(Dorlavex.FS.Models.Statement statement, bool includeDetails = false)
		{
			// The details query runs only when includeDetails is true, and matches on statement
			// name plus database ID.
			IEnumerable<StatementDetail> GetDetailsForStatement()
			{
				var getDetailsQuery = new GetAllDetailsByStatementNameAndDatabaseIDQuery 
				{
					DatabaseID = statement.DatabaseID,
					StatementName = statement.Name
				};

				return AppContext.StatementsService.GetOrderedDetailsByStatementNameAndDatabaseID.Handle(getDetailsQuery);
			}

			var query = new ApiStatement();

			// Matching properties are copied from the service model onto a new ApiStatement, so
			// Details stays unset unless filled in below.
			query.CopyProperties(statement);

			if (includeDetails)
			{
				query.Details = GetDetailsForStatement();
			}

			return query;
		}
	}
}
