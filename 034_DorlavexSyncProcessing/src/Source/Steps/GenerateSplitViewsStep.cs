using Dorlavex.Master.Abstractions.Connection;
using Dorlavex.Sync.Entities;
using Dorlavex.Sync.Processing.Events;
using Shared.EF.Context;
using Shared.EventBus;
using Shared.Extensions;
using Shared.Sql;
using Shared.Sql.Connection;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Text;
using Dorlavex.Sync.DataLoad;
using Dorlavex.Sync.DataLoad.Logging;
using Dorlavex.Constants.Sync;

namespace Dorlavex.Sync.Processing.Source.Steps
{
    internal class GenerateSplitViewsStep : Step
    {
        public GenerateSplitViewsStep(
            ISyncDbContext dbContext,
            IDbSet<EFItem> efItems,
            IIsolatedReadCommittedSyncSqlConnectionFactory syncSqlConnectionFactory,
            EFSource source,
            IEventBus eventBus)
        {
            DbContext = dbContext;
            EFItems = efItems;
            SyncSqlConnectionFactory = syncSqlConnectionFactory;
            Source = source;
            EventBus = eventBus;
        }

        public override string Identifier { get; } = nameof(GenerateSplitViewsStep);

        private ISyncDbContext DbContext { get; }
        private IDbSet<EFItem> EFItems { get; }
        private IIsolatedReadCommittedSyncSqlConnectionFactory SyncSqlConnectionFactory { get; }
        private EFSource Source { get; }
        private IEventBus EventBus { get; }

        protected override void StepImplementation()
        {
            // Length of the "SourceName_" prefix that split view names carry.
            var dataSourceNameLength = $"{Source.Name}_".Length;

            // Captured before any items are added below, so newly created split view items are
            // never treated as candidates for removal.
            var existingSourceSplitViews = Source.Items
                .Where(i => i.IsSplitView)
                .ToList();

            // Lazy query over the source's items; it is enumerated once by the loop below.
            var splitItemNames = Source.Items.Where(v => SplitViewUtilities.IsSplitItem(v.Name));

            var splitViewsBySourceWithoutPrefix = new Dictionary<string, List<string>>();

            foreach (var splitView in splitItemNames)
            {
                // Generate a split view name for each split item found, 
                // strip the prefix from any matching items,
                // return the name of the source the items belong to,
                // prefix the source name and add an operator for consolidating split items with similar names.
                // This should end up with a single value to compare to existing splitViews below
                var generatedSplitViewName = GetSplitViewName(splitView, Source);

                // Check an existing entry doesn't exist in any case
                generatedSplitViewName = splitViewsBySourceWithoutPrefix.Keys
                    .SingleOrDefault(k => k.ToLower() == generatedSplitViewName.ToLower()) ?? generatedSplitViewName;

                // If this is the first appearance of the view name in our dictionary, add a list ready for when the loop below re-iterates the items to add names to the list
                if (!splitViewsBySourceWithoutPrefix.Keys.Contains(generatedSplitViewName))
                {
                    splitViewsBySourceWithoutPrefix[generatedSplitViewName] = new List<string>();
                }

                splitViewsBySourceWithoutPrefix[generatedSplitViewName].Add(splitView.ObjectName);
            }

            // Strips the "Source_" prefix so keys compare with item names, e.g. "Shop_Orders"
            // becomes "Orders".
            var splitViewDataItemNames = splitViewsBySourceWithoutPrefix.Keys.Select(k => k.Substring(dataSourceNameLength));

            //Delete any extraneous user-specified split view items which no longer match items in the sync source.
            //For split views we DELETE split items to ease recovery if they are removed accidentally,
            //as opposed to any other item type where the only recovery option is to trigger a reconfigure.
            var splitViewsToRemove = existingSourceSplitViews.Where(i => !splitViewDataItemNames.Contains(i.Name)).ToList();
            foreach (var splitViewToDelete in splitViewsToRemove)
            {
                // The before-delete event is raised while the item is still in the context; the
                // after-delete event gets only the ID because the entity is gone.
                EventBus.Notify(new SplitViewBeforeDeleteEvent(splitViewToDelete));

                EFItems.Remove(splitViewToDelete);
                // Each deletion is saved on its own, so a failure part way leaves earlier
                // deletions committed.
                DbContext.SaveChanges();
                
                EventBus.Notify(new SplitViewDeletedEvent(splitViewToDelete.ID, Source));
            }

            #region Create split views on the sync (processed) database

            using (var connection = SyncSqlConnectionFactory.CreateSqlConnection())
            {
                foreach (var view in splitViewsBySourceWithoutPrefix)
                {
                    var dataItemName = view.Key.Substring(dataSourceNameLength);

                    // A non-split item whose name equals the full view name and whose view is
                    // missing blocks creation, and the whole step fails.
                    if (Source.Items.Any(i => i.Name == view.Key //Splitview already exists, but has changed to be a camera-added view
                                         && !i.IsSplitView
                                         && !connection.DoesViewExist(i.ObjectName.DoubleSingleQuotes(), "sync")))
                    {
                        //Splitview and camera view do match, but view does not exist. This is caused by the user creating camera items with the same in the same source as a splitview, and reconfigure guard has let us through.
                        throw new Exception($"Unable to create split view {dataItemName} for {Source.Name}. An item with the same name already exists.");
                    }

                    var dataItem = Source.Items.SingleOrDefault(i => i.Name == dataItemName);
                    if (dataItem == null)
                    {
                        dataItem = new EFItem
                        {
                            Name = dataItemName
                        };

                        Source.Items.Add(dataItem);
                    }

                    dataItem.Type = "SplitView";
                    dataItem.Status = "Syncing";

                    // Saving "Syncing" before the view is built leaves that status visible if the
                    // process dies during creation.
                    DbContext.SaveChanges();

                    try
                    {
                        CreateSyncSplitView(view.Value.ToList(), view.Key, connection);
                    }
                    catch (Exception ex)
                    {
                        // The "Failed" status is saved before rethrowing, and the remaining split
                        // views are not processed.
                        dataItem.Status = "Failed";
                        DbContext.SaveChanges();

                        throw new Exception($"Error creating split view {dataItemName} for {Source.Name}.", ex);
                    }

                    dataItem.Status = "Available";
                    DbContext.SaveChanges();
                }
            }

            #endregion Create split views on the sync database
        }

