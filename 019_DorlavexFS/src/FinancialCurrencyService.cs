/*
 * Builds handlers for financial currencies over one shared entity context and authorisation
 * requestor. Create and update nest authorisation outside validation outside a unit of work around
 * the handler; delete skips validation; the two queries are returned without an authorisation
 * wrapper. Each property read constructs a new chain, so callers should keep the instance they
 * obtained for one operation.
 */
using Shared.CQS;
using Dorlavex.FS.Entities;
using Dorlavex.FS.Handlers;
using Dorlavex.FS.Handlers.FinancialCurrency;
using Dorlavex.FS.Mapping;
using Dorlavex.FS.Models;
using System.Collections.Generic;
using Dorlavex.SharedModels;

namespace Dorlavex.FS
{
    public class FinancialCurrencyService : IFinancialCurrencyService
    {
        private readonly IFSEntities _fsEntities;
        private readonly IAuthorisationRequestor _authorisationRequestor;

        public FinancialCurrencyService(IFSEntities fsEntities, IAuthorisationRequestor authorisationRequestor)
        {
            _fsEntities = fsEntities;
            _authorisationRequestor = authorisationRequestor;
        }

        /// <summary>
        /// The validation decorator receives the same FinancialCurrency set and mapper as the
        /// handler, so it checks against the records the handler writes.
        /// </summary>
        public ICommandHandler<CreateNewFinancialCurrencyCommand>
            CreateNewFinancialCurrency => new AuthoriseUserForFinancialStatementsManagementAction<CreateNewFinancialCurrencyCommand>(
            new FinancialCurrencyValidationDecorator<CreateNewFinancialCurrencyCommand>(
            new CommandUnitOfWorkDecorator<CreateNewFinancialCurrencyCommand, IFSEntities>(
                _fsEntities, new CreateNewFinancialCurrencyHandler(
                    _fsEntities.FinancialCurrency, Mapper.Instance)),
                _fsEntities.FinancialCurrency, Mapper.Instance),
                _authorisationRequestor);

        public ICommandHandler<UpdateFinancialCurrencyCommand>
            UpdateFinancialCurrency => new AuthoriseUserForFinancialStatementsManagementAction<UpdateFinancialCurrencyCommand>(
            new FinancialCurrencyValidationDecorator<UpdateFinancialCurrencyCommand>(
            new CommandUnitOfWorkDecorator<UpdateFinancialCurrencyCommand, IFSEntities>(
                _fsEntities, new UpdateFinancialCurrencyHandler(
                    _fsEntities.FinancialCurrency, Mapper.Instance)),
                _fsEntities.FinancialCurrency, Mapper.Instance),
                _authorisationRequestor);

        /// <summary>
        /// Only the entity set is passed to the delete handler, with no mapper.
        /// </summary>
        public ICommandHandler<DeleteFinancialCurrencyCommand> DeleteFinancialCurrency => new AuthoriseUserForFinancialStatementsManagementAction<DeleteFinancialCurrencyCommand>(
            new CommandUnitOfWorkDecorator<DeleteFinancialCurrencyCommand, IFSEntities>(
                _fsEntities, new DeleteFinancialCurrencyHandler(
                    _fsEntities.FinancialCurrency)),
                _authorisationRequestor);

        /// <summary>
        /// Reads are not wrapped by the authorisation decorator, so no check happens at this level
        /// for these handlers.
        /// </summary>
        public IQueryHandler<GetFinancialCurrencyByDatabaseIDQuery, FinancialCurrency> GetFinancialCurrencyByDatabaseID =>
            new GetFinancialCurrencyByDatabaseIDHandler(_fsEntities.FinancialCurrency, Mapper.Instance);

        /// <summary>
        /// Uses the parameterless handler shape, so callers invoke it without a query object.
        /// </summary>
        public IParameterlessQueryHandler<IEnumerable<FinancialCurrency>> GetAllFinancialCurrencies =>
            new GetAllFinancialCurrenciesHandler(_fsEntities.FinancialCurrency, Mapper.Instance);
    }
}
