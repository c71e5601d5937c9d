/*
 * Serves data items whose source is inline SQL. The FROM source comes straight from the item's
 * SubSelect. Views are still created per SyncItemUsage through strategies from the factory and
 * remembered in a dictionary, so each usage is created once and dropped later.
 */
using NLog;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Helpers.DatabaseBuild.DataItem;
using Dorlavex.Master.Models.Project;
using System.Collections.Generic;

namespace Dorlavex.Master.Helpers.DatabaseBuild
{
    internal class DataItemInlineSqlManager : IDataItemViewManager
    {
        private static readonly NLog.Logger Logger = LogManager.GetCurrentClassLogger();
        private Dictionary<SyncItemUsage, DataItemViewStrategy> ViewStrategies { get; } = new Dictionary<SyncItemUsage, DataItemViewStrategy>();

        public DataItemInlineSqlManager(
            IDataItemViewStrategyFactory viewStrategyFactory)
        {
            ViewStrategyFactory = viewStrategyFactory;
        }

        private IDataItemViewStrategyFactory ViewStrategyFactory { get; }

        public void CreateViews(IEnumerable<SyncItemUsage> syncItemUsages)
        {
            // Create Sync Views
            foreach (SyncItemUsage syncItemUsage in syncItemUsages)
            {
                // A strategy is recorded only after its CreateViews returns. If that call throws,
                // the usage is not tracked and TryDropViews will not drop it.
                if (!ViewStrategies.ContainsKey(syncItemUsage))
                {
                    DataItemViewStrategy newViewStrategy = ViewStrategyFactory.GetViewStrategy(syncItemUsage);
                    newViewStrategy.CreateViews(syncItemUsage);
                    ViewStrategies.Add(syncItemUsage, newViewStrategy);
                }
            }
        }

        public string GetFullyQualifiedFromSource(DataItems dataItem)
        {
            // Throws when the data item carries no SubSelect.
            return dataItem.SubSelect.GetValueOrThrow().SQL;
        }

        /// <summary>
        /// Drops every recorded usage, then clears the dictionary so a second call does nothing. If
        /// a DropViews throws, Clear is not reached and all entries stay recorded.
        /// </summary>
        public void TryDropViews()
        {
            foreach (var syncItemUsage in ViewStrategies.Keys)
            {
                ViewStrategies[syncItemUsage].DropViews(syncItemUsage);
            }
            ViewStrategies.Clear();
        }
    }
}
