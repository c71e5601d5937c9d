/*
 * Common type for the entity fetchers, so a caller can pick one per statement type.
 */
using System.Collections.Generic;
using Shared.CQS;

namespace Dorlavex.FS.StatementStructure.DimensionEntities
{
    public interface IEntityFetcher : IQueryHandler<EntityFetcherQuery, IEnumerable<string>>
    {
    }
}
