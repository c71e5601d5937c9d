using System;
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Sync.CrossRuntime.WebApi;

namespace Dorlavex.Sync.Client
{
    internal static class ItemDtoExtensions
    {
        public static List<ItemDto> EnabledItems(this IEnumerable<ItemDto> items)
        {
            return items.Where(item => !item.IsDisabled).ToList();
        }

        public static List<ItemDto> EnabledRealTimeItems(this IEnumerable<ItemDto> items)
        {
            return items.Where(item => !item.IsDisabled && item.IsRealTime).ToList();
        }

        /// <summary>
        /// Names given to more than one item (compared as the server compares item names, ignoring case), each once.
        /// </summary>
        public static List<string> DuplicateNames(this IEnumerable<ItemDto> items)
        {
            return items.GroupBy(item => item.Name, StringComparer.InvariantCultureIgnoreCase)
                .Where(group => group.Count() > 1)
                .Select(group => group.Key)
                .ToList();
        }
    }
}
