/*
 * Lists, restores, permanently deletes and purges records in the CRM deleted store, handing each
 * action to AppContext.CRM.Deleted. A listing can attach the display name of the owner who deleted
 * each record, and sorting by that name is done in memory after loading.
 */
using Dorlavex.CRM.Models;
using Shared.Extensions;
using Shared.Helpers;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;

namespace Dorlavex.Controllers.API.CRM
{
    [RoutePrefix("crm/api/deleted")]
    public class DeletedController : BaseApiController
    {
        [HttpDelete]
        [Route("{id}")]
        public void Delete(int id)
        {
            this.AppContext.CRM.Deleted.Delete(id);
        }

        [HttpDelete]
        [Route("")]
        public void DeleteMultiple([FromUri] IEnumerable<int> ids)
        {
            this.AppContext.CRM.Deleted.Delete(ids.ToList());
        }

        [HttpGet]
        [Route("")]
        public IEnumerable<ApiDeleted> GetDeleted([FromUri] ApiDeletedRequest request)
        {
            var loadFromDatabase = false;

            // The sort column is compared case-insensitively with the DeletedByDisplayName
            // property name; that column is computed here and not stored, so the data layer cannot
            // sort by it.
            if (request.SortColumn?.ToLower() == nameof(ApiDeleted.DeletedByDisplayName).ToLower())
            {
                loadFromDatabase = true;
            }

            // For a display-name sort the data layer gets a default PageRequest instead of the
            // caller's, and the caller's request is applied later to the mapped list; the header
            // count is pr.TotalCount either way.
            PageResponse<Deleted> pr = this.AppContext.CRM.Deleted.GetAll(loadFromDatabase ? new PageRequest() : request, request.Type);
            AddEnumerableHeaders(pr.TotalCount);

            IEnumerable<ApiDeleted> deletedList = pr.Results.Select(d => ContextToApi(d, request.IncludeDeletedByDisplayName));

            // Since we are unable to sort on the calculated field, we need to do so ourselves manually.
            if (loadFromDatabase)
            {
                deletedList = deletedList.AsQueryable().ApplyPageRequest(request);
            }

            return deletedList;
        }

        [HttpDelete]
        [Route("purge")]
        public void PurgeDeleted()
        {
            this.AppContext.CRM.Deleted.Purge();
        }

        [HttpPost]
        [Route("{id}/restore")]
        public void RestoreDeleted(int id)
        {
            this.AppContext.CRM.Deleted.Restore(id);
        }

        [HttpPost]
        [Route("restore")]
        public void RestoreMultipleDeleted([FromBody] List<int> ids)
        {
            this.AppContext.CRM.Deleted.Restore(ids);
        }

        private ApiDeleted ContextToApi(Deleted deleted, bool includeDeletedByDisplayName = false)
        {
            var apiDeleted = new ApiDeleted();
            apiDeleted.CopyProperties(deleted);

            if (includeDeletedByDisplayName)
            {
                // SingleOrDefault leaves the name null when no owner has the ID and throws if more
                // than one does; without the flag the name stays null and is left out of the
                // serialized output.
                apiDeleted.DeletedByDisplayName =
                    this.AppContext.CRM.Owners.SingleOrDefault(o => o.ID == deleted.DeletedByID)?.Name;
            }

            return apiDeleted;
        }

        public class ApiDeletedRequest : PageRequest
        {
            public string Type { get; set; }
            public bool IncludeDeletedByDisplayName { get; set; }
        }

        public class ApiDeleted : Deleted
        {
            public string DeletedByDisplayName { get; set; }
            public bool ShouldSerializeDeletedByDisplayName() => !string.IsNullOrWhiteSpace(DeletedByDisplayName);
        }
    }
}
