/*
 * Extends IHasDatabaseID with a settable BudgetID, so an implementing type carries both keys.
 */
namespace Dorlavex.Master.BFP
{
    public interface IHasBudgetIDAndDatabaseID : IHasDatabaseID
    {
        int BudgetID { get; set; }
    }
}
