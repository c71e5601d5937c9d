/*
 * Reports whether an item name starts with any configured split-item prefix, ignoring case under
 * the invariant culture.
 */
using System;
using System.Linq;
using Dorlavex.Constants.Sync;

namespace Dorlavex.Sync.Processing
{
    public static class SplitViewUtilities
    {
        public static bool IsSplitItem(string itemName)
        {
            return Constants.Sync.Constants.SPLIT_ITEM_PREFIXES.Any(prefix => itemName.StartsWith(prefix, StringComparison.InvariantCultureIgnoreCase));
        }
    }
}
