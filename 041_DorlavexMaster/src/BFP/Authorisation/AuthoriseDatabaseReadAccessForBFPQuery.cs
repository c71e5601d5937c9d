/*
 * Wraps a query handler so that the database named by the query's DatabaseID is checked with
 * AuthoriseQueryByID before the wrapped handler runs. The wrapped handler's response is returned
 * only if that check returns without throwing.
 */
using Dorlavex.Master.Authorisers.Databases;
using Shared.CQS;
using System;

namespace Dorlavex.Master.BFP.Authorisation
{
    /// <summary>
    /// Authorises whether a user can read the specified database.
    /// </summary>
    internal class AuthoriseDatabaseReadAccessForBFPQuery<TQuery, TResponse> : IQueryHandler<TQuery, TResponse>
        where TQuery : IHasDatabaseID, IQuery<TResponse>
    {
        public AuthoriseDatabaseReadAccessForBFPQuery(IQueryHandler<TQuery, TResponse> decorated, IDatabaseAuthoriser databaseAuthoriser)
        {
            Decorated = decorated ?? throw new ArgumentNullException(nameof(decorated));
            DatabaseAuthoriser = databaseAuthoriser;
        }

        private IDatabaseAuthoriser DatabaseAuthoriser { get; }
        private IQueryHandler<TQuery, TResponse> Decorated { get; }
        public TResponse Handle(TQuery query)
        {
            // Running the check first means no data is read for a database the requester is
            // refused.
            DatabaseAuthoriser.AuthoriseQueryByID(query.DatabaseID);
            return Decorated.Handle(query);
        }
    }
}
