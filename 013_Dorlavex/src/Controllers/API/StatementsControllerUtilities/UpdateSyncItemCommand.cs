/*
 * Command data for updating a sync item identified by connection, source and item name. It lists
 * renamed groups as StatementDetailRename values and deleted groups by name.
 */
using System.Collections.Generic;
using Dorlavex.FS.StatementStructure.AccountMappingUpdates;

namespace Dorlavex.Controllers.API.StatementsControllerUtilities
{
    public class UpdateSyncItemCommand
    {
        public string SyncConnection { get; set; }
        public string SourceName { get; set; }
        public string ItemName { get; set; }
        public IEnumerable<StatementDetailRename> RenamedGroups { get; set; }
        public IEnumerable<string> DeletedGroups { get; set; }
    }
}
