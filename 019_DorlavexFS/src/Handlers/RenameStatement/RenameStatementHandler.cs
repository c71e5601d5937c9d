/*
 * Renames a stored statement in place and refuses default statements; only the tracked entity is
 * changed, and nothing is saved here.
 */
using System;
using System.Data.Entity;
using Shared.ContextHelpers;
using Shared.CQS;
using Shared.Exceptions;
using Dorlavex.FS.Entities;

namespace Dorlavex.FS.Handlers.RenameStatement
{
    public class RenameStatementHandler : ICommandHandler<Master.Handlers.RenameStatement.RenameStatementCommand>
    {

        public DbSet<EFStatement> Statements { get; }

        public RenameStatementHandler(
            DbSet<EFStatement> statements)
        {
            Statements = statements ?? throw new ArgumentNullException(nameof(statements));
        }

        /// <inheritdoc />
        public void Handle(Master.Handlers.RenameStatement.RenameStatementCommand command)
        {
            var statement = Statements.FindOrThrowNotFound(command.Statement.ID);

            // The default check reads the stored entity rather than the command's model, so the
            // flag sent in the command plays no part in it.
            if (statement.IsDefault)
            {
                throw new NotValidException("RenameStatementCommand", "Cannot rename statement","A default statement cannot be renamed.");
            }

            // Name Validation is done by RenameStatementValidationDecorator

            statement.Name = command.NewStatementName;
        }
    }
}
