/*
 * Builds the command and query handlers for financial statements and hands them out through
 * properties. Each handler is built once, on first read, from decorators around a core handler.
 * All of them share one entity context from LazyFSEntities. Most data-changing commands are nested
 * the same way: an authorisation decorator, then a validation decorator, then
 * CommandUnitOfWorkDecorator, then the core handler. Query handlers get no authorisation or
 * unit-of-work layer, and some are wrapped in a sort-by-sequence decorator. The class also maps
 * numeric statement ids to global ids and back against the same context. Dispose releases that
 * context only if it was ever created.
 */
using System;
using System.Linq;
using Dorlavex.FS.Entities;
using System.Collections.Generic;
using Dorlavex.FS.Models;
using Dorlavex.Identity;
using Shared.CQS;
using Dorlavex.SharedModels;
using Dorlavex.SharedModels;
using Dorlavex.FS.Handlers;
using Dorlavex.Master.Handlers.RenameStatement;
using Dorlavex.FS.Handlers.GetDetailsByStatementID;
using Dorlavex.FS.Validation;
using Dorlavex.FS.Mapping;
using Dorlavex.FS.Handlers.GetStatementByID;
using Dorlavex.FS.Handlers.GetStatementsWithDetailsByDatabaseID;
using Dorlavex.FS.Handlers.GetAllDetailsByStatementNameAndDatabaseID;
using Dorlavex.FS.Handlers.GetStatementByNameAndDatabaseID;
using Dorlavex.FS.Handlers.UpdateCustomSortOrder;
using Dorlavex.FS.Handlers.UpdateCustomSortOrderByStatementDimension;
using Dorlavex.FS.Handlers.UpdateStatementsForDatabase;
using Dorlavex.FS.Handlers.GetCustomSortOrderByStatementID;
using Dorlavex.FS.Handlers.ReplaceStatementDetailsForStatement;
using Dorlavex.FS.Handlers.CloneStatement;
using Dorlavex.FS.Handlers.GetStatementsByDatabaseID;
using Dorlavex.FS.Handlers.CreateStatementWithDetails;
using Dorlavex.FS.Handlers.CreateDefaultStatementAndDetailsIfNoneExist;
using Dorlavex.FS.Handlers.GetAllDetailsForDefaultStatementOfTypeAndDatabaseID;
using Dorlavex.FS.Handlers.CleanupDeletedStatements;
using Dorlavex.FS.StatementStructure.CloningStatements;

