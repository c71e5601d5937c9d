using System.Collections.Generic;

namespace Dorlavex.ETL
{
    /// <summary>
    /// Represents a mechanism keeping track of items and returning the items that have been removed since the last call.
    /// </summary>
    /// <typeparam name="TItem">The type of item being tracked.</typeparam>
    /// <typeparam name="TItemId">The type of the identifier for the items.</typeparam>
    public interface IItemRemovalTracker<TItem, TItemId>
    {
        /// <summary>
        /// Returns items removed since the previous call, so each call moves the baseline and a
        /// second call straight after returns none.
        /// </summary>
        IEnumerable<TItem> GetRemovedItems();
    }
}
