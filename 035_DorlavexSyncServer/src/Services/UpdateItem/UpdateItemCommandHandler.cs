/*
 * Applies an inbound ItemDto onto the stored item entity. The entity is loaded by ID, throwing if
 * it is absent. A validation chain then checks that the name is unchanged, that the model is valid
 * and that the name is unique in its source. Only after all checks pass are the model's values
 * mapped onto the tracked entity; nothing is saved here.
 */
using System.Data.Entity;
using Dorlavex.Sync.CrossRuntime.WebApi;
using Dorlavex.Sync.Entities;
using Dorlavex.Sync.Server.Services.Validation;
using Shared.ContextHelpers;
using Shared.CQS;
using Shared.Validation;

namespace Dorlavex.Sync.Server.Services.UpdateItem
{
    public class UpdateItemCommandHandler : EntityTypeContext<ItemDto, EFItem>, ICommandHandler<UpdateItemCommand>
    {
        public UpdateItemCommandHandler(DbSet<EFItem> itemsDbSet, IValidationChainBuilder validationChainBuilder) : base(itemsDbSet)
        {
            this.ValidationChainBuilder = validationChainBuilder;
        }

        private IValidationChainBuilder ValidationChainBuilder { get; }

        public void Handle(UpdateItemCommand command)
        {
            var inboundItemModel = command.Model;
            var existingItemEntity = this.EntityDBSet.FindOrThrowNotFound(inboundItemModel.ID);

            this.ValidationChainBuilder.StartNew()
                .WithCritical(new ItemNameCannotBeChangedValidation(inboundItemModel, existingItemEntity))
                .WithModelValidation(inboundItemModel)
                .With(new UniqueItemNameWithinSourceValidation(inboundItemModel, this.EntityDBSet))
                .Build()
                .ValidateAndThrow();

            this.MapModelToEntity(inboundItemModel, existingItemEntity);
            // Written back after mapping so the entity keeps the key it was found by, whatever the
            // mapping did to ID.
            existingItemEntity.ID = inboundItemModel.ID;
        }
    }
}
