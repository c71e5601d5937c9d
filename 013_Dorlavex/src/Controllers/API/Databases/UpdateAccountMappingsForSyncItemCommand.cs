/*
 * Input for UpdateAccountMappingsForSyncItem: the edited table, the target source and item names,
 * and the sync API used to write them.
 */
using System.Data;
using Dorlavex.SharedModels.CustomActions;

namespace Dorlavex.Controllers.API.Databases
{
    public class UpdateAccountMappingsForSyncItemCommand
    {
        public DataTable DataTable { get; set; }

        public string ItemName { get; set; }

        public string SourceName { get; set; }

        public ISyncAPI Sync { get; set; }
    }
}
