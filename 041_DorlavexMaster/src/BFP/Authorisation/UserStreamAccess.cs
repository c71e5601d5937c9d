/*
 * Decides whether a budget is visible to a user by comparing the budget's name with the names of
 * the streams that user may access. Authorise loads the budget through the injected query handler.
 * It throws NotFoundException when the result is null and NotAuthorisedException when no stream
 * name matches, and it returns nothing on success.
 */
using Dorlavex.Database.Metadata;
using Dorlavex.SharedModels;
using Shared.CQS;
using Shared.Exceptions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.Master.BFP.Authorisation
{
    internal class UserStreamAccess
    {
        public UserStreamAccess(List<Stream> usersAvailableStreams, IQueryHandler<BudgetRetrieval.GetBudgetQuery, Models.Budget> getBudget, int budgetID, int databaseID)
        {
            UsersAvailableStreams = usersAvailableStreams ?? throw new ArgumentNullException(nameof(usersAvailableStreams));
            GetBudget = getBudget ?? throw new ArgumentNullException(nameof(getBudget));
            BudgetID = budgetID;
            DatabaseID = databaseID;
        }

        private List<Stream> UsersAvailableStreams { get; }
        private IQueryHandler<BudgetRetrieval.GetBudgetQuery, Models.Budget> GetBudget { get; }
        private int DatabaseID { get; }
        private int BudgetID { get; }

        public void Authorise()
        {
            var budgetToAuthorise = GetBudget.Handle(new BudgetRetrieval.GetBudgetQuery(DatabaseID, BudgetID))
                ?? throw new NotFoundException(typeof(Models.Budget));

            var availableStreamNames = UsersAvailableStreams.Select(stream => stream.Name);
            // Names are compared with ordinal, case-sensitive string equality, so a budget named
            // "Sales" is refused if the only stream is "sales". An empty stream list refuses every
            // budget.
            if (!availableStreamNames.Contains(budgetToAuthorise.Name))
            {
                throw new NotAuthorisedException($"You cannot access budget: '{budgetToAuthorise.Name}'");
            }
        }
    }
}
