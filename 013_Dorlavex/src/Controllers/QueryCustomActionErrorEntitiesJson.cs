using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.Controllers
{
    /// <summary>
    /// The reply to a custom action run from a query that failed for some entities: the codes of
    /// those entities.
    /// </summary>
    public class QueryCustomActionErrorEntitiesJson
    {
        public QueryCustomActionErrorEntitiesJson(IEnumerable<string> errorEntityCodes)
        {
            ErrorEntityCodes = errorEntityCodes.ToList();
        }

        public bool Valid { get; } = false;

        public List<string> ErrorEntityCodes { get; }
    }
}