namespace Dorlavex.FS
{
    /// <summary>
    /// Implements IIdentifierContext for StatementId and StatementGuid through the global id
    /// methods at the end of the class. IDisposable exists to release the shared entity context.
    /// </summary>
    public class StatementsService : IStatementsService, IIdentifierContext<StatementId, StatementGuid>, IDisposable
    {
        /// <summary>
        /// The constructor is internal, so code outside the assembly gets an instance through
        /// CreateWithMasterConnectionString. Every handler is registered here only as a Lazy
        /// factory. No context, authorisation requestor or restrictions provider is resolved until
        /// a property that needs it is read. A null argument throws ArgumentNullException before
        /// any field is set.
        /// </summary>
        internal StatementsService(Lazy<IFSEntities> lazyFsEntities, Lazy<IAuthorisationRequestor> authorisationRequestor, Lazy<IRestrictionsProvider> restrictionsProvider)
        {
            LazyFSEntities = lazyFsEntities ?? throw new ArgumentNullException(nameof(lazyFsEntities));
            LazyAuthorisationRequestor = authorisationRequestor ?? throw new ArgumentNullException(nameof(authorisationRequestor));
            LazyRestrictionsProvider = restrictionsProvider ?? throw new ArgumentNullException(nameof(restrictionsProvider));
            // Has no authorisation or validation layer; only CommandUnitOfWorkDecorator wraps the
            // handler. Both receive the same LazyFSEntities.Value, so resolving this handler
            // creates the shared context if it does not exist yet.
            LazyCleanupDeletedStatementsCommand = new Lazy<ICommandHandler<int>>(() => new CommandUnitOfWorkDecorator<int, IFSEntities>(LazyFSEntities.Value, new CleanupDeletedStatementsHandler(LazyFSEntities.Value.Statements)));

            // Same two-layer shape as the cleanup command, with no authorisation or validation
            // decorator.
            LazyCreateDefaultStatementAndDetailsIfNoneExist = new Lazy<ICommandHandler<CreateDefaultStatementAndDetailsIfNoneExistCommand>>(() => new CommandUnitOfWorkDecorator<CreateDefaultStatementAndDetailsIfNoneExistCommand, IFSEntities>(LazyFSEntities.Value, new CreateDefaultStatementAndDetailsIfNoneExistHandler(LazyFSEntities.Value.Statements)));

            // The nesting, from outside in, is: the management authorisation decorator,
            // StatementValidationDecorator, CommandUnitOfWorkDecorator, then the core handler. The
            // validation layer also receives the Statements set and Mapper.Instance. The requestor
            // is resolved from LazyAuthorisationRequestor only when this factory runs.
            LazyCreateStatementWithDefaultDetails = new Lazy<ICommandHandler<CreateStatementCommand>>(() =>
                new AuthoriseUserForFinancialStatementsManagementAction<CreateStatementCommand>(
                    new StatementValidationDecorator<CreateStatementCommand>(
                        new CommandUnitOfWorkDecorator<CreateStatementCommand, IFSEntities>(LazyFSEntities.Value,
                            new Handlers.CreateStatementWithDefaultDetails.CreateStatementWithDefaultDetailsHandler(LazyFSEntities.Value.Statements, Mapper.Instance)),
                        LazyFSEntities.Value.Statements, Mapper.Instance),
                    LazyAuthorisationRequestor.Value));

            // Same four-layer nesting as CreateStatementWithDefaultDetails; only the command type
            // and core handler differ.
            LazyCreateStatementWithDetails = new Lazy<ICommandHandler<CreateStatementWithDetailsCommand>>(() =>
                new AuthoriseUserForFinancialStatementsManagementAction<CreateStatementWithDetailsCommand>(
                    new StatementValidationDecorator<CreateStatementWithDetailsCommand>(
                        new CommandUnitOfWorkDecorator<CreateStatementWithDetailsCommand, IFSEntities>(LazyFSEntities.Value,
                            new CreateStatementWithDetailsHandler(LazyFSEntities.Value.Statements, Mapper.Instance)),
                        LazyFSEntities.Value.Statements, Mapper.Instance),
                    LazyAuthorisationRequestor.Value));

            // Same nesting, with DeleteStatementValidationDecorator in the validation slot.
            LazyDeleteStatement = new Lazy<ICommandHandler<DeleteStatementCommand>>(() =>
                new AuthoriseUserForFinancialStatementsManagementAction<DeleteStatementCommand>(
                    new DeleteStatementValidationDecorator<DeleteStatementCommand>(
                        new CommandUnitOfWorkDecorator<DeleteStatementCommand, IFSEntities>(LazyFSEntities.Value,
                            new Handlers.DeleteStatement.DeleteStatementHandler(LazyFSEntities.Value.Statements)),
                        LazyFSEntities.Value.Statements, Mapper.Instance),
                    LazyAuthorisationRequestor.Value));

            // Same nesting, with CloneStatementValidationDecorator in the validation slot.
            LazyCloneStatement = new Lazy<ICommandHandler<CloneStatementCommand>>(() =>
                new AuthoriseUserForFinancialStatementsManagementAction<CloneStatementCommand>(
                    new CloneStatementValidationDecorator<CloneStatementCommand>(
                        new CommandUnitOfWorkDecorator<CloneStatementCommand, IFSEntities>(LazyFSEntities.Value,
                            new CloneStatementHandler(LazyFSEntities.Value.Statements, Mapper.Instance)),
                        LazyFSEntities.Value.Statements, Mapper.Instance),
                    LazyAuthorisationRequestor.Value));

            // Queries are not wrapped. This handler reads the StatementDetails set, and
            // GetOrderedDetailsByStatementID reuses the same cached instance.
            LazyGetDetailsByStatementID = new Lazy<IQueryHandler<GetDetailsByStatementIDQuery, IEnumerable<StatementDetail>>>(() => new GetDetailsByStatementIDHandler(LazyFSEntities.Value.StatementDetails, Mapper.Instance));

            // Reads the CustomSortOrder set directly, with no sorting or authorisation layer.
            LazyGetCustomSortOrderByStatementID = new Lazy<IQueryHandler<GetCustomSortOrderByStatementIDQuery, IEnumerable<CustomSortOrder>>>(() => new GetCustomSortOrderByStatementIDHandler(LazyFSEntities.Value.CustomSortOrder, Mapper.Instance));

            // The sort order update is authorised and wrapped in the unit of work, but it has no
            // validation layer.
            LazyUpdateCustomSortOrder = new Lazy<ICommandHandler<UpdateCustomSortOrderCommand>>(() =>
                new AuthoriseUserForFinancialStatementsManagementAction<UpdateCustomSortOrderCommand>(
                    new CommandUnitOfWorkDecorator<UpdateCustomSortOrderCommand, IFSEntities>(LazyFSEntities.Value,
                        new Handlers.UpdateCustomSortOrder.UpdateCustomSortOrderHandler(LazyFSEntities.Value.CustomSortOrder)),
                    LazyAuthorisationRequestor.Value));

            // Same three layers as UpdateCustomSortOrder, around the dimension-based handler.
            LazyUpdateCustomSortOrderByStatementDimension = new Lazy<ICommandHandler<UpdateCustomSortOrderByStatementDimensionCommand>>(() => new AuthoriseUserForFinancialStatementsManagementAction<UpdateCustomSortOrderByStatementDimensionCommand>(new CommandUnitOfWorkDecorator<UpdateCustomSortOrderByStatementDimensionCommand, IFSEntities>(LazyFSEntities.Value, new Handlers.UpdateCustomSortOrderByStatementDimension.UpdateCustomSortOrderByStatementDimensionHandler(LazyFSEntities.Value.CustomSortOrder)), LazyAuthorisationRequestor.Value));

            // Checks database administration rights instead of financial statements management.
            // The core handler reads the constructor parameter lazyFsEntities rather than the
            // LazyFSEntities property. Both are the same Lazy object, so the context is still
            // shared.
            LazyCloneStatementsCommand = new Lazy<ICommandHandler<CloneStatementsCommand>>(() =>
                new AuthoriseUserForDatabaseAdministrationAction<CloneStatementsCommand>(
                    new CommandUnitOfWorkDecorator<CloneStatementsCommand, IFSEntities>(LazyFSEntities.Value,
                        new CloneStatementsHandler(lazyFsEntities.Value.Statements)),
                    LazyAuthorisationRequestor.Value));

            // The only handler given the restrictions provider. LazyRestrictionsProvider.Value is
            // first resolved when this factory runs.
            LazyGetStatementsWithDetailsByDatabaseID = new Lazy<IQueryHandler<GetStatementsWithDetailsByDatabaseIDQuery, IEnumerable<StatementWithDetails>>>(() => new GetStatementsWithDetailsByDatabaseIDHandler(LazyFSEntities.Value.Statements, Mapper.Instance, LazyRestrictionsProvider.Value));

            // The sort-by-sequence wrapper is built once inside the Lazy and cached.
            // GetOrderedDetailsByStatementID, by contrast, builds a new wrapper on each read.
            LazyGetOrderedDetailsByStatementNameAndDatabaseID = new Lazy<IQueryHandler<GetAllDetailsByStatementNameAndDatabaseIDQuery, IEnumerable<StatementDetail>>>(() =>
                new DetailsCollectionQuerySortBySequenceDecorator<GetAllDetailsByStatementNameAndDatabaseIDQuery>(
                    new GetAllDetailsByStatementNameAndDatabaseIDHandler(LazyFSEntities.Value.StatementDetails, Mapper.Instance)));

            // Sorted and cached like the name-based query above. This core handler is given only
            // the StatementDetails set, with no mapper.
            LazyGetOrderedDetailsForDefaultStatementOfTypeAndDatabaseID = new Lazy<IQueryHandler<GetAllDetailsForDefaultStatementOfTypeAndDatabaseIDQuery, IEnumerable<StatementDetail>>>(() =>
                new DetailsCollectionQuerySortBySequenceDecorator<GetAllDetailsForDefaultStatementOfTypeAndDatabaseIDQuery>(
                    new GetAllDetailsForDefaultStatementOfTypeAndDatabaseIDHandler(LazyFSEntities.Value.StatementDetails)));

            // GetStatementByID is also handed to two of the replace-details validators below.
            // StatementGroupsValidator receives this Lazy itself.
            LazyGetStatementByID = new Lazy<IQueryHandler<GetStatementByIDQuery, Statement>>(() => new GetStatementByIDHandler(LazyFSEntities.Value.Statements, Mapper.Instance));

            // Unlike the id-based lookup, this handler is constructed without Mapper.Instance.
            LazyGetStatementByNameAndDatabaseID = new Lazy<IQueryHandler<GetStatementByNameAndDatabaseIDQuery, Statement>>(() => new GetStatementByNameAndDatabaseIDHandler(LazyFSEntities.Value.Statements));

            LazyGetStatementsByDatabaseID = new Lazy<IQueryHandler<GetStatementsByDatabaseIDQuery, IEnumerable<Statement>>>(() => new GetStatementsByDatabaseIDHandler(LazyFSEntities.Value.Statements, Mapper.Instance));

            // Nothing in this expression runs the validator lambdas during construction. They are
            // invoked only inside the Lazy factory, once the other properties are set. The
            // resulting validator order is: StatementGroupsValidator,
            // EntityHasBeenDeletedOrRenamedValidator, UseExistingTLDStatementDetailsValidator,
            // then KeywordsInExpressionForStatementTypeValidator.
            LazyReplaceStatementDetailsForStatement = GetReplaceStatementDetailsCommandWithValidation(
                GetDefaultReplaceStatementDetailValidatorsSpecifiedAdditional(
                    () => new IUpdateOrReplaceModelCollectionValidator<StatementDetail>[]
                    {
                        new UseExistingTLDStatementDetailsValidator(GetStatementByID, GetDetailsByStatementID),
                        new KeywordsInExpressionForStatementTypeValidator(GetStatementByID)
                    }));

            // Calls the unauthenticated builder directly, without
            // GetDefaultReplaceStatementDetailValidatorsSpecifiedAdditional. So this variant has
            // no authorisation layer, and its StatementDetailCollectionValidator gets an empty
            // validator array. None of the four validators used by
            // ReplaceStatementDetailsForStatement apply.
            LazyReplaceStatementDetailsForStatementForGroupSynchronisation =
            new Lazy<ICommandHandler<ReplaceStatementDetailsForStatementCommand>>(() =>
                GetUnauthenticatedReplaceStatementDetailsCommandWithValidation(
                    () => { return Array.Empty<IUpdateOrReplaceModelCollectionValidator<StatementDetail>>(); }));

            // Names under Handlers.RenameStatement are qualified, so they resolve inside
            // Dorlavex.FS.Handlers. The nesting matches the other management commands:
            // authorisation, rename validation, unit of work, then handler.
            LazyRenameStatement = new Lazy<ICommandHandler<RenameStatementCommand>>(() =>
                new AuthoriseUserForFinancialStatementsManagementAction<RenameStatementCommand>(
                    new Handlers.RenameStatement.RenameStatementValidationDecorator<RenameStatementCommand>(
                        new CommandUnitOfWorkDecorator<RenameStatementCommand, IFSEntities>(LazyFSEntities.Value,
                            new Handlers.RenameStatement.RenameStatementHandler(LazyFSEntities.Value.Statements)),
                        LazyFSEntities.Value.Statements, Mapper.Instance),
                    LazyAuthorisationRequestor.Value));

            // The deepest chain, from outside in: authorisation,
            // UpdateJustCustomisableStatementsDecorator, then collection validation using
            // StatementValidatorFactory and UpdateStatementCollectionValidator. Below those sit
            // the unit of work and the core handler.
            LazyUpdateStatementsForDatabase = new Lazy<ICommandHandler<UpdateStatementsForDatabaseCommand>>(() =>
                new AuthoriseUserForFinancialStatementsManagementAction<UpdateStatementsForDatabaseCommand>(
                    new UpdateJustCustomisableStatementsDecorator(
                        new UpdateOrReplaceModelCollectionValidationDecorator<UpdateStatementsForDatabaseCommand, Statement>(
                            new CommandUnitOfWorkDecorator<UpdateStatementsForDatabaseCommand, IFSEntities>(LazyFSEntities.Value,
                                new UpdateStatementsForDatabaseHandler(LazyFSEntities.Value.Statements, Mapper.Instance)),
                            new StatementValidatorFactory(), new UpdateStatementCollectionValidator())),
                    LazyAuthorisationRequestor.Value));
        }

