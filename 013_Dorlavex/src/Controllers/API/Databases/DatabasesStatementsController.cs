/*
 * Web API endpoints for a database's financial statements: list them, get balance-sheet groups,
 * save them, and queue a database build. The first three check that the database exists before any
 * permission check, so an unknown ID yields NotFound. The read endpoints need database read access
 * plus the FS read action. Saving needs custom-statement management rights and validates each
 * statement's top-level dimension before the update handler runs, then returns the list re-read
 * from storage. Trigger-build checks only read access and does its work in a background task with
 * its own dependency scope.
 */
using Autofac;
using NLog;
using Dorlavex.Controllers.API.Actions;
using Dorlavex.Controllers.API.Databases.FSCustomStatements;
using Dorlavex.Controllers.API.Serialisation;
using Dorlavex.FS.Handlers.GetStatementsByDatabaseID;
using Dorlavex.FS.Handlers.GetStatementsWithDetailsByDatabaseID;
using Dorlavex.FS.Handlers.UpdateStatementsForDatabase;
using Dorlavex.FS.Models;
using Dorlavex.FS.Validation;
using Dorlavex.FS.Validation.External;
using Dorlavex.Master.Authorisers.Databases;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Models;
using Dorlavex.Models.CachedMetadataReading;
using Dorlavex.Models.Hangfire.DatabaseBuild;
using Shared.Exceptions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;

namespace Dorlavex.Controllers.API.Databases
{
    [RoutePrefix("api/databases/{databaseID}/statements")]
    public class DatabasesStatementsController : BaseApiController
    {
        private IDatabaseAuthoriser DatabaseAuthoriser { get; }
        private IDatabaseRepository DatabaseRepository { get; }
        /// <summary>
        /// The logger is static, so all controller instances share one NLog logger.
        /// </summary>
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public DatabasesStatementsController(IDatabaseAuthoriser databaseAuthoriser, IDatabaseRepository databaseRepository)
        {
            DatabaseAuthoriser = databaseAuthoriser;
            DatabaseRepository = databaseRepository;
        }

        /// <summary>
        /// Get the statements created in the current database
        /// </summary>
        [HttpGet]
        [Route]
        public IEnumerable<Statement> GetStatementsForDatabase(int databaseID, Boolean includeDeleted = false)
        {
            // Existence is checked first, so an unknown database gives NotFound rather than an
            // authorisation error.
            if (!DatabaseRepository.DoesDatabaseExistByID(databaseID))
            {
                throw new NotFoundException(typeof(Dorlavex.Master.Models.Database));
            }

            DatabaseAuthoriser.AuthoriseReadByID(databaseID);
            AppContext.FSAuthorisationService.AuthoriseReadAction();

            var query = new GetStatementsByDatabaseIDQuery
            {
                DatabaseID = databaseID,
                IncludeDeleted = includeDeleted
            };

            // Deleted statements are left out unless includeDeleted is set; it defaults to false.
            return AppContext.StatementsService.GetStatementsByDatabaseID.Handle(query);
        }

        [HttpGet]
        [Route("balancesheet")]
        [DefaultWebApiNamingStrategyWithoutDictionaryKeyProcessing()]
        public IDictionary<string, IList<string>> GetBalanceSheetGroups(int databaseID)
        {
            if (!DatabaseRepository.DoesDatabaseExistByID(databaseID))
            {
                throw new NotFoundException(typeof(Dorlavex.Master.Models.Database));
            }

            DatabaseAuthoriser.AuthoriseReadByID(databaseID);
            AppContext.FSAuthorisationService.AuthoriseReadAction();

            // Statements are loaded with their details for the current user, so the groups reflect
            // what that user's query returns.
            var allStatements = AppContext.StatementsService.GetStatementsWithDetailsByDatabaseID.Handle(
                    new GetStatementsWithDetailsByDatabaseIDQuery
                    {
                        DatabaseID = databaseID,
                        UserID = AppContext.Master.User.ID
                    });

            // The filter is an exact, case-sensitive match on the Type string "Balance Sheet";
            // statements of any other type are ignored.
            var balanceSheetStatements = allStatements.Where(statement => statement.Type == "Balance Sheet");

            var query = new GetBalanceSheetGroupNamesQuery
            {
                BalanceSheetStatements = balanceSheetStatements
            };

            var handler = new GetBalanceSheetGroupNames();
            return handler.Handle(query);
        }

        [HttpPut]
        [Route]
        public IEnumerable<Statement> SaveStatementsForDatabase(int databaseID, IEnumerable<Statement> statements)
        {
            if (!DatabaseRepository.DoesDatabaseExistByID(databaseID))
            {
                throw new NotFoundException(typeof(Dorlavex.Master.Models.Database));
            }

            // Only the management right is checked here; the FS read action is checked later
            // through the re-read below.
            DatabaseAuthoriser.AuthoriseManageFinanceCustomStatementsByID(databaseID);

            var databaseDimensionNames = new GetDimensionNamesForDatabase(AppContext).GetDimensionNames(databaseID);

            var databaseContext = DatabaseRepository.GetByID(databaseID);
            // The metadata wrapper reads through the shared cache, and it is used only to list the
            // child dimensions of "Account" for validation.
            var dbMetadata = new CachedDatabaseMetadata(databaseContext, AppContext.Cache.DatabaseMetadataCache);
            // The only external validator checks each statement's top-level dimension against the
            // database's dimension names and Account's child dimensions.
            var externalValidatorFactories = new ISingularModelValidatorFactory<Statement>[]
            {
                new StatementTopLevelDimensionValidatorFactory(databaseDimensionNames, dbMetadata.GetChildDimensionNamesOf("Account"))
            };

            var updateStatementsCommand = new UpdateStatementsForDatabaseCommand(databaseID, statements, externalValidatorFactories);
            var updateStatementsHandler = AppContext.StatementsService.UpdateStatementsForDatabase;
            updateStatementsHandler.Handle(updateStatementsCommand);

            // The result is re-read through the GET action, which repeats the existence,
            // read-access and FS read checks before returning the non-deleted statements.
            return GetStatementsForDatabase(databaseID, false);
        }

        [HttpPost]
        [Route("trigger-build")]
        public void TriggerBuild(int databaseID)
        {
            // databaseID fills the message template's placeholder.
            Logger.Info("Queue build: api/databases/{database.id}/statements/trigger-build", databaseID);
            // There is no existence or FS check here; read access to the database is the only gate
            // before queuing.
            DatabaseAuthoriser.AuthoriseReadByID(databaseID);
            AppContext.RunActionInTask(appContext =>
            {
                // A new dependency scope is created inside the task for the request's subdomain,
                // and it is disposed when the task's work ends, so services resolved here do not
                // outlive it.
                using (var lifetimeScope = App_Start.WebPipelineAndHostedBackgroundServicesSharedContainer.GetLazyExplicitScopeFactoryFromRootScope().Value.CreateNewScope(appContext.Subdomain, "dorlavex"))
                {
                    var jobService = lifetimeScope.Resolve<IBuildJobService>();
                    // The handler gets the database context and repository, a high-priority
                    // on-demand queueing strategy built from the same job service, and the job
                    // service itself, and is run for this databaseID.
                    new AttemptToTriggerBuild_CancelIfRequired(
                        appContext.Master.Databases,
                        appContext.Master.DatabaseRepository,
                        new QueueBuildDatabaseOnDemandWithHighPriority(appContext.Subdomain, jobService),
                        jobService)
                            .Handle(databaseID);
                }
            }, null);
        }
    }
}
