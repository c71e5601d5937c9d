/*
 * Chooses the data item view strategy for a sync item usage.
 */
using Dorlavex.Master.Models.Project;

namespace Dorlavex.Master.Helpers.DatabaseBuild.DataItem
{
    public interface IDataItemViewStrategyFactory
    {
        DataItemViewStrategy GetViewStrategy(SyncItemUsage usage);
    }
}
