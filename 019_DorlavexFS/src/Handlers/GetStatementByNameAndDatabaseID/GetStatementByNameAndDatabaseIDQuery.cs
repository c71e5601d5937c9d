/*
 * Input for the name-and-database lookup; the constructor sets both keys, and IncludeDeleted
 * defaults to false before it is passed to the handler's deleted-row filter.
 */
using System.Web;
using Shared.CQS;
using Dorlavex.FS.Entities;
using Dorlavex.FS.Models;

namespace Dorlavex.FS.Handlers.GetStatementByNameAndDatabaseID
{
    public class GetStatementByNameAndDatabaseIDQuery : IQuery<Models.Statement>
    {
        public GetStatementByNameAndDatabaseIDQuery(string name, int databaseID)
        {
            DatabaseID = databaseID;
            Name = name;
        }
        public bool IncludeDeleted { get; set; } = false;
        public int DatabaseID { get; set; }

        public string Name { get; set; }
    }
}
