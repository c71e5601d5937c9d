/*
 * Builds one IBudgetSyncItem from a given Budget.
 */
using Dorlavex.Master.BFP.Models;
using Dorlavex.Master.Constants;

namespace Dorlavex.Master.BFP.BudgetCreation
{
    public interface IBudgetSyncItemFactory
    {
        IBudgetSyncItem CreateFromBudget(Budget budget);
    }
}
