/*
 * Assembles command and query handlers for budget mappings over one lazily created entity context
 * and a lazily obtained authorisation requestor. Each property read builds a fresh handler chain,
 * and reading any handler property forces the context into existence, as do command properties for
 * the requestor. Create and update chains nest an authorisation decorator outside a validation
 * decorator outside a unit-of-work decorator around the handler, while delete omits the validation
 * layer. Dispose releases the context only if it was ever created.
 */
using System;
using Shared.CQS;
using Dorlavex.FS.Entities;
using Dorlavex.FS.Handlers;
using Dorlavex.FS.Mapping;
using Dorlavex.FS.Models;
using System.Collections.Generic;
using Dorlavex.FS.Handlers.CreateNewBudgetMapping;
using Dorlavex.FS.Handlers.DeleteBudgetMapping;
using Dorlavex.FS.Handlers.GetBudgetMappingByID;
using Dorlavex.FS.Handlers.GetBudgetMappingsByDatabaseID;
using Dorlavex.FS.Handlers.UpdateBudgetMapping;
using Dorlavex.SharedModels;

namespace Dorlavex.FS
{
    public sealed class BudgetMappingsService : IBudgetMappingsService, IDisposable
    {
        /// <summary>
        /// Every handler this instance builds shares this one context, so handlers from one service
        /// see the same tracked state; its Value is first read when a handler property is accessed.
        /// </summary>
        private readonly Lazy<IFSEntities> _fsEntities;
        private readonly Lazy<IAuthorisationRequestor> _authorisationRequestor;

        /// <summary>
        /// Nothing connects here: the context is constructed from the connection string only on the
        /// first read of its Value.
        /// </summary>
        public static BudgetMappingsService CreateWithMasterConnectionString(string masterConnectionString, Lazy<IAuthorisationRequestor> authorisationRequestor)
        {
            return new BudgetMappingsService(new Lazy<IFSEntities>(() => new FSEntities(masterConnectionString)), authorisationRequestor);
        }

        public BudgetMappingsService(Lazy<IFSEntities> fsEntities, Lazy<IAuthorisationRequestor> authorisationRequestor)
        {
            _fsEntities = fsEntities;
            _authorisationRequestor = authorisationRequestor;
        }

        public IQueryHandler<GetBudgetMappingByIDQuery, BudgetMapping> GetBudgetMappingByID =>
            new GetBudgetMappingByIDHandler(_fsEntities.Value.BudgetMappings, _fsEntities.Value.BudgetMappingStatisticalStreams, Mapper.Instance);

        public IQueryHandler<GetBudgetMappingsByDatabaseIDQuery, IEnumerable<BudgetMapping>> GetBudgetMappingsByDatabaseID =>
            new GetBudgetMappingsByDatabaseIDHandler(_fsEntities.Value.BudgetMappings, Mapper.Instance);

        /// <summary>
        /// The inner handler and the validation decorator receive the same BudgetMappings and
        /// statistical-stream sets and mapper, so validation sees the data the handler will change.
        /// </summary>
        public ICommandHandler<CreateNewBudgetMappingCommand>
            CreateNewBudgetMapping => new AuthoriseUserForFinancialStatementsManagementAction<CreateNewBudgetMappingCommand>(
            new BudgetMappingValidationDecorator<CreateNewBudgetMappingCommand>(
            new CommandUnitOfWorkDecorator<CreateNewBudgetMappingCommand, IFSEntities>(
                _fsEntities.Value, new CreateNewBudgetMappingHandler(
                    _fsEntities.Value.BudgetMappings, _fsEntities.Value.BudgetMappingStatisticalStreams, Mapper.Instance)),
                _fsEntities.Value.BudgetMappings, _fsEntities.Value.BudgetMappingStatisticalStreams, Mapper.Instance),
                _authorisationRequestor.Value);

        public ICommandHandler<UpdateBudgetMappingCommand>
            UpdateBudgetMapping => new AuthoriseUserForFinancialStatementsManagementAction<UpdateBudgetMappingCommand>(
            new BudgetMappingValidationDecorator<UpdateBudgetMappingCommand>(
            new CommandUnitOfWorkDecorator<UpdateBudgetMappingCommand, IFSEntities>(
                _fsEntities.Value, new UpdateBudgetMappingHandler(
                    _fsEntities.Value.BudgetMappings, _fsEntities.Value.BudgetMappingStatisticalStreams, Mapper.Instance)),
                _fsEntities.Value.BudgetMappings, _fsEntities.Value.BudgetMappingStatisticalStreams, Mapper.Instance),
                _authorisationRequestor.Value);

        /// <summary>
        /// The delete handler receives only the two entity sets, with no mapper.
        /// </summary>
        public ICommandHandler<DeleteBudgetMappingCommand> DeleteBudgetMapping => new AuthoriseUserForFinancialStatementsManagementAction<DeleteBudgetMappingCommand>(
            new CommandUnitOfWorkDecorator<DeleteBudgetMappingCommand, IFSEntities>(
                _fsEntities.Value, new DeleteBudgetMappingHandler(
                    _fsEntities.Value.BudgetMappings, _fsEntities.Value.BudgetMappingStatisticalStreams)),
                _authorisationRequestor.Value);

        public void Dispose()
        {
            Dispose(true);
        }

        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Checking IsValueCreated avoids building a context only to dispose it, for
                // example when no handler property was ever read.
                if (_fsEntities.IsValueCreated)
                {
                    _fsEntities.Value.Dispose();
                }
            }
        }
    }
}
