/*
 * Input for listing a database's statements; IncludeDeleted defaults to false.
 */
using System.Collections.Generic;
using System.Web;
using Shared.CQS;
using Dorlavex.FS.Models;

namespace Dorlavex.FS.Handlers.GetStatementsByDatabaseID
{
    public class GetStatementsByDatabaseIDQuery : IQuery<IEnumerable<Models.Statement>>
    {
        public int DatabaseID { get; set; }
        public bool IncludeDeleted { get; set; } = false;
    }
}
