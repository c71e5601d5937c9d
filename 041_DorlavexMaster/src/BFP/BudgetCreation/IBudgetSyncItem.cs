/*
 * Wraps one Budget for syncing. Create takes an ISyncAPI and an item context, and DeleteIfCreated
 * takes only the ISyncAPI. The properties expose the item's ID, names and data columns.
 */
using Dorlavex.Master.BFP.Models;
using Dorlavex.Master.Contexts.Item;
using Dorlavex.Master.Models.Project;
using Dorlavex.SharedModels.CustomActions;
using System.Data;

namespace Dorlavex.Master.BFP.BudgetCreation
{
    public interface IBudgetSyncItem
    {
        void Create(ISyncAPI syncApi, IItemContext itemContext);

        void DeleteIfCreated(ISyncAPI syncApi);

        /// <summary>
        /// A nullable int, so an item without an ID can be represented.
        /// </summary>
        int? ItemID { get; }

        string ItemName { get; }

        string SourceName { get; }

        Budget Budget { get; }

        DataColumn[] DataColumns { get; }
    }
}
