/*
 * Builds a fixed set of budget command and query handlers once per instance by stacking decorators
 * around each core handler. Every public handler is wrapped first in a database read-access check
 * and then in a user authorisation check. The get-budget, get-budgets and create paths add an
 * outermost layer that receives a BudgetAccessibilityDecorator. Shared dependencies such as the
 * restricted database factory, built database service and restrictions repository are created here
 * from the master context and handed to the handlers that need them.
 */
using System;
using System.Collections.Generic;
using Dorlavex.Master.Authorisers.Databases;
using Dorlavex.Master.BFP.Authorisation;
using Dorlavex.Master.BFP.BudgetCreation;
using Dorlavex.Master.BFP.BudgetDeletion;
using Dorlavex.Master.BFP.BudgetPublish;
using Dorlavex.Master.BFP.BudgetRename;
using Dorlavex.Master.BFP.BudgetRename.Validation;
using Dorlavex.Master.BFP.BudgetRetrieval;
using Dorlavex.Master.BFP.Models;
using Dorlavex.Master.BFP.Models.Validators;
using Dorlavex.Master.BuiltDatabase;
using Dorlavex.Master.Helpers;
using Dorlavex.SharedModels;
using Dorlavex.SharedModels.CustomActions;
using Shared.CQS;
using Shared.Sql.Connection;
using Shared.Time;
using Shared.Validation;

