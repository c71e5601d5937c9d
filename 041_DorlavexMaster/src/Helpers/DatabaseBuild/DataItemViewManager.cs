/*
 * Serves data items read through generated views. It tracks view strategies per SyncItemUsage the
 * same way as the inline-SQL manager: created once, dropped and forgotten together. A data item's
 * source is the three-part name of its view in the [sync] schema of the sync database.
 */
using NLog;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Helpers.DatabaseBuild.DataItem;
using Shared.Extensions;
using System;
using System.Collections.Generic;

namespace Dorlavex.Master.Helpers.DatabaseBuild
{
    internal class DataItemViewManager : IDataItemViewManager
    {
        private static readonly NLog.Logger Logger = LogManager.GetCurrentClassLogger();
        private Dictionary<SyncItemUsage, DataItemViewStrategy> ViewStrategies { get; } = new Dictionary<SyncItemUsage, DataItemViewStrategy>();

        public DataItemViewManager(
            IDataItemViewStrategyFactory viewStrategyFactory,
            string syncDatabaseName)
        {
            ViewStrategyFactory = viewStrategyFactory;
            SyncDatabaseName = syncDatabaseName;
        }

        private IDataItemViewStrategyFactory ViewStrategyFactory { get; }
        private string SyncDatabaseName { get; }


        public void CreateViews(IEnumerable<SyncItemUsage> syncItemUsages)
        {
            // Create Sync Views
            foreach (SyncItemUsage syncItemUsage in syncItemUsages)
            {
                // Usages already in the dictionary are skipped, so repeated or duplicate usages
                // create their views only once.
                if (!ViewStrategies.ContainsKey(syncItemUsage))
                {
                    DataItemViewStrategy newViewStrategy = ViewStrategyFactory.GetViewStrategy(syncItemUsage);
                    newViewStrategy.CreateViews(syncItemUsage);
                    ViewStrategies.Add(syncItemUsage, newViewStrategy);
                }
            }

        }

        public string GetFullyQualifiedFromSource(Models.Project.DataItems dataItem)
        {
            // A data item with inline SQL cannot be served here, because its source is the view
            // name rather than the SQL text.
            if (dataItem.SubSelect.HasValue)
            {
                throw new InvalidOperationException("View based Strategy should not have Inline SQL present");
            }

            // The result is the quoted sync database name, then "[sync]", then the quoted view
            // name, joined with dots.
            string viewName = DataItemViewStrategy.GetViewName(dataItem).QuoteIdentifier();
            string schemaName = "[sync]";
            string databaseName = SyncDatabaseName.QuoteIdentifier();

            return databaseName + "." + schemaName + "." + viewName;
        }

        public void TryDropViews()
        {
            // If one DropViews throws, the remaining usages are not dropped and the dictionary is
            // not cleared.
            foreach (var syncItemUsage in ViewStrategies.Keys)
            {
                ViewStrategies[syncItemUsage].DropViews(syncItemUsage);
            }
            ViewStrategies.Clear();
        }
    }
}
