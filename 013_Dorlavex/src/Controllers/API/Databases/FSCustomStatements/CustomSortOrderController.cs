/*
 * Serves the custom sort order entries of one statement, narrowed to a single dimension. It loads
 * the statement to find its database and checks read access to that database. It then fetches
 * every sort order for the statement and keeps only those whose dimension name matches.
 */
using Dorlavex.FS.Handlers.GetCustomSortOrderByStatementID;
using Dorlavex.FS.Handlers.GetStatementByID;

using Dorlavex.FS.Models;

using Dorlavex.Master.Authorisers.Databases;
using Dorlavex.Master.Models;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Web.Http;

namespace Dorlavex.Controllers.API.Databases.FSCustomStatements
{
    [RoutePrefix("api/statement/{statementID}/customsortorder")]
    public class CustomSortOrderController : BaseApiController
    {
        private IDatabaseAuthoriser DatabaseAuthoriser { get; }

        public CustomSortOrderController(IDatabaseAuthoriser databaseAuthoriser)
        {
            DatabaseAuthoriser = databaseAuthoriser;
        }

        [HttpGet]
        [Route("")]
        [Description("Retrieves custom sort order for a statement's custom dimension")]
        public IEnumerable<CustomSortOrder> Get(int statementID, [FromUri] string dimensionName = "")
        {
            // An omitted or empty dimension name returns an empty list at once, before the
            // statement is looked up or any authorisation runs.
            if (string.IsNullOrEmpty(dimensionName))
            {
                return new List<CustomSortOrder>();
            }

            DatabaseAuthoriser.AuthoriseReadByID(AppContext.StatementsService.GetStatementByID.Handle(new GetStatementByIDQuery(statementID)).DatabaseID);
            // The match is an exact, case-sensitive string comparison, and the Where is evaluated
            // lazily over the handler's result.
            return AppContext.StatementsService.GetCustomSortOrderByStatementID.Handle(new GetCustomSortOrderByStatementIDQuery { StatementID = statementID }).Where(thing=>thing.DimensionName == dimensionName);
        }
    }
}