namespace Dorlavex.Master.BFP
{
    internal class BudgetService : IBudgetService
    {
        public BudgetService(
            MasterContext masterContext,
            ISyncAPI syncAPI,
            Lazy<IAuthorisationRequestor> authorisationRequestor,
            IDatabaseAuthoriser databaseAuthoriser)
        {
            // masterContext must be non-null; it is read here before any argument check runs.
            var restrictedDatabaseFactory = new RestrictedDatabaseFactory(
                masterContext.DatabaseMetadataProvider,
                masterContext.Restrictions);
            // One built database service is shared by the create, delete and rename handlers; it
            // receives GetNewWrappedSyncSqlConnection uncalled, as a delegate, rather than an open
            // connection.
            IBuiltDatabaseService builtDatabaseService = new BuiltDatabaseService(masterContext.GetNewWrappedSyncSqlConnection);

            // Reading Value on the next line forces the lazy requestor during construction, so its
            // creation is not deferred past this constructor.
            LazyAuthorisationRequestor = authorisationRequestor ?? throw new ArgumentNullException(nameof(authorisationRequestor));
            // This decorator instance is shared by the single-budget query and the create handler;
            // the list query builds its own equivalent one.
            var accessibilityDecorator = new BudgetAccessibilityDecorator(new UserStreamFilter(restrictedDatabaseFactory, LazyAuthorisationRequestor.Value));

            // Only the create handler receives this repository.
            var restrictionsRepository = new RestrictionsRepository(masterContext.UserDatabaseContext, new RestrictionsUpdater(masterContext.UserDatabaseContext));

            // This handler is for internal use only, and does not have authorisation
            GetBudgetHandlerUnauthorised = new GetBudgetHandler(masterContext.DatabaseRepository);

            // Call order for a get: accessibility decorator outermost, then user authorisation,
            // then the database read-access check, then a repository-backed handler separate from
            // the unauthorised one.
            var getBudgetHandler = new GetBudgetHandlerAccessibilityDecorator(accessibilityDecorator, new AuthoriseUserForBFPQuery<GetBudgetQuery, Budget>(
                    new AuthoriseDatabaseReadAccessForBFPQuery<GetBudgetQuery, Budget>(
                        new GetBudgetHandler(masterContext.DatabaseRepository),
                        databaseAuthoriser),
                    LazyAuthorisationRequestor.Value));
            GetBudgetHandler = getBudgetHandler;

            // Same layering as the get path; the core handler takes a master SQL connection
            // wrapper, validators, a history populator, the restrictions repository, sync item
            // helpers and a clock.
            CreateBudgetHandler = new CreateBudgetHandlerAccessibilityDecorator(
                new AuthoriseUserForBFPAction<CreateBudgetCommand>(
                    new AuthoriseDatabaseReadAccessForBFPAction<CreateBudgetCommand>(
                        new CreateBudgetHandler(
                            new WrappedSqlConnection(masterContext.MasterSqlConnection),
                            builtDatabaseService,
                            masterContext.DatabaseRepository,
                            masterContext.Databases.DatabaseProjectService,
                            syncAPI,
                            masterContext.Items,
                            new InboundBudgetValidator(),
                            new ValidationChainBuilder(),
                            new DatabaseHistoryPopulator(masterContext.MasterEntities),
                            restrictionsRepository,
                            new BudgetSyncItemProjectMapper(),
                            new BudgetSyncItemFactory(),
                            new SystemClock()),
                        databaseAuthoriser),
                    LazyAuthorisationRequestor.Value), accessibilityDecorator);

            // Deletion gets the unauthorised get handler, so its internal budget lookup does not
            // pass through the authorisation layers again; the command itself is still checked by
            // the two outer wrappers.
            DeleteBudgetHandler = new AuthoriseUserForBFPAction<DeleteBudgetCommand>(
                new AuthoriseDatabaseReadAccessForBFPAction<DeleteBudgetCommand>(
                    new DeleteBudgetHandler(
                        builtDatabaseService,
                        masterContext.DatabaseRepository,
                        masterContext.Databases.DatabaseProjectService,
                        syncAPI,
                        GetBudgetHandlerUnauthorised,
                        new DatabaseHistoryPopulator(masterContext.MasterEntities),
                        new BudgetSyncItemFactory(),
                        new SystemClock()),
                    databaseAuthoriser),
                LazyAuthorisationRequestor.Value);

            // Rename has no accessibility layer, only the two authorisation wrappers around its
            // core handler.
            RenameBudgetHandler = new AuthoriseUserForBFPAction<RenameBudgetCommand>(
                new AuthoriseDatabaseReadAccessForBFPAction<RenameBudgetCommand>(
                    new RenameBudgetHandler(
                        new WrappedSqlConnection(masterContext.MasterSqlConnection),
                        builtDatabaseService,
                        masterContext.DatabaseRepository,
                        masterContext.Databases.DatabaseProjectService,
                        new RenameBudgetValidator(),
                        new ValidationChainBuilder(),
                        new DatabaseHistoryPopulator(masterContext.MasterEntities),
                        new SystemClock()),
                    databaseAuthoriser),
                LazyAuthorisationRequestor.Value);

            // Uses its own BudgetAccessibilityDecorator and UserStreamFilter, built from the same
            // restricted database factory and requestor as the shared one.
            GetBudgetsHandler = new GetBudgetsQueryAccessibilityDecorator(
                new BudgetAccessibilityDecorator(new UserStreamFilter(restrictedDatabaseFactory, LazyAuthorisationRequestor.Value)),
                new AuthoriseUserForBFPQuery<GetBudgetsQuery, IEnumerable<Budget>>(
                    new AuthoriseDatabaseReadAccessForBFPQuery<GetBudgetsQuery, IEnumerable<Budget>>(
                        new GetBudgetsHandler(masterContext.DatabaseRepository),
                        databaseAuthoriser),
                    LazyAuthorisationRequestor.Value));

            // Publishing needs only the context's real-time data ingestor; it gets the two
            // authorisation wrappers but no accessibility layer.
            PublishBudgetHandler = new AuthoriseUserForBFPAction<PublishBudgetCommand>(
                new AuthoriseDatabaseReadAccessForBFPAction<PublishBudgetCommand>(
                    new PublishBudgetHandler(
                        masterContext.InternalItems.RealTimeDataIngestor
                        ),
                    databaseAuthoriser),
                LazyAuthorisationRequestor.Value);
        }

        public ICommandHandler<CreateBudgetCommand> CreateBudgetHandler { get; }

        public ICommandHandler<DeleteBudgetCommand> DeleteBudgetHandler { get; }

        public IQueryHandler<GetBudgetQuery, Budget> GetBudgetHandler { get; }

        public IQueryHandler<GetBudgetsQuery, IEnumerable<Budget>> GetBudgetsHandler { get; }

        public ICommandHandler<PublishBudgetCommand> PublishBudgetHandler { get; }

        public ICommandHandler<RenameBudgetCommand> RenameBudgetHandler { get; }

        /// <summary>
        /// Private, so the unwrapped handler is reachable only inside this class.
        /// </summary>
        private IQueryHandler<GetBudgetQuery, Budget> GetBudgetHandlerUnauthorised { get; }

        /// <summary>
        /// Holds the same Lazy that was passed in; its Value has already been read in the
        /// constructor.
        /// </summary>
        private Lazy<IAuthorisationRequestor> LazyAuthorisationRequestor { get; }
    }
}
