/*
 * Manages CRM custom fields. Create, update and delete go through a CRMCustomCreator or
 * CRMCustomDeleter built over the CRM and Master contexts and given the CRM database name and the
 * sync connection string, while reads go straight to AppContext.CRM. Writes then re-read the field
 * by ID, so the response reflects what was stored. Lookup values for SQL-backed fields come from a
 * cache that is reloaded once on a miss, and they are filtered and paged in memory.
 */
using Shared.Extensions;
using Dorlavex.CRM;
using Dorlavex.CRM.Models;
using Dorlavex.Master;
using Dorlavex.Master.CRM.Models;
using Shared.Helpers;
using Dorlavex.Sync.Server;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Http;

namespace Dorlavex.Controllers.API.CRM
{
    [RoutePrefix("crm/api/custom-fields")]
    public class CustomFieldsController : BaseApiController
    {
        private CRMContext CRMContext { get { return this.AppContext.CRM; } }
        private MasterContext MasterContext { get { return this.AppContext.Master; } }

        [HttpDelete]
        [Route("{fieldID:int}")]
        public void Delete(int fieldID)
        {
            // A new deleter is built for each request, and the helper fills all three outputs from
            // AppContext before any delete runs.
            CreateCRMCustomDeleter(out var crmDatabaseName, out var crmCustomDeleter, out var syncConnectionString);
            crmCustomDeleter.DeleteField(fieldID, crmDatabaseName, syncConnectionString);
        }

        [HttpDelete]
        [Route("")]
        public void DeleteMultiple([FromUri] IEnumerable<int> ids)
        {
            CreateCRMCustomDeleter(out var crmDatabaseName, out var crmCustomDeleter, out var syncConnectionString);
            crmCustomDeleter.DeleteFields(ids, crmDatabaseName, syncConnectionString);
        }

        [HttpGet]
        [Route("~/crm/api/customisations/{customisationID}/custom-fields")]
        public IEnumerable<CustomField> GetCustomFieldsForCustomisation(int customisationID, [FromUri] PageRequest pageRequest)
        {
            PageResponse<CustomField> pr = this.AppContext.CRM.CustomFields.GetAllForCustomisation(customisationID, pageRequest);
            AddEnumerableHeaders(pr.TotalCount);
            return pr.Results;
        }

        [HttpGet]
        [Route("{relatedEntity}/{id}/sql-lookup-values")]
        public IHttpActionResult GetSqlLookupValues(int id, string relatedEntity, [FromUri] int page, string search = null)
        {
            // A missing id triggers a single reload of the cached values for this related entity;
            // if the id is still absent after that, the action answers 404.
            var cacheRows = this.AppContext.Cache.CRMCustomEntitySqlLookupCache.RetrieveValues(relatedEntity, AppContext.CRM.Customisations);
            if (!cacheRows.ContainsKey(id))
            {
                cacheRows = this.AppContext.Cache.CRMCustomEntitySqlLookupCache.ReloadValues(relatedEntity, AppContext.CRM.Customisations);
            }
            if (cacheRows.ContainsKey(id))
            {
                var rows = cacheRows[id];
                // Search is a case-insensitive substring match using invariant lowercasing, and a
                // null or whitespace search matches every row. The rows are filtered twice, once
                // for the total and once for the page.
                var rowsCount = rows.Count(row => search.IsNullOrWhiteSpace() || row.Value.ToLowerInvariant().Contains(search.ToLowerInvariant()));
                // Pages are 1-based with 100 rows each: page 1 skips 0 rows and takes 100, and
                // page 3 skips 200 and takes rows 201 to 300.
                var pageRows = rows.Where(row => search.IsNullOrWhiteSpace() || row.Value.ToLowerInvariant().Contains(search.ToLowerInvariant())).Skip((page - 1) * 100).Take(100);
                // HasMore compares the matching total with the rows covered so far: with 250
                // matches, page 2 gives 250 > 200, which is true, and page 3 gives 250 > 300,
                // which is false.
                return Json(new SqlLookupValues
                {
                    Rows = pageRows,
                    HasMore = rowsCount > (page * 100)
                });
            }
            else
            {
                return NotFound();
            }
        }

        [HttpPost]
        [Route("")]
        public CustomField Post(CustomField customField)
        {
            CreateCRMCustomCreator(out var crmDatabaseName, out var crmCustomCreator, out var syncConnectionString);
            crmCustomCreator.CreateField(customField, crmDatabaseName, syncConnectionString);
            // The response re-reads by customField.ID, so it returns whatever ID CreateField left
            // on the object.
            return this.AppContext.CRM.CustomFields.GetByID(customField.ID);
        }

        [HttpPut]
        [Route("{id}")]
        public CustomField Put(int id, [FromBody] CustomField customField)
        {
            CreateCRMCustomCreator(out var crmDatabaseName, out var crmCustomCreator, out var syncConnectionString);
            // The route id is passed to UpdateField separately from the body and is also the ID
            // read back for the response.
            crmCustomCreator.UpdateField(id, customField, crmDatabaseName, syncConnectionString);
            return this.AppContext.CRM.CustomFields.GetByID(id);
        }

        private void CreateCRMCustomCreator(out string crmDatabaseName, out CRMCustomCreator crmCustomCreator, out string syncConnectionString)
        {
            crmDatabaseName = this.AppContext.GetCRMDatabaseName();
            crmCustomCreator = new CRMCustomCreator(CRMContext, MasterContext);
            syncConnectionString = this.AppContext.GetSyncConnectionString();
        }

        private void CreateCRMCustomDeleter(out string crmDatabaseName, out CRMCustomDeleter crmCustomDeleter, out string syncConnectionString)
        {
            crmDatabaseName = this.AppContext.GetCRMDatabaseName();
            crmCustomDeleter = new CRMCustomDeleter(CRMContext, MasterContext);
            syncConnectionString = this.AppContext.GetSyncConnectionString();
        }
    }
}
