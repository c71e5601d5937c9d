/*
 * Query inputs for fetching one statement layout by its name within a given database.
 */
using Dorlavex.FS.Models;
using Shared.CQS;

namespace Dorlavex.FS.Handlers.StatementLayout
{
    public class GetStatementLayoutByNameAndDatabaseIDQuery : IQuery<Models.StatementLayout>
    {
        public int DatabaseID { get; set; }
        public string Name { get; set; }
    }
}
