/*
 * Builds a BudgetSyncItem for a budget, so the handlers get sync items through an interface.
 */
using Dorlavex.Master.BFP.Models;

namespace Dorlavex.Master.BFP.BudgetCreation
{
    public class BudgetSyncItemFactory : IBudgetSyncItemFactory
    {
        public IBudgetSyncItem CreateFromBudget(Budget budget)
        {
            return new BudgetSyncItem(budget);
        }
    }
}
