/*
 * Drops statements of type Trial Balance from an update-statements command. It then passes a
 * rebuilt command, with the same database ID and external validator factories, to the wrapped
 * handler.
 */
using System;
using System.Linq;
using Dorlavex.FS.Models;
using Shared.CQS;

namespace Dorlavex.FS.Handlers.UpdateStatementsForDatabase
{
    internal class UpdateJustCustomisableStatementsDecorator : ICommandHandler<UpdateStatementsForDatabaseCommand>
    {
        public UpdateJustCustomisableStatementsDecorator(ICommandHandler<UpdateStatementsForDatabaseCommand> decorated)
        {
            Decorated = decorated ?? throw new ArgumentNullException(paramName: nameof(decorated));
        }

        private ICommandHandler<UpdateStatementsForDatabaseCommand> Decorated { get; }

        public void Handle(UpdateStatementsForDatabaseCommand command)
        {
            // Where is deferred, so the filter reruns each time the new command's Models is
            // enumerated.
            var justCustomisableStatements = command.Models.Where(IsStatementCustomisable);

            Decorated.Handle(
                new UpdateStatementsForDatabaseCommand(command.DatabaseID, justCustomisableStatements, command.ExternalValidatorFactories.ToArray()));
        }

        private bool IsStatementCustomisable(Statement statement)
        {
            // This is plain string equality, so only an exact, case-matching type is excluded.
            return statement.Type != "Trial Balance";
        }
    }
}
