/*
 * Legacy entity-list request. It adds a database ID used as the cache key, a name filter, and a
 * flag that lifts the 100-item cap.
 */
using Dorlavex.Models.Master;
using Shared.CQS;

namespace Dorlavex.Models.QueryExecution.ListEntities
{
    //Called by rebates and dorlavex advanced search.
    public class LegacyListEntitiesForDatabaseAndDimensionQuery : ListEntitiesForDatabaseAndDimensionQueryParameters, IQuery<LegacyListEntitiesResult>
    {
        public int DatabaseID { get; set; }
        public string Filter { get; set; }
        public bool ReturnAllResults { get; set; }
    }
}
