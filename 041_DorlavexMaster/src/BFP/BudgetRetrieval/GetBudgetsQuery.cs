/*
 * Asks for all budgets of one database; its inputs, including DatabaseID, come from the base
 * class.
 */
using System.Collections.Generic;
using Dorlavex.Master.BFP.Models;

namespace Dorlavex.Master.BFP.BudgetRetrieval
{
    public class GetBudgetsQuery : BFPQueryBaseWithDatabaseID<IEnumerable<Dorlavex.Master.BFP.Models.Budget>>
    {
    }
}
