/*
 * Abstract base for query objects that carry both a budget ID and a database ID, both set through
 * the constructor and still settable afterwards.
 */
using Shared.CQS;

namespace Dorlavex.Master.BFP
{
    public abstract class BFPQueryBaseWithBudgetIDAndDatabaseID<TResponse> : IHasBudgetIDAndDatabaseID, IHasDatabaseID, IQuery<TResponse>
    {
        protected BFPQueryBaseWithBudgetIDAndDatabaseID(int databaseID, int budgetID)
        {
            DatabaseID = databaseID;
            BudgetID = budgetID;
        }

        public int BudgetID { get; set; }
        public int DatabaseID { get; set; }
    }
}
