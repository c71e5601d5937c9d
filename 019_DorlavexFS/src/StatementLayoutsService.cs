/*
 * Builds the handler chains for statement layout commands and queries around one injected
 * IFSEntities instance and one authorisation requestor. Each property constructs a new chain every
 * time it is read, but all chains share the same injected dependencies. Command chains put an
 * authorisation action outermost and a unit-of-work decorator directly around the concrete
 * handler. Create and update also place a validation decorator between those two, while queries
 * are returned as bare handlers.
 */
using Dorlavex.FS.Entities;
using Dorlavex.FS.Handlers;
using Dorlavex.FS.Handlers.StatementLayout;
using Dorlavex.FS.Mapping;
using Dorlavex.FS.Models;
using Dorlavex.SharedModels;
using Shared.CQS;
using System.Collections.Generic;

namespace Dorlavex.FS
{
    public class StatementLayoutsService : IStatementLayoutsService
    {
        /// <summary>
        /// Shared by every chain: its StatementLayouts set goes to the handlers and validators, and
        /// the unit-of-work decorators take the whole object.
        /// </summary>
        private readonly IFSEntities _fsEntities;
        private readonly IAuthorisationRequestor _authorisationRequestor;

        public StatementLayoutsService(IFSEntities fsEntities, IAuthorisationRequestor authorisationRequestor)
        {
            _fsEntities = fsEntities;
            _authorisationRequestor = authorisationRequestor;
        }

        /// <summary>
        /// Nesting sets the call order: the outermost authorisation wrapper is handed the command
        /// before the validation decorator, which sits outside the unit-of-work decorator.
        /// </summary>
        public ICommandHandler<CreateNewStatementLayoutCommand> CreateNewStatementLayout =>
            new AuthoriseUserForFinancialStatementsManagementAction<CreateNewStatementLayoutCommand>(
                new StatementLayoutValidationDecorator<CreateNewStatementLayoutCommand>(
                    new CommandUnitOfWorkDecorator<CreateNewStatementLayoutCommand, IFSEntities>(_fsEntities,
                        new CreateNewStatementLayoutHandler(_fsEntities.StatementLayouts, Mapper.Instance)), _fsEntities.StatementLayouts, Mapper.Instance),
                _authorisationRequestor);

        public ICommandHandler<UpdateStatementLayoutCommand> UpdateStatementLayout => 
            new AuthoriseUserForFinancialStatementsManagementAction<UpdateStatementLayoutCommand>(
                new StatementLayoutValidationDecorator<UpdateStatementLayoutCommand>(
                    new CommandUnitOfWorkDecorator<UpdateStatementLayoutCommand, IFSEntities>(_fsEntities,
                        new UpdateStatementLayoutHandler(_fsEntities.StatementLayouts, Mapper.Instance)), _fsEntities.StatementLayouts, Mapper.Instance),
                _authorisationRequestor);

        /// <summary>
        /// Unlike create and update, no validation decorator sits between authorisation and the
        /// unit of work, and the handler is given no mapper.
        /// </summary>
        public ICommandHandler<DeleteStatementLayoutCommand> DeleteStatementLayout =>
            new AuthoriseUserForFinancialStatementsManagementAction<DeleteStatementLayoutCommand>(
                new CommandUnitOfWorkDecorator<DeleteStatementLayoutCommand, IFSEntities>(_fsEntities,
                    new DeleteStatementLayoutHandler(_fsEntities.StatementLayouts)),
                _authorisationRequestor);

        /// <summary>
        /// Queries get neither the authorisation nor the unit-of-work wrappers that the commands
        /// get.
        /// </summary>
        public IQueryHandler<GetStatementLayoutsByDatabaseIDQuery, IEnumerable<StatementLayout>>
            GetStatementLayoutsByDatabaseID =>
            new GetStatementLayoutsByDatabaseIDHandler(_fsEntities.StatementLayouts, Mapper.Instance);

        public IQueryHandler<GetStatementLayoutByNameAndDatabaseIDQuery, StatementLayout> 
            GetStatementLayoutByNameAndDatabaseID =>
            new GetStatementLayoutByNameAndDatabaseIDHandler(_fsEntities.StatementLayouts, Mapper.Instance);
    }
}
