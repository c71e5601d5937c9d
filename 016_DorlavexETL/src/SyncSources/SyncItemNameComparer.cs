/*
 * Treats sync item names as equal when they match ordinally, ignoring case, and hashes them the
 * same way.
 */
using System;
using System.Collections.Generic;
namespace Dorlavex.ETL.SyncSources
{
    public class SyncItemNameComparer : IEqualityComparer<SyncItemName>
    {
        /// <summary>
        /// Reading Value throws for an uninitialized name.
        /// </summary>
        public bool Equals(SyncItemName x, SyncItemName y) =>
            StringComparer.OrdinalIgnoreCase.Equals(x.Value, y.Value);

        public int GetHashCode(SyncItemName obj) =>
            StringComparer.OrdinalIgnoreCase.GetHashCode(obj.Value);
    }
}
