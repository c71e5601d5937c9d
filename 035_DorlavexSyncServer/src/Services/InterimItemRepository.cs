/*
 * Reads items as ItemDto models by ID, by source, or by source name plus item name. Lookups run
 * against the base class's entity set and become DTOs through the base class's CreateModel
 * helpers. The name-based lookups also reach the sources held in SyncEntities. The throwing
 * lookup, its null-returning wrapper and the nullable-ID lookup differ in how they report a miss.
 */
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Sync.CrossRuntime.WebApi;
using Dorlavex.Sync.Entities;
using Shared.ContextHelpers;
using Shared.Exceptions;

namespace Dorlavex.Sync.Server.Services
{
    public class InterimItemRepository : EntityTypeContext<ItemDto, EFItem>, IInterimItemRepository
    {
        public InterimItemRepository(ISyncEntities syncEntities) : base(syncEntities.EFItems)
        {
            this.SyncEntities = syncEntities;
        }

        private ISyncEntities SyncEntities { get; set; }

        public ItemDto GetByID(int id)
        {
            var entity = this.GetEntityByID(id);

            return this.CreateModelFromEntity(entity);
        }

        public IEnumerable<ItemDto> GetAllForSource(int sourceID)
        {
            var dbItems = this.EntityDBSet.Where(item => item.SourceID == sourceID);

            return this.CreateModelsFromEntities(dbItems);
        }

        public ItemDto GetBySourceNameAndItemName(string sourceName, string itemName)
        {
            // Joining on the filtered sources keeps only items whose source has the given name;
            // FirstOrDefault then takes the first with the item name, or null.
            var dbItem = this.EntityDBSet
                .Join(this.SyncEntities.EFSources.Where(s => s.Name == sourceName), i => i.SourceID, s => s.ID, (i, s) => i)
                .FirstOrDefault(i => i.Name == itemName);
            if (dbItem is null)
            {
                throw new NotFoundException(typeof(ItemDto));
            }

            return this.CreateModelFromEntity(dbItem);
        }

        public ItemDto TryGetBySourceNameAndItemName(string sourceName, string itemName)
        {
            try
            {
                return this.GetBySourceNameAndItemName(sourceName, itemName);
            }
            catch (NotFoundException)
            {
                // Only NotFoundException becomes null; any other failure still propagates to the
                // caller.
                return null;
            }
        }

        public int? FindItemIDBySourceNameAndItemName(string sourceName, string itemName)
        {
            // Unlike the join above, SingleOrDefault throws if two items in the named source share
            // the name; the source is matched through the Source navigation, and a miss gives
            // null.
            return this.SyncEntities.EFItems.SingleOrDefault(item => item.Name == itemName && item.Source.Name == sourceName)?.ID;
        }
    }
}