        #region Commands

        /// <summary>
        /// Be mindful of the authorisation on this handler if it is used outside of the build process.
        /// </summary>
        [Obsolete("Be mindful of the authorisation on this handler if it is used outside of the build process.")]
        public ICommandHandler<int> CleanupDeletedStatements
        {
            get
            {
                // The first read builds the handler, and the context if needed. Later reads return
                // the same instance for the life of this service.
                return LazyCleanupDeletedStatementsCommand.Value;
            }
        }

        /// <summary>
        /// Authorised for financial statements management and validated by
        /// CloneStatementValidationDecorator.
        /// </summary>
        public ICommandHandler<CloneStatementCommand> CloneStatement
        {
            get
            {
                return LazyCloneStatement.Value;
            }
        }

        /// <summary>
        /// Be mindful of the authorisation on this handler if it is used outside of the database clone process.
        /// </summary>
        [Obsolete("Be mindful of the authorisation on this handler if it is used outside of the database clone process.")]
        public ICommandHandler<CloneStatementsCommand> CloneStatementsForDatabase
        {
            get
            {
                // Unlike the other commands, the returned handler requires database administration
                // authorisation.
                return LazyCloneStatementsCommand.Value;
            }
        }

        /// <summary>
        /// Be mindful of the authorisation on this handler if it is used outside of the build process.
        /// </summary>
        [Obsolete("Be mindful of the authorisation on this handler if it is used outside of the build process.")]
        public ICommandHandler<CreateDefaultStatementAndDetailsIfNoneExistCommand> CreateDefaultStatementAndDetailsIfNoneExist
        {
            get
            {
                // The returned handler carries no authorisation check of its own.
                return LazyCreateDefaultStatementAndDetailsIfNoneExist.Value;
            }
        }

