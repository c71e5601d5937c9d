using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Entity;
using AutoMapper;
using Shared.CQS;
using Shared.Exceptions;
using Shared.Extensions;
using Shared.Validation;
using Dorlavex.FS.Entities;
using Dorlavex.FS.Validation;
using Dorlavex.Master.Handlers.RenameStatement;

namespace Dorlavex.FS.Handlers.RenameStatement
{
    /// <summary>
    /// Validates
    /// </summary>
    internal class RenameStatementValidationDecorator<TCommand> : ICommandHandler<TCommand>
        where TCommand : RenameStatementCommand
    {

        ISingularModelValidatorFactory<Models.Statement> StatementValidatorFactory { get; } = new StatementValidatorFactory();

        DbSet<EFStatement> DbSetStatement { get; }

        ICommandHandler<TCommand> Decorated { get; }

        IMapper Mapper { get; }

        public RenameStatementValidationDecorator(
            ICommandHandler<TCommand> decorated,
            DbSet<EFStatement> dbSetStatement,
            IMapper mapper)
        {
            Decorated = decorated ?? throw new ArgumentNullException(nameof(decorated));
            DbSetStatement = dbSetStatement ?? throw new ArgumentNullException(nameof(dbSetStatement));
            Mapper = mapper ?? throw new ArgumentNullException(nameof(mapper));
        }

        /// <inheritdoc />
        public void Handle(TCommand command)
        {
            // Validation runs first, so an invalid name throws before the wrapped handler changes
            // anything. The statement is checked under the new name, which the handler stores.
            var renamedStatement = new Models.Statement().CopyProperties(command.Statement);
            renamedStatement.Name = command.NewStatementName;
            Validate(renamedStatement);

            Decorated.Handle(command);
        }

        /// <summary>
        /// Throws a single NotValidException that carries every validation message.
        /// </summary>
        private void Validate(Models.Statement statement)
        {
            // Compares against the statements of the same database, leaving out the row with the
            // model's ID so it is not flagged as clashing with itself. The rows are
            // loaded before mapping.
            var allOtherStatementsForStatementDatabase = Mapper.Map<List<Models.Statement>>(DbSetStatement.Where(s =>
                s.DatabaseID == statement.DatabaseID && s.ID != statement.ID)
                .ToList());

            var messages = StatementValidatorFactory
                .CreateValidator(allOtherStatementsForStatementDatabase)
                .ValidateAndReturnMessages(statement);

            // All messages are reported together, not just the first one.
            if (messages.Any())
            {
                throw new NotValidException(new Report(messages: messages));
            }
        }

    }
}
