/*
 * Input for the restricted statement listing; UserID selects whose restriction applies, and
 * IncludeDeleted defaults to false.
 */
using Shared.CQS;
using System.Collections.Generic;
using System.Web;
using Dorlavex.FS.Models;

namespace Dorlavex.FS.Handlers.GetStatementsWithDetailsByDatabaseID
{
    public class GetStatementsWithDetailsByDatabaseIDQuery : IQuery<IEnumerable<Models.StatementWithDetails>>
    {
        public int DatabaseID { get; set; }
        public int UserID { get; set; }
        public bool IncludeDeleted { get; set; } = false;
    }
}
