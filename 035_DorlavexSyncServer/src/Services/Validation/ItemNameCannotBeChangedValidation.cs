/*
 * Yields one message when the inbound item's name differs from the stored entity's name, ignoring
 * case. Items stored as views are exempt and may be renamed. Yielding nothing means the check
 * passed.
 */
using System.Collections.Generic;
using Dorlavex.Sync.CrossRuntime.WebApi;
using Dorlavex.Sync.Entities;
using Shared.Validation;

namespace Dorlavex.Sync.Server.Services.Validation
{
    public class ItemNameCannotBeChangedValidation : IValidation
    {
        public ItemNameCannotBeChangedValidation(ItemDto inboundItemModel, EFItem existingEntity)
        {
            this.InboundItemModel = inboundItemModel;
            this.ExistingEntity = existingEntity;
        }

        private ItemDto InboundItemModel { get; }

        private EFItem ExistingEntity { get; }

        public IEnumerable<Message> ValidateAndReturnMessages()
        {
            // Example: stored Sales with inbound SALES passes; inbound Sales2 fails unless the
            // stored entity is a view.
            if (!this.ExistingEntity.Name.Equals(this.InboundItemModel.Name, System.StringComparison.OrdinalIgnoreCase) &&
                !this.ExistingEntity.IsView)
            {
                yield return new Message("Item name cannot be updated after creation.");
            }
        }

    }
}
