/*
 * Carries the ItemDto to update and exposes it through IModelCommand as the DTO's ID, that ID as
 * text, and the fixed model name Item.
 */
using Dorlavex.Sync.CrossRuntime.WebApi;
using Shared.CQS;

namespace Dorlavex.Sync.Server.Services.UpdateItem
{
    public class UpdateItemCommand : IModelCommand<ItemDto>
    {
        public UpdateItemCommand(ItemDto item)
        {
            this.Model = item;
        }

        public ItemDto Model { get; }

        public int ItemID => this.Model.ID;

        public string ModelID => this.ItemID.ToString();

        public string ModelName => "Item";
    }
}