        private static string GetSplitViewName(EFItem item, EFSource source)
        {
            var result = item.Name;

            var prefix = Constants.Sync.Constants.SPLIT_ITEM_PREFIXES
                .FirstOrDefault(p => item.Name.StartsWith(p, StringComparison.InvariantCultureIgnoreCase));
            
            if (prefix != null) //Strip prefix
            {
                // Only the first matching prefix is removed; prefix matching ignores case.
                result = result.Substring(prefix.Length);
            }

            if (result.Contains("_")) //Truncate any other components
            {
                // Everything from the last underscore on is dropped, e.g. "Orders_2020" becomes
                // "Orders" and "A_B_C" becomes "A_B".
                result = result.Substring(0, result.LastIndexOf("_", StringComparison.InvariantCultureIgnoreCase));
            }

            return source.Name + "_" + result;
        }

        private void CreateSyncSplitView(List<string> componentTableNames, string viewName, IWrappedSqlConnection connection)
        {
            StringBuilder viewBuilder = null;
            Shared.Sql.Identifier viewIdentifier = Shared.Sql.Identifier.Create(viewName);

            // Drops any existing view first so the definition always matches the current component
            // tables; "go" splits the batch because CREATE VIEW must start its own batch.
            viewBuilder = new StringBuilder($@"
                        if object_id('sync.{viewIdentifier.ToString().DoubleSingleQuotes()}') is not null
                        begin
                            drop view sync.{viewIdentifier}
                        end
                        go

                        create view sync.{viewIdentifier} as ");

            // Several tables are combined with UNION ALL, which keeps duplicate rows and needs
            // matching column lists in every table.
            if (componentTableNames.Count > 1)
            {
                viewBuilder.AppendFormat(String.Join(" union all ", componentTableNames.Select(v => string.Format("select * from sync.{0} ", Shared.Sql.Identifier.Create(v)))));
            }
            else
            {
                // With one component the view is a plain select; a list of zero is never passed
                // here since each key gets at least one name.
                viewBuilder.AppendFormat(" select * from sync.{0}", Shared.Sql.Identifier.Create(componentTableNames[0]));
            }

            connection.ExecuteScript(viewBuilder.ToString());
        }
    }
}
