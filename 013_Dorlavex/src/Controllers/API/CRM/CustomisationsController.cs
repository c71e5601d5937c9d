/*
 * Manages CRM customisations and the rows of their custom tables. Creating, updating and deleting
 * a customisation goes through CRMCustomCreator or CRMCustomDeleter, which receive the CRM
 * database name and the sync connection string, and creates and updates then re-read the
 * customisation by ID for the response. Row operations and listings call
 * AppContext.CRM.Customisations directly with the customisation ID, the row ID and, for row
 * writes, the entity ID carried in the request body.
 */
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
    [RoutePrefix("crm/api/customisations")]
    public class CustomisationsController : BaseApiController
    {
        private CRMContext CRMContext { get { return this.AppContext.CRM; } }
        private MasterContext MasterContext { get { return this.AppContext.Master; } }

        [HttpDelete]
        [Route("{customisationID:int}")]
        public void Delete(int customisationID)
        {
            CreateCRMCustomDeleter(out var crmDatabaseName, out var crmCustomDeleter, out var syncConnectionString);
            // Removing a whole customisation goes through the deleter with the database and sync
            // details, unlike the row deletes, which call Customisations directly.
            crmCustomDeleter.DeleteTable(customisationID, crmDatabaseName, syncConnectionString);
        }

        [HttpDelete]
        [Route("{customisationID}/rows/{rowID}")]
        public void DeleteCustomTableRow(int customisationID, int rowID)
        {
            AppContext.CRM.Customisations.DeleteCustomTableRow(customisationID, rowID);
        }

        [HttpDelete]
        [Route("")]
        public void DeleteMultiple([FromUri] IEnumerable<int> ids)
        {
            CreateCRMCustomDeleter(out var crmDatabaseName, out var crmCustomDeleter, out var syncConnectionString);
            crmCustomDeleter.DeleteTables(ids, crmDatabaseName, syncConnectionString);
        }

        [HttpDelete]
        [Route("{customisationID}/rows")]
        public void DeleteMultipleCustomTableRows(int customisationID, [FromUri] IEnumerable<int> rowIDs)
        {
            // The row IDs bound from the query string are turned into a list before being handed
            // to DeleteCustomTableRows.
            AppContext.CRM.Customisations.DeleteCustomTableRows(customisationID, rowIDs.ToList());
        }

        [HttpGet]
        [Route("")]
        public IEnumerable<Customisation> GetCustomisations([FromUri] ApiCustomisationRequest request)
        {
            // The request is passed both as the paging request and, through its Search property,
            // as a separate search term; the total count goes into the response headers.
            PageResponse<Customisation> pr = this.AppContext.CRM.Customisations.GetAll(request, request.Search);
            AddEnumerableHeaders(pr.TotalCount);
            return pr.Results;
        }

        [HttpGet]
        [Route("{customisationID}/rows")]
        public GridResponse GetCustomTableRows(int customisationID, [FromUri] int entityID, [FromUri] GridRequest request)
        {
            var data = this.AppContext.CRM.Customisations.GetEntitiesCustomTableRows(customisationID, entityID);
            // Rows are fetched for one customisation and entity without the grid request, which is
            // used only when building the GridResponse; the header count is taken from that
            // response's TotalRows.
            var gridResponse = GridResponse.FromDataTable(data, request);
            AddEnumerableHeaders(gridResponse.TotalRows);
            return gridResponse;
        }

        [HttpPost]
        [Route("")]
        public Customisation Post(Customisation customisation)
        {
            // Same set-up as CreateCRMCustomDeleter but with a creator, built for each request
            // from the current CRM and Master contexts.
            var crmDatbaseName = this.AppContext.GetCRMDatabaseName();
            var crmCustomCreator = new CRMCustomCreator(CRMContext, MasterContext);
            var syncConnectionString = this.AppContext.GetSyncConnectionString();

            crmCustomCreator.Create(customisation, crmDatbaseName, syncConnectionString);
            // The re-read uses customisation.ID after Create, so the ID that Create leaves on the
            // object picks the record returned.
            return this.AppContext.CRM.Customisations.GetByID(customisation.ID);
        }

        [HttpPost]
        [Route("{customisationID}/rows/")]
        public void PostCustomTableRow(int customisationID, CustomTableRowRequest customFieldValues)
        {
            AppContext.CRM.Customisations.CreateCustomTableRow(customisationID, customFieldValues.EntityID, customFieldValues.FieldValues);
        }

        [HttpPut]
        [Route("{id}")]
        public Customisation Put(int id, [FromBody] Customisation customisation)
        {
            var crmDatbaseName = this.AppContext.GetCRMDatabaseName();
            var crmCustomCreator = new CRMCustomCreator(CRMContext, MasterContext);
            var syncConnectionString = this.AppContext.GetSyncConnectionString();

            crmCustomCreator.Update(id, customisation, crmDatbaseName, syncConnectionString);
            return this.AppContext.CRM.Customisations.GetByID(id);
        }

        [HttpPut]
        [Route("{customisationID}/rows/{customRowID}")]
        public void PutCustomTableRow(int customisationID, int customRowID, CustomTableRowRequest customFieldValues)
        {
            // UpdateCustomTableRow takes the row ID first and the customisation ID second, the
            // reverse of DeleteCustomTableRow's argument order.
            AppContext.CRM.Customisations.UpdateCustomTableRow(customRowID, customisationID, customFieldValues.EntityID, customFieldValues.FieldValues);
        }

        private void CreateCRMCustomDeleter(out string crmDatabaseName, out CRMCustomDeleter crmCustomDeleter, out string syncConnectionString)
        {
            crmDatabaseName = this.AppContext.GetCRMDatabaseName();
            crmCustomDeleter = new CRMCustomDeleter(CRMContext, MasterContext);
            syncConnectionString = this.AppContext.GetSyncConnectionString();
        }

        public class ApiCustomisationRequest : PageRequest
        {
            public string Search { get; set; }
        }

        /// <summary>
        /// Body for row create and update: EntityID and FieldValues are passed unchanged to the
        /// Customisations calls, and FieldValues holds dynamic values, so their types are checked
        /// only where they are used.
        /// </summary>
        public class CustomTableRowRequest
        {
            public int EntityID { get; set; }
            public Dictionary<int, IList<dynamic>> FieldValues { get; set; }
        }
    }
}
