/*
 * Reads sync items as ItemDto: by ID, all items of a source, or by source name and item name, with
 * a form that returns only the ID.
 */
using System.Collections.Generic;
using Dorlavex.Sync.CrossRuntime.WebApi;

namespace Dorlavex.Sync.Server.Services
{
    public interface IInterimItemRepository
    {
        ItemDto GetByID(int id);

        IEnumerable<ItemDto> GetAllForSource(int sourceID);

        ItemDto GetBySourceNameAndItemName(string sourceName, string itemName);

        ItemDto TryGetBySourceNameAndItemName(string sourceName, string itemName);

        int? FindItemIDBySourceNameAndItemName(string sourceName, string itemName);
    }
}
