/*
 * Asks an IEntityFetcher for the entity values of one dimension, using the metadata to find which
 * streams to include.
 */
using System.Collections.Generic;
using Dorlavex.Database.Metadata;
using Shared.CQS;

namespace Dorlavex.FS.StatementStructure.DimensionEntities
{
    public class EntityFetcherQuery : IQuery<IEnumerable<string>>
    {
        public DatabaseMetadata DatabaseMetadata { get; set; }
        public int DimensionID { get; set; }
    }
}