        public ICommandHandler<CreateStatementCommand> CreateStatementWithDefaultDetails
        {
            get
            {
                // Accepts a CreateStatementCommand; the handler class name is what distinguishes
                // it from CreateStatementWithDetails.
                return LazyCreateStatementWithDefaultDetails.Value;
            }
        }

        public ICommandHandler<CreateStatementWithDetailsCommand> CreateStatementWithDetails
        {
            get
            {
                // Returns the same cached handler on every read, so any state held by its
                // decorators is shared across callers.
                return LazyCreateStatementWithDetails.Value;
            }
        }

        public ICommandHandler<DeleteStatementCommand> DeleteStatement
        {
            get
            {
                // The returned handler is authorised, validated and wrapped in a unit of work
                // before the delete runs.
                return LazyDeleteStatement.Value;
            }
        }

        /// <summary>Replaces any custom sort order qualifiers</summary>
        /// <remarks>Takes a list of custom sort order groups and replaces their custom sort order qualifiers.</remarks>
        public ICommandHandler<UpdateCustomSortOrderCommand> UpdateCustomSortOrder
        {
            get
            {
                // Authorised but not validated before reaching the handler.
                return LazyUpdateCustomSortOrder.Value;
            }
        }

        /// <summary>Model api method to update the custom sort order by dimension</summary>
        public ICommandHandler<UpdateCustomSortOrderByStatementDimensionCommand> UpdateCustomSortOrderByStatementDimension
        {
            get
            {
                // Same layering as UpdateCustomSortOrder, over the CustomSortOrder set.
                return LazyUpdateCustomSortOrderByStatementDimension.Value;
            }
        }

