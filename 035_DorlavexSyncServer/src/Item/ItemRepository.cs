/*
 * Reads items from an injected entity set: a batch lookup by ID that eagerly loads each item's
 * Source, and a single lookup that throws when the ID is absent.
 */
using Dorlavex.Sync.Entities;
using Shared.ContextHelpers;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

namespace Dorlavex.Sync.Server.Item
{
    public class ItemRepository : IItemRepository
    {
        public ItemRepository(IDbSet<EFItem> items)
        {
            Items = items;
        }

        private IDbSet<EFItem> Items { get; }

        public IEnumerable<EFItem> FindManyByID(IEnumerable<int> itemIDs)
        {
            // The query is deferred, so the ID filter is applied when the caller enumerates the
            // result.
            return Items
                .Where(i => itemIDs.Contains(i.ID))
                .Include(i => i.Source);
        }

        public EFItem GetByID(int id)
        {
            return Items.FindOrThrowNotFound(id);
        }
    }
}
