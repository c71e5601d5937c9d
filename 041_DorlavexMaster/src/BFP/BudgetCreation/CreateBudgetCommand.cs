/*
 * Carries a budget to create plus the creating user's ID and name; the BudgetID and DatabaseID
 * properties satisfy IHasBudgetIDAndDatabaseID.
 */
using Dorlavex.Master.BFP.Models;

namespace Dorlavex.Master.BFP.BudgetCreation
{
    public class CreateBudgetCommand : IHasBudgetIDAndDatabaseID
    {
        public Budget Budget { get; set; }
        public int BudgetID { get; set; }
        public int? CreatingUserID { get; set; }
        public string CreatingUserName { get; set; }
        public int DatabaseID { get; set; }
    }
}
