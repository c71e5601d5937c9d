/*
 * Narrows a sequence of budgets to those whose name equals the name of a stream the requesting
 * user can access in the given database. Filter opens a restricted database instance for the ID,
 * collects the user's stream names into a set, and returns the matching budgets in their input
 * order.
 */
using Dorlavex.Database.Metadata;
using Dorlavex.Master.BuiltDatabase;
using Dorlavex.SharedModels;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.Master.BFP.Authorisation
{
    internal class UserStreamFilter : IStreamsFilter
    {
        public UserStreamFilter(IRestrictedDatabaseFactory databaseFactory, IAuthorisationRequestor authorisationRequestor)
        {
            DatabaseFactory = databaseFactory ?? throw new ArgumentNullException(nameof(databaseFactory));
            AuthorisationRequestor = authorisationRequestor ?? throw new ArgumentNullException(nameof(authorisationRequestor));
        }
        
        private IAuthorisationRequestor AuthorisationRequestor { get; }
        private IRestrictedDatabaseFactory DatabaseFactory { get; }

        public IEnumerable<Models.Budget> Filter(IEnumerable<Models.Budget> budgets, int databaseID)
        {
            var databaseInstance = DatabaseFactory.CreateFromDatabaseID(databaseID);
            var availableStreams = databaseInstance.GetStreamsForUser(AuthorisationRequestor.ID);

            var availableStreamNames = new HashSet<string>(availableStreams.Select(stream => stream.Name));
            // ToList enumerates the input now, so the returned list does not change with later
            // edits to the source sequence.
            return budgets.Where(budget => availableStreamNames.Contains(budget.Name)).ToList();
        }
    }
}
