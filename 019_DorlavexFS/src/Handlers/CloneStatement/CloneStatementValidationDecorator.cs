/*
 * Wraps a clone command handler and validates the statement before passing the command on. It
 * loads every statement of the same database, maps them to models and builds a validator from
 * them. If that validator returns any messages, it throws NotValidException, so the wrapped
 * handler runs only for a statement that passes.
 */
using AutoMapper;
using Dorlavex.FS.Entities;
using Dorlavex.FS.Models;
using Dorlavex.FS.Validation;
using Shared.CQS;
using Shared.Exceptions;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

namespace Dorlavex.FS.Handlers.CloneStatement
{
    internal class CloneStatementValidationDecorator<TCommand> : ICommandHandler<TCommand>
        where TCommand : CloneStatementCommand
    {
        private ISingularModelValidatorFactory<Statement> CloneStatementValidatorFactory { get; } =
            new CloneStatementValidatorFactory();

        public CloneStatementValidationDecorator(
            ICommandHandler<TCommand> decorated,
            DbSet<EFStatement> dbSetStatement,
            IMapper mapper)
        {
            Decorated = decorated ?? throw new ArgumentNullException(nameof(decorated));
            DbSetStatement = dbSetStatement ?? throw new ArgumentNullException(nameof(dbSetStatement));
            Mapper = mapper ?? throw new ArgumentNullException(nameof(mapper));
        }

        private DbSet<EFStatement> DbSetStatement { get; }

        private ICommandHandler<TCommand> Decorated { get; }

        private IMapper Mapper { get; }

        public void Handle(TCommand command)
        {
            Validate(command.Statement);

            Decorated.Handle(command);
        }

        private void Validate(Statement statement)
        {
            // There is no IsDeleted filter, so deleted statements are part of the comparison set
            // too.
            var existingStatements = Mapper.Map<List<Statement>>(DbSetStatement.Where(s => s.DatabaseID == statement.DatabaseID).ToList());
            var messages = CloneStatementValidatorFactory
                .CreateValidator(existingStatements)
                .ValidateAndReturnMessages(statement);

            if (messages.Any())
            {
                // Throwing here stops before Decorated.Handle, so nothing is staged for a rejected
                // clone.
                throw new NotValidException(new Shared.Validation.Report(null, null, messages));
            }
        }
    }
}
