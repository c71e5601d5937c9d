/*
 * Wraps a budget for the sync service: it fixes the budget's data columns once, creates a sync
 * source and item holding an empty table of those columns, records the item's ID, and can later
 * delete that item. Adding the columns to the table gives each its Ordinal, which the mapper reads
 * afterwards as the column index.
 */
using Dorlavex.Master.BFP.Models;
using Dorlavex.Master.Contexts.Item;
using Dorlavex.SharedModels.CustomActions;
using System.Data;
using System.Linq;

namespace Dorlavex.Master.BFP.BudgetCreation
{
    public class BudgetSyncItem : IBudgetSyncItem
    {
        public BudgetSyncItem(Budget budget)
        {
            Budget = budget;
            ItemID = budget.ItemID;
            DataColumns = Budget.AsDataColumns().ToArray();
        }

        public Budget Budget { get; private set; }
        public DataColumn[] DataColumns { get; private set; }
        public int? ItemID { get; private set; }
        public string ItemName { get => Budget.ItemName; }
        public string SourceName { get => Budget.SourceName; }

        public void Create(ISyncAPI syncAPI, IItemContext itemContext)
        {
            // A budget that already has an ItemID counts as synced, so nothing is sent and the ID
            // is kept.
            if (ItemID.HasValue)
            {
                return;
            }

            syncAPI.Sources.Create(SourceName);
            syncAPI.Items.Create(SourceName, ItemName, "Internal");
            // The ID is read straight after the item exists, so a failure in the later steps still
            // lets DeleteIfCreated remove the item.
            ItemID = itemContext.FindItemIDBySourceNameAndItemName(SourceName, ItemName);
            syncAPI.Items.Start(SourceName, ItemName);
            var dataTable = new DataTable();
            dataTable.Columns.AddRange(DataColumns);
            syncAPI.Items.AppendData(SourceName, ItemName, dataTable);
            syncAPI.Items.End(SourceName, ItemName, 0);
            syncAPI.Sources.End(SourceName);
        }

        public void DeleteIfCreated(ISyncAPI syncAPI)
        {
            if (ItemID.HasValue)
            {
                syncAPI.Items.Delete(SourceName, ItemName);
            }
        }
    }
}
