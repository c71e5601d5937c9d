/*
 * Wraps a command handler so that the command's budget must match, by name, a stream the
 * requesting user can see in the command's database. It opens a restricted database instance for
 * DatabaseID, lists the user's streams, and passes them with the budget lookup to
 * UserStreamAccess, which throws if the budget is missing or not visible.
 */
using Dorlavex.Master.BuiltDatabase;
using Dorlavex.SharedModels;
using Shared.CQS;
using System;

namespace Dorlavex.Master.BFP.Authorisation
{
    internal class AuthoriseStreamAccessForBFPAction<TCommand> : ICommandHandler<TCommand>
        where TCommand : IHasBudgetIDAndDatabaseID
    {
        public AuthoriseStreamAccessForBFPAction(ICommandHandler<TCommand> decorated, IAuthorisationRequestor authorisationRequestor, IRestrictedDatabaseFactory databaseFactory, IQueryHandler<BudgetRetrieval.GetBudgetQuery, Models.Budget> getBudgetHandler)
        {
            DatabaseFactory = databaseFactory;
            Decorated = decorated ?? throw new ArgumentNullException(nameof(decorated));
            AuthorisationRequestor = authorisationRequestor;
            GetBudget = getBudgetHandler;
        }

        private IQueryHandler<BudgetRetrieval.GetBudgetQuery, Models.Budget> GetBudget { get; }
        private IAuthorisationRequestor AuthorisationRequestor { get; }
        private ICommandHandler<TCommand> Decorated { get; }
        private IRestrictedDatabaseFactory DatabaseFactory { get; }

        public void Handle(TCommand command)
        {
            var databaseInstance = DatabaseFactory.CreateFromDatabaseID(command.DatabaseID);
            var availableStreams = databaseInstance.GetStreamsForUser(AuthorisationRequestor.ID);

            // Authorise returns normally only on success. Any exception it throws stops the
            // command before Decorated is invoked.
            new UserStreamAccess(availableStreams, GetBudget, command.BudgetID, command.DatabaseID).Authorise();

            Decorated.Handle(command);
        }
    }
}
