/*
 * Deletes the sync item that holds a statement's account mappings, if one exists. The source name
 * comes from the statement's database ID and the item name from the statement ID, so both must
 * match what the sync-item creation used.
 */
using Dorlavex.FS.Models;
using Dorlavex.Master;
using Dorlavex.Master.Contexts.FinancialStatements;
using Shared.CQS;

namespace Dorlavex.Controllers.API.Databases
{
    public class DeleteAccountMappingForSyncItem : ICommandHandler<DeleteAccountMappingForSyncItemCommand>
    {
        public void Handle(DeleteAccountMappingForSyncItemCommand command)
        {
            string sourceName = AccountMappingSyncDetails.GetAccountMappingSyncSourceName(command.Statement.DatabaseID);
            string itemName = AccountMappingSyncDetails.GetAccountMappingSyncSourceItemName(command.Statement.ID);

            // The existence check makes deletion a no-op when no such item exists.
            if (command.Master.Items.DoesItemForSourceExist(sourceName, itemName))
            {
                var dbItem = command.Master.Items.GetBySourceNameAndItemName(sourceName, itemName);
                command.Master.Items.Delete(dbItem.ID);
            }
        }
    }

    public class DeleteAccountMappingForSyncItemCommand
    {
        public MasterContext Master { get; set; }

        public Statement Statement { get; set; }
    }
}
