/*
 * Holds the parameters shared by the current and legacy entity-list requests: activity filter,
 * dimension and user database. Also holds the current request type, which adds only its result
 * type.
 */
using System.Collections.Generic;
using Dorlavex.Models.Master;
using Dorlavex.Query.ListEntities;
using Shared.CQS;

namespace Dorlavex.Models.QueryExecution.ListEntities
{
    public class ListEntitiesForDatabaseAndDimensionQueryParameters
    {
        public string ActivityFilter { get; set; }
        public string Dimension { get; set; }
        public UserDatabase UserDatabase { get; set; }
    }

    public class ListEntitiesForDatabaseAndDimensionQuery : ListEntitiesForDatabaseAndDimensionQueryParameters, IQuery<IEnumerable<DatabaseEntityAndPropertiesResult>>
    {
    }
}
