/*
 * Input for listing budget mappings, carrying only the database ID they are filtered on.
 */
using System.Collections.Generic;
using System.Web;
using Shared.CQS;
using Dorlavex.FS.Models;

namespace Dorlavex.FS.Handlers.GetBudgetMappingsByDatabaseID
{
    public class GetBudgetMappingsByDatabaseIDQuery : IQuery<IEnumerable<Models.BudgetMapping>>
    {
        public int DatabaseID { get; set; }
    }
}
