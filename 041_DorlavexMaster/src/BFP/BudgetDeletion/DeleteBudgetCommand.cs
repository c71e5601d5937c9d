/*
 * Identifies the budget to delete and the deleting user; the user ID and name can be set only by
 * the constructor or from inside this assembly.
 */
namespace Dorlavex.Master.BFP.BudgetDeletion
{
    public class DeleteBudgetCommand : IHasBudgetIDAndDatabaseID
    {
        public DeleteBudgetCommand(int databaseID, int budgetID, int deletingUserID, string deletingUserName)
        {
            DatabaseID = databaseID;
            BudgetID = budgetID;
            DeletingUserID = deletingUserID;
            DeletingUserName = deletingUserName;
        }

        public int BudgetID { get; set; }

        public int DatabaseID { get; set; }

        public int? DeletingUserID { get; internal set; }

        public string DeletingUserName { get; internal set; }
    }
}