        public ICommandHandler<UpdateStatementsForDatabaseCommand> UpdateStatementsForDatabase
        {
            get
            {
                // Passes through UpdateJustCustomisableStatementsDecorator before collection
                // validation.
                return LazyUpdateStatementsForDatabase.Value;
            }
        }

        public ICommandHandler<ReplaceStatementDetailsForStatementCommand> ReplaceStatementDetailsForStatement
        {
            get
            {
                // Runs all four detail validators under management authorisation.
                return LazyReplaceStatementDetailsForStatement.Value;
            }
        }

        public ICommandHandler<ReplaceStatementDetailsForStatementCommand> ReplaceStatementDetailsForStatementForGroupSynchronisation
        {
            get
            {
                // Has no authorisation decorator and no extra validators. Callers must do any
                // checks themselves.
                return LazyReplaceStatementDetailsForStatementForGroupSynchronisation.Value;
            }
        }

        public ICommandHandler<RenameStatementCommand> RenameStatement
        {
            get
            {
                // Authorised, validated by the rename validation decorator, then run in the unit
                // of work.
                return LazyRenameStatement.Value;
            }
        }



        #endregion

        #region Queries

        public IQueryHandler<GetDetailsByStatementIDQuery, IEnumerable<StatementDetail>> GetDetailsByStatementID
        {
            get
            {
                // Unsorted. Use GetOrderedDetailsByStatementID when sequence order matters.
                return LazyGetDetailsByStatementID.Value;
            }
        }

