/*
 * Holds the ID of the budget mapping that DeleteBudgetMappingHandler removes.
 */
namespace Dorlavex.FS.Handlers.DeleteBudgetMapping
{
	public class DeleteBudgetMappingCommand
	{
		public int BudgetMappingID { get; set; }
	}
}
