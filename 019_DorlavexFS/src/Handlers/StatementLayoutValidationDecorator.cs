/*
 * Validates the layout on a statement layout mutation command before the wrapped handler runs. It
 * loads the other layouts of the command's database, maps them to models and builds a validator
 * through StatementLayoutValidatorFactory with those layouts as the comparison set. Any message
 * stops the command with a NotValidException carrying all messages; only a result with no messages
 * reaches the inner handler.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using AutoMapper;
using Dorlavex.FS.Entities;
using Dorlavex.FS.Models;
using Dorlavex.FS.Validation;
using Shared.CQS;
using Shared.Exceptions;
using Shared.Validation;

namespace Dorlavex.FS.Handlers
{
    public class StatementLayoutValidationDecorator<TCommand> : ICommandHandler<TCommand> where TCommand : StatementLayout.IStatementLayoutMutationCommand
    {
        private ICommandHandler<TCommand> _decorated;
        private DbSet<EFStatementLayout> _dbStatementLayouts;

        public StatementLayoutValidationDecorator(ICommandHandler<TCommand> decorated, DbSet<EFStatementLayout> dbStatementLayouts, IMapper mapper)
        {
            _decorated = decorated ?? throw new ArgumentNullException(nameof(decorated));
            _dbStatementLayouts = dbStatementLayouts ?? throw new ArgumentNullException(nameof(dbStatementLayouts));
            _mapper = mapper ?? throw new ArgumentNullException(nameof(mapper));
        }

        private IMapper _mapper { get; }
        /// <summary>
        /// One factory instance per decorator, created when the decorator is constructed.
        /// </summary>
        private ISingularModelValidatorFactory<Models.StatementLayout> StatementLayoutValidatorFactory { get; } = new StatementLayoutValidatorFactory();

        public void Handle(TCommand command)
        {
            Validate(command.StatementLayout, command.DatabaseID);
            _decorated.Handle(command);
        }

        private void Validate(Models.StatementLayout statementLayout, int databaseID)
        {
            // Leaving out the layout's own ID keeps an update from being compared with its stored
            // copy. Layouts are kept by the command's DatabaseID, not by any value on the layout
            // model.
            var existingStatementLayouts =
                _mapper.Map<List<Models.StatementLayout>>(_dbStatementLayouts.Where(layout => layout.ID != statementLayout.ID && layout.DatabaseID == databaseID).ToList());

            // Null is passed for the external validator factories, so only the factory's own
            // checks apply.
            var messages = StatementLayoutValidatorFactory.CreateValidator(existingStatementLayouts, null).ValidateAndReturnMessages(statementLayout);

            if (messages.Any())
            {
                throw new NotValidException(new Report(messages: messages));
            }
        }
    }
}
