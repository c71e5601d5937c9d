/*
 * Lookups of EFItem entities by ID, one at a time or several at once.
 */
using System.Collections.Generic;
using Dorlavex.Sync.Entities;

namespace Dorlavex.Sync.Server.Item
{
    public interface IItemRepository
    {
        IEnumerable<EFItem> FindManyByID(IEnumerable<int> itemIDs);

        EFItem GetByID(int id);
    }
}
