/*
 * Manages the links between custom actions and databases and returns each link enriched with the
 * linked database's name and title. Reads are paged through the master context and add a
 * total-count header. Writes first resolve the database's cached metadata, then create or update
 * the link, then reload the stored row.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;
using Dorlavex.Database.Metadata;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Models;
using Shared.Extensions;
using Shared.Helpers;

namespace Dorlavex.Controllers.API
{
    public class CustomActionDatabasesController : BaseApiController
    {
        /// <summary>
        /// A derived type, so that list results can carry the database name and title next to the
        /// fields copied from the link.
        /// </summary>
        public class ApiCustomActionDatabase : CustomActionDatabase
        {
            public string DatabaseName { get; set; }
            public string DatabaseTitle { get; set; }
        }

        public CustomActionDatabasesController(IDatabaseRepository databaseRepository)
        {
            DatabaseRepository = databaseRepository;
        }

        private IDatabaseRepository DatabaseRepository { get; }

        public ApiCustomActionDatabase ContextToApi(CustomActionDatabase integrationDb)
        {
            var dto = new ApiCustomActionDatabase();
            dto.CopyProperties(integrationDb);

            // This makes one repository lookup per row, so a page of N links makes N lookups.
            var databaseConfiguration = DatabaseRepository.GetByID(integrationDb.DatabaseID);
            dto.DatabaseTitle = databaseConfiguration.Title;
            dto.DatabaseName = databaseConfiguration.Name;
            return dto;
        }

        [HttpDelete]
        [Route("api/custom-action-databases/{id}")]
        public void Delete(int id)
        {
            AppContext.Master.CustomActionDatabases.Delete(id);
        }

        [HttpGet]
        [Route("~/api/custom-actions/{integrationID}/databases")]
        public IEnumerable<CustomActionDatabase> GetForCustomAction(int integrationID, string sortColumn = null, bool sortDescending = false, int skip = 0, int take = 0)
        {
            var pageRequest = new PageRequest
            {
                SortColumn = sortColumn,
                SortDescending = sortDescending,
                Skip = skip,
                Take = take,
            };

            // A sort on "DatabaseName" in any letter case is rewritten, so "DATABASENAME" becomes
            // "database.title" and that column sorts by title.
            if(pageRequest.SortColumn?.ToLower() == "databasename")
                pageRequest.SortColumn = "database.title";

            var pageResult = AppContext.Master.CustomActionDatabases.GetAllForCustomAction(pageRequest, integrationID);
            // The total count goes into a header because the body holds only the current page.
            AddEnumerableHeaders(pageResult.TotalCount);
            // Select is lazy, so ContextToApi, with its lookup per row, runs while the response is
            // enumerated for serialisation.
            return pageResult.Results.Select(d => ContextToApi(d));
        }

        [HttpPost]
        [Route("api/custom-action-databases")]
        public CustomActionDatabase Post(CustomActionDatabase model)
        {
            var database = GetDbMetadata(model.DatabaseID);
            AppContext.Master.CustomActionDatabases.Create(model, database);
            // The link is read back by the model's ID after Create, so the response shows what was
            // stored.
            return AppContext.Master.CustomActionDatabases.GetByID(model.ID);
        }

        [HttpPut]
        [Route("api/custom-action-databases/{id}")]
        public CustomActionDatabase Put(int id, [FromBody] CustomActionDatabase integrationDatabase)
        {
            // The route ID overwrites any ID sent in the body.
            integrationDatabase.ID = id;
            var database = GetDbMetadata(integrationDatabase.DatabaseID);
            AppContext.Master.CustomActionDatabases.Update(integrationDatabase, database);
            return AppContext.Master.CustomActionDatabases.GetByID(id);
        }

        [NonAction]
        private DatabaseMetadata GetDbMetadata(int databaseID)
        {
            try
            {
                var database = DatabaseRepository.GetByID(databaseID);
                // Metadata is cached by database name, and it is generated on the first request
                // for a name that is not yet cached.
                return AppContext.Cache.DatabaseMetadataCache.GetOrGenerateValue(database.Name);
            }
            catch
            {
                return null;
            }
        }
    }
}