        public IQueryHandler<GetCustomSortOrderByStatementIDQuery, IEnumerable<CustomSortOrder>> GetCustomSortOrderByStatementID
        {
            get
            {
                // Plain handler over the CustomSortOrder set, with no ordering applied here.
                return LazyGetCustomSortOrderByStatementID.Value;
            }
        }

        /// <summary>
        /// Wraps the same cached handler as GetDetailsByStatementID in the sequence sorting
        /// decorator.
        /// </summary>
        public IQueryHandler<GetDetailsByStatementIDQuery, IEnumerable<StatementDetail>> GetOrderedDetailsByStatementID
        {
            get
            {
                // A new decorator object is created on every read, while the inner handler stays
                // cached. Two reads therefore return different instances that share one inner
                // handler.
                return new DetailsCollectionQuerySortBySequenceDecorator<GetDetailsByStatementIDQuery>(LazyGetDetailsByStatementID.Value);
            }
        }

        public IQueryHandler<GetAllDetailsByStatementNameAndDatabaseIDQuery, IEnumerable<StatementDetail>> GetOrderedDetailsByStatementNameAndDatabaseID
        {
            get
            {
                // Returns the cached sorted handler.
                return LazyGetOrderedDetailsByStatementNameAndDatabaseID.Value;
            }
        }

        public IQueryHandler<GetAllDetailsForDefaultStatementOfTypeAndDatabaseIDQuery, IEnumerable<StatementDetail>> GetOrderedDetailsForDefaultStatementOfTypeAndDatabaseID
        {
            get
            {
                // Returns the cached sorted handler for the default statement of a type.
                return LazyGetOrderedDetailsForDefaultStatementOfTypeAndDatabaseID.Value;
            }
        }

        public IQueryHandler<GetStatementByIDQuery, Statement> GetStatementByID
        {
            get
            {
                // Also consumed by the replace-details validators, so it is resolved when those
                // validators are built.
                return LazyGetStatementByID.Value;
            }
        }

        public IQueryHandler<GetStatementByNameAndDatabaseIDQuery, Statement> GetStatementByNameAndDatabaseID
        {
            get
            {
                // Plain handler over the Statements set.
                return LazyGetStatementByNameAndDatabaseID.Value;
            }
        }

        public IQueryHandler<GetStatementsByDatabaseIDQuery, IEnumerable<Statement>> GetStatementsByDatabaseID
        {
            get
            {
                // Plain handler over Statements, with no restriction filtering. Only the
                // with-details query below receives the restrictions provider.
                return LazyGetStatementsByDatabaseID.Value;
            }
        }

        public IQueryHandler<GetStatementsWithDetailsByDatabaseIDQuery, IEnumerable<StatementWithDetails>> GetStatementsWithDetailsByDatabaseID
        {
            get
            {
                // Results pass through the restrictions provider given to the core handler.
                return LazyGetStatementsWithDetailsByDatabaseID.Value;
            }
        }

        #endregion

        #region Private Properties

        /// <summary>
        /// All of these are get-only properties assigned once in the constructor. Lazy built from a
        /// factory uses ExecutionAndPublication mode by default, so each factory runs at most once
        /// per service instance, even under concurrent reads.
        /// </summary>
        private Lazy<IAuthorisationRequestor> LazyAuthorisationRequestor { get; }

        private Lazy<IRestrictionsProvider> LazyRestrictionsProvider { get; }

        private Lazy<ICommandHandler<int>> LazyCleanupDeletedStatementsCommand { get; }

        private Lazy<ICommandHandler<CloneStatementCommand>> LazyCloneStatement { get; }

        private Lazy<ICommandHandler<CloneStatementsCommand>> LazyCloneStatementsCommand { get; }

        private Lazy<ICommandHandler<CreateDefaultStatementAndDetailsIfNoneExistCommand>> LazyCreateDefaultStatementAndDetailsIfNoneExist { get; }

        private Lazy<ICommandHandler<CreateStatementCommand>> LazyCreateStatementWithDefaultDetails { get; }

        private Lazy<ICommandHandler<CreateStatementWithDetailsCommand>> LazyCreateStatementWithDetails { get; }

        private Lazy<ICommandHandler<DeleteStatementCommand>> LazyDeleteStatement { get; }

        /// <summary>
        /// The single context behind every handler and every global id method. Its lifetime is
        /// owned by this service and ended in Dispose.
        /// </summary>
        private Lazy<IFSEntities> LazyFSEntities { get; }

        private Lazy<IQueryHandler<GetDetailsByStatementIDQuery, IEnumerable<StatementDetail>>> LazyGetDetailsByStatementID { get; }

