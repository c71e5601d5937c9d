/*
 * Wraps a query handler so that the query's budget must match, by name, a stream the requesting
 * user can see in the query's database. It opens a restricted database instance for DatabaseID,
 * lists the user's streams, and hands them with the budget lookup to UserStreamAccess before
 * delegating.
 */
using Dorlavex.Master.BuiltDatabase;
using Dorlavex.SharedModels;
using Shared.CQS;
using System;

namespace Dorlavex.Master.BFP.Authorisation
{
    internal class AuthoriseStreamAccessForBFPQuery<TQuery, TResponse> : IQueryHandler<TQuery, TResponse>
        where TQuery : IHasBudgetIDAndDatabaseID, IQuery<TResponse>
    {
        public AuthoriseStreamAccessForBFPQuery(IQueryHandler<TQuery, TResponse> decorated, IAuthorisationRequestor authorisationRequestor, IRestrictedDatabaseFactory databaseFactory, IQueryHandler<BudgetRetrieval.GetBudgetQuery, Models.Budget> getBudgetHandler)
        {
            Decorated = decorated ?? throw new ArgumentNullException(nameof(decorated));
            AuthorisationRequestor = authorisationRequestor;
            DatabaseFactory = databaseFactory;
            GetBudget = getBudgetHandler;
        }

        private IRestrictedDatabaseFactory DatabaseFactory { get; }
        private IQueryHandler<BudgetRetrieval.GetBudgetQuery, Models.Budget> GetBudget { get; }
        private IAuthorisationRequestor AuthorisationRequestor { get; }
        private IQueryHandler<TQuery, TResponse> Decorated { get; }

        public TResponse Handle(TQuery query)
        {
            var databaseInstance = DatabaseFactory.CreateFromDatabaseID(query.DatabaseID);
            var availableStreams = databaseInstance.GetStreamsForUser(AuthorisationRequestor.ID);

            // If the budget is missing or no stream name matches, Authorise throws, so the wrapped
            // query never runs and nothing is returned.
            new UserStreamAccess(availableStreams, GetBudget, query.BudgetID, query.DatabaseID).Authorise();

            return Decorated.Handle(query);
        }
    }
}
