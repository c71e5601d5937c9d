/*
 * Result holding the applied cap, whether entities were cut, and the entities returned.
 */
using System.Collections.Generic;
using Dorlavex.Query.ListEntities;

namespace Dorlavex.Models.QueryExecution.ListEntities
{
    public record LegacyListEntitiesResult(
        int Limit,
        bool Limited,
        IEnumerable<DatabaseEntityResult> Values
    );
}