        private Lazy<IQueryHandler<GetCustomSortOrderByStatementIDQuery, IEnumerable<CustomSortOrder>>> LazyGetCustomSortOrderByStatementID { get; }

        private Lazy<ICommandHandler<UpdateCustomSortOrderCommand>> LazyUpdateCustomSortOrder { get; }

        private Lazy<ICommandHandler<UpdateCustomSortOrderByStatementDimensionCommand>> LazyUpdateCustomSortOrderByStatementDimension { get; }

        private Lazy<IQueryHandler<GetAllDetailsByStatementNameAndDatabaseIDQuery, IEnumerable<StatementDetail>>> LazyGetOrderedDetailsByStatementNameAndDatabaseID { get; }

        private Lazy<IQueryHandler<GetAllDetailsForDefaultStatementOfTypeAndDatabaseIDQuery, IEnumerable<StatementDetail>>> LazyGetOrderedDetailsForDefaultStatementOfTypeAndDatabaseID { get; }

        private Lazy<IQueryHandler<GetStatementByIDQuery, Statement>> LazyGetStatementByID { get; }

        private Lazy<IQueryHandler<GetStatementByNameAndDatabaseIDQuery, Statement>> LazyGetStatementByNameAndDatabaseID { get; }

        private Lazy<IQueryHandler<GetStatementsByDatabaseIDQuery, IEnumerable<Statement>>> LazyGetStatementsByDatabaseID { get; }

        private Lazy<IQueryHandler<GetStatementsWithDetailsByDatabaseIDQuery, IEnumerable<StatementWithDetails>>> LazyGetStatementsWithDetailsByDatabaseID { get; }

        private Lazy<ICommandHandler<RenameStatementCommand>> LazyRenameStatement { get; }

        private Lazy<ICommandHandler<ReplaceStatementDetailsForStatementCommand>> LazyReplaceStatementDetailsForStatement { get; }

        /// <summary>
        /// Shares its command type with LazyReplaceStatementDetailsForStatement, but is built
        /// without authorisation and without validators.
        /// </summary>
        private Lazy<ICommandHandler<ReplaceStatementDetailsForStatementCommand>> LazyReplaceStatementDetailsForStatementForGroupSynchronisation { get; }

        /// <summary>
        /// Holds the deepest decorator chain in the class.
        /// </summary>
        private Lazy<ICommandHandler<UpdateStatementsForDatabaseCommand>> LazyUpdateStatementsForDatabase { get; }

        #endregion

        #region IDisposable

        public void Dispose()
        {
            // Standard dispose pattern: release managed resources, then skip finalization.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Checking IsValueCreated avoids creating a context merely to dispose it when no
            // handler or global id method was ever used.
            if (disposing && LazyFSEntities.IsValueCreated)
            {
                LazyFSEntities.Value.Dispose();
            }
        }

        #endregion

        #region Service Methods

        /// <summary>
        /// Returns a factory, not an array. Each call builds fresh instances of the two default
        /// validators and appends whatever getAdditionalValidators returns. For example, with the
        /// two extras passed at construction, each call yields an array of four, with the defaults
        /// first.
        /// </summary>
        private System.Func<IUpdateOrReplaceModelCollectionValidator<StatementDetail>[]> GetDefaultReplaceStatementDetailValidatorsSpecifiedAdditional(System.Func<IUpdateOrReplaceModelCollectionValidator<StatementDetail>[]> getAdditionalValidators)
        {
            return () =>
            {
                return new IUpdateOrReplaceModelCollectionValidator<StatementDetail>[]
                {
                    new StatementGroupsValidator(LazyGetStatementByID),
                    new EntityHasBeenDeletedOrRenamedValidator(GetStatementByID, GetDetailsByStatementID)
                }.Concat(getAdditionalValidators()).ToArray();
            };
        }

        /// <summary>
        /// Resolving the outer Lazy builds the authorisation decorator and, through the
        /// unauthenticated builder, the whole inner chain. That includes calling getValidators.
        /// </summary>
        private Lazy<ICommandHandler<ReplaceStatementDetailsForStatementCommand>> GetReplaceStatementDetailsCommandWithValidation(System.Func<IUpdateOrReplaceModelCollectionValidator<StatementDetail>[]> getValidators)
        {
            return new Lazy<ICommandHandler<ReplaceStatementDetailsForStatementCommand>>(() =>
                new AuthoriseUserForFinancialStatementsManagementAction<ReplaceStatementDetailsForStatementCommand>(
                    GetUnauthenticatedReplaceStatementDetailsCommandWithValidation(getValidators),
                    LazyAuthorisationRequestor.Value)
                );
        }

