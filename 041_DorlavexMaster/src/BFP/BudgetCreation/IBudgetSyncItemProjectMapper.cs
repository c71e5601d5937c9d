/*
 * Maps a budget sync item into a Project under a given budget name, and returns nothing.
 */
using Dorlavex.Master.Constants;
using Dorlavex.Master.Models.Project;

namespace Dorlavex.Master.BFP.BudgetCreation
{
    public interface IBudgetSyncItemProjectMapper
    {
        void MapItem(Project project, IBudgetSyncItem budgetSyncItem, string budgetName);
    }
}
