/*
 * Defines a query for a Budget, passing a database ID and budget ID straight to its base.
 */
using Dorlavex.Master.BFP.Models;


namespace Dorlavex.Master.BFP.BudgetRetrieval
{
    public class GetBudgetQuery : BFPQueryBaseWithBudgetIDAndDatabaseID<Budget>
    {
        public GetBudgetQuery(int databaseID, int budgetID) : base(databaseID, budgetID)
        {
        }
    }
}