        /// <summary>
        /// Builds the graph eagerly, with no Lazy and no authorisation. getValidators() is invoked
        /// here, so validators are constructed at the moment this chain is built. The outer layer
        /// is the collection validation decorator; below it sit the unit of work and the handler,
        /// which uses both the Statements and StatementDetails sets.
        /// </summary>
        private ICommandHandler<ReplaceStatementDetailsForStatementCommand> GetUnauthenticatedReplaceStatementDetailsCommandWithValidation(System.Func<IUpdateOrReplaceModelCollectionValidator<StatementDetail>[]> getValidators)
        {
            return new UpdateOrReplaceModelCollectionValidationDecorator<ReplaceStatementDetailsForStatementCommand, StatementDetail>(
                new CommandUnitOfWorkDecorator<ReplaceStatementDetailsForStatementCommand, IFSEntities>(LazyFSEntities.Value,
                    new ReplaceStatementDetailsForStatementHandler(LazyFSEntities.Value.Statements, LazyFSEntities.Value.StatementDetails, Mapper.Instance)),
                new StatementDetailValidatorFactory(), new StatementDetailCollectionValidator(getValidators()));

        }

        #endregion

        /// <summary>
        /// Method for creating an instance of the statement service with the connection string to the master database.
        /// If you want to use a <see cref="StatementsService"/> then use its interface <see cref="IStatementsService"/> instead.
        /// </summary>
        /// <param name="masterConnectionString">The is the masterDB's connection string.</param>
        /// <param name="authorisationRequestor">Lazy&lt;IAuthorisationRequestor&gt; The authorisation requestor is used to authorise
        /// the logged in user for the service's commands. The authorisation requestor is injected to the constructor as a Lazy</param>
        /// <param name="restrictionsProvider">Lazy&lt;IRestrictionsProvider&gt; The restrictions provider is used to provide the queries
        /// a current list of restricted items the logged in user is able to access. The restrictions provider is injected to the constructor as a Lazy</param>
        /// <returns>StatementService</returns>
        public static StatementsService CreateWithMasterConnectionString(string masterConnectionString, Lazy<IAuthorisationRequestor> authorisationRequestor, Lazy<IRestrictionsProvider> restrictionsProvider)
        {
            // The connection string is captured in the Lazy factory and only reaches FSEntities
            // when the context is first needed. Nothing about it is checked here.
            return new StatementsService(
                new Lazy<IFSEntities>(() => new FSEntities(masterConnectionString)),
                authorisationRequestor,
                restrictionsProvider
                );
        }

        #region Global Id service methods

        public StatementGuid GetGlobalIdFromId(StatementId id)
        {
            // Delegates with no authorisation check of its own.
            return WithoutAuth_GetGlobalIdFromId(id);
        }

        public StatementId GetIdFromGlobalId(StatementGuid globalId)
        {
            // Delegates with no authorisation check of its own.
            return WithoutAuth_GetIdFromGlobalId(globalId);
        }

        public StatementGuid WithoutAuth_GetGlobalIdFromId(StatementId id)
        {
            // Single throws InvalidOperationException when no row, or more than one row, has the
            // id. For example, id Value 7 finds the row with ID 7 and wraps its GlobalID.
            return StatementGuid.From(
                LazyFSEntities.Value.Statements.Single(u => u.ID == id.Value).GlobalID
            );
        }

        public StatementId WithoutAuth_GetIdFromGlobalId(StatementGuid globalId)
        {
            // Reverse of the lookup above. It also throws if the global id matches zero rows or
            // several rows.
            return StatementId.From(
                LazyFSEntities.Value.Statements.Single(u => u.GlobalID == globalId.Value).ID
            );
        }

        public void SetTopLevelDimensionGlobalIdForStatement(StatementId statementId, Guid tldGlobalId)
        {
            // Throws through Single if the id matches no statement or more than one.
            var statement = LazyFSEntities.Value.Statements.Single(u => u.ID == statementId.Value);
            statement.TopLevelDimensionGlobalID = tldGlobalId;
            // Saves directly on the shared context rather than through a unit-of-work decorator,
            // with no authorisation check.
            LazyFSEntities.Value.SaveChanges();
        }

        #endregion

    }
}
