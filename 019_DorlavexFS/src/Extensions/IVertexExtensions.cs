/*
 * Indexes vertices by Identifier. ToDictionary throws on a duplicate or null identifier, so each
 * identifier must be unique and present.
 */
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.FS.Extensions
{
    public static class IVertexExtensions
    {
        public static IDictionary<string, TItem> ToIdentifierToItemMap<TItem>(this IEnumerable<TItem> items)
            where TItem : class, Calculation.IVertex => items.ToDictionary(item => item.Identifier, item => item);
    }
}
