/*
 * Serves the budget mappings of one database over HTTP: it lists them, replaces the whole set, and
 * fetches one by ID. Each action first checks the caller's read or manage rights for the database
 * in the route. It then passes a query or command object to a handler on
 * AppContext.BudgetMappingsService. Replace deletes every existing mapping, creates each posted
 * one, and then clears the current user's metadata cache and the query result cache so later reads
 * see the new set.
 */
using Dorlavex.FS.Models;
using Dorlavex.Master.Authorisers.Databases;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Models;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using Dorlavex.FS.Handlers.CreateNewBudgetMapping;
using Dorlavex.FS.Handlers.DeleteBudgetMapping;
using Dorlavex.FS.Handlers.GetBudgetMappingsByDatabaseID;
using Dorlavex.FS.Handlers.GetBudgetMappingByID;
using Dorlavex.Identity;

namespace Dorlavex.Controllers.API.Databases.FSCustomStatements
{
    [RoutePrefix("api/databases/{databaseID}/budgetMappings")]
    public class BudgetMappingsController : BaseApiController
    {
        private IDatabaseAuthoriser DatabaseAuthoriser { get; }


        public BudgetMappingsController(IDatabaseAuthoriser databaseAuthoriser)
        {
            DatabaseAuthoriser = databaseAuthoriser;
        }

        [HttpGet]
        [Route("")]
        public IEnumerable<BudgetMapping> GetByDatabaseID(int databaseID)
        {
            // Access to this database is checked before any mapping is looked up.
            DatabaseAuthoriser.AuthoriseReadByID(databaseID);
            var getMappingByDatabaseIdQuery = new GetBudgetMappingsByDatabaseIDQuery
            {
                DatabaseID = databaseID
            };
            return AppContext.BudgetMappingsService.GetBudgetMappingsByDatabaseID.Handle(getMappingByDatabaseIdQuery);
        }

        [HttpPut]
        [Route("")]
        public void Replace(int databaseID, [FromBody] IEnumerable<BudgetMapping> models)
        {
            DatabaseAuthoriser.AuthoriseManageFinanceCustomStatementsByID(databaseID);

            //Delete all existing then recreate
            var existingMappings = AppContext.BudgetMappingsService.GetBudgetMappingsByDatabaseID.Handle(new GetBudgetMappingsByDatabaseIDQuery() { DatabaseID = databaseID });

            // Deleting everything first makes the request body the complete set: a mapping left
            // out of models is gone afterwards, and an empty body clears them all.
            foreach (var budgetMapping in existingMappings)
            {
                AppContext.BudgetMappingsService.DeleteBudgetMapping.Handle(new DeleteBudgetMappingCommand() { BudgetMappingID = budgetMapping.ID });
            }

            foreach (var budgetMapping in models)
            {
                // Each incoming mapping is created under the route's databaseID.
                AppContext.BudgetMappingsService.CreateNewBudgetMapping.Handle(new CreateNewBudgetMappingCommand() { BudgetMapping = budgetMapping, DatabaseID = databaseID });
            }

            // Cached metadata and cached query results can still reflect the old mappings, so both
            // are cleared after the writes. The metadata clear applies only to the current user.
            AppContext.Cache.UserDatabaseMetadataCache.Clear(databaseID, AppContext.Cache.UserID);
            AppContext.Cache.QueryResultCache.Clear();
        }

        [HttpGet]
        [Route("{budgetMappingID}")]
        public BudgetMapping GetBudgetMappingByID(int databaseID, int budgetMappingID, bool includeDetails = false)
        {
            DatabaseAuthoriser.AuthoriseReadByID(databaseID);
            var databaseMappings = AppContext.BudgetMappingsService.GetBudgetMappingsByDatabaseID.Handle(new GetBudgetMappingsByDatabaseIDQuery() { DatabaseID = databaseID });
            // The requested ID must appear in this database's own list, and a null list also
            // counts as a miss. Either way the request ends in 404, so an ID that belongs to
            // another database is not fetched through this route.
            if (databaseMappings == null || !databaseMappings.Any(m => m.ID == budgetMappingID))
                throw new HttpResponseException(HttpStatusCode.NotFound);
            return AppContext.BudgetMappingsService.GetBudgetMappingByID.Handle(new GetBudgetMappingByIDQuery()
            {
                BudgetMappingID = budgetMappingID,
                IncludeDetails = includeDetails
            });
        }
    }
}
