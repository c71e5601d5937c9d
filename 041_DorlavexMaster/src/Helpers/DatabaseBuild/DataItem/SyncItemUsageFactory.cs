/*
 * Groups the data items of streams and dimensions by the sync data source each one resolves to,
 * giving one SyncItemUsage per distinct source. Each item also gets a reference count equal to its
 * number of "Dimension" mappings. Stream items get one more on top.
 */
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Master.Contexts.Item;
using Dorlavex.Master.Models.Project;
using Dorlavex.Sync.Server.ItemData;

namespace Dorlavex.Master.Helpers.DatabaseBuild.DataItem
{
    public class SyncItemUsageFactory
    {
        private readonly IItemContext _itemContext;

        public SyncItemUsageFactory(IItemContext itemContext)
        {
            _itemContext = itemContext;
        }

        public IEnumerable<SyncItemUsage> CreateAllSyncItemUsage(IEnumerable<Dimension> dimensions, IEnumerable<Stream> streams)
        {
            var usages = new Dictionary<ISyncItemDataSource, List<ProjectDataItemUsage>>();

            // For example, a stream item with two "Dimension" mappings counts 3, and the same item
            // under a dimension counts 2.
            var streamList = streams
                .SelectMany(s => s.DataItems)
                .Where(di => di != null)
                .Select(di => new ProjectDataItemUsage(
                              di,
                              di.mappings.Count(m => m.Type == "Dimension") + 1)
                           );

            var dimensionList = dimensions
                .SelectMany(d => d.DataItems)
                .Where(di => di != null)
                .Select(di => new ProjectDataItemUsage(
                              di,
                              di.mappings.Count(m => m.Type == "Dimension"))
                           );

            // Stream usages are added before dimension usages, so each group lists them in that
            // order.
            foreach (ProjectDataItemUsage usage in streamList.Concat(dimensionList))
            {
                // Grouping relies on the equality of the returned data source. Items that resolve
                // to equal sources share one usage.
                ISyncItemDataSource source =
                    _itemContext.GetDataSource(new SyncItemKey(usage.DataItem.id, usage.DataItem.asBudgetItem, usage.DataItem.budgetSplitType, usage.DataItem.workingDayCalendarID));

                if (usages.ContainsKey(source))
                {
                    usages[source].Add(usage);
                }
                else
                {
                    usages[source] = new List<ProjectDataItemUsage>() { usage };
                }
            }

            // The result is lazy. Each enumeration builds new SyncItemUsage objects, each with a
            // fresh InstanceID.
            return usages.Select(kv => new SyncItemUsage(kv.Key, kv.Value));
        }
    }
}
