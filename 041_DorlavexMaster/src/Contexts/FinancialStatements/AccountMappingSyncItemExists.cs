/*
 * Makes sure the sync source for a database and the sync item for one of its financial statements
 * both exist, creating whichever is missing. It returns their names, the item's ID and whether the
 * item was new. The query carries the item and source contexts to work through, along with the two
 * IDs, and both names come from AccountMappingSyncDetails. The source is handled first because the
 * item is attached to it by ID.
 */
using Dorlavex.InternalAnalytics.Logs;
using Dorlavex.Identity;
using Dorlavex.Master.Entities;
using Dorlavex.Sync.CrossRuntime.WebApi;
using Dorlavex.Sync.Entities;
using Shared.EF.Context;
using Shared.CQS;
using Shared.Exceptions;
using Shared.Helpers;
using Shared.Validation;
using Dorlavex.Master.Helpers;
using Dorlavex.SharedModels;
using Dorlavex.Constants;
using Dorlavex.Master.Constants;
using Dorlavex.SharedModels.CustomActions;
using Dorlavex.FS;
using Dorlavex.Master.Abstractions.DTO;
using Dorlavex.Sync.CrossRuntime;
using Dorlavex.FS.Models;

namespace Dorlavex.Master.Contexts.FinancialStatements
{
    public class AccountMappingSyncItemExists : IQueryHandler<AccountMappingSyncItemExistsQuery, AccountMappingSyncResult>
    {
        public AccountMappingSyncResult Handle(AccountMappingSyncItemExistsQuery command)
        {
            var syncSourceName = AccountMappingSyncDetails.GetAccountMappingSyncSourceName(command.DatabaseID);
            var syncItemName = AccountMappingSyncDetails.GetAccountMappingSyncSourceItemName(command.StatementID);

            // Run again with the same IDs, both existence checks pass and nothing is created, so
            // the handler can be called repeatedly.
            if (!command.SourceContext.DoesSourceExist(syncSourceName))
            {
                var sourceDto = new SourceDto
                {
                    Name = syncSourceName,
                    Type = "Standard",
                    Status = "Available",
                };
                command.SourceContext.Create(sourceDto);
            }

            var wasItemCreated = false;
            if (!command.ItemContext.DoesItemForSourceExist(syncSourceName, syncItemName))
            {
                // The source is read by name so its ID is available whether it existed before or
                // was just created above.
                var sourceId = command.SourceContext.GetByName(syncSourceName).ID;
                var itemDto = new ItemDto
                {
                    Name = syncItemName,
                    LooksLikeBudgetData = false,
                    Status = "Available",
                    Type = "Standard",
                    SourceID = sourceId,
                    ClientMetadata = new ClientMetadataDto
                    {
                        Type = "Internal"
                    }
                };
                command.ItemContext.Create(itemDto);
                // Stays false when the item already existed, even if the source was created in
                // this call.
                wasItemCreated = true;
            }

            // The item is read back after the possible create so ItemID is filled in on both
            // paths.
            var syncItemDto = command.ItemContext.GetBySourceNameAndItemName(syncSourceName, syncItemName);

            return new AccountMappingSyncResult
            {
                SourceName = syncSourceName,
                ItemName = syncItemName,
                ItemID = syncItemDto.ID,
                WasItemCreated = wasItemCreated
            };
        }
    }

    public class AccountMappingSyncItemExistsQuery : IQuery<AccountMappingSyncResult>
    {
        public Item.IItemContext ItemContext { get; set; }
        public ISourceContext SourceContext { get; set; }
        public StatementId StatementID { get; set; }
        public DatabaseId DatabaseID { get; set; }

    }

    public class AccountMappingSyncResult
    {
        public string SourceName { get; set; }
        public string ItemName { get; set; }
        public int ItemID { get; set; }
        public bool WasItemCreated { get; set; }

    }
}
