/*
 * Request body that carries only the new name for a budget.
 */
namespace Dorlavex.Models.BFP
{
    public class RenameBudgetRequest
    {
        public string Name { get; set; }
    }
}
