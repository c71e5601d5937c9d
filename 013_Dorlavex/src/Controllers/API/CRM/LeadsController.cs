/*
 * Exposes CRM leads over HTTP: a per-user grid, create, update, soft delete and conversion, each
 * handed to AppContext.CRM.Leads. Create and update re-read the stored lead and wrap it in ApiLead
 * with a flag saying whether the current user may edit it.
 */
using Dorlavex.CRM.Models;
using Shared.Extensions;
using Dorlavex.Identity;
using Shared.Helpers;
using System.Collections.Generic;
using System.Web.Http;

namespace Dorlavex.Controllers.API.CRM
{
    [RoutePrefix("crm/api/leads")]
    public class LeadsController : BaseApiController
    {
        [HttpPost]
        [Route("{leadID}/convert")]
        public void Convert(int leadID, [FromBody] int accountID)
        {
            this.AppContext.CRM.Leads.Convert(leadID, accountID);
        }

        [HttpGet]
        [Route("~/crm/api/users/{userID}/leads/grid")]
        public GridResponse GetGrid(GlobalIdentifier userID, [FromUri] GridRequest request)
        {
            var user = LookupUserId(userID);
            LookupGridRequestFilter(request.Filter);

            // The data call returns the page of rows and the total together; the total feeds both
            // the headers and totalRows.
            var (leadsGridRows, count) = this.AppContext.CRM.Leads.GetGridForUser(user.Value, request);

            AddEnumerableHeaders(count);

            return GridResponse.FromDataTable(leadsGridRows, totalRows: count);
        }

        [HttpPost]
        [Route("")]
        public ApiLead Post(Lead lead)
        {
            this.AppContext.CRM.Leads.Create(lead);
            // The re-read uses lead.ID after Create, so the ID that Create leaves on the object
            // picks the returned record.
            return ContextToApi(this.AppContext.CRM.Leads.GetByID(lead.ID, true, false), true);
        }

        [HttpPut]
        [Route("{id}")]
        public ApiLead Put(int id, [FromBody] Lead lead)
        {
            // The route id replaces any ID in the body before the update.
            lead.ID = id;
            this.AppContext.CRM.Leads.Update(lead);
            return ContextToApi(this.AppContext.CRM.Leads.GetByID(id, true, false), true);
        }

        [HttpPost]
        [Route("{id}/set-is-deleted")]
        public void SetIsDeleted(int id)
        {
            this.AppContext.CRM.Leads.SetIsDeleted(id);
        }

        [HttpPost]
        [Route("set-is-deleted")]
        public void SetIsDeleted([FromUri] List<int> ids)
        {
            this.AppContext.CRM.Leads.SetIsDeleted(ids);
        }

        ApiLead ContextToApi(Lead lead, bool includeIsEditable = false)
        {
            var apiLead = new ApiLead();
            apiLead.CopyProperties(lead);

            if (includeIsEditable)
            {
                apiLead.IsEditable = this.AppContext.CRM.Leads.CurrentUserCanEdit(apiLead.ID);
            }

            return apiLead;
        }

        public class ApiLead : Lead
        {
            public bool? IsEditable { get; set; }
            public bool ShouldSerializeIsEditable() => IsEditable.HasValue;
        }
    }
}
