/*
 * Wraps a command handler so that the database named by the command's DatabaseID is checked with
 * AuthoriseQueryByID before the wrapped handler runs. The wrapped handler is reached only if that
 * check returns without throwing.
 */
using Dorlavex.Master.Authorisers.Databases;
using Shared.CQS;
using System;

namespace Dorlavex.Master.BFP.Authorisation
{
    /// <summary>
    /// Authorises whether a user can read the specified database.
    /// </summary>
    internal class AuthoriseDatabaseReadAccessForBFPAction<TCommand> : ICommandHandler<TCommand> where TCommand : IHasDatabaseID
    {
        public AuthoriseDatabaseReadAccessForBFPAction(ICommandHandler<TCommand> decorated, IDatabaseAuthoriser databaseAuthoriser)
        {
            Decorated = decorated ?? throw new ArgumentNullException(nameof(decorated));
            DatabaseAuthoriser = databaseAuthoriser;
        }

        private IDatabaseAuthoriser DatabaseAuthoriser { get; }
        private ICommandHandler<TCommand> Decorated { get; }
        public void Handle(TCommand command)
        {
            // The check has to run before Decorated.Handle, so a rejected request does no work.
            DatabaseAuthoriser.AuthoriseQueryByID(command.DatabaseID);
            Decorated.Handle(command);
        }
    }
}
