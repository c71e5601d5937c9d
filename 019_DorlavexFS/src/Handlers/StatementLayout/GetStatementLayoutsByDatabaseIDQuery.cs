/*
 * Input for listing statement layouts, holding only the database ID they are filtered on.
 */
using System.Collections.Generic;
using System.Web;
using Shared.CQS;
using Dorlavex.FS.Models;

namespace Dorlavex.FS.Handlers.StatementLayout
{
    public class GetStatementLayoutsByDatabaseIDQuery : IQuery<IEnumerable<Models.StatementLayout>>
    {
        public int DatabaseID { get; set; }
    }
}
