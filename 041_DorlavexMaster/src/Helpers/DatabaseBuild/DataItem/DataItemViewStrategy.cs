/*
 * Base for strategies that create and drop a data item's build views. CreateViews must be
 * implemented, DropViews does nothing unless overridden, and all view names follow one shared
 * pattern.
 */
using Dorlavex.Master.Models.Project;

namespace Dorlavex.Master.Helpers.DatabaseBuild.DataItem
{
    public abstract class DataItemViewStrategy
    {
        protected DataItemViewStrategy()
        {

        }

        public abstract void CreateViews(SyncItemUsage usage);

        public virtual void DropViews(SyncItemUsage usage)
        {

        }

        public static string GetViewName(DataItems dataItem) => $"vw_Build_Item{dataItem.id}_{dataItem.InstanceID}";
    }
}
