/*
 * Mutation command that carries an edited budget mapping and the ID of its database.
 */
using Dorlavex.FS.Models;
using Shared.CQS;

namespace Dorlavex.FS.Handlers.UpdateBudgetMapping
{
    public class UpdateBudgetMappingCommand : IBudgetMappingMutationCommand
    {
        public BudgetMapping BudgetMapping { get; set; }

        public int DatabaseID { get; set; }
    }
}
