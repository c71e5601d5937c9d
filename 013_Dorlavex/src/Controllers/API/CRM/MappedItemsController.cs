/*
 * Returns the mapped items of type "Account", passing true as the second argument, with no paging
 * or parameters taken from the caller.
 */
using System.Collections.Generic;
using System.Web.Http;
using Dorlavex.CRM.Models;

namespace Dorlavex.Controllers.API.CRM
{
    [RoutePrefix("crm/api/mapped-items")]
    public class MappedItemsController : BaseApiController
    {
        [Route("")]
        [HttpGet]
        public IEnumerable<MappedItem> GetMappedItems()
        {
            return this.AppContext.CRM.MappedItems.GetMappedItems("Account", true);
        }
    }
}
