using System;

namespace Dorlavex.Cache
{
    /// <summary>
    /// How a kind of cached value is kept: the region it belongs to (regions can be cleared as a
    /// whole), how long an entry may go unused before it expires, and how many of the region's most
    /// recently used entries are kept even when expired.
    /// </summary>
    public class StoragePolicy
    {
        public string RegionName { get; set; }

        /// <summary>
        /// Null: entries do not expire.
        /// </summary>
        public TimeSpan? SlidingExpiry { get; set; }

        public int MinRetainedInRegion { get; set; }
    }
}
