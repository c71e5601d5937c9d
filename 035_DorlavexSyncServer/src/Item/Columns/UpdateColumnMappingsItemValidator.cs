/*
 * Decides whether an item's column mappings may be edited at all. It loads the item and checks its
 * sync history, origin and shape. Each rule is checked independently and adds one message keyed by
 * a public constant, so a caller sees every reason at once, and an empty list means the item
 * qualifies. The item must have synced before and must not come from a custom action or connector
 * according to its client metadata. It must be neither incremental nor a snapshot, must have type
 * Standard, must not carry a split-view name prefix, and its source must not be a budget source.
 */
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using Newtonsoft.Json;
using Dorlavex.Constants.Sync;
using Dorlavex.Sync.CrossRuntime;
using Dorlavex.Sync.Entities;
using Shared.ContextHelpers;
using Shared.Validation;
using Shared.Extensions;

namespace Dorlavex.Sync.Server.Item.Columns
{
    public class UpdateColumnMappingsItemValidator : ICommandValidator<UpdateColumnMappingsCommand>
    {
        public const string ITEM_HAS_NULL_LAST_SYNC_PROCESS = "ITEM_HAS_NULL_LAST_SYNC_PROCESS";
        public const string ITEM_IS_SYNCED_BY_CUSTOM_ACTION_API = "ITEM_IS_SYNCED_BY_CUSTOM_ACTION_API";
        public const string ITEM_IS_INCREMENTAL = "ITEM_IS_INCREMENTAL";
        public const string ITEM_IS_SNAPSHOT = "ITEM_IS_SNAPSHOT";
        public const string ITEM_IS_VIEW = "ITEM_IS_VIEW";
        public const string ITEM_USED_IN_SPLIT_VIEW = "ITEM_USED_IN_SPLIT_VIEW";
        public const string ITEM_HAS_BUDGET_SOURCE = "ITEM_HAS_BUDGET_SOURCE";

        private IDbSet<EFItem> DbSet { get; }

        public UpdateColumnMappingsItemValidator(IDbSet<EFItem> dbSet)
        {
            DbSet = dbSet;
        }

        public List<Message> ValidateAndReturnMessages(UpdateColumnMappingsCommand command)
        {
            var item = DbSet.FindOrThrowNotFound(command.ItemID);
            var messages = new List<Message>();

            if (!item.LastSyncProcess.HasValue)
            {
                messages.Add(new Message(ITEM_HAS_NULL_LAST_SYNC_PROCESS));
            }

            if (item.ClientMetadataJSON != null)
            {
                // The null-conditional covers JSON that deserialises to null, such as the literal
                // null. The type strings are compared exactly.
                var type = JsonConvert.DeserializeObject<ClientMetadataDto>(item.ClientMetadataJSON)?.Type;
                if (type == "CustomAction" || type == "Connector")
                {
                    messages.Add(new Message(ITEM_IS_SYNCED_BY_CUSTOM_ACTION_API));
                }
            }

            if (item.IsIncremental)
            {
                messages.Add(new Message(ITEM_IS_INCREMENTAL));
            }

            if (item.IsSnapshot)
            {
                messages.Add(new Message(ITEM_IS_SNAPSHOT));
            }

            // Any type other than "Standard" is reported under ITEM_IS_VIEW.
            if (item.Type != "Standard")
            {
                messages.Add(new Message(ITEM_IS_VIEW));
            }

            // Split prefixes match case-insensitively under the invariant culture.
            if (Dorlavex.Constants.Sync.Constants.SPLIT_ITEM_PREFIXES.Any(prefix => item.Name.StartsWith(prefix, System.StringComparison.InvariantCultureIgnoreCase)))
            {
                messages.Add(new Message(ITEM_USED_IN_SPLIT_VIEW));
            }

            // Unlike the split-prefix test, this prefix match is case-sensitive.
            if (item.Source.Name.StartsWith("BFP_BudgetSource_"))
            {
                messages.Add(new Message(ITEM_HAS_BUDGET_SOURCE));
            }

            return messages;
        }
    }
}
