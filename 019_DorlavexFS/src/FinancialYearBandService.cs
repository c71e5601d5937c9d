/*
 * Builds handlers for financial year bands over a shared entity context and authorisation
 * requestor. Creation nests authorisation, validation and a unit of work around the handler;
 * deletion omits validation; the query is returned unwrapped. There is no update handler. Each
 * property read builds a new chain.
 */
using Shared.CQS;
using Dorlavex.FS.Entities;
using Dorlavex.FS.Handlers;
using Dorlavex.FS.Handlers.FinancialYearBand;
using Dorlavex.FS.Mapping;
using Dorlavex.FS.Models;
using System.Collections.Generic;
using Dorlavex.SharedModels;

namespace Dorlavex.FS
{
    public class FinancialYearBandService : IFinancialYearBandService
    {
        private readonly IFSEntities _fsEntities;
        private readonly IAuthorisationRequestor _authorisationRequestor;

        public FinancialYearBandService(IFSEntities fsEntities, IAuthorisationRequestor authorisationRequestor)
        {
            _fsEntities = fsEntities;
            _authorisationRequestor = authorisationRequestor;
        }

        /// <summary>
        /// Unlike the validation decorators in the other services here, this one receives only the
        /// inner chain, with no entity set or mapper.
        /// </summary>
        public ICommandHandler<CreateNewFinancialYearBandCommand>
            CreateNewFinancialYearBand => new AuthoriseUserForFinancialStatementsManagementAction<CreateNewFinancialYearBandCommand>(
            new FinancialYearBandValidationDecorator<CreateNewFinancialYearBandCommand>(
            new CommandUnitOfWorkDecorator<CreateNewFinancialYearBandCommand, IFSEntities>(
                _fsEntities, new CreateNewFinancialYearBandHandler(
                    _fsEntities.FinancialYearBands, Mapper.Instance))),
                    _authorisationRequestor);

        /// <summary>
        /// Deletion goes straight from authorisation to the unit of work, passing only the
        /// FinancialYearBands set to its handler.
        /// </summary>
        public ICommandHandler<DeleteFinancialYearBandCommand> DeleteNewFinancialYearBand => new AuthoriseUserForFinancialStatementsManagementAction<DeleteFinancialYearBandCommand>(
            new CommandUnitOfWorkDecorator<DeleteFinancialYearBandCommand, IFSEntities>(
                _fsEntities, new DeleteFinancialYearBandHandler(
                    _fsEntities.FinancialYearBands)),
                    _authorisationRequestor);

        public IQueryHandler<GetFinancialYearBandsByDatabaseIDQuery, IEnumerable<FinancialYearBand>> GetFinancialYearBandsByDatabaseID =>
            new GetFinancialYearBandsByDatabaseIDHandler(_fsEntities.FinancialYearBands, Mapper.Instance);
    }
}
