/*
 * Gives a cloned financial statement its own copy of the source statement's account-mapping item.
 * The handler finds the source item by sync source name and item name and clones it under the
 * cloned statement's item name. It then reads back the new item's ID, drops any columns named
 * after the source statement's custom dimensions, and renames the prefixed source-statement column
 * to the cloned statement's prefixed name. If the source item is missing, nothing happens. If a
 * step throws once the new ID is known, that item is deleted and the exception is rethrown.
 */
using Dorlavex.Database.Metadata;
using System.Linq;
using Dorlavex.Master.Contexts.FinancialStatements;
using Dorlavex.Master.Contexts.Item;
using Dorlavex.Sync.CrossRuntime.WebApi;
using Shared.CQS;

namespace Dorlavex.Controllers.API.Databases
{
    public class CloneStatementAccountMappings : ICommandHandler<CloneStatmentAccountMappingsCommand>
    {
        public void Handle(CloneStatmentAccountMappingsCommand command)
        {
            var syncSourceName = AccountMappingSyncDetails.GetAccountMappingSyncSourceName(command.DatabaseID);
            var sourceSyncItemName = AccountMappingSyncDetails.GetAccountMappingSyncSourceItemName(command.SourceStatementID);
            // Zero means no new item has been identified yet, so the catch block leaves everything
            // in place.
            var newItemID = 0;
            try
            {
                var itemToClone = command.ItemContext.TryGetBySourceNameAndItemName(syncSourceName, sourceSyncItemName);

                // Built from the same DatabaseID as the source, so the clone shares its sync
                // source name and differs only by item name.
                var clonedSyncSourceName = AccountMappingSyncDetails.GetAccountMappingSyncSourceName(command.DatabaseID);
                var clonedSyncItemName = AccountMappingSyncDetails.GetAccountMappingSyncSourceItemName(command.ClonedStatementID);

                var sourceStatementName = AccountMappingPrefixHelper.PrefixedColumnName(command.SourceStatementName);
                var clonedStatementName = AccountMappingPrefixHelper.PrefixedColumnName(command.ClonedStatementName);

                if (itemToClone != null)
                {
                    command.ItemContext.Clone(itemToClone.ID, clonedSyncSourceName, clonedSyncItemName);
                    // Clone returns nothing, so the new ID is looked up by the names just used; if
                    // Clone or this lookup throws, newItemID is still zero and no cleanup runs.
                    newItemID = command.ItemContext.GetBySourceNameAndItemName(clonedSyncSourceName, clonedSyncItemName).ID;

                    var customDimensionsForStatement =
                        new GetCustomDimensionsForStatement().Handle(new GetCustomDimensionsForStatementQuery
                        {
                            DatabaseMetadata = command.DatabaseMetaData,
                            StatementName = command.SourceStatementName
                        });
                    
                    // Custom dimensions come from the source statement's metadata, since the copy
                    // still carries the source's columns.
                    RemoveAnyCustomDimensionColumnsFromClonedItem(command.ItemContext, customDimensionsForStatement, newItemID);
                    RenameStatementNameColumnToNewStatementName(command.ItemContext, newItemID, sourceStatementName, clonedStatementName);
                }
            }
            catch
            {
                DeleteNewItemIfErrorHasOccurred(command.ItemContext, newItemID);
                throw;
            }
        }

        private static void DeleteNewItemIfErrorHasOccurred(IItemContext itemContext, int newItemID)
        {
            // Guards against deleting when the failure happened before the cloned item's ID was
            // read.
            if (newItemID != 0)
            {
                itemContext.Delete(newItemID, false);
            }
        }

        private static void RemoveAnyCustomDimensionColumnsFromClonedItem(IItemContext itemContext, System.Collections.Generic.IEnumerable<string> customDimensions, int newItemID)
        {
            // Columns are read once before any drops; the Contains check skips dimensions with no
            // matching column.
            var columns = itemContext.GetSQLColumns(newItemID);
            foreach (var customDimension in customDimensions)
            {
                if (columns.Contains(customDimension))
                {
                    itemContext.DropColumn(newItemID, customDimension);
                }
            }
        }

        private static void RenameStatementNameColumnToNewStatementName(IItemContext itemContext, int newItemID, string sourceStatementName, string clonedStatementName)
        {
            // Matches only the exact prefixed source name, using case-sensitive string equality.
            var columns = itemContext.GetSQLColumns(newItemID).Where(columnName => columnName == sourceStatementName);
            if (columns != null && columns.Any())
            {
                itemContext.RenameColumn(newItemID, sourceStatementName, clonedStatementName);
            }
        }
    }

    public class CloneStatmentAccountMappingsCommand
    {
        public int ClonedStatementID { get; set; }
        public string ClonedStatementName { get; set; }
        public int DatabaseID { get; set; }
        public DatabaseMetadata DatabaseMetaData { get; set; }
        /// <summary>
        /// All item lookups, cloning, column changes and cleanup in the handler go through this
        /// context.
        /// </summary>
        public IItemContext ItemContext { get; set; }
        public int SourceStatementID { get; set; }
        public string SourceStatementName { get; set; }
    }
}
