/*
 * Reads dimension relationships for one database from a shared metadata cache keyed by the
 * database name. The metadata is looked up again on every access rather than held by the instance,
 * so each call sees whatever the cache returns at that moment.
 */
using Dorlavex.Database.Metadata;
using Dorlavex.Master.Caches;
using Dorlavex.Master.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.Models.CachedMetadataReading
{
    public class CachedDatabaseMetadata
    {
        private Dorlavex.Master.Models.Database Database { get; }
        /// <summary>
        /// Calls GetOrGenerateValue each time it is read, so a cache miss regenerates the metadata
        /// right then.
        /// </summary>
        private DatabaseMetadata DatabaseMetaData => DatabaseMetadataCache.GetOrGenerateValue(Database.Name);
        private IDatabaseMetadataCache DatabaseMetadataCache { get; }

        public CachedDatabaseMetadata(Dorlavex.Master.Models.Database database, IDatabaseMetadataCache databaseMetadataCache)
        {
            DatabaseMetadataCache = databaseMetadataCache;
            Database = database;
        }

        /// <summary>
        /// Returns the names of dimensions whose Parent matches exactly, using ordinal and
        /// case-sensitive comparison, or an empty list when there are none. Null is rejected
        /// because comparing with null would return every dimension that has no parent.
        /// </summary>
        public List<string> GetChildDimensionNamesOf(string parentDimensionName)
        {
            if (parentDimensionName == null)
            {
                throw new ArgumentNullException(nameof(parentDimensionName));
            }
            return DatabaseMetaData.Dimensions
                .Where(d => d.Parent == parentDimensionName)
                .Select(d => d.Name)
                .ToList();
        }
    }
}
