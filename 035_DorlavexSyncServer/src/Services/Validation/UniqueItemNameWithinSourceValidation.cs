/*
 * Yields a Name/NOT_UNIQUE message when another item in the same source already has the inbound
 * name, compared in lower case. The item's own row is excluded by ID, so saving an item under its
 * current name passes.
 */
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using Dorlavex.Sync.CrossRuntime.WebApi;
using Dorlavex.Sync.Entities;
using Shared.Validation;

namespace Dorlavex.Sync.Server.Services.Validation
{
    public class UniqueItemNameWithinSourceValidation : IValidation
    {
        public UniqueItemNameWithinSourceValidation(ItemDto inboundItemModel, IDbSet<EFItem> itemsDbSet)
        {
            this.InboundItemModel = inboundItemModel;
            this.ItemsDbSet = itemsDbSet;
        }

        private ItemDto InboundItemModel { get; }

        private IDbSet<EFItem> ItemsDbSet { get; }

        public IEnumerable<Message> ValidateAndReturnMessages()
        {
            // Example: inbound item 5 named Orders in source 2 fails if item 7 in source 2 is
            // named orders, but passes if that item is in source 3.
            if (this.ItemsDbSet.Any(i => i.ID != this.InboundItemModel.ID &&
                                         i.SourceID == this.InboundItemModel.SourceID &&
                                         i.Name.ToLower() == this.InboundItemModel.Name.ToLower()
                ))
            {
                yield return new Message("Name", "NOT_UNIQUE");
            }
        }
    }
}
