/*
 * Exposes CRM contacts over HTTP: a per-user grid, create, update, soft-delete flags and a primary
 * flag, each handed to AppContext.CRM.Contacts. Create and update re-read the stored contact and
 * wrap it in ApiContact, so the response also says whether the current user may edit it.
 */
using Dorlavex.CRM.Models;
using Shared.Extensions;
using Dorlavex.Identity;
using Shared.Helpers;
using System.Collections.Generic;
using System.Web.Http;

namespace Dorlavex.Controllers.API.CRM
{
    [RoutePrefix("crm/api/contacts")]
    public class ContactsController : BaseApiController
    {
        [HttpGet]
        [Route("~/crm/api/users/{userID}/contacts/grid")]
        public GridResponse GetGrid(GlobalIdentifier userID, [FromUri] GridRequest request)
        {
            // LookupUserId returns a nullable value and only its Value is passed on; the grid
            // filter goes through LookupGridRequestFilter before the data call.
            var user = LookupUserId(userID);
            LookupGridRequestFilter(request.Filter);

            // Paging happens in the data call, which returns the page of rows and the total count
            // together; that count feeds both the response headers and totalRows.
            var (contacts, count) = this.AppContext.CRM.Contacts.GetGridForUser(user.Value, request);

            AddEnumerableHeaders(count);

            return GridResponse.FromDataTable(contacts, totalRows: count);
        }

        [HttpPost]
        [Route("")]
        public ApiContact Post(Contact contact)
        {
            this.AppContext.CRM.Contacts.Create(contact);
            // The re-read uses contact.ID after Create, so the ID that Create leaves on the object
            // decides which record is returned.
            return ContextToApi(this.AppContext.CRM.Contacts.GetByID(contact.ID, true, false), true);
        }

        [HttpPut]
        [Route("{id}")]
        public ApiContact Put(int id, [FromBody] Contact contact)
        {
            // The route id overwrites any ID in the body, so the URL alone picks the record to
            // update.
            contact.ID = id;
            this.AppContext.CRM.Contacts.Update(contact);
            return ContextToApi(this.AppContext.CRM.Contacts.GetByID(id, true, false), true);
        }

        [HttpPost]
        [Route("{id}/set-is-deleted")]
        public void SetIsDeleted(int id)
        {
            this.AppContext.CRM.Contacts.SetIsDeleted(id);
        }

        [HttpPost]
        [Route("set-is-deleted")]
        public void SetIsDeleted([FromUri] List<int> ids)
        {
            this.AppContext.CRM.Contacts.SetIsDeleted(ids);
        }

        [HttpPost]
        [Route("{id}/set-is-primary")]
        public void SetIsPrimary(int id)
        {
            this.AppContext.CRM.Contacts.SetIsPrimary(id);
        }

        ApiContact ContextToApi(Contact contact, bool includeIsEditable = false)
        {
            var apiContact = new ApiContact();
            apiContact.CopyProperties(contact);

            if (includeIsEditable)
            {
                apiContact.IsEditable = this.AppContext.CRM.Contacts.CurrentUserCanEdit(apiContact.ID);
            }

            return apiContact;
        }

        public class ApiContact : Contact
        {
            public bool? IsEditable { get; set; }
            /// <summary>
            /// Serializers that honour the ShouldSerialize convention, such as Json.NET, omit
            /// IsEditable when it is null, which is the case whenever ContextToApi ran without
            /// includeIsEditable.
            /// </summary>
            public bool ShouldSerializeIsEditable() => IsEditable.HasValue;
        }
    }
}
